/*
 * Bridges COM connection-point events from an audio object to .NET delegates. Each event provider
 * casts its source object to IConnectionPointContainer in the constructor and, only when Init
 * runs, looks up one connection point by a fixed interface ID. For the volume events, each handler
 * added gets a new sink helper, which is passed to Advise; the returned cookie is stored in the
 * sink and the sink is kept in a list. Removing a handler finds the first sink holding an equal
 * delegate, calls Unadvise with its cookie, and releases the connection point once the list is
 * empty. Sink helpers receive the COM callbacks and forward each one to its stored delegate when
 * that delegate is set, and all adds and removes run under a lock on the provider itself.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace CxHDAudioAPILib
{
    internal sealed partial class _ICxHDAudioAudioINEvents_EventProvider : _ICxHDAudioAudioINEvents_Event, IDisposable
    {
        /// <summary>
        /// The source object as a connection-point container; set by the constructor and read by
        /// Init to look up the connection point.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Sink helpers advised on m_ConnectionPoint; Init creates a new list, so this is null
        /// until Init has run.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Connection point found by Init; null before the first lookup, so code that needs it must
        /// check for null and call Init first.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Looks up this provider's connection point by interface ID and starts a new, empty helper
        /// list. It needs m_ConnectionPointContainer set by the constructor; an exception from
        /// FindConnectionPoint leaves both fields unchanged, because the assignments come after the
        /// call.
        /// </summary>
        private void Init()
        {
            IConnectionPoint connectionPointRet = null;

            // Guid built from its 16-byte form, which follows Guid's byte order; it must match an
            // event interface the source exposes, or the lookup fails.
            Guid IID_ICxHDAudioAudioINEvents = new Guid
                (
                    new byte[]
                    {
                        13, 252, 66, 116, 83, 248,
                        88, 79, 140, 240, 243, 134,
                        155, 233, 68, 112
                    }
                );

            // IConnectionPointContainer.FindConnectionPoint reports a failed HRESULT as an
            // exception, so when it returns normally connectionPointRet holds the connection
            // point.
            m_ConnectionPointContainer.FindConnectionPoint(ref IID_ICxHDAudioAudioINEvents, out connectionPointRet);

            m_ConnectionPoint = connectionPointRet;
            // A new list goes with each new connection point, so helpers advised on an earlier one
            // are not carried over.
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Only stores the source; no COM call happens until Init. The cast throws
        /// InvalidCastException when objSource does not implement IConnectionPointContainer, while
        /// a null objSource passes the cast and fails later, inside Init.
        /// </summary>
        public _ICxHDAudioAudioINEvents_EventProvider(Object objSource)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)objSource;
        }

        /// <summary>
        /// Calls Finalize directly, then GC.SuppressFinalize so the garbage collector does not run
        /// the finalizer again for this object.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Sink object handed to the COM source through Advise. ClassInterface None means no class
    /// interface is generated, so COM reaches it only through the event interface it implements,
    /// and FHidden hides it in type-library browsers.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _ICxHDAudioPeakValuesEvents_SinkHelper : _ICxHDAudioPeakValuesEvents
    {
        /// <summary>
        /// Cookie returned by Advise for this sink; public so the provider can store it and later
        /// pass it to Unadvise.
        /// </summary>
        public int m_dwCookie;

        internal _ICxHDAudioPeakValuesEvents_SinkHelper()
        {
            // Zero until the provider stores the cookie from Advise.
            m_dwCookie = 0;
        }
    }

    internal sealed partial class _ICxHDAudioPeakValuesEvents_EventProvider : _ICxHDAudioPeakValuesEvents_Event, IDisposable
    {
        /// <summary>
        /// Container cast from the constructor argument; it is the only way this provider reaches
        /// the connection point.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Advised sink helpers; created by Init.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Cached connection point; null until Init succeeds.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Resolves the peak-values connection point and resets the helper list; calling it again
        /// replaces both.
        /// </summary>
        private void Init()
        {
            IConnectionPoint connectionPointRet = null;

            // Interface ID for the peak-values event interface, given as 16 raw bytes.
            Guid IID_ICxHDAudioPeakValuesEvents = new Guid
                (
                    new byte[]
                    {
                        206, 126, 154, 41, 160, 244,
                        101, 64, 157, 54, 169, 40,
                        2, 181, 120, 246
                    }
                );

            m_ConnectionPointContainer.FindConnectionPoint(ref IID_ICxHDAudioPeakValuesEvents, out connectionPointRet);

            m_ConnectionPoint = connectionPointRet;
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Casting is the only work here; the connection point lookup waits for Init.
        /// </summary>
        public _ICxHDAudioPeakValuesEvents_EventProvider(Object objSource)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)objSource;
        }

        /// <summary>
        /// Runs Finalize, then suppresses the finalizer.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Config sink helper, holding only the Advise cookie under the same COM attributes as the
    /// other sinks.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _ICxHDAudioConfigEvents_SinkHelper : _ICxHDAudioConfigEvents
    {
        /// <summary>
        /// Public so the owning provider can write it after Advise returns.
        /// </summary>
        public int m_dwCookie;

        internal _ICxHDAudioConfigEvents_SinkHelper()
        {
            m_dwCookie = 0;
        }
    }

    internal sealed partial class _ICxHDAudioConfigEvents_EventProvider : _ICxHDAudioConfigEvents_Event, IDisposable
    {
        /// <summary>
        /// The config provider keeps the same three fields as the other providers: container,
        /// helper list and connection point.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Resolves the config interface's connection point and replaces the helper list.
        /// </summary>
        private void Init()
        {
            IConnectionPoint connectionPointRet = null;

            // Config event interface ID as 16 raw bytes.
            Guid IID_ICxHDAudioConfigEvents = new Guid
                (
                    new byte[]
                    {
                        57, 199, 159, 111, 31, 193,
                        62, 76, 167, 48, 98, 71,
                        37, 156, 249, 78
                    }
                );

            m_ConnectionPointContainer.FindConnectionPoint(ref IID_ICxHDAudioConfigEvents, out connectionPointRet);

            m_ConnectionPoint = connectionPointRet;
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// A cast only; it throws if the source is not a connection-point container.
        /// </summary>
        public _ICxHDAudioConfigEvents_EventProvider(Object objSource)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)objSource;
        }

        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Channel-volume sink; like the other cookie-only sinks, it carries just what is needed to
    /// unadvise it.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _ICCxHDAudioChannelVolumeEvents_SinkHelper : _ICCxHDAudioChannelVolumeEvents
    {
        public int m_dwCookie;

        internal _ICCxHDAudioChannelVolumeEvents_SinkHelper()
        {
            m_dwCookie = 0;
        }
    }

    internal sealed partial class _ICCxHDAudioChannelVolumeEvents_EventProvider : _ICCxHDAudioChannelVolumeEvents_Event, IDisposable
    {
        /// <summary>
        /// A null m_ConnectionPoint tells callers that Init has not run or its connection point was
        /// released.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;
        private void Init()
        {
            IConnectionPoint connectionPointRet = null;

            // Interface ID of the channel-volume events; a single wrong byte makes
            // FindConnectionPoint throw.
            Guid IID_ICCxHDAudioChannelVolumeEvents = new Guid
                (
                    new byte[]
                    {
                        196, 49, 194, 129, 246, 231,
                        29, 64, 172, 65, 162, 17,
                        202, 195, 194, 247
                    }
                );

            m_ConnectionPointContainer.FindConnectionPoint(ref IID_ICCxHDAudioChannelVolumeEvents, out connectionPointRet);

            m_ConnectionPoint = connectionPointRet;
            m_aEventSinkHelpers = new ArrayList();
        }

        public _ICCxHDAudioChannelVolumeEvents_EventProvider(Object objSource)
        {
            // Only a cast; a null objSource surfaces later, as an exception inside Init.
            m_ConnectionPointContainer = (IConnectionPointContainer)objSource;
        }

        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Aux-endpoints sink with only the cookie field.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _ICxHDAudioAuxEndPointsEvents_SinkHelper : _ICxHDAudioAuxEndPointsEvents
    {
        public int m_dwCookie;

        internal _ICxHDAudioAuxEndPointsEvents_SinkHelper()
        {
            m_dwCookie = 0;
        }
    }

    internal sealed partial class _ICxHDAudioAuxEndPointsEvents_EventProvider : _ICxHDAudioAuxEndPointsEvents_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Same lookup as the other providers, keyed by the aux-endpoints interface ID.
        /// </summary>
        private void Init()
        {
            IConnectionPoint connectionPointRet = null;

            Guid IID_ICxHDAudioAuxEndPointsEvents = new Guid
                (
                    new byte[]
                    {
                        121, 159, 44, 205, 11, 123,
                        249, 72, 175, 17, 34, 245,
                        0, 27, 109, 25
                    }
                );

            m_ConnectionPointContainer.FindConnectionPoint(ref IID_ICxHDAudioAuxEndPointsEvents, out connectionPointRet);

            m_ConnectionPoint = connectionPointRet;
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Defers all COM work to Init.
        /// </summary>
        public _ICxHDAudioAuxEndPointsEvents_EventProvider(Object objSource)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)objSource;
        }

        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Microphone-device sink; the cookie is its only state.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _ICxHDAudioMicrophoneDeviceEvents_SinkHelper : _ICxHDAudioMicrophoneDeviceEvents
    {
        public int m_dwCookie;

        internal _ICxHDAudioMicrophoneDeviceEvents_SinkHelper()
        {
            m_dwCookie = 0;
        }
    }

    internal sealed partial class _ICxHDAudioMicrophoneDeviceEvents_EventProvider : _ICxHDAudioMicrophoneDeviceEvents_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Finds the microphone-device connection point and starts an empty helper list.
        /// </summary>
        private void Init()
        {
            IConnectionPoint connectionPointRet = null;

            Guid IID_ICxHDAudioMicrophoneDeviceEvents = new Guid
                (
                    new byte[]
                    {
                        9, 73, 102, 249, 219, 129, 
                        76, 79, 154, 243, 166, 25, 
                        57, 17, 60, 114
                    }
                );

            m_ConnectionPointContainer.FindConnectionPoint(ref IID_ICxHDAudioMicrophoneDeviceEvents, out connectionPointRet);

            m_ConnectionPoint = connectionPointRet;
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Stores the container; the lookup happens in Init.
        /// </summary>
        public _ICxHDAudioMicrophoneDeviceEvents_EventProvider(Object objSource)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)objSource;
        }

        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Audio-out sink, cookie only.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _ICxHDAudioAudioOutEvents_SinkHelper : _ICxHDAudioAudioOutEvents
    {
        public int m_dwCookie;

        internal _ICxHDAudioAudioOutEvents_SinkHelper()
        {
            m_dwCookie = 0;
        }
    }

    internal sealed partial class _ICxHDAudioAudioOutEvents_EventProvider : _ICxHDAudioAudioOutEvents_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Resolves the audio-out connection point; the helper list is recreated alongside it.
        /// </summary>
        private void Init()
        {
            IConnectionPoint connectionPointRet = null;

            Guid IID_ICxHDAudioAudioOutEvents = new Guid
                (
                    new byte[]
                    {
                        93, 83, 19, 11, 207, 149, 
                        167, 65, 177, 127, 4, 148, 
                        97, 155, 0, 105
                    }
                );

            m_ConnectionPointContainer.FindConnectionPoint(ref IID_ICxHDAudioAudioOutEvents, out connectionPointRet);

            m_ConnectionPoint = connectionPointRet;
            m_aEventSinkHelpers = new ArrayList();
        }

        public _ICxHDAudioAudioOutEvents_EventProvider(Object objSource)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)objSource;
        }

        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Headphone-device sink, cookie only.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _ICxHDAudioHeadphoneDeviceEvents_SinkHelper : _ICxHDAudioHeadphoneDeviceEvents
    {
        public int m_dwCookie;

        internal _ICxHDAudioHeadphoneDeviceEvents_SinkHelper()
        {
            m_dwCookie = 0;
        }
    }

    internal sealed partial class _ICxHDAudioHeadphoneDeviceEvents_EventProvider : _ICxHDAudioHeadphoneDeviceEvents_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Looks up the headphone-device connection point by its interface ID.
        /// </summary>
        private void Init()
        {
            IConnectionPoint connectionPointRet = null;

            Guid IID_ICxHDAudioHeadphoneDeviceEvents = new Guid
                (
                    new byte[]
                    {
                        170, 184, 28, 184, 63, 77,
                        231, 69, 133, 214, 165, 119, 
                        164, 86, 139, 209
                    }
                );

            m_ConnectionPointContainer.FindConnectionPoint(ref IID_ICxHDAudioHeadphoneDeviceEvents, out connectionPointRet);

            m_ConnectionPoint = connectionPointRet;
            m_aEventSinkHelpers = new ArrayList();
        }

        public _ICxHDAudioHeadphoneDeviceEvents_EventProvider(Object objSource)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)objSource;
        }

        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// AGC sink, cookie only.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _ICxHDAudioAGCEvents_SinkHelper : _ICxHDAudioAGCEvents
    {
        public int m_dwCookie;

        internal _ICxHDAudioAGCEvents_SinkHelper()
        {
            m_dwCookie = 0;
        }
    }

    internal sealed partial class _ICxHDAudioAGCEvents_EventProvider : _ICxHDAudioAGCEvents_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Looks up the AGC connection point and creates a new helper list.
        /// </summary>
        private void Init()
        {
            IConnectionPoint connectionPointRet = null;

            Guid IID_ICxHDAudioAGCEvents = new Guid
                (
                    new byte[]
                    {
                        151, 238, 117, 190, 112, 56, 
                        68, 77, 185, 194, 178, 196, 
                        114, 219, 30, 207
                    }
                );

            m_ConnectionPointContainer.FindConnectionPoint(ref IID_ICxHDAudioAGCEvents, out connectionPointRet);

            m_ConnectionPoint = connectionPointRet;
            m_aEventSinkHelpers = new ArrayList();
        }

        public _ICxHDAudioAGCEvents_EventProvider(Object objSource)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)objSource;
        }

        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Director sink, cookie only.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _ICxHDAudioDirectorEvents_SinkHelper : _ICxHDAudioDirectorEvents
    {
        public int m_dwCookie;

        internal _ICxHDAudioDirectorEvents_SinkHelper()
        {
            m_dwCookie = 0;
        }
    }

    internal sealed partial class _ICxHDAudioDirectorEvents_EventProvider : _ICxHDAudioDirectorEvents_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Looks up the director connection point; each call replaces the cached connection point
        /// and list.
        /// </summary>
        private void Init()
        {
            IConnectionPoint connectionPointRet = null;

            Guid IID_ICxHDAudioDirectorEvents = new Guid
                (
                    new byte[]
                    {
                        203, 179, 248, 192, 104, 71, 
                        21, 74, 152, 253, 64, 179, 8, 
                        173, 166, 205
                    }
                );

            m_ConnectionPointContainer.FindConnectionPoint(ref IID_ICxHDAudioDirectorEvents, out connectionPointRet);

            m_ConnectionPoint = connectionPointRet;
            m_aEventSinkHelpers = new ArrayList();
        }

        public _ICxHDAudioDirectorEvents_EventProvider(Object objSource)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)objSource;
        }

        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Sink for the volume interface: COM invokes its four methods, and each one forwards to the
    /// delegate field of the matching name. The provider creates one sink per handler added and
    /// fills in a single delegate, so on any one sink the other three callbacks find null and
    /// return without doing anything.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _ICxHDAudioVolumeEvents_SinkHelper : _ICxHDAudioVolumeEvents
    {
        /// <summary>
        /// Set by the OnVolumeChanged add accessor; its remove accessor compares against this field
        /// to find the sink.
        /// </summary>
        public _ICxHDAudioVolumeEvents_OnVolumeChangedEventHandler m_OnVolumeChangedDelegate;
        public _ICxHDAudioVolumeEvents_OnMutedEventHandler m_OnMutedDelegate;
        public _ICxHDAudioVolumeEvents_OnVolumeChangedExEventHandler m_OnVolumeChangedExDelegate;
        public _ICxHDAudioVolumeEvents_OnMutedExEventHandler m_OnMutedExDelegate;
        /// <summary>
        /// Advise cookie, kept so a remove accessor can call Unadvise for exactly this sink.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Passes both arguments through unchanged; when no handler is stored, the call is dropped.
        /// </summary>
        public void OnVolumeChanged(double fNewVolumeDB, string bstrTrigger)
        {
            if (m_OnVolumeChangedDelegate != null)
                m_OnVolumeChangedDelegate(fNewVolumeDB, bstrTrigger);
        }
        /// <summary>
        /// Forwards the muted state as received, with no range check.
        /// </summary>
        public void OnMuted(int nMutedState, string bstrTrigger)
        {
            if (m_OnMutedDelegate != null)
                m_OnMutedDelegate(nMutedState, bstrTrigger);
        }
        /// <summary>
        /// Forwards the volume value alone; a sink created for OnVolumeChanged ignores this call
        /// because this delegate stays null.
        /// </summary>
        public void OnVolumeChangedEx(double fNewVolumeDB)
        {
            if (m_OnVolumeChangedExDelegate != null)
                m_OnVolumeChangedExDelegate(fNewVolumeDB);
        }
        /// <summary>
        /// Forwards only the muted state, and drops the call when no OnMutedEx handler was stored.
        /// </summary>
        public void OnMutedEx(int nMutedState)
        {
            if (m_OnMutedExDelegate != null)
                m_OnMutedExDelegate(nMutedState);
        }

        /// <summary>
        /// Starts with cookie zero and no delegates; the provider sets the cookie and exactly one
        /// delegate after Advise returns.
        /// </summary>
        internal _ICxHDAudioVolumeEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnVolumeChangedDelegate = null;
            m_OnMutedDelegate = null;
            m_OnVolumeChangedExDelegate = null;
            m_OnMutedExDelegate = null;
        }
    }

    internal sealed partial class _ICxHDAudioVolumeEvents_EventProvider : _ICxHDAudioVolumeEvents_Event, IDisposable
    {
        /// <summary>
        /// One container, one list and one connection point serve all four volume events, so sinks
        /// for different events share one list.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// The add accessors call this whenever m_ConnectionPoint is null, which covers the first
        /// add and any add after the last handler was removed.
        /// </summary>
        private void Init()
        {
            IConnectionPoint connectionPointRet = null;

            Guid IID_ICxHDAudioVolumeEvents = new Guid
                (
                    new byte[]
                    {
                        217, 106, 37, 74, 65, 152, 
                        48, 74, 168, 216, 46, 1, 149, 
                        199, 243, 83
                    }
                );

            m_ConnectionPointContainer.FindConnectionPoint(ref IID_ICxHDAudioVolumeEvents, out connectionPointRet);

            m_ConnectionPoint = connectionPointRet;
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// new hides the interface event of the same name; the accessors below link each .NET
        /// handler to a COM sink of its own.
        /// </summary>
        public new event _ICxHDAudioVolumeEvents_OnVolumeChangedEventHandler OnVolumeChanged
        {
            // Adding a handler locks, finds the connection point if needed, advises a new sink,
            // then records it. Adding the same delegate twice advises two sinks, so it is called
            // twice per event.
            add
            {
                // Locks on the provider itself, serializing every add and remove across all four
                // events, since they share m_ConnectionPoint and the list.
                System.Threading.Monitor.Enter(this);
                try 
                {
                    // The constructor makes no COM calls, so the first handler added triggers the
                    // lookup.
                    if (m_ConnectionPoint == null)
                        Init();
                    _ICxHDAudioVolumeEvents_SinkHelper eventSinkHelper = new _ICxHDAudioVolumeEvents_SinkHelper();
                    int dwCookie;
                    // Advise runs before the delegate is stored, so a callback arriving in between
                    // finds a null delegate and is dropped. If Advise throws, the sink is never
                    // added to the list.
                    m_ConnectionPoint.Advise(eventSinkHelper, out dwCookie);
                    eventSinkHelper.m_dwCookie = dwCookie;
                    eventSinkHelper.m_OnVolumeChangedDelegate = value;
                    // Recording the sink is what lets remove find its cookie later.
                    m_aEventSinkHelpers.Add(eventSinkHelper);
                }
                finally
                {
                    // Releases the lock even when Init or Advise throws.
                    System.Threading.Monitor.Exit(this);
                }
            }
            // Removal undoes one add: it walks the shared list in order, finds the first sink
            // whose OnVolumeChanged delegate equals value, unadvises it and stops. A handler that
            // was never added, or a null value, matches nothing and changes nothing.
            remove
            {
                System.Threading.Monitor.Enter(this);
                try 
                {
                    // Null before any add and after the last sink has been removed; a remove then
                    // does nothing.
                    if (m_aEventSinkHelpers != null)
                    {
                        // nCount is read once, and the loop breaks right after RemoveAt, so the
                        // shifted indexes are never visited.
                        int nCount = m_aEventSinkHelpers.Count, i = 0;
                        if (0 < nCount)
                        {
                            do 
                            {
                                _ICxHDAudioVolumeEvents_SinkHelper eventSinkHelper = (_ICxHDAudioVolumeEvents_SinkHelper)m_aEventSinkHelpers[i];
                                // Sinks for the other three events hold null here and are skipped.
                                // Delegate equality compares target and method, so a new delegate
                                // for the same method on the same object also matches.
                                if (eventSinkHelper.m_OnVolumeChangedDelegate != null && eventSinkHelper.m_OnVolumeChangedDelegate.Equals(value))
                                {
                                    // The sink leaves the list first and is then detached from the
                                    // COM source with its stored cookie.
                                    m_aEventSinkHelpers.RemoveAt(i);
                                    m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                    // nCount is the size before RemoveAt, so nCount <= 1 means the
                                    // list is now empty. Example: with one OnVolumeChanged sink
                                    // and one OnMuted sink, nCount is 2 and removing either keeps
                                    // the connection point; removing the other then sees nCount of
                                    // 1 and releases it.
                                    if (nCount <= 1)
                                    {
                                        // Releases the runtime's reference to the connection point
                                        // and clears both fields, so the next add runs Init again
                                        // and gets a new connection point and list.
                                        Marshal.ReleaseComObject(m_ConnectionPoint);
                                        m_ConnectionPoint = null;
                                        m_aEventSinkHelpers = null;
                                    }
                                    break;
                                }
                            }
                            while (++i < nCount);
                        }
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Follows the same pattern, storing the handler in m_OnMutedDelegate on a sink of its own.
        /// </summary>
        public new event _ICxHDAudioVolumeEvents_OnMutedEventHandler OnMuted
        {
            add
            {
                System.Threading.Monitor.Enter(this);
                try 
                {
                    if (m_ConnectionPoint == null)
                        Init();
                    _ICxHDAudioVolumeEvents_SinkHelper eventSinkHelper = new _ICxHDAudioVolumeEvents_SinkHelper();
                    int dwCookie;
                    // Every handler gets its own Advise call and cookie, even when the same
                    // delegate was added before.
                    m_ConnectionPoint.Advise(eventSinkHelper, out dwCookie);
                    eventSinkHelper.m_dwCookie = dwCookie;
                    eventSinkHelper.m_OnMutedDelegate = value;
                    m_aEventSinkHelpers.Add(eventSinkHelper);
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
            remove
            {
                System.Threading.Monitor.Enter(this);
                try 
                {
                    if (m_aEventSinkHelpers != null)
                    {
                        int nCount = m_aEventSinkHelpers.Count, i = 0;
                        if (0 < nCount)
                        {
                            do 
                            {
                                _ICxHDAudioVolumeEvents_SinkHelper eventSinkHelper = (_ICxHDAudioVolumeEvents_SinkHelper)m_aEventSinkHelpers[i];
                                // Only sinks created by OnMuted's add hold this field, so handlers
                                // of the other events are never removed here.
                                if (eventSinkHelper.m_OnMutedDelegate != null && eventSinkHelper.m_OnMutedDelegate.Equals(value))
                                {
                                    m_aEventSinkHelpers.RemoveAt(i);
                                    m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                    // The count includes sinks of all four events, so the
                                    // connection point stays alive while any volume handler
                                    // remains.
                                    if (nCount <= 1)
                                    {
                                        Marshal.ReleaseComObject(m_ConnectionPoint);
                                        m_ConnectionPoint = null;
                                        m_aEventSinkHelpers = null;
                                    }
                                    break;
                                }
                            }
                            while (++i < nCount);
                        }
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Uses the same add and remove logic, with m_OnVolumeChangedExDelegate as the stored
        /// handler.
        /// </summary>
        public new event _ICxHDAudioVolumeEvents_OnVolumeChangedExEventHandler OnVolumeChangedEx
        {
            add
            {
                System.Threading.Monitor.Enter(this);
                try 
                {
                    if (m_ConnectionPoint == null)
                        Init();
                    _ICxHDAudioVolumeEvents_SinkHelper eventSinkHelper = new _ICxHDAudioVolumeEvents_SinkHelper();
                    int dwCookie;
                    // An Ex handler gets an Advise and cookie separate from any OnVolumeChanged
                    // sink, even if both handlers target the same object.
                    m_ConnectionPoint.Advise(eventSinkHelper, out dwCookie);
                    eventSinkHelper.m_dwCookie = dwCookie;
                    eventSinkHelper.m_OnVolumeChangedExDelegate = value;
                    m_aEventSinkHelpers.Add(eventSinkHelper);
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
            remove
            {
                System.Threading.Monitor.Enter(this);
                try 
                {
                    if (m_aEventSinkHelpers != null)
                    {
                        int nCount = m_aEventSinkHelpers.Count, i = 0;
                        if (0 < nCount)
                        {
                            do 
                            {
                                _ICxHDAudioVolumeEvents_SinkHelper eventSinkHelper = (_ICxHDAudioVolumeEvents_SinkHelper)m_aEventSinkHelpers[i];
                                // Matches only sinks created by this event's add accessor.
                                if (eventSinkHelper.m_OnVolumeChangedExDelegate != null && eventSinkHelper.m_OnVolumeChangedExDelegate.Equals(value))
                                {
                                    m_aEventSinkHelpers.RemoveAt(i);
                                    m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                    if (nCount <= 1)
                                    {
                                        Marshal.ReleaseComObject(m_ConnectionPoint);
                                        m_ConnectionPoint = null;
                                        m_aEventSinkHelpers = null;
                                    }
                                    break;
                                }
                            }
                            while (++i < nCount);
                        }
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Same logic as the other three volume events; only the delegate field differs.
        /// </summary>
        public new event _ICxHDAudioVolumeEvents_OnMutedExEventHandler OnMutedEx
        {
            add
            {
                System.Threading.Monitor.Enter(this);
                try 
                {
                    if (m_ConnectionPoint == null)
                        Init();
                    _ICxHDAudioVolumeEvents_SinkHelper eventSinkHelper = new _ICxHDAudioVolumeEvents_SinkHelper();
                    int dwCookie;
                    m_ConnectionPoint.Advise(eventSinkHelper, out dwCookie);
                    eventSinkHelper.m_dwCookie = dwCookie;
                    eventSinkHelper.m_OnMutedExDelegate = value;
                    m_aEventSinkHelpers.Add(eventSinkHelper);
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
            remove
            {
                System.Threading.Monitor.Enter(this);
                try 
                {
                    if (m_aEventSinkHelpers != null)
                    {
                        int nCount = m_aEventSinkHelpers.Count, i = 0;
                        if (0 < nCount)
                        {
                            do 
                            {
                                _ICxHDAudioVolumeEvents_SinkHelper eventSinkHelper = (_ICxHDAudioVolumeEvents_SinkHelper)m_aEventSinkHelpers[i];
                                // The first equal OnMutedEx delegate is removed; a duplicate added
                                // earlier stays until a further remove.
                                if (eventSinkHelper.m_OnMutedExDelegate != null && eventSinkHelper.m_OnMutedExDelegate.Equals(value))
                                {
                                    m_aEventSinkHelpers.RemoveAt(i);
                                    m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                    if (nCount <= 1)
                                    {
                                        Marshal.ReleaseComObject(m_ConnectionPoint);
                                        m_ConnectionPoint = null;
                                        m_aEventSinkHelpers = null;
                                    }
                                    break;
                                }
                            }
                            while (++i < nCount);
                        }
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Like the other providers, leaves Init until the first handler is added.
        /// </summary>
        public _ICxHDAudioVolumeEvents_EventProvider(Object objSource)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)objSource;
        }

        /// <summary>
        /// Runs Finalize, then suppresses the finalizer.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Karaoke sink, cookie only; its attributes are listed in another order, which does not change
    /// their meaning.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _ICxHDAudioKaraokeEvents_SinkHelper : _ICxHDAudioKaraokeEvents
    {
        /// <summary>
        /// Written by the owning provider after Advise.
        /// </summary>
        public int m_dwCookie;

        internal _ICxHDAudioKaraokeEvents_SinkHelper()
        {
            // Zero until a cookie is assigned.
            m_dwCookie = 0;
        }
    }
}
