using System;
using System.Collections.Generic;
using System.Linq;
using MbnApi;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Reflection;
using Calvalin.Mbm.Debug;
using MbmFramework;

namespace Calvalin.Mbm.MbnComApi
{
    /// <summary>
    /// Represent the Mbn Interface
    /// </summary>
    /// <seealso cref="MbnApi.IMbnInterfaceEvents"/>
    /// <seealso cref="MbnApi.IMbnInterface"/>
    internal class MbnInterface : IDisposable, MbnApi.IMbnInterfaceEvents
    {
        /// <summary>
        /// The actual interface provided by Microsoft MBN API
        /// </summary>
        private MbnApi.IMbnInterface m_interface;
        /// <summary>
        /// sink identifier (cookie); this value is used by the IConnectionPoint::Unadvise member function to terminate the advisory connection
        /// </summary>
        private uint m_sinkNbr;
        /// <summary>
        /// IConnectionPoint this connection point manages
        /// </summary>
        private IConnectionPoint m_connectionPoint;
        /// <summary>
        /// State holder for MbnSignal
        /// </summary>
        private MbnSignal m_signal;
        /// <summary>
        /// State holder for the MbnRadio
        /// </summary>
        private MbnRadio m_radio;
        /// <summary>
        /// State holder for the MbnPinManager
        /// </summary>
        private MbnPinManager m_pinManager;
        /// <summary>
        /// State holder for the MbnRegistration
        /// </summary>
        private MbnRegistration m_registration;
        /// <summary>
        /// State holder for the MbnConectionContext
        /// </summary>
        private MbnConnectionContext m_conectionContext;
        /// <summary>
        /// State holder for the MbnSms
        /// </summary>
        private MbnSms m_sms;
        /// <summary>
        /// State holder for the MbnVendorSpecificOperation 
        /// </summary>
        private MbnVendorSpecificOperation m_vendorSpecific;
        /// <summary>
        /// State holder for the MbnServiceActivation 
        /// </summary>
        private MbnServiceActivation m_serviceActivation;
        /// <summary>
        /// It is not possible to get all the object without a valid interface (got to com exeption)
        /// Using this Flag to keep track if any of the objects holders is yet to catch an interface
        /// </summary>
        private bool m_isObjectsInitialized;
        /// <summary>
        /// Returns the MbnSignal instance
        /// </summary>
        public MbnSignal Signal
        {
            get
            {
                return m_signal;
            }
        }
        /// <summary>
        /// Returns the MbnRadio instance
        /// </summary>
        public MbnRadio Radio
        {
            get
            {
                return m_radio;
            }
        }
        /// <summary>
        /// Returns the MbnPinManager instance
        /// </summary>
        public MbnPinManager PinManager
        {
            get
            {
                return m_pinManager;
            }
        }
        /// <summary>
        /// Returns the MbnRegistration instance
        /// </summary>
        public MbnRegistration Registration
        {
            get
            {
                return m_registration;
            }
        }
        /// <summary>
        /// Returns the MbnConnectionContext instance
        /// </summary>
        public MbnConnectionContext ConnectionContext
        {
            get
            {
                return m_conectionContext;
            }
        }
        /// <summary>
        /// Returns the MbnSms instance
        /// </summary>
        public MbnSms Sms
        {
            get
            {
                return m_sms;
            }
        }
        /// <summary>
        /// Returns the MbnServiceActivation instance
        /// </summary>
        public MbnServiceActivation ServiceActivation
        {
            get
            {
                return m_serviceActivation;
            }
        }
        /// <summary>
        /// Returns the MbnVendorSpecificOperation instance
        /// </summary>
        public MbnVendorSpecificOperation VendorSpecificOperation
        {
            get
            {
                return m_vendorSpecific;
            }
        }
        /// <summary>
        /// Returns true if an interface is set
        /// </summary>
        public bool HasDevice
        {
            get
            {
                return m_interface != null;
            }
        }
        /// <summary>
        /// Returns the last known error
        /// </summary>
        public int LastError
        {
            get;
            set;
        }
        /// <summary>
        /// Returns or sets the visible provider age in milliseconds
        /// </summary>
        public uint VisibleProvidersAge
        {
            get;
            set;
        }
        /// <summary>
        /// Returns the interface ID, Each MBN device or phone interface used on a mobile broadband GSM network
        /// or a mobile broadband CDMA network must have a unique interface identifier
        /// </summary>
        public string InterfaceID
        {
            get
            {
                if (m_interface == null)
                {
                    // int.MaxValue is used as the "no interface" marker in LastError by every
                    // getter. It is distinct from the HRESULTs that a COMException carries.
                    LastError = int.MaxValue;
                    return string.Empty;
                }
                return m_interface.InterfaceID;
            }
        }

