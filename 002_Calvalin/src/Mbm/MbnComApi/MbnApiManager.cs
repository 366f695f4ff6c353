/*
 * Creates the Mobile Broadband interface manager and connection manager COM objects and subscribes
 * itself to both for arrival and removal notifications. It then wraps the first existing interface
 * and connection in MbnInterface and MbnConnection objects. MbnConnection and MbnConnectionContext
 * look up their own event connection points through the static container properties, so this
 * constructor must run before either is built. Arrival callbacks swap the new COM object into the
 * existing wrapper and removal callbacks clear it, so the Interface and Connection references
 * never change after construction. Events from either wrapper, and from the manager's own
 * callbacks, all go out through the single MbnEvent.
 */
using System;
using System.Linq;
using MbnApi;
using System.Runtime.InteropServices;
using Calvalin.Mbm.Debug;
using Calvalin.Mbm.Profile;
using MbmFramework;
using Calvalin.Mbm;
using Calvalin.Mbm.Perf;

namespace Calvalin.Mbm.MbnComApi
{
    internal class MbnApiManager : IDisposable, IMbnInterfaceManagerEvents, IMbnConnectionManagerEvents
    {
        IMbnInterfaceManager m_interfaceManager;
        IMbnConnectionManager m_connectionManager;

        uint m_interfaceSinkNbr;
        uint m_connectionSinkNbr;

        IConnectionPoint m_interfaceConnectionPoint;
        IConnectionPoint m_connectionConnectionPoint;

        private MbnInterface m_interface;
        private MbnConnection m_connection;

        /// <summary>
        /// Static so other wrapper classes can reach the containers without a manager reference;
        /// constructing a second manager replaces both, along with Instance.
        /// </summary>
        private static IConnectionPointContainer m_interfaceConnectionPoints;
        private static IConnectionPointContainer m_connectionConnectionPoints;

        private static MbnApiManager mInstance;

        public static MbnApiManager Instance
        {
            get { return mInstance; }
        }

        public static IConnectionPointContainer InterfaceConnectionPoints
        {
            get { return m_interfaceConnectionPoints; }
        }

        public static IConnectionPointContainer ConnectionConnectionPoints
        {
            get { return m_connectionConnectionPoints; }
        }

        public MbnInterface Interface
        {
            get { return m_interface; }
        }

        public MbnConnection Connection
        {
            get { return m_connection; }
        }

        public ConnectionProfiles ConnectionProfiles { get; set; }

        internal event MbnEventHandler MbnEvent;
        private void OnMbnEvent(MbnEvents e)
        {
            if (null != MbnEvent)
            {
                MbnEvent(e);
            }
        }

        public MbnApiManager()
        {

            m_interfaceManager = new MbnInterfaceManagerClass();
            //Setup callback
            m_interfaceConnectionPoints = (IConnectionPointContainer)m_interfaceManager;

            Guid iMbnInterfaceManagerEventGuid = typeof(IMbnInterfaceManagerEvents).GUID;
            MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref iMbnInterfaceManagerEventGuid, out m_interfaceConnectionPoint);
            // Advise registers this object as the event sink; the returned cookie is kept so
            // Dispose can pass it to Unadvise.
            m_interfaceConnectionPoint.Advise(this, out m_interfaceSinkNbr);

            m_connectionManager = new MbnConnectionManagerClass();
            // Must be assigned before the MbnConnection below is constructed, because its
            // constructor reads this container to subscribe to connection events.
            m_connectionConnectionPoints = (IConnectionPointContainer)m_connectionManager;

            Guid iMbnConnectionManagerEventGuid = typeof(IMbnConnectionManagerEvents).GUID;
            MbnApiManager.ConnectionConnectionPoints.FindConnectionPoint(ref iMbnConnectionManagerEventGuid, out m_connectionConnectionPoint);
            m_connectionConnectionPoint.Advise(this, out m_connectionSinkNbr);

            m_interface = new MbnInterface();
            m_interface.MbnEvent += (e) => OnMbnEvent(e);
            try
            {
                // Only the first reported interface is wrapped; with none, or if enumeration
                // throws a COMException, the wrapper stays empty until OnInterfaceArrival supplies
                // one.
                Array array = m_interfaceManager.GetInterfaces();
                if (array.Length > 0)
                {
                    m_interface.SetInterface(array.Cast<IMbnInterface>().First());
                }
            }
            catch (COMException ex)
            {
            }

            m_connection = new MbnConnection();
            m_connection.MbnEvent += (e) => OnMbnEvent(e);
            try
            {
                // Same rule for connections: the first one found is wrapped, otherwise
                // OnConnectionArrival fills it in later.
                Array array = m_connectionManager.GetConnections();
                if (array.Length > 0)
                {
                    m_connection.SetInterface(array.Cast<IMbnConnection>().First());
                }
            }
            catch (COMException ex)
            {
            }
            ConnectionProfiles = new ConnectionProfiles();

            MbmFramework.Debug.Log(Severity.Debug, "MbnApiWrapper Created");

            // Published last, so Instance stays null while the wrappers above are still being set
            // up.
            mInstance = this;
        }

        #region IMbnInterfaceManagerEvents Members

        public void OnInterfaceArrival(IMbnInterface newInterface)
        {
            MbmFramework.Debug.Log(Severity.Debug, "A new Interface has arrived");
            // The object inside the existing wrapper is replaced rather than a new wrapper
            // created, so the lambda subscribed in the constructor keeps forwarding its events.
            m_interface.SetInterface(newInterface);

            OnMbnEvent(MbnEvents.OnInterfaceArrival);
        }

        public void OnInterfaceRemoval(IMbnInterface oldInterface)
        {
            MbmFramework.Debug.Log(Severity.Debug, "A Interface has been removed");
            // The removed object is not compared with the wrapped one; any removal clears the
            // wrapper.
            m_interface.SetInterface(null);

            OnMbnEvent(MbnEvents.OnInterfaceRemoval);
        }

        #endregion

        #region MbnConnectionManagerEvents Members


        public void OnConnectionArrival(IMbnConnection newConnection)
        {

            MbmFramework.Debug.Log(Severity.Debug, "A new Connection has arrived");
            m_connection.SetInterface(newConnection);

            OnMbnEvent(MbnEvents.OnConnectionArrival);
        }

        public void OnConnectionRemoval(IMbnConnection oldConnection)
        {
            MbmFramework.Debug.Log(Severity.Debug, "A new Connection has been removed");
            m_connection.SetInterface(null);

            OnMbnEvent(MbnEvents.OnConnectionRemoval);
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // MbnConnection.Dispose unadvises its own connection sink; the manager's two
            // subscriptions are then released with the cookies saved in the constructor.
            m_interface.Dispose();
            m_connection.Dispose();

            m_interfaceConnectionPoint.Unadvise(m_interfaceSinkNbr);
            m_connectionConnectionPoint.Unadvise(m_connectionSinkNbr);

            MbmFramework.Debug.Log(Severity.Debug, "MbnApiWrapper Disposed");
        }

        #endregion
    }

}
