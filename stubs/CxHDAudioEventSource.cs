// Stand-in for the audio driver's COM object that sources the CxHDAudioAPILib events. The driver
// and Windows COM are not on these machines; this offers the same connection points in-process
// and raises the volume events as the driver would.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace CxHDAudioAPILib.Stubs
{
    public sealed class CxHDAudioEventSource : IConnectionPointContainer
    {
        internal const int CONNECT_E_NOCONNECTION = unchecked((int)0x80040200);

        private readonly Dictionary<Guid, ConnectionPoint> m_points = new Dictionary<Guid, ConnectionPoint>();

        /// <summary>
        /// Offers one connection point for each source interface given, e.g.
        /// typeof(_ICxHDAudioVolumeEvents).
        /// </summary>
        public CxHDAudioEventSource(params Type[] sourceInterfaces)
        {
            foreach (Type sourceInterface in sourceInterfaces)
                m_points[sourceInterface.GUID] = new ConnectionPoint();
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            ConnectionPoint point;
            if (!m_points.TryGetValue(riid, out point))
                throw new COMException("No connection point for " + riid, CONNECT_E_NOCONNECTION);
            // Handed out as a COM object, as the driver's point would be, so that the library's
            // Marshal.ReleaseComObject accepts it; its calls still reach the managed point.
            IntPtr pUnk = Marshal.GetIUnknownForObject(point);
            try
            {
                ppCP = (IConnectionPoint)Marshal.GetTypedObjectForIUnknown(pUnk, Type.GetType("System.__ComObject"));
            }
            finally
            {
                Marshal.Release(pUnk);
            }
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotImplementedException();
        }

        /// <summary>How many sinks are connected to the point of the given source interface.</summary>
        public int ConnectedSinks(Type sourceInterface)
        {
            return m_points[sourceInterface.GUID].m_sinks.Count;
        }

        /// <summary>Reports a volume change to every sink on the volume point.</summary>
        public void ReportVolume(double fNewVolumeDB, string bstrTrigger)
        {
            foreach (_ICxHDAudioVolumeEvents sink in VolumeSinks())
            {
                sink.OnVolumeChanged(fNewVolumeDB, bstrTrigger);
                sink.OnVolumeChangedEx(fNewVolumeDB);
            }
        }

        /// <summary>Reports a mute state to every sink on the volume point.</summary>
        public void ReportMute(int nMutedState, string bstrTrigger)
        {
            foreach (_ICxHDAudioVolumeEvents sink in VolumeSinks())
            {
                sink.OnMuted(nMutedState, bstrTrigger);
                sink.OnMutedEx(nMutedState);
            }
        }

        private IEnumerable<object> VolumeSinks()
        {
            return m_points[typeof(_ICxHDAudioVolumeEvents).GUID].m_sinks.Values;
        }

        private sealed class ConnectionPoint : IConnectionPoint
        {
            internal readonly Dictionary<int, object> m_sinks = new Dictionary<int, object>();
            private int m_nLastCookie;

            public void Advise(object pUnkSink, out int pdwCookie)
            {
                pdwCookie = ++m_nLastCookie;
                m_sinks.Add(pdwCookie, pUnkSink);
            }

            public void Unadvise(int dwCookie)
            {
                if (!m_sinks.Remove(dwCookie))
                    throw new COMException("No connection for cookie " + dwCookie, CONNECT_E_NOCONNECTION);
            }

            public void GetConnectionInterface(out Guid pIID)
            {
                throw new NotImplementedException();
            }

            public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
            {
                throw new NotImplementedException();
            }

            public void EnumConnections(out IEnumConnections ppEnum)
            {
                throw new NotImplementedException();
            }
        }
    }
}
