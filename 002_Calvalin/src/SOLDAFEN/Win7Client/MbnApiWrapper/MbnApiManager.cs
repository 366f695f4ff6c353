/*
 * Wraps the Windows Mobile Broadband COM API. The constructor creates the interface and connection
 * managers and registers this object as their event sink through COM connection points. It then
 * builds one MbnInterface and one MbnConnection wrapper, attaching each to the first device or
 * connection already present. Arrival and removal callbacks from the managers re-point those two
 * wrappers and raise MbnEvent, which also relays the events the wrappers raise. The interface
 * manager's connection-point container is kept in a static field because MbnInterface reads it in
 * its own constructor, so it must be set before that wrapper is built.
 */
using System;
using Calvalin.SOLDAFEN.Debug;
using MbnApi;
using Calvalin.SOLDAFEN.Win7Client;
using System.Linq;
using System.Runtime.InteropServices;

namespace Calvalin.SOLDAFEN.Win7Client.MbnApiWrapper
{
    class MbnApiManager : IMbnInterfaceManagerEvents, IMbnConnectionManagerEvents, IDisposable
    {
        #region Private Variables
        IMbnInterfaceManager m_interfaceManager;
        IMbnConnectionManager m_connectionManager;
        uint m_interfaceSinkNbr;
        uint m_connectionSinkNbr;
        IConnectionPoint m_interfaceConnectionPoint;
        IConnectionPoint m_connectionConnectionPoint;
        MbnInterface m_interface;
        MbnConnection m_connection;
        /// <summary>
        /// Static and overwritten by every construction, so the properties expose the containers of
        /// the last manager built.
        /// </summary>
        static IConnectionPointContainer m_interfaceConnectionPoints;
        static IConnectionPointContainer m_connectionConnectionPoints;

        /// <summary>
        /// Assigned only as the last step of the constructor, so Instance reads null until a
        /// manager has finished building.
        /// </summary>
        static MbnApiManager mInstance;
        #endregion
        #region Public Peroperties
        

        public static MbnApiManager Instance
        {
            get
            {
                return mInstance;
            }
        }
        public static IConnectionPointContainer InterfaceConnectionPoints
        {
            get
            {
                return m_interfaceConnectionPoints;
            }
        }
        public static IConnectionPointContainer ConnectionConnectionPoints
        {
            get
            {
                return m_connectionConnectionPoints;
            }
        }

        public MbnInterface Interface
        {
            get
            {
                return m_interface;
            }
        }
        public MbnConnection Connection
        {
            get
            {
                return m_connection;
            }
        }
        public ConnectionProfiles ConnectionProfiles 
        {
            get;
            set;
        }
        #endregion

        internal event MbnEventHandler MbnEvent;

        /// <summary>
        /// Raises MbnEvent only when a handler is attached, so raising with no subscribers is a
        /// no-op.
        /// </summary>
        private void OnMbnEvent(MbnEvents e)
        {
            if (MbnEvent != null)
                MbnEvent(e);
        }