        /// <summary>
        /// The MBN Interface capability
        /// </summary>
        public MbnApi.MBN_INTERFACE_CAPS InterfaceCapability
        {
            get
            {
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
        /// <summary>
        /// Get the digits of the MSIN (Mobile Subscriber Identification Number). The digits of the MSIN are applicable to the subscriber
        /// identified by this interface. The MSIN is a number that uniquely identifies a mobile network subscriber within a home mobile network.
        /// </summary>
        public string SubscriberID
        {
            get
            {
                string id = String.Empty;
                if (m_interface == null)
                {
                    LastError = int.MaxValue;
                    return id;
                }
                try
                {
                    id = m_interface.GetSubscriberInformation().SubscriberID;
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (COMException e)
                {
                    LastError = e.ErrorCode;
                    return id;
                }
                return id;
            }

        }
        /// <summary>
        /// Gets the value of Integrated Circuit Card Identification (ICCID) derived from the Subscriber Identity Module (SIM) applicable to the subscriber identified by interface.
        /// </summary>
        public string SimIccID
        {
            get
            {
                string id = String.Empty;
                if (m_interface == null)
                {
                    LastError = int.MaxValue;
                    return id;
                }
                try
                {
                    id = m_interface.GetSubscriberInformation().SimIccID;
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (COMException e)
                {
                    LastError = e.ErrorCode;
                    return id;
                }
                return id;
            }
        }
        /// <summary>
        /// Gets the phone number associate with the subscriber identified by interface.
        /// </summary>
        public List<string> TelephoneNumbers
        {
            get
            {
                List<string> list = new List<string>();
                if (m_interface == null)
                {
                    LastError = int.MaxValue;
                    return list;
                }
                Array nArray = null;
                try
                {
                    nArray = m_interface.GetSubscriberInformation().TelephoneNumbers;
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (COMException e)
                {
                    LastError = e.ErrorCode;
                    return list;
                }

                // A successful call is assumed to return a non-null array of strings. Each number
                // is copied into a new list, so callers cannot change the COM array.
                foreach (string number in nArray)
                {
                    list.Add(number);
                }
                return list;
            }

        }
        /// <summary>
        /// Gets ready state of the device
        /// </summary>
        public MbnApi.MBN_READY_STATE ReadyState
        {
            get
            {
                // FAILURE is the default when there is no interface or the call throws. Because of
                // this, callers cannot tell a real failure state from an unreachable device
                // without checking LastError.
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
        /// <summary>
        /// Determine if the SIM is currently in emergency mode, an emergency mode sim qualifies the holder to uses "placed limited service"
        /// </summary>
        public bool InEmergencyMode
        {
            get
            {
                // When there is no interface or the call fails, false is returned, so "not in
                // emergency mode" is also what an unreachable device reports.
                bool answer = false;
                if (m_interface == null)
                {
                    LastError = int.MaxValue;
                    return answer;
                }
                try
                {
                    answer = m_interface.InEmergencyMode();
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (COMException e)
                {
                    LastError = e.ErrorCode;

                }
                return answer;
            }
        }
        /// <summary>
        /// Gets the  subscribers home provider
        /// </summary>
        public MbnApi.MBN_PROVIDER HomeProvider
        {
            get
            {
                // On failure an empty MBN_PROVIDER is returned, and its string fields such as
                // providerID are null.
                MBN_PROVIDER homeProvider = new MBN_PROVIDER();
                if (m_interface == null)
                {
                    LastError = int.MaxValue;
                    return homeProvider;
                }
                try
                {
                    homeProvider = m_interface.GetHomeProvider();
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (COMException e)
                {
                    LastError = e.ErrorCode;

                }
                return homeProvider;
            }
        }
        /// <summary>
        /// Gets the subscriber preferred providers
        /// </summary>
        public List<MbnApi.MBN_PROVIDER> PreferredProviders
        {
            get
            {
                Array nArray = null;
                List<MbnApi.MBN_PROVIDER> providers = new List<MBN_PROVIDER>();
                if (m_interface == null)
                {
                    LastError = int.MaxValue;
                    return providers;
                }
                try
                {
                    nArray = m_interface.GetPreferredProviders();
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (COMException e)
                {
                    LastError = e.ErrorCode;
                    return providers;
                }
                foreach (MBN_PROVIDER provider in nArray)
                {
                    providers.Add(provider);
                }
                return providers;
            }

        }
        /// <summary>
        /// Gets the visible providers, some providers may not have been confirmed by the user yet
        /// </summary>
        public List<MbnApi.MBN_PROVIDER> VisibleProviders
        {
            get
            {
                Array nArray = null;
                List<MbnApi.MBN_PROVIDER> providers = new List<MBN_PROVIDER>();
                if (m_interface == null)
                {
                    LastError = int.MaxValue;
                    return providers;
                }
                try
                {
                    uint pAge = 0;
                    nArray = m_interface.GetVisibleProviders(out pAge);
                    // The age is taken from the same call as the list, so the two always describe
                    // the same scan result.
                    VisibleProvidersAge = pAge;
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (COMException e)
                {
                    LastError = e.ErrorCode;
                    // On failure the age is reset to unknown, so a stale age never sits alongside
                    // an empty list.
                    VisibleProvidersAge = uint.MaxValue;
                    return providers;
                }
                foreach (MBN_PROVIDER provider in nArray)
                {
                    providers.Add(provider);
                }
                return providers;
            }

        }
        #region Initialization
        /// <summary>
        /// Registers this object as the sink for interface events before the part wrappers exist.
        /// An event arriving before the constructor finishes would reach UpdateInterface while
        /// those wrappers are still null. The cookie kept in m_sinkNbr is the only handle Dispose
        /// has for Unadvise.
        /// </summary>
        public MbnInterface()
        {
            Guid id = typeof(IMbnInterfaceEvents).GUID;
            MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref id, out m_connectionPoint);
            m_connectionPoint.Advise(this, out m_sinkNbr);
            m_signal = new MbnSignal();
            // Each part's events are re-raised through OnMbnEvent, so a subscriber to this object
            // sees events from the signal, registration, radio, PIN, connection, activation and
            // vendor parts as well as its own.
            m_signal.MbnEvent += (e) =>
            {
                OnMbnEvent(e);
            };
            m_registration = new MbnRegistration();
            m_registration.MbnEvent += (e) =>
            {
                OnMbnEvent(e);
            };
            m_radio = new MbnRadio();
            m_radio.MbnEvent += (e) =>
            {
                OnMbnEvent(e);
            };
            m_pinManager = new MbnPinManager();
            m_pinManager.MbnEvent += (e) =>
            {
                OnMbnEvent(e);
            };
            m_conectionContext = new MbnConnectionContext();
            m_conectionContext.MbnEvent += (e) =>
            {
                OnMbnEvent(e);
            };
            // MbnSms is created here but no handler is attached to it, so SMS events are not
            // forwarded through MbnEvent.
            m_sms = new MbnSms();
            m_serviceActivation = new MbnServiceActivation();
            m_serviceActivation.MbnEvent += (e) =>
            {
                OnMbnEvent(e);
            };
            m_vendorSpecific = new MbnVendorSpecificOperation();
            m_vendorSpecific.MbnEvent += (e) =>
            {
                OnMbnEvent(e);
            };
            // uint.MaxValue marks the age as unknown until a VisibleProviders read succeeds. A
            // failed read sets the same value again.
            VisibleProvidersAge = uint.MaxValue;
            MbmFramework.Debug.Log(Severity.CALLSTACK, "MbnInterface Created");
        }
        /// <summary>
        /// Sets up the different objects with the current interface (if a valid interface is yet to be set the different objects that exists remains unconfigured
        /// </summary>
        private void InitObjects()
        {
            // Every part is bound in one pass, and only once per interface lifetime. The flag is
            // cleared only when UpdateInterface receives null. A new non-null interface that
            // replaces an old one therefore leaves the parts bound to the earlier COM object.
            if (m_interface != null)
            {
                if (!m_isObjectsInitialized)
                {
                    MbmFramework.Debug.Log(Severity.CALLSTACK, "Init Interface Objects Started");

                    IMbnSignal signal = null;
                    // Casting a COM object to another MBN interface queries it for that interface.
                    // Only COMException is caught here. When the cast fails without that
                    // exception, the part stays with a null interface rather than aborting the
                    // other parts.
                    try
                    {
                        signal = (IMbnSignal)m_interface;
                    }
                    catch (COMException e)
                    {
                        //Just beeing fault tolerant       
                    }
                    m_signal.SetInterface(signal);
                    IMbnRadio radio = null;
                    try
                    {
                        radio = (IMbnRadio)m_interface;
                    }
                    catch (COMException e)
                    {
                        //Just beeing fault tolerant   
                    }
                    m_radio.SetInterface(radio);
                    MbnApi.IMbnPinManager pinManager = null;
                    try
                    {
                        pinManager = (MbnApi.IMbnPinManager)m_interface;
                    }
                    catch (COMException e)
                    {
                        //Just beeing fault tolerant   
                    }
                    m_pinManager.SetInterface(pinManager);
                    MbnApi.IMbnRegistration registration = null;
                    try
                    {
                        registration = (MbnApi.IMbnRegistration)m_interface;
                    }
                    catch (COMException e)
                    {
                        //Just beeing fault tolerant   
                    }
                    m_registration.SetInterface(registration);
                    MbnApi.IMbnConnectionContext connectionContext = null;
                    try
                    {
                        connectionContext = (MbnApi.IMbnConnectionContext)m_interface;
                    }
                    catch (COMException e)
                    {
                        //Just beeing fault tolerant   
                    }
                    m_conectionContext.UpdateInterface(connectionContext);
                    MbnApi.IMbnSms sms = null;
                    try
                    {
                        sms = (MbnApi.IMbnSms)m_interface;
                    }
                    catch (COMException e)
                    {
                        //Just beeing fault tolerant   
                    }
                    m_sms.UpdateInterface(sms);


                    MbnApi.IMbnServiceActivation activation = null;
                    try
                    {

                        activation = (MbnApi.IMbnServiceActivation)m_interface;
                    }
                    catch (COMException e)
                    {
                        //Just beeing fault tolerant   
                    }
                    m_serviceActivation.UpdateInterface(activation);
                    MbnApi.IMbnVendorSpecificOperation vendorSpecific = null;
                    try
                    {

                        vendorSpecific = (MbnApi.IMbnVendorSpecificOperation)m_interface;
                    }
                    catch (COMException e)
                    {
                        //Just beeing fault tolerant   
                    }
                    m_vendorSpecific.UpdateInterface(vendorSpecific);
                    MbmFramework.Debug.Log(Severity.CALLSTACK, "Init Interface Objects Done");
                    // The flag is set even when some casts produced null. The parts that lack an
                    // interface are not retried until a null interface resets the flag.
                    m_isObjectsInitialized = true;
                }
            }
        }
        /// <summary>
        /// Force the interface to be updated, that is used when the event handler receives the new interface and the event handler calls setInterface
        /// </summary>
        /// <param name="p_interface">The new interface as retrieved by the call back by windows</param>
        public void SetInterface(MbnApi.IMbnInterface p_interface)
        {
            // The interface is stored before it is logged. LoggInterface reads every property, so
            // each one then reflects the new device.
            UpdateInterface(p_interface);
            LoggInterface("SetInterface");
        }
        /// <summary>
        /// Updates the interface and if this already has been done (the flag is set) the object with updated interface will be updated
        /// with the new device
        /// </summary>
        /// <param name="p_interface">The new interface</param>
        private void UpdateInterface(MbnApi.IMbnInterface p_interface)
        {
            // A null interface means the device was removed. Every part is detached and the flag
            // is cleared, so the next non-null interface rebinds them all through InitObjects.
            if (p_interface == null)
            {
                MbmFramework.Debug.Log(Severity.ERROR, "The interface was removed, Reset all objects to uninitialized state");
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
            // The interface must be assigned before InitObjects runs, because InitObjects does
            // nothing while m_interface is null.
            m_interface = p_interface;
            if (!m_isObjectsInitialized)
            {
                InitObjects();
            }
        }
#endregion
        #region User initiated Commands
       
        /// <summary>
        /// Sets a list of preferred visible providers preferably from an earlier call to <see cref="VisibleProviders"/>
        /// <remarks>This member function is asynchronous</remarks>
        /// </summary>
        /// <param name="providers">A list of preferred providers</param>
        /// <returns>The function returns an HRESULT value that indicates whether the method returns without blocking.
        /// A return value of S_OK indicates the method returns without blocking, the MbnInterfaceEvents_SetPreferredProvidersComplete
        /// event will be sent to the client application when the operation completes;
        /// for all other values, see the MbnErrors Enum.</returns>
        public int SetPreferedProviders(List<MbnApi.MBN_PROVIDER> providers)
        {
            // Like the property getters, int.MaxValue is returned when there is no interface.
            if (m_interface == null)
            {
                return int.MaxValue;
            }
            uint requesID = 0;
            try
            {
                MbmFramework.Debug.Log(Severity.CALLSTACK, "Send SetPreferedProviders");
                // The request ID is only logged. The completion event carries its own request ID,
                // and that is also only logged, so this call and its completion are never matched
                // up.
                m_interface.SetPreferredProviders(providers.ToArray(), out requesID);
                MbmFramework.Debug.Log(Severity.CALLSTACK, "Sent, ReqID: {0}", requesID);
            }
            catch (COMException e)
            {
                MbmFramework.Debug.Log(Severity.CALLSTACK, "COMException: " + e.Message);
                MbmFramework.Debug.Log(Severity.CALLSTACK, "Complete, Error: {0}", e.ErrorCode);
                // The HRESULT is returned directly rather than stored in LastError, so LastError
                // keeps whatever value the previous property read left there.
                return e.ErrorCode;
            }
            MbmFramework.Debug.Log(Severity.CALLSTACK, "Complete, Error: {0}", MbnErrors.S_OK);
            return (int)MbnErrors.S_OK;
        }
        /// <summary>
        /// Initiates a scan to discover visible providers
        /// <remarks>This member function is asynchronous</remarks>
        /// </summary>
        /// <returns>The function returns an HRESULT value that indicates whether the method returns without blocking.
        /// A return value of S_OK indicates the method returns without blocking, the MbnInterfaceEvents_ScanNetworkComplete
        /// event will be sent to the client application when the operation completes;
        /// for all other values, see the MbnErrors Enum.</returns>
        public int ScanNetwork()
        {
            if (m_interface == null)
            {
                return int.MaxValue;
            }
            try
            {
                MbmFramework.Debug.Log(Severity.CALLSTACK, "Send ScanNetwork");
                uint RequestId = 0;
                // S_OK here only means the scan was queued. The visible providers must be read
                // again after OnScanNetworkComplete, and that read also refreshes
                // VisibleProvidersAge.
                m_interface.ScanNetwork(out RequestId);
                MbmFramework.Debug.Log(Severity.CALLSTACK, "Sent, ReqID: {0}", RequestId);
            }
            catch (COMException e)
            {
                MbmFramework.Debug.Log(Severity.CALLSTACK, "COMException: " + e.Message);
                MbmFramework.Debug.Log(Severity.CALLSTACK, "Complete, Error: {0}", e.ErrorCode);
                return e.ErrorCode;
            }
            MbmFramework.Debug.Log(Severity.CALLSTACK, "Complete, Error: {0}", MbnErrors.S_OK);
            return (int)MbnErrors.S_OK;
        }
        #endregion



        #region Dispose method and IDispose support

        public void Dispose()
        {
            // Unadvise comes first so that no interface event reaches this object while its parts
            // are being disposed. Only four of the parts are disposed here. The connection, SMS,
            // activation and vendor wrappers are left as they are.
            m_connectionPoint.Unadvise(m_sinkNbr);
            m_registration.Dispose();
            m_signal.Dispose();
            m_radio.Dispose();
            m_pinManager.Dispose();
            MbmFramework.Debug.Log(Severity.CALLSTACK, "MbnInterface Disposed");
        }
        #endregion


        #region Event Handlers

        private MbnEventHandler m_mbnEvent;

        internal event MbnEventHandler MbnEvent
        {
            
            // Synchronized locks on this instance, so add and remove cannot interleave from
            // different threads.
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                m_mbnEvent += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                m_mbnEvent -= value;
            }
        }

        private void OnMbnEvent(MbnEvents e)
        {
            // The delegate is copied first, so a concurrent unsubscribe cannot turn it null
            // between the check and the call.
            MbnEventHandler handler = m_mbnEvent;
            if (handler != null)
            {
                handler(e);
            }
        }
        /// <summary>
        /// The Emergency Mode for a particular data class has changed
        /// </summary>
        public void OnEmergencyModeChange(MbnApi.IMbnInterface newInterface)
        {
            // Every event handler follows the same order. It stores the new interface, logs a
            // snapshot, then raises the event, so subscribers already see the updated interface.
            UpdateInterface(newInterface);
            LoggInterface("OnEmergencyModeChange");
            OnMbnEvent(MbnEvents.OnEmergencyModeChange);
        }

        /// <summary>
        /// A home provider is available or becomes available
        /// </summary>
        public void OnHomeProviderAvailable(MbnApi.IMbnInterface newInterface)
        {
            UpdateInterface(newInterface);
            LoggInterface("OnHomeProviderAvailable");
            OnMbnEvent(MbnEvents.OnHomeProviderAvailable);
        }
        /// <summary>
        /// The interface capability becomes available
        /// </summary>
        public void OnInterfaceCapabilityAvailable(MbnApi.IMbnInterface newInterface)
        {
            UpdateInterface(newInterface);
            LoggInterface("OnInterfaceCapabilityAvailable");
            OnMbnEvent(MbnEvents.OnInterfaceCapabilityAvailable);
        }
        /// <summary>
        /// The specified list of preferred providers has changed
        /// </summary>
        public void OnPreferredProvidersChange(MbnApi.IMbnInterface newInterface)
        {
            UpdateInterface(newInterface);
            LoggInterface("OnPreferredProvidersChange");
            OnMbnEvent(MbnEvents.OnPreferredProvidersChange);
        }
        /// <summary>
        /// The ready state changed
        /// </summary>
        public void OnReadyStateChange(MbnApi.IMbnInterface newInterface)
        {
            UpdateInterface(newInterface);
            LoggInterface("OnReadyStateChange");
            OnMbnEvent(MbnEvents.OnReadyStateChange);
        }
        /// <summary>
        /// The network scan initiated by the preceding IMbnInterfaceManager2::ScanNetwork method call has been completed
        /// <remarks>No information about the visible providers is delivered in the response</remarks>
        /// </summary>
        /// <param name="newInterface">Updated interface</param>
        /// <param name="requestID">A locally unique identifier</param>
        /// <param name="status">The network scan result status. For a list of possible errors and recommended action(s).</param>
        public void OnScanNetworkComplete(MbnApi.IMbnInterface newInterface, uint requestID, int status)
        {
            UpdateInterface(newInterface);
            LoggInterface("OnScanNetworkComplete");
            // The status is cast through uint to match the MbnErrors values. For example, an
            // HRESULT of -2147024809 reads as 0x80070057.
            MbmFramework.Debug.Log(Severity.CALLSTACK, "OnScanNetworkComplete: ReqID: {0}, status: {1}", requestID, (MbnErrors)(uint)status);
            OnMbnEvent(MbnEvents.OnScanNetworkComplete);
        }
        /// <summary>
        /// The requested setByDevice of preferred providers is complete
        /// </summary>
        /// <param name="newInterface">Updated interface</param>
        /// <param name="requestID">A locally unique identifier</param>
        /// <param name="status">The network registration result status. For a list of possible errors and recommended action(s)</param>
        public void OnSetPreferredProvidersComplete(MbnApi.IMbnInterface newInterface, uint requestID, int status)
        {
            UpdateInterface(newInterface);
            LoggInterface("OnSetPreferredProvidersComplete");
            MbmFramework.Debug.Log(Severity.CALLSTACK, "OnSetPreferredProvidersComplete: ReqID: {0}, status: {1}", requestID, (MbnErrors)(uint)status);
            OnMbnEvent(MbnEvents.OnSetPreferredProvidersComplete);
        }
        /// <summary>
        /// Set after the first subscriber information change, which is delayed by 0.1 second since
        /// it has been observed that this event may be sent with very short intervals
        /// </summary>
        private bool onSubscriberInformationChangeTimeout = false;
        /// <summary>
        /// The subscriber information has changed
        /// </summary>
        public void OnSubscriberInformationChange(MbnApi.IMbnInterface newInterface)
        {
            UpdateInterface(newInterface);
            LoggInterface("OnSubscriberInformationChange");
            if (!onSubscriberInformationChangeTimeout)
            {
                // The event thread blocks for 100 ms before the event is forwarded. Later changes
                // are forwarded immediately.
                Thread.Sleep(100);
                onSubscriberInformationChangeTimeout = true;
                MbmFramework.Debug.Log(Severity.CALLSTACK, "OnSubscriberInformationChangeTimeout");
            }
            OnMbnEvent(MbnEvents.OnSubscriberInformationChange);
        }
        /// <summary>
        /// Each property read inside this method overwrites LastError, so the logged LastError is
        /// the one left by the ReadyState, SimIccID, SubscriberID, TelephoneNumbers, HomeProvider
        /// and InEmergencyMode reads. It is read after those calls but before InterfaceCapability.
        /// TelephoneNumbers is fetched twice, so the device is queried twice for it.
        /// </summary>
        private void LoggInterface(string text)
        {
            MbmFramework.Debug.Log(Severity.CALLSTACK,"{0}, ReadyState: {1},SimIccID: {2}, SubscriberID: {3}, TelephoneNumbers: {4}, VisibleProvidersAge: {5},HasDevice: {6}, HomeProvider: {7}, InEmergencyMode: {8}, LastError: {9}, model: {10}, ", 
                text, 
                ReadyState,
                SimIccID,
                SubscriberID, 
                ((TelephoneNumbers.Count>0)?TelephoneNumbers[0]:""),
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
