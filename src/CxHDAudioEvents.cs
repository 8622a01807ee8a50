/*
 * Declares the COM interop surface for a driver's connection-point events: source interfaces keyed
 * by IID, delegates for the volume callbacks, event interfaces that name their providers, a sink
 * helper, and the teardown of each provider. A caller adds handlers to an _Event interface, and
 * the runtime builds the named provider around the COM object. Adding a handler looks up the
 * connection point by the source interface's IID and connects a helper to it. Finalize unadvises
 * each connected helper by its cookie and releases the point, under a lock on the provider. Only
 * the volume interface carries callbacks and events.
 */
using System.Runtime.InteropServices;

namespace CxHDAudioAPILib
{
    /// <summary>
    /// Source interfaces of the driver's connection points, each with the IID that its provider's
    /// Init asks for. Only the volume interface has callbacks.
    /// </summary>
    [Guid("7442fc0d-f853-4f58-8cf0-f3869be94470")]
    public interface _ICxHDAudioAudioINEvents
    {
    }

    /// <summary>
    /// The stub keys its points by Type.GUID, which for these interfaces is the value in this
    /// attribute, so a source built with typeof of an interface offers its point under exactly this
    /// value.
    /// </summary>
    [Guid("299a7ece-f4a0-4065-9d36-a92802b578f6")]
    public interface _ICxHDAudioPeakValuesEvents
    {
    }

    [Guid("6f9fc739-c11f-4c3e-a730-6247259cf94e")]
    public interface _ICxHDAudioConfigEvents
    {
    }

    /// <summary>
    /// The doubled C in this name stands as it is; its event interface, provider and helper repeat
    /// it, so all four must be renamed together.
    /// </summary>
    [Guid("81c231c4-e7f6-401d-ac41-a211cac3c2f7")]
    public interface _ICCxHDAudioChannelVolumeEvents
    {
    }

    [Guid("cd2c9f79-7b0b-48f9-af11-22f5001b6d19")]
    public interface _ICxHDAudioAuxEndPointsEvents
    {
    }

    [Guid("f9664909-81db-4f4c-9af3-a61939113c72")]
    public interface _ICxHDAudioMicrophoneDeviceEvents
    {
    }

    [Guid("0b13535d-95cf-41a7-b17f-0494619b0069")]
    public interface _ICxHDAudioAudioOutEvents
    {
    }

    [Guid("b81cb8aa-4d3f-45e7-85d6-a577a4568bd1")]
    public interface _ICxHDAudioHeadphoneDeviceEvents
    {
    }

    [Guid("be75ee97-3870-4d44-b9c2-b2c472db1ecf")]
    public interface _ICxHDAudioAGCEvents
    {
    }

    [Guid("c0f8b3cb-4768-4a15-98fd-40b308ada6cd")]
    public interface _ICxHDAudioDirectorEvents
    {
    }

    /// <summary>
    /// The example and tests build the stub with typeof of this interface; a source built only with
    /// another interface makes adding any volume handler throw CONNECT_E_NOCONNECTION.
    /// </summary>
    [Guid("4a256ad9-9841-4a30-a8d8-2e0195c7f353")]
    public interface _ICxHDAudioVolumeEvents
    {
        /// <summary>
        /// Called by the stub's ReportVolume, which gives each sink this call and then
        /// OnVolumeChangedEx with the same value, e.g. -20 with "knob" yields OnVolumeChanged(-20,
        /// "knob") then OnVolumeChangedEx(-20).
        /// </summary>
        void OnVolumeChanged(double fNewVolumeDB, string bstrTrigger);
        /// <summary>
        /// The example passes 1 for mute and 0 for unmute; ReportMute calls this first, then
        /// OnMutedEx with the same state.
        /// </summary>
        void OnMuted(int nMutedState, string bstrTrigger);
        /// <summary>
        /// The Ex callbacks carry the same value as their plain pair but no trigger string.
        /// </summary>
        void OnVolumeChangedEx(double fNewVolumeDB);
        void OnMutedEx(int nMutedState);
    }

    /// <summary>
    /// Carries no Guid attribute and no _Event interface below names it, so none of the 11
    /// ComEventInterface types counted by the tests leads to it.
    /// </summary>
    public interface _ICxHDAudioKaraokeEvents
    {
    }

    /// <summary>
    /// Each delegate has the parameter list of the callback of the same name, so a handler receives
    /// that callback's arguments unchanged.
    /// </summary>
    public delegate void _ICxHDAudioVolumeEvents_OnVolumeChangedEventHandler(double fNewVolumeDB, string bstrTrigger);
    public delegate void _ICxHDAudioVolumeEvents_OnMutedEventHandler(int nMutedState, string bstrTrigger);
    public delegate void _ICxHDAudioVolumeEvents_OnVolumeChangedExEventHandler(double fNewVolumeDB);
    public delegate void _ICxHDAudioVolumeEvents_OnMutedExEventHandler(int nMutedState);