        public MbnApiManager()
        {
            m_interfaceManager = new MbnInterfaceManagerClass();
            // The cast goes through COM QueryInterface. It is stored before MbnInterface is
            // created below because that constructor reads InterfaceConnectionPoints.
            m_interfaceConnectionPoints = (IConnectionPointContainer)m_interfaceManager;

            Guid interfaceEventSinkGUID = typeof(IMbnInterfaceManagerEvents).GUID;           

            InterfaceConnectionPoints.FindConnectionPoint(ref interfaceEventSinkGUID, out m_interfaceConnectionPoint);

            // Registers this object as the IMbnInterfaceManagerEvents sink; the cookie returned in
            // m_interfaceSinkNbr is what Dispose hands back to Unadvise.
            m_interfaceConnectionPoint.Advise(this, out m_interfaceSinkNbr);

            m_connectionManager = new MbnConnectionManagerClass();
            m_connectionConnectionPoints = (IConnectionPointContainer)m_connectionManager;

            Guid connectionEventSinkGUID = typeof(IMbnConnectionManagerEvents).GUID;

            ConnectionConnectionPoints.FindConnectionPoint(ref connectionEventSinkGUID, out m_connectionConnectionPoint);

            m_connectionConnectionPoint.Advise(this, out m_connectionSinkNbr);

            m_interface = new MbnInterface();
            // Relays the wrapper's events so subscribers of this manager also see interface-level
            // changes such as ready state or scan completion.
            m_interface.MbnEvent += (MbnEvents e) => { OnMbnEvent(e); };
            try
            {
                // Only the first returned interface is used. An empty array, or a COMException
                // that is swallowed here, leaves the wrapper without a device until
                // OnInterfaceArrival supplies one.
                Array interfaceObjects = m_interfaceManager.GetInterfaces();              
                if (interfaceObjects.Length > 0)
                    m_interface.SetInterface(interfaceObjects.Cast<IMbnInterface>().First());                
            }
            catch (COMException) { }

            m_connection = new MbnConnection();
            m_connection.MbnEvent += (MbnEvents e) => { OnMbnEvent(e); };
            try
            {
                // Same rule as for interfaces: the first existing connection is attached, and an
                // empty result or COMException leaves the connection wrapper unattached.
                Array connectionObjects = m_connectionManager.GetConnections();                
                if (connectionObjects.Length > 0)
                    m_connection.SetInterface(connectionObjects.Cast<IMbnConnection>().First());
            }
            catch (COMException) { }

            this.ConnectionProfiles = new ConnectionProfiles();
            SoldafenDbg.Logg(Severity.Info, Block.API, "MbnApiWrapper.MbnApiWrapper", "MbnApiWrapper Created");
            mInstance = this;
        }

        #region IMbnInterfaceManagerEvents Members

        public void OnInterfaceArrival(IMbnInterface newInterface)
        {
            SoldafenDbg.Logg(Severity.Info, Block.API, "MbnApiWrapper.OnInterfaceArrival", "A new Interface has arrived");
            m_interface.SetInterface(newInterface);
            OnMbnEvent(MbnEvents.OnInterfaceArrival);
        }

        public void OnInterfaceRemoval(IMbnInterface oldInterface)
        {
            SoldafenDbg.Logg(Severity.Info, Block.API, "MbnApiWrapper.OnInterfaceRemoval", "A Interface has been removed");
            // Clears the wrapper whatever interface oldInterface names; passing null makes
            // MbnInterface reset its child wrappers.
            m_interface.SetInterface(null);
            OnMbnEvent(MbnEvents.OnInterfaceRemoval);
        }

        #endregion
        #region IMbnConnectionManagerEvents Members

        public void OnConnectionArrival(IMbnConnection newConnection)
        {
            SoldafenDbg.Logg(Severity.Info, Block.API, "MbnApiWrapper.OnConnectionArrival","A new Connection has arrived");
            m_connection.SetInterface(newConnection);
            OnMbnEvent(MbnEvents.OnConnectionArrival);
        }

        public void OnConnectionRemoval(IMbnConnection oldConnection)
        {
            SoldafenDbg.Logg(Severity.Info, Block.API, "MbnApiWrapper.OnConnectionRemoval","A new Connection has been removed");
            // Passing null detaches the connection wrapper whichever connection was removed.
            m_connection.SetInterface(null);
            OnMbnEvent(MbnEvents.OnConnectionRemoval);
        }

        #endregion

        public void Dispose()
        {
            // Releases both wrappers first, then unregisters both sinks with the cookies saved by
            // Advise in the constructor.
            m_interface.Dispose();
            m_connection.Dispose();
            m_interfaceConnectionPoint.Unadvise(m_interfaceSinkNbr);
            m_connectionConnectionPoint.Unadvise(m_connectionSinkNbr);
            SoldafenDbg.Logg(Severity.Info, Block.API, "MbnApiWrapper.Dispose","MbnApiWrapper Disposed");
        }
    }
}
