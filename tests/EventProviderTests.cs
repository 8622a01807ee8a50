/*
 * Exercises the volume event provider against the stub source, creating providers from
 * ComEventInterface as the runtime does. The tests check that each handler receives only its own
 * callback in report order, that removals disconnect sinks one by one down to none, that Dispose
 * can repeat and leaves the provider usable, that all 11 providers dispose, and how a source
 * without the point fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using CxHDAudioAPILib.Stubs;
using Xunit;

namespace CxHDAudioAPILib.Tests
{
    public class EventProviderTests
    {
        private static readonly Type Volume = typeof(_ICxHDAudioVolumeEvents);

        /// <summary>Creates the provider as the runtime does for a COM object's event interface.</summary>
        private static object Provider(Type eventInterface, object source)
        {
            // Single throws unless exactly one attribute is found; false skips inherited ones.
            var attribute = (ComEventInterfaceAttribute)eventInterface.GetCustomAttributes(typeof(ComEventInterfaceAttribute), false).Single();
            // Activator wraps any exception from the provider's constructor in a
            // TargetInvocationException, which the last test unwraps.
            return Activator.CreateInstance(attribute.EventProvider, source);
        }

        private static _ICxHDAudioVolumeEvents_Event VolumeProvider(object source)
        {
            return (_ICxHDAudioVolumeEvents_Event)Provider(typeof(_ICxHDAudioVolumeEvents_Event), source);
        }

        [Fact]
        public void EachVolumeHandlerReceivesOnlyItsOwnCallback()
        {
            var source = new CxHDAudioEventSource(Volume);
            var events = VolumeProvider(source);
            var got = new List<string>();
            events.OnVolumeChanged += (db, trigger) => got.Add("changed " + db + " " + trigger);
            events.OnMuted += (state, trigger) => got.Add("muted " + state + " " + trigger);
            events.OnVolumeChangedEx += db => got.Add("changedEx " + db);
            events.OnMutedEx += state => got.Add("mutedEx " + state);

            source.ReportVolume(-20, "knob");
            source.ReportMute(1, "button");
            source.ReportVolume(-3, "app");
            source.ReportMute(0, "app");

            // For each report the plain callback precedes its Ex pair, matching the order the stub
            // calls them in.
            Assert.Equal(new[]
            {
                "changed -20 knob", "changedEx -20", "muted 1 button", "mutedEx 1",
                "changed -3 app", "changedEx -3", "muted 0 app", "mutedEx 0",
            }, got);
        }

        [Fact]
        public void RemovingAHandlerStopsOnlyItsCallbacksAndTheLastDisconnects()
        {
            var source = new CxHDAudioEventSource(Volume);
            var events = VolumeProvider(source);
            var got = new List<string>();
            _ICxHDAudioVolumeEvents_OnMutedExEventHandler first = state => got.Add("first " + state);
            _ICxHDAudioVolumeEvents_OnMutedExEventHandler second = state => got.Add("second " + state);
            events.OnMutedEx += first;
            events.OnMutedEx += second;

            // Only first goes, so second still gets the report and one sink stays connected.
            events.OnMutedEx -= first;
            source.ReportMute(1, "t");
            Assert.Equal(new[] { "second 1" }, got);
            Assert.Equal(1, source.ConnectedSinks(Volume));

            events.OnMutedEx -= second;
            // The last removal leaves the point with no sink.
            Assert.Equal(0, source.ConnectedSinks(Volume));

            events.OnMutedEx += first;
            // second was no longer added, so removing it leaves first connected: one sink and only
            // "first 0" recorded.
            events.OnMutedEx -= second;
            source.ReportMute(0, "t");
            Assert.Equal(new[] { "second 1", "first 0" }, got);
            Assert.Equal(1, source.ConnectedSinks(Volume));
        }

        [Fact]
        public void DisposeDisconnectsEveryHandlerOnceAndEveryProviderDisposes()
        {
            var source = new CxHDAudioEventSource(Volume);
            var events = VolumeProvider(source);
            int calls = 0;
            events.OnVolumeChanged += (db, trigger) => calls++;
            events.OnMutedEx += state => calls++;

            ((IDisposable)events).Dispose();
            // Both handlers' sinks are gone after one Dispose, so the reports below reach neither.
            Assert.Equal(0, source.ConnectedSinks(Volume));
            source.ReportVolume(-6, "t");
            source.ReportMute(1, "t");
            Assert.Equal(0, calls);
            ((IDisposable)events).Dispose();

            // After two Disposes a new handler reconnects and gets exactly one callback.
            events.OnMuted += (state, trigger) => calls++;
            source.ReportMute(0, "t");
            Assert.Equal(1, calls);

            var eventInterfaces = typeof(_ICxHDAudioVolumeEvents_Event).Assembly.GetTypes()
                .Where(t => t.IsDefined(typeof(ComEventInterfaceAttribute), false)).ToArray();
            // Counts every type in the assembly carrying ComEventInterface; each must build and
            // dispose without a connected handler.
            Assert.Equal(11, eventInterfaces.Length);
            foreach (Type eventInterface in eventInterfaces)
            {
                var provider = Provider(eventInterface, source);
                Assert.IsAssignableFrom(eventInterface, provider);
                ((IDisposable)provider).Dispose();
            }
        }

        [Fact]
        public void ASourceWithoutTheVolumePointFailsCleanly()
        {
            // A plain object is not an IConnectionPointContainer, so the cast inside the
            // constructor fails and arrives wrapped.
            var notAContainer = Assert.Throws<TargetInvocationException>(() => VolumeProvider(new object()));
            Assert.IsType<InvalidCastException>(notAContainer.InnerException);

            var source = new CxHDAudioEventSource(typeof(_ICxHDAudioAGCEvents));
            var events = VolumeProvider(source);
            // Construction succeeds, but adding a handler reaches FindConnectionPoint, which has
            // no volume point and throws with CONNECT_E_NOCONNECTION.
            var noPoint = Assert.Throws<COMException>(() => events.OnVolumeChanged += (db, trigger) => { });
            Assert.Equal(CxHDAudioEventSource.CONNECT_E_NOCONNECTION, noPoint.ErrorCode);
            // The failed add leaves the AGC point untouched.
            Assert.Equal(0, source.ConnectedSinks(typeof(_ICxHDAudioAGCEvents)));
            ((IDisposable)events).Dispose();
        }
    }
}