    /// <summary>
    /// The event interfaces a caller adds handlers to. The runtime creates the provider named in
    /// ComEventInterface, handing it the COM object as objSource.
    /// </summary>
    [ComEventInterface(typeof(_ICxHDAudioAudioINEvents), typeof(_ICxHDAudioAudioINEvents_EventProvider))]
    public interface _ICxHDAudioAudioINEvents_Event
    {
    }

    [ComEventInterface(typeof(_ICxHDAudioPeakValuesEvents), typeof(_ICxHDAudioPeakValuesEvents_EventProvider))]
    public interface _ICxHDAudioPeakValuesEvents_Event
    {
    }

    [ComEventInterface(typeof(_ICxHDAudioConfigEvents), typeof(_ICxHDAudioConfigEvents_EventProvider))]
    public interface _ICxHDAudioConfigEvents_Event
    {
    }

    [ComEventInterface(typeof(_ICCxHDAudioChannelVolumeEvents), typeof(_ICCxHDAudioChannelVolumeEvents_EventProvider))]
    public interface _ICCxHDAudioChannelVolumeEvents_Event
    {
    }

    [ComEventInterface(typeof(_ICxHDAudioAuxEndPointsEvents), typeof(_ICxHDAudioAuxEndPointsEvents_EventProvider))]
    public interface _ICxHDAudioAuxEndPointsEvents_Event
    {
    }

    [ComEventInterface(typeof(_ICxHDAudioMicrophoneDeviceEvents), typeof(_ICxHDAudioMicrophoneDeviceEvents_EventProvider))]
    public interface _ICxHDAudioMicrophoneDeviceEvents_Event
    {
    }

    [ComEventInterface(typeof(_ICxHDAudioAudioOutEvents), typeof(_ICxHDAudioAudioOutEvents_EventProvider))]
    public interface _ICxHDAudioAudioOutEvents_Event
    {
    }

    [ComEventInterface(typeof(_ICxHDAudioHeadphoneDeviceEvents), typeof(_ICxHDAudioHeadphoneDeviceEvents_EventProvider))]
    public interface _ICxHDAudioHeadphoneDeviceEvents_Event
    {
    }

    [ComEventInterface(typeof(_ICxHDAudioAGCEvents), typeof(_ICxHDAudioAGCEvents_EventProvider))]
    public interface _ICxHDAudioAGCEvents_Event
    {
    }

    [ComEventInterface(typeof(_ICxHDAudioDirectorEvents), typeof(_ICxHDAudioDirectorEvents_EventProvider))]
    public interface _ICxHDAudioDirectorEvents_Event
    {
    }

    /// <summary>
    /// The only event interface with members; each event pairs with the callback of the same name,
    /// and the tests show a handler receives only its own callback.
    /// </summary>
    [ComEventInterface(typeof(_ICxHDAudioVolumeEvents), typeof(_ICxHDAudioVolumeEvents_EventProvider))]
    public interface _ICxHDAudioVolumeEvents_Event
    {
        event _ICxHDAudioVolumeEvents_OnVolumeChangedEventHandler OnVolumeChanged;
        event _ICxHDAudioVolumeEvents_OnMutedEventHandler OnMuted;
        event _ICxHDAudioVolumeEvents_OnVolumeChangedExEventHandler OnVolumeChangedEx;
        event _ICxHDAudioVolumeEvents_OnMutedExEventHandler OnMutedEx;
    }

    /// <summary>
    /// FHidden keeps the helper out of type library browsers, and ClassInterfaceType.None generates
    /// no class interface, so through COM it exposes only the source interface it implements.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _ICxHDAudioAudioINEvents_SinkHelper : _ICxHDAudioAudioINEvents
    {
        /// <summary>
        /// Set from Advise and passed back to Unadvise by Finalize; public so the provider can read
        /// it for each helper.
        /// </summary>
        public int m_dwCookie;

        internal _ICxHDAudioAudioINEvents_SinkHelper()
        {
            // Zero until connected; the stub hands out cookies from 1 upward, so 0 matches none of
            // its connections.
            m_dwCookie = 0;
        }
    }

    internal sealed partial class _ICxHDAudioAudioINEvents_EventProvider
    {
        /// <summary>
        /// The teardown that Dispose runs, under the lock of add and remove: it unadvises every
        /// helper and releases the connection point as the last remove does, so a second call
        /// does nothing and a later add connects again.
        /// </summary>
        public void Finalize()
        {
            // Entered before the try so that the finally only exits a monitor this thread holds.
            System.Threading.Monitor.Enter(this);
            try
            {
                // Null while no handler is connected, whether none was added, the last was removed
                // or teardown already ran, which makes a repeated call do nothing.
                if (m_ConnectionPoint != null)
                {
                    // With the stub, an unknown cookie throws a COMException with
                    // CONNECT_E_NOCONNECTION, which leaves the loop with both fields unchanged and
                    // the lock released by the finally.
                    foreach (_ICxHDAudioAudioINEvents_SinkHelper eventSinkHelper in m_aEventSinkHelpers)
                        m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                    // Releases the runtime callable wrapper; the stub hands its point out as a
                    // System.__ComObject so that this call accepts it.
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    // Clearing both fields returns the provider to its unconnected state, so the
                    // next handler added looks the point up again.
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                // Runs even when an Unadvise throws, so later adds and removes are not blocked.
                System.Threading.Monitor.Exit(this);
            }
        }
    }

