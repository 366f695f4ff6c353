/*
 * Wraps one IMbnInterface device object. Its property getters record each outcome in LastError,
 * and it sends asynchronous scan and preferred-provider requests. It hands the same COM object,
 * cast to each per-feature interface, to child wrappers for signal, radio, PIN, registration,
 * connection context, SMS, service activation and vendor operations. The constructor registers
 * this object as the IMbnInterfaceEvents sink using the container stored by MbnApiManager, so that
 * manager must have set it first. SetInterface and every event callback go through
 * UpdateInterface, which resets the children on null and initializes them once when a device
 * appears; each callback then logs a state snapshot and raises MbnEvent.
 */
using System;
using System.Collections.Generic;
using Calvalin.SOLDAFEN.Debug;
using MbnApi;

using System.Runtime.InteropServices;
using System.Threading;

namespace Calvalin.SOLDAFEN.Win7Client.MbnApiWrapper
{
    class MbnInterface : IMbnInterfaceEvents, IDisposable
    {
        #region Private variables
        private IMbnInterface m_interface = null;
        private uint m_sinkNbr;
        private IConnectionPoint m_connectionPoint;
        private MbnSignal m_signal;
        private MbnRadio m_radio;
        private MbnPinManager m_pinManager;
        private MbnRegistration m_registration;
        private MbnConnectionContext m_conectionContext;
        private MbnSms m_sms;
        private MbnVendorSpecificOperation m_vendorSpecific;
        private MbnServiceActivation m_serviceActivation;
        /// <summary>
        /// True once InitObjects has handed the current device to the children. Only a null
        /// interface in UpdateInterface clears it, so a different non-null interface arriving later
        /// does not re-run the casts.
        /// </summary>
        private bool m_isObjectsInitialized = false;
        #endregion
        #region Public Properties
        public MbnSignal Signal 
        { 
            get
            {
                return m_signal;
            } 
        }
        public MbnRadio Radio
        {
            get
            {
                return m_radio;
            }
        }
        public MbnPinManager PinManager
        {
            get
            {
                return m_pinManager;
            }
        }
        public MbnRegistration Registration
        {
            get
            {
                return m_registration;
            }
        }
        public MbnConnectionContext ConnectionContext
        {
            get
            {
                return m_conectionContext;
            }
        }
        public MbnSms Sms
        {
            get
            {
                return m_sms;
            }
        }

        public MbnServiceActivation ServiceActivation
        {
            get
            {
                return m_serviceActivation;
            }
        }
        public MbnVendorSpecificOperation VendorSpecificOperation
        {
            get
            {
                return m_vendorSpecific;
            }
        }
        public bool HasDevice
        {
            get
            {
                return m_interface == null ? false : true;
            }
        }
        /// <summary>
        /// Written by the getters: int.MaxValue with no device, S_OK as an int after a successful
        /// COM call, or the COMException's ErrorCode. It reflects only the most recent getter that
        /// ran, so read it straight after the property of interest.
        /// </summary>
        public int LastError { get; set; }

        /// <summary>
        /// Timestamp output of the last successful GetVisibleProviders call; UInt32.MaxValue before
        /// any read or after a failed one.
        /// </summary>
        public uint VisibleProvidersAge { get; set; }
        
        
        public string InterfaceID 
        { get
            {
                // Sets LastError only in the no-device case; a successful read leaves whatever an
                // earlier getter stored.
                if ((m_interface == null))
                {
                    LastError = int.MaxValue;
                    return string.Empty;
                }
                else
                {
                    return m_interface.InterfaceID;
                }
           } 
        }
        
