// Stand-in for the three coclasses of Windows' Mobile Broadband API as tlbimp imports them
// (MbnInterfaceManagerClass, MbnConnectionManagerClass, MbnConnectionProfileManagerClass) and
// for their COM connection points. Each manager object has its own connection points; the
// simulated modem calls every sink advised on any of them, as the OS does for every manager
// object a process has created.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace MbnApi
{
    /// <summary>One connection point: the sinks advised for one event interface.</summary>
    internal sealed class ConnectionPoint : IConnectionPoint
    {
        const int CONNECT_E_NOCONNECTION = unchecked((int)0x80040200);
        const int CONNECT_E_CANNOTCONNECT = unchecked((int)0x80040202);

        private static int s_lastCookie;
        private readonly Dictionary<uint, object> m_sinks = new Dictionary<uint, object>();

        internal ConnectionPoint(Type eventInterface)
        {
            EventInterface = eventInterface;
        }

        internal Type EventInterface { get; private set; }

        public void Advise(object pUnkSink, out uint pdwCookie)
        {
            if (pUnkSink == null || !EventInterface.IsInstanceOfType(pUnkSink))
                throw new COMException("The sink does not implement " + EventInterface.Name, CONNECT_E_CANNOTCONNECT);
            pdwCookie = (uint)System.Threading.Interlocked.Increment(ref s_lastCookie);
            lock (m_sinks) m_sinks.Add(pdwCookie, pUnkSink);
        }

        public void Unadvise(uint dwCookie)
        {
            lock (m_sinks)
            {
                if (!m_sinks.Remove(dwCookie))
                    throw new COMException("No sink is advised with cookie " + dwCookie, CONNECT_E_NOCONNECTION);
            }
        }

        internal object[] Sinks()
        {
            lock (m_sinks) return m_sinks.Values.ToArray();
        }
    }

    /// <summary>The connection points of one manager object, one per event interface it sources.</summary>
    public abstract class ConnectionPointContainerBase : IConnectionPointContainer
    {
        const int CONNECT_E_NOCONNECTION = unchecked((int)0x80040200);

        private readonly ConnectionPoint[] m_points;

        internal ConnectionPointContainerBase(params Type[] eventInterfaces)
        {
            m_points = eventInterfaces.Select(t => new ConnectionPoint(t)).ToArray();
            SimulatedModem.Instance.Attach(m_points);
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            Guid iid = riid;
            ppCP = m_points.FirstOrDefault(p => p.EventInterface.GUID == iid);
            if (ppCP == null)
                throw new COMException("No connection point for " + iid, CONNECT_E_NOCONNECTION);
        }
    }

    /// <summary>Hands out the device's interface (the device object also implements every part interface).</summary>
    public class MbnInterfaceManagerClass : ConnectionPointContainerBase, IMbnInterfaceManager
    {
        public MbnInterfaceManagerClass()
            : base(typeof(IMbnInterfaceManagerEvents), typeof(IMbnInterfaceEvents), typeof(IMbnSignalEvents),
                   typeof(IMbnRegistrationEvents), typeof(IMbnRadioEvents), typeof(IMbnPinManagerEvents),
                   typeof(IMbnPinEvents), typeof(IMbnConnectionContextEvents), typeof(IMbnSmsEvents),
                   typeof(IMbnServiceActivationEvents), typeof(IMbnVendorSpecificEvents))
        {
        }

        public Array GetInterfaces()
        {
            SimulatedModem modem = SimulatedModem.Instance;
            return modem.Present ? new object[] { modem } : new object[0];
        }
    }

    /// <summary>Hands out the device's one connection.</summary>
    public class MbnConnectionManagerClass : ConnectionPointContainerBase, IMbnConnectionManager
    {
        public MbnConnectionManagerClass()
            : base(typeof(IMbnConnectionManagerEvents), typeof(IMbnConnectionEvents))
        {
        }

        public Array GetConnections()
        {
            SimulatedModem modem = SimulatedModem.Instance;
            return modem.Present ? new object[] { modem.Connection } : new object[0];
        }
    }

    /// <summary>The connection profiles the modem keeps in memory.</summary>
    public class MbnConnectionProfileManagerClass : ConnectionPointContainerBase, IMbnConnectionProfileManager
    {
        public MbnConnectionProfileManagerClass()
            : base(typeof(IMbnConnectionProfileManagerEvents), typeof(IMbnConnectionProfileEvents))
        {
        }

        public Array GetConnectionProfiles(IMbnInterface mbnInterface)
        {
            return SimulatedModem.Instance.GetConnectionProfiles(mbnInterface);
        }

        public void CreateConnectionProfile(string xmlProfile)
        {
            SimulatedModem.Instance.CreateConnectionProfile(xmlProfile);
        }
    }
}