    internal sealed partial class _ICxHDAudioPeakValuesEvents_EventProvider
    {
        /// <summary>
        /// Same teardown as the AudioIN provider's, over the peak-values point and its helpers'
        /// cookies.
        /// </summary>
        public void Finalize()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    foreach (_ICxHDAudioPeakValuesEvents_SinkHelper eventSinkHelper in m_aEventSinkHelpers)
                        m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }

    internal sealed partial class _ICxHDAudioConfigEvents_EventProvider
    {
        /// <summary>
        /// Same teardown as the AudioIN provider's, over the config point.
        /// </summary>
        public void Finalize()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    foreach (_ICxHDAudioConfigEvents_SinkHelper eventSinkHelper in m_aEventSinkHelpers)
                        m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }

    internal sealed partial class _ICCxHDAudioChannelVolumeEvents_EventProvider
    {
        /// <summary>
        /// Same teardown as the AudioIN provider's, over the channel-volume point.
        /// </summary>
        public void Finalize()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    foreach (_ICCxHDAudioChannelVolumeEvents_SinkHelper eventSinkHelper in m_aEventSinkHelpers)
                        m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }

    internal sealed partial class _ICxHDAudioAuxEndPointsEvents_EventProvider
    {
        /// <summary>
        /// Same teardown as the AudioIN provider's, over the aux end-points point.
        /// </summary>
        public void Finalize()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    foreach (_ICxHDAudioAuxEndPointsEvents_SinkHelper eventSinkHelper in m_aEventSinkHelpers)
                        m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }

    internal sealed partial class _ICxHDAudioMicrophoneDeviceEvents_EventProvider
    {
        /// <summary>
        /// Same teardown as the AudioIN provider's, over the microphone point.
        /// </summary>
        public void Finalize()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    foreach (_ICxHDAudioMicrophoneDeviceEvents_SinkHelper eventSinkHelper in m_aEventSinkHelpers)
                        m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }

    internal sealed partial class _ICxHDAudioAudioOutEvents_EventProvider
    {
        /// <summary>
        /// Same teardown as the AudioIN provider's, over the audio-out point.
        /// </summary>
        public void Finalize()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    foreach (_ICxHDAudioAudioOutEvents_SinkHelper eventSinkHelper in m_aEventSinkHelpers)
                        m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }

    internal sealed partial class _ICxHDAudioHeadphoneDeviceEvents_EventProvider
    {
        /// <summary>
        /// Same teardown as the AudioIN provider's, over the headphone point.
        /// </summary>
        public void Finalize()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    foreach (_ICxHDAudioHeadphoneDeviceEvents_SinkHelper eventSinkHelper in m_aEventSinkHelpers)
                        m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }

    internal sealed partial class _ICxHDAudioAGCEvents_EventProvider
    {
        /// <summary>
        /// Same teardown as the AudioIN provider's, over the AGC point; with a stub lacking that
        /// point nothing was connected, so it returns at the null check.
        /// </summary>
        public void Finalize()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    foreach (_ICxHDAudioAGCEvents_SinkHelper eventSinkHelper in m_aEventSinkHelpers)
                        m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }

    internal sealed partial class _ICxHDAudioDirectorEvents_EventProvider
    {
        /// <summary>
        /// Same teardown as the AudioIN provider's, over the director point.
        /// </summary>
        public void Finalize()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    foreach (_ICxHDAudioDirectorEvents_SinkHelper eventSinkHelper in m_aEventSinkHelpers)
                        m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }

    internal sealed partial class _ICxHDAudioVolumeEvents_EventProvider
    {
        /// <summary>
        /// The teardown the tests exercise: afterwards the stub counts 0 sinks on the volume point
        /// and reports reach no handler, and a second Dispose finds the point null.
        /// </summary>
        public void Finalize()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    // Each handler added has its own helper and cookie, as two OnMutedEx handlers
                    // make two sinks in the tests, so every one is unadvised here.
                    foreach (_ICxHDAudioVolumeEvents_SinkHelper eventSinkHelper in m_aEventSinkHelpers)
                        m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    // Dropping the list together with the point lets a handler added after Dispose
                    // start a fresh connection, which the tests check with OnMuted.
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }
}