        public MBN_INTERFACE_CAPS InterfaceCapability
        {
            get
            {
                // A default-initialized struct is the result both with no device and on a COM
                // failure.
                MBN_INTERFACE_CAPS caps = new MBN_INTERFACE_CAPS();

                if (m_interface == null)
                {
                    LastError = int.MaxValue;
                    return caps;
                }

                try
                {
                    caps = m_interface.GetInterfaceCapability();
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (COMException e)
                {
                    LastError = e.ErrorCode;
                    return caps;
                }
                return caps;
            }
        }
        public string SubscriberID
        {
            get
            {
                // An empty string is both the no-device and the failure result, so only LastError
                // tells those apart from a device reporting an empty ID.
                String subscriber = string.Empty;
                if (m_interface == null)
                {
                    LastError = int.MaxValue;
                    return (subscriber);
                }
                else
                {
                    try
                    {
                        // Subscriber information is fetched anew for each property, so reading
                        // SubscriberID, SimIccID and TelephoneNumbers costs three COM calls.
                        subscriber = m_interface.GetSubscriberInformation().SubscriberID;
                        LastError = (int)MbnErrors.S_OK;
                    }
                    catch (COMException e)
                    {
                        LastError = e.ErrorCode;
                        return subscriber;
                    }
                    return subscriber;
                }
            }
        }
        public string SimIccID
        {
            get
            {
                String simIccID = string.Empty;

                if (m_interface == null)
                {
                    LastError = int.MaxValue;
                    return (simIccID);
                }
                else
                {
                    try
                    {
                        simIccID = m_interface.GetSubscriberInformation().SimIccID;
                        LastError = (int)MbnErrors.S_OK;
                    }
                    catch (COMException e)
                    {
                        LastError = e.ErrorCode;
                        return simIccID;
                    }
                    return simIccID;
                }
            }
        }
        public List<string> TelephoneNumbers
        {
            get
            {
                // Returned empty when there is no device or the COM call fails, so an empty list
                // alone does not mean the SIM has no numbers.
                List<String> nbr = new List<string>();

                if (m_interface == null)
                {
                    LastError = int.MaxValue;
                    return (nbr);
                }

                Array numbers = null;
                try
                {
                    numbers = m_interface.GetSubscriberInformation().TelephoneNumbers;
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (COMException e)
                {
                    LastError = e.ErrorCode;
                    return nbr;
                }
                
                // Copies the COM array's elements into a managed list; an empty array gives an
                // empty list.
                foreach (String x in numbers)
                {
                    nbr.Add(x);
                }
                return (nbr);
            }
        }
        public MBN_READY_STATE ReadyState
        {
            get
            {
                // FAILURE is the fallback returned both with no device and when GetReadyState
                // throws.
                MBN_READY_STATE state = MBN_READY_STATE.MBN_READY_STATE_FAILURE;

                if (m_interface == null)
                {
                    LastError = int.MaxValue;
                    return state;
                }

                try
                {
                    state = m_interface.GetReadyState();
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (COMException e)
                {
                    LastError = e.ErrorCode;
                }

                return state;
            }
        }

        public bool InEmergencyMode
        {
            get
            {
                bool emergency = false;

                if (m_interface == null)
                {
                    LastError = int.MaxValue;
                    return emergency;
                }

                try
                {
                    emergency = m_interface.InEmergencyMode();
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (COMException e)
                {
                    LastError = e.ErrorCode;
                }

                return emergency;
            }
        }
        public MBN_PROVIDER HomeProvider
        {
            get
            {
                // Default-initialized provider, so providerID is null or empty whenever the call
                // did not succeed.
                MBN_PROVIDER provider = new MBN_PROVIDER();

                if ( m_interface == null )
                {
                    LastError = int.MaxValue;
                    return provider;
                }

                try
                {
                    provider = m_interface.GetHomeProvider();
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (COMException e)
                {
                    LastError = e.ErrorCode;
                }

                return provider;
            }

        }

        public List<MBN_PROVIDER> PreferredProviders
        {
            get
            {
                List<MBN_PROVIDER> providers = new List<MBN_PROVIDER>();

                if (m_interface == null)
                {
                    LastError = int.MaxValue;
                    return providers;
                }

                Array tmp = null;
                try
                {
                    tmp = m_interface.GetPreferredProviders();
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (COMException e)
                {
                    LastError = e.ErrorCode;
                    return providers;
                }

                // Copies the returned array element by element into the managed list handed to the
                // caller.
                foreach (MBN_PROVIDER t in tmp)
                {
                    providers.Add(t);
                }
                return providers;
            }
        }

        public List<MBN_PROVIDER> VisibleProviders
        {
            get
            {
                List<MBN_PROVIDER> providers = new List<MBN_PROVIDER>();

                if (m_interface == null)
                {
                    LastError = int.MaxValue;
                    return providers;
                }

                Array tmpProviders = null;
                try
                {
                    uint timestamp = 0;
                    // The timestamp output is kept in VisibleProvidersAge, so callers can judge
                    // the list's age without a second call.
                    tmpProviders = m_interface.GetVisibleProviders(out timestamp);
                    VisibleProvidersAge = timestamp;
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (COMException e)
                {
                    LastError = e.ErrorCode;
                    // Marks the age as unknown again, matching the value the constructor sets.
                    VisibleProvidersAge = UInt32.MaxValue;
                    return providers;
                }


                foreach (MBN_PROVIDER x in tmpProviders)
                {
                    providers.Add(x);
                }
                return providers;
            }
        }

        #endregion


        internal event MbnEventHandler MbnEvent;

        private void OnMbnEvent(MbnEvents e)
        {
            if (MbnEvent != null)
                MbnEvent(e);
        }


       #region Public methods

        public MbnInterface()
        {
            Guid interfaceEventSinkGUID = typeof(IMbnInterfaceEvents).GUID; 

            // Requires MbnApiManager to have stored the interface manager's container already;
            // while that static is still null this line throws NullReferenceException.
            MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref interfaceEventSinkGUID, out m_connectionPoint);

            // The cookie in m_sinkNbr is what Dispose passes to Unadvise.
            m_connectionPoint.Advise(this, out m_sinkNbr);
 
            // The children start without a device; InitObjects attaches them once UpdateInterface
            // receives a non-null interface.
            m_signal = new MbnSignal();
            m_signal.MbnEvent += (MbnEvents e) => { OnMbnEvent(e); };
            m_registration = new MbnRegistration();
            m_registration.MbnEvent  += (MbnEvents e) => { OnMbnEvent(e); };

            m_radio = new MbnRadio();
            m_radio.MbnEvent += (MbnEvents e) => { OnMbnEvent(e); };
            m_pinManager = new MbnPinManager();
            m_pinManager.MbnEvent += (MbnEvents e) => { OnMbnEvent(e); };
            m_conectionContext = new MbnConnectionContext();
            m_conectionContext.MbnEvent += (MbnEvents e) => { OnMbnEvent(e); };
            m_sms = new MbnSms();                    
            m_serviceActivation = new MbnServiceActivation();
            m_serviceActivation.MbnEvent += (MbnEvents e) => { OnMbnEvent(e); };
            m_vendorSpecific = new MbnVendorSpecificOperation();
            m_vendorSpecific.MbnEvent += (MbnEvents e) => { OnMbnEvent(e); };

            VisibleProvidersAge = UInt32.MaxValue;

            SoldafenDbg.Logg(Severity.Info, Block.API, "MbnInterface.MbnInterface", "MbnInterface Created");
        }

        /// <summary>
        /// Does nothing without a device or once the children are set up. Each cast is a COM
        /// QueryInterface on the same object, and a COMException during one cast gives that child
        /// null without stopping the remaining casts.
        /// </summary>
        private void InitObjects()
        {
            if (m_interface != null)
            {
                if (!m_isObjectsInitialized)
                {
                    SoldafenDbg.Logg(Severity.Info, Block.API, "MbnInterface.InitObjects", "Init Interface Objects Started");

                    IMbnSignal iSignal = null;
                    try
                    {
                        iSignal = (IMbnSignal)m_interface;
                    }
                    catch (COMException)
                    {
                    }
                    m_signal.SetInterface(iSignal);

                    IMbnRadio iRadio = null;
                    try
                    {
                        iRadio = (IMbnRadio)m_interface;
                    }
                    catch (COMException)
                    {
                    }
                    m_radio.SetInterface(iRadio);

                    IMbnPinManager iPinManager = null;
                    try
                    {
                        iPinManager = (IMbnPinManager)m_interface;
                    }
                    catch (COMException)
                    {
                    }
                    m_pinManager.SetInterface(iPinManager);

                    IMbnRegistration iRegistration = null;
                    try
                    {
                        iRegistration = (IMbnRegistration)m_interface;
                    }
                    catch (COMException)
                    {
                    }
                    m_registration.SetInterface(iRegistration);

                    IMbnConnectionContext iContext = null;
                    try
                    {
                        iContext = (IMbnConnectionContext)m_interface;
                    }
                    catch (COMException)
                    {
                    }
                    // Context, SMS, activation and vendor wrappers take the object through
                    // UpdateInterface, while signal, radio, PIN and registration use SetInterface;
                    // the null-reset path below follows the same split.
                    m_conectionContext.UpdateInterface(iContext);
                    
                    IMbnSms iSms = null;
                    try
                    {
                        iSms = (IMbnSms)m_interface;
                    }
                    catch (COMException)
                    {
                    }
                    m_sms.UpdateInterface(iSms);

                    IMbnServiceActivation iServiceActivation = null;
                    try
                    {
                        iServiceActivation = (IMbnServiceActivation)m_interface;
                    }
                    catch (COMException)
                    {
                    }
                    m_serviceActivation.UpdateInterface(iServiceActivation);

                    IMbnVendorSpecificOperation iVendorSpecific = null;
                    try
                    {
                        iVendorSpecific = (IMbnVendorSpecificOperation)m_interface;
                    }
                    catch (COMException)
                    {
                    }
                    m_vendorSpecific.UpdateInterface(iVendorSpecific);

                    SoldafenDbg.Logg(Severity.Info, Block.API, "MbnInterface.InitObjects", "Init Interface Objects Done");

                    // Set even when some casts produced null, so those children stay unattached
                    // until a null interface clears the flag.
                    m_isObjectsInitialized = true;
                }
            }
        }
     
        /// <summary>
        /// Used by MbnApiManager at startup and on arrival and removal. After updating, it logs a
        /// full state snapshot, which itself issues several COM queries.
        /// </summary>
        public void SetInterface(IMbnInterface p_interface)
        {
            UpdateInterface(p_interface);
            LoggInterface("MbnInterface.SetInterface", "SetInterface");

        }
        private void UpdateInterface(IMbnInterface p_interface)
        {
            if(p_interface == null) //The Interface was removed, Reset all objects to uninitialized state
            {
                SoldafenDbg.Logg(Severity.Warning, Block.API, "MbnInterface.UpdateInterface", "The interface was removed, Reset all objects to uninitialized state");

                m_signal.SetInterface(null);
                m_radio.SetInterface(null);
                m_pinManager.SetInterface(null);
                m_registration.SetInterface(null);
                m_conectionContext.UpdateInterface(null);
                m_sms.UpdateInterface(null);
                m_serviceActivation.UpdateInterface(null);
                m_vendorSpecific.UpdateInterface(null);

                m_isObjectsInitialized = false;
            }
            // Example: a removal passes null, which resets the children, clears the flag and
            // stores null, so InitObjects does nothing. A later arrival stores the new object and
            // InitObjects casts it for every child.
            m_interface = p_interface;

            if (m_isObjectsInitialized == false)
            {
                InitObjects();
            }
        }

        /// <summary>
        /// Returns int.MaxValue without a device, 0 once the request is sent, or the COM error
        /// code. The final result arrives later through OnSetPreferredProvidersComplete.
        /// </summary>
        public int SetPreferedProviders(List<MBN_PROVIDER> providers)
        {
            if (m_interface == null)
            {
                return int.MaxValue;
            }
            uint reqID = 0;

            try
            {
                SoldafenDbg.Logg(Severity.Info, Block.API, "MbnInterface.SetPreferedProviders", "Send SetPreferedProviders");
                // The list is copied to an array for marshalling. The request ID is only logged
                // and never returned, so callers cannot match it to the requestID of the
                // completion callback.
                m_interface.SetPreferredProviders(providers.ToArray(), out reqID);
                SoldafenDbg.Logg(Severity.Info, Block.API, "MbnInterface.SetPreferedProviders", "Sent, ReqID: {0}", reqID);
            }
            catch (COMException e)
            {
                SoldafenDbg.Logg(Severity.Info, Block.API, "MbnInterface.SetPreferedProviders", "COMException: " + e.Message);
                SoldafenDbg.Logg(Severity.Info, Block.API, "MbnInterface.SetPreferedProviders", "Complete, Error: {0}", e.ErrorCode);
                return e.ErrorCode;
            }

            SoldafenDbg.Logg(Severity.Info, Block.API, "MbnInterface.SetPreferedProviders", "Complete, Error: {0}", MbnErrors.S_OK);
            return 0;
        }
        
        /// <summary>
        /// Same return convention as SetPreferedProviders: int.MaxValue without a device, 0 once
        /// the request is sent, or the COM error code; completion arrives later through
        /// OnScanNetworkComplete.
        /// </summary>
        public int ScanNetwork()
        {
            if (m_interface == null)
            {
                return int.MaxValue;
            }
            try
            {
                SoldafenDbg.Logg(Severity.Info, Block.API, "MbnInterface.ScanNetwork", "Send ScanNetwork");

                uint reqID = 0;
                m_interface.ScanNetwork(out reqID);

                SoldafenDbg.Logg(Severity.Info, Block.API, "MbnInterface.ScanNetwork", "Sent, ReqID: {0}", reqID);
            }
            catch (COMException e)
            {
                SoldafenDbg.Logg(Severity.Info, Block.API, "MbnInterface.ScanNetwork", "COMException: " + e.Message);
                SoldafenDbg.Logg(Severity.Info, Block.API, "MbnInterface.ScanNetwork", "Complete, Error: {0}", e.ErrorCode);
                return e.ErrorCode;
            }
            
            SoldafenDbg.Logg(Severity.Info, Block.API, "MbnInterface.ScanNetwork", "Complete, Error: {0}", MbnErrors.S_OK);
            return 0;
        }

        public void Dispose()
        {
            // Unadvising first stops further IMbnInterfaceEvents callbacks into this object before
            // the children are released.
            m_connectionPoint.Unadvise(m_sinkNbr);
            m_registration.Dispose();
            m_signal.Dispose();
            m_radio.Dispose();
            m_pinManager.Dispose();
            SoldafenDbg.Logg(Severity.Info, Block.API, "MbnInterface.Dispose", "MbnInterface Disposed");
        }

       #endregion

        #region IMbnInterfaceEvents Members

        public void OnEmergencyModeChange(IMbnInterface newInterface)
        {
            // Each callback passes the object supplied by COM to UpdateInterface, so m_interface
            // follows the event's interface before the snapshot is logged and subscribers are
            // notified.
            UpdateInterface(newInterface);
            LoggInterface("MbnInterface.OnEmergencyModeChange", "OnEmergencyModeChange");
            OnMbnEvent(MbnEvents.OnEmergencyModeChange);
        }

        public void OnHomeProviderAvailable(IMbnInterface newInterface)
        {
            UpdateInterface(newInterface);
            LoggInterface("MbnInterface.OnHomeProviderAvailable", "OnHomeProviderAvailable");
            OnMbnEvent(MbnEvents.OnHomeProviderAvailable);
        }

        public void OnInterfaceCapabilityAvailable(IMbnInterface newInterface)
        {
            UpdateInterface(newInterface);
            LoggInterface("MbnInterface.OnInterfaceCapabilityAvailable", "OnInterfaceCapabilityAvailable");
            OnMbnEvent(MbnEvents.OnInterfaceCapabilityAvailable);
        }

        public void OnPreferredProvidersChange(IMbnInterface newInterface)
        {
            UpdateInterface(newInterface);
            LoggInterface("MbnInterface.OnPreferredProvidersChange", "OnPreferredProvidersChange");
            OnMbnEvent(MbnEvents.OnPreferredProvidersChange);
        }

        public void OnReadyStateChange(IMbnInterface newInterface)
        {
            UpdateInterface(newInterface);
            LoggInterface("MbnInterface.OnReadyStateChange", "OnReadyStateChange");
            OnMbnEvent(MbnEvents.OnReadyStateChange);
        }

        public void OnScanNetworkComplete(IMbnInterface newInterface, uint requestID, int status)
        {
            UpdateInterface(newInterface);
            LoggInterface("MbnInterface.OnScanNetworkComplete", "OnScanNetworkComplete");
            // status is logged reinterpreted as MbnErrors via uint; neither requestID nor status
            // reaches MbnEvent subscribers, who receive only the event kind.
            SoldafenDbg.Logg(Severity.Info, Block.API, "MbnInterface.OnScanNetworkComplete", "OnScanNetworkComplete: ReqID: {0}, status: {1}", requestID, (MbnErrors)(uint)status);
            OnMbnEvent(MbnEvents.OnScanNetworkComplete);
        }

        public void OnSetPreferredProvidersComplete(IMbnInterface newInterface, uint requestID, int status)
        {
            UpdateInterface(newInterface);
            LoggInterface("MbnInterface.OnSetPreferredProvidersComplete", "OnSetPreferredProvidersComplete");
            SoldafenDbg.Logg(Severity.Info, Block.API, "MbnInterface.OnSetPreferredProvidersComplete", "OnSetPreferredProvidersComplete: ReqID: {0}, status: {1}", requestID, (MbnErrors)(uint)status);
            OnMbnEvent(MbnEvents.OnSetPreferredProvidersComplete);
        }

        /// <summary>
        /// Starts false and is never reset, so only the first OnSubscriberInformationChange in this
        /// object's lifetime pauses.
        /// </summary>
        private bool onSubscriberInformationChangeTimeout = false;
        
        public void OnSubscriberInformationChange(IMbnInterface newInterface)
        {
            UpdateInterface(newInterface);
            LoggInterface("MbnInterface.OnSubscriberInformationChange", "OnSubscriberInformationChange");

            if (onSubscriberInformationChangeTimeout == false)
	        {
                // Blocks the calling thread for 100 ms, once, before subscribers are notified of
                // the change.
                Thread.Sleep(100);
                onSubscriberInformationChangeTimeout = true;
		        SoldafenDbg.Logg(Severity.Info, Block.API, "MbnInterface.OnSubscriberInformationChange", "OnSubscriberInformationChangeTimeout");
	        }

            OnMbnEvent(MbnEvents.OnSubscriberInformationChange);

        }

        /// <summary>
        /// Evaluates the getters left to right, each making its own COM query and overwriting
        /// LastError. The LastError shown is therefore the one left by InEmergencyMode, and
        /// InterfaceCapability overwrites it again afterwards. TelephoneNumbers is queried twice
        /// when it has an entry. With no device every getter returns its default and LastError
        /// reads int.MaxValue.
        /// </summary>
        private void LoggInterface(string Function, string text)
        {
                SoldafenDbg.Logg(Severity.Info, Block.API, Function,
                    "{0}, ReadyState: {1},SimIccID: {2}, SubscriberID: {3}, TelephoneNumbers: {4}, VisibleProvidersAge: {5},HasDevice: {6}, HomeProvider: {7}, InEmergencyMode: {8}, LastError: {9}, model: {10}, ",
                     text,
                     ReadyState,
                     SimIccID,
                     SubscriberID,
                     TelephoneNumbers.Count > 0 ? TelephoneNumbers[0] : "",
                     VisibleProvidersAge,
                     HasDevice,
                     HomeProvider.providerID,
                     InEmergencyMode,
                     (MbnErrors)(uint)LastError,
                     InterfaceCapability.model);
        }

        #endregion
    }
}
