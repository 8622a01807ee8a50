using System;
using System.Globalization;
using System.Runtime.InteropServices;
using CxHDAudioAPILib.Stubs;

namespace CxHDAudioAPILib.Example
{
    /// <summary>
    /// Listens to volume events as a caller does, with the stand-in event source in stubs/ in
    /// place of the driver: each argument is reported to the source, a number as a volume change
    /// in dB, mute or unmute as mute state 1 or 0.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var source = new CxHDAudioEventSource(typeof(_ICxHDAudioVolumeEvents));
            // The runtime's part: it creates the provider that the event interface names.
            var attribute = (ComEventInterfaceAttribute)Attribute.GetCustomAttribute(typeof(_ICxHDAudioVolumeEvents_Event), typeof(ComEventInterfaceAttribute));
            var events = (_ICxHDAudioVolumeEvents_Event)Activator.CreateInstance(attribute.EventProvider, source);

            events.OnVolumeChanged += (fNewVolumeDB, bstrTrigger) => Console.WriteLine("OnVolumeChanged: {0} dB, trigger {1}", fNewVolumeDB, bstrTrigger);
            events.OnMuted += (nMutedState, bstrTrigger) => Console.WriteLine("OnMuted: {0}, trigger {1}", nMutedState, bstrTrigger);
            events.OnVolumeChangedEx += fNewVolumeDB => Console.WriteLine("OnVolumeChangedEx: {0} dB", fNewVolumeDB);
            events.OnMutedEx += nMutedState => Console.WriteLine("OnMutedEx: {0}", nMutedState);

            foreach (string arg in args)
            {
                if (arg == "mute" || arg == "unmute")
                    source.ReportMute(arg == "mute" ? 1 : 0, "example");
                else
                    source.ReportVolume(double.Parse(arg, CultureInfo.InvariantCulture), "example");
            }

            ((IDisposable)events).Dispose();
            Console.WriteLine("Sinks still connected: {0}", source.ConnectedSinks(typeof(_ICxHDAudioVolumeEvents)));
        }
    }
}
