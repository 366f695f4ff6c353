/*
 * Wraps a mobile broadband device, reached through the MbnApi wrapper and a separate service
 * manager, behind the IDevice interface; most queries return a value plus an integer error code
 * set through a ref argument. Many calls first pass the PreCheck ladder: open, device present, SIM
 * unlocked, service. Each MbnApi notification enters through ConvertToMBMEvent and runs on its own
 * worker thread, where fresh device state is read and wrapped in a CoreEventArgs. Those, together
 * with core events raised by the PIN, SMS, service and profile managers, all reach OnCoreEvent,
 * which dispatches to per-type On... methods. The forwarding On... methods pass an event to
 * registered handlers only while the client is open and that type has been enabled with
 * StartNotify. Shared state such as the connection state, the sleep flag and the cached IP and DNS
 * addresses is written by these event paths and read by the query methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using MbnApi;
using Calvalin.MBM.Win7Client.MbnApiWrapper;
using System.Net;
using System.Linq;
using Calvalin.MBM.Debug;
using Calvalin.MBM.Win7Client.Convert;
using Calvalin.MBM.Win7Client.Profiles;
using Calvalin.MBM.Win7Client.Messages;
using Calvalin.MBM.Win7Client.Service;
using System.Threading;
using System.Net.Sockets;
using System.Windows.Forms;
using Calvalin.MBM.Win7Client.VendorSpecific;
using Calvalin.MBM.Win7Client.Unblock;

namespace Calvalin.MBM.Win7Client
{
    internal class Win7Client :IDevice
    {
        /// <summary>
        /// Local subscriber lists for the public callbacks. RegisterCallback adds to them, and the
        /// matching On... method raises them only after its open and StartNotify checks pass. Types
        /// produced by the service manager mostly skip these lists and are registered there
        /// directly.
        /// </summary>
        private event DeviceInsertedEventhandler DeviceInsertedEvent ;
        private event DeviceCommunicatingEventhandler DeviceCommunicatingEvent ;
        private event WirelessDisableStateChangedEventhandler WirelessDisableStateChangedEvent;
        private event ManuelPLMNSelectionAllowedChangedEventhandler ManuelPLMNSelectionAllowedChangedEvent;
        private event SATUpdatedNotificationEventhandler SATUpdatedNotificationEvent;
        private event RadioEventhandler RadioEvent;
        private event GenericUpdaterEventhandler GenericUpdaterEvent;

        private event SignalStrengthEventhandler SignalStrengthEvent;
        private event ConnectionStatusEventhandler ConnectionStatusEvent;
        private event ConnectionStatisticsEventhandler ConnectionStatisticsEvent;
        private event NetworkStatusEventhandler NetworkStatusEvent;

        private event PLMNSIdentifiedEventhandler PLMNsIdentifiedEvent;
        private event PLMNSelectionModeEventhandler PLMNSelectionModeEvent;

        private event SIMLockStatusEventhandler SIMLockStatusEvent;
        private event SIMUnlockEventhandler SIMUnlockStatusEvent;
        private event FacilityLockEventhandler FacilityLockEvent;
        private event SIMUnlockRetryEventhandler SIMUnlockRetryEvent;
        private event ProfileStatusChangedEventhandler ProfileStatusChangedEvent;

        private event GPSDeviceFoundEventhandler GPSDeviceFoundEvent;
        private event GPSStatusEventhandler GPSStatusEvent;
        private event GPSModeChangedEventhandler GPSModeChangedEvent;
        private event GPSSuplNotifyEventhandler GPSSuplNotifyEvent;
        private event GPSStateChangedEventhandler GPSStateChangedEvent;
        private event GpsSuplConfigUpdatedEventhandler GpsSuplConfigUpdatedEvent;

        private event SMSRecivedEventhandler SMSRecivedEvent;
        private event SMSSentEventhandler SMSSentEvent;
        private event SMSMemoryFullEventhandler SMSMemoryFullEvent;
        private event SMSRecivedDeliveryReportEventhandler SMSRecivedDeliveryReportEvent;
        private event SMSRecivedClassZeroEventhandler SMSRecivedClassZeroEvent;
        private event SMSRecivedPDUEventhandler SMSRecivedPDUEvent;

        private event CertificateUnknownEventhandler CertificateUnknownEvent;
        private event ProvisioningDocumentRecivedEventhandler ProvisioningDocumentRecivedEvent;

        /// <summary>
        /// Set by Open and cleared by Close. PreCheck and the forwarding On... methods refuse to
        /// act while it is false, and so do most DeregisterCallback overloads.
        /// </summary>
        private bool m_isOpen;
        /// <summary>
        /// IP address from the last generic updater report. GetIPAddress returns it without any
        /// device call, and ResetDnsAddresses sets it to an empty string.
        /// </summary>
        private string m_IPAddress;
        /// <summary>
        /// DNS pair returned by GetDNSAddress. It is written by SetDNSAddress and by DNS-changed
        /// updater reports, and cleared when the radio goes off, on disconnect and on resume.
        /// </summary>
        private string m_DnsAddress1;
        private string m_DnsAddress2;
        /// <summary>
        /// Last DNS pair that was announced to subscribers. Each incoming pair is compared with it,
        /// so a repeated pair raises no DNSAddress event.
        /// </summary>
        private string m_lastDNSAddress1;
        private string m_lastDNSAddress2;
        /// <summary>
        /// Source of all direct MbnApi state: interface, radio, registration, signal, PIN manager
        /// and connection. Its MbnEvent is the entry point for device notifications.
        /// </summary>
        private MbnApiManager m_interfaceManager;
        /// <summary>
        /// Event types enabled by StartNotify. NotificationON looks types up here, so registered
        /// handlers stay silent until their type is enabled. A type is added at most once.
        /// </summary>
        private List<EventType> m_toBeNotified;
        private SmsManager m_smsManager;
        /// <summary>
        /// The service manager answers the queries that MbnApi does not cover, such as versions,
        /// GPS, phone book and statistics. It also produces its own events, which come back through
        /// OnCoreEvent.
        /// </summary>
        private ServiceManager m_serviceManager;
        private ProfileManager m_profileManager;
        private VendorManager m_VendorManager;
        /// <summary>
        /// Set from each connection status event and by SetAutoConnect. SetRadioState and the
        /// suspend handler read it to decide how auto-connect flags are set on the profile manager.
        /// </summary>
        private ConnectionState currentConnectionState;
        /// <summary>
        /// Worker threads started for MbnApi events. Finished ones are pruned after each new start,
        /// and Dispose aborts those that are still alive.
        /// </summary>
        private List<Thread> m_activeEventThreads;

        /// <summary>
        /// True between a Suspend and a Resume power event. While set, no network attach follows a
        /// disconnect, and auto-connect on wireless disable is held back when auto-connect after
        /// sleep is off.
        /// </summary>
        private bool enterSleepState = false;
        private DateTime smsEventDateTime = DateTime.Now;
        private object smsArrivedEventLock = new object();

        /// <summary>
        /// Wires every event source before anything is opened. MbnApi notifications go to
        /// ConvertToMBMEvent. Core events from the PIN manager, SMS manager, service manager and
        /// profile manager all go to OnCoreEvent, so they pass the same open and notify gates.
        /// </summary>
        public Win7Client()
        {
            m_interfaceManager = new MbnApiManager();
            m_interfaceManager.MbnEvent += new MbnEventHandler(ConvertToMBMEvent);
            m_toBeNotified = new List<EventType>();

            m_interfaceManager.Interface.PinManager.CoreEvent += new CoreEventhandler(OnCoreEvent);
            // The SMS manager wraps the interface's SMS object. Its received, sent and memory
            // events reach subscribers only through OnCoreEvent.
            m_smsManager = new SmsManager(m_interfaceManager.Interface.Sms);
            m_smsManager.CoreEvent += new CoreEventhandler(OnCoreEvent);
            m_serviceManager = new ServiceManager();
            m_serviceManager.CoreEvent += new CoreEventhandler(OnCoreEvent);

            m_profileManager = ProfileManager.Instance;
            // The profile manager comes from a shared Instance. Initialize hands it this client's
            // interface and service managers, and every profile call in this class goes through
            // it.
            m_profileManager.Initialize(m_interfaceManager, m_serviceManager);
           
            m_profileManager.CoreEvent += new CoreEventhandler(OnCoreEvent);

            // The vendor manager works through the interface's vendor-specific operation object.
            // SIMVerify uses it for network unlock codes, and ThrowConnectionStatusEvent uses it
            // to attach to the network after a disconnect.
            m_VendorManager = new VendorManager(m_interfaceManager.Interface.VendorSpecificOperation);

            //Detta bör vara på roten men Damn non static eventhandlers.
            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(OnPowerModeChanged);
            // Tracks per-event worker threads so that Dispose can abort any that are still
            // running.
            m_activeEventThreads = new List<Thread>();
            
        }

        /// <summary>
        /// Closes the profile manager, disposes the interface and service managers, unhooks the
        /// power-mode handler and aborts event worker threads that are still alive. Close is not
        /// called here, so m_isOpen keeps its value and the updater notification set up by Open is
        /// not stopped by this method.
        /// </summary>
        public void Dispose()
        {
           
            m_profileManager.Close();
            m_interfaceManager.Dispose();
            m_serviceManager.Dispose();
          
            // A new delegate removes the one added in the constructor because delegate equality
            // compares the target object and the method.
            Microsoft.Win32.SystemEvents.PowerModeChanged -= new Microsoft.Win32.PowerModeChangedEventHandler(OnPowerModeChanged);
            // Only threads still running are aborted. Finished entries stay in the list.
            foreach (Thread thread in m_activeEventThreads)
            {
                if (thread.IsAlive)
                    thread.Abort();
            }
        }

        /// <summary>
        /// A second call returns API_ALREADY_OPEN and changes nothing. Otherwise the client is
        /// marked open, the service manager is opened, and this class's own updater handler is
        /// registered and started, so IP and DNS changes are cached even if no caller has asked for
        /// generic updater events.
        /// </summary>
        public int Open()
        {
            if (m_isOpen == true)
                return (int)Calvalin.MBM.Win7Client.Errors.API_ALREADY_OPEN;

            m_isOpen = true;

            m_serviceManager.Open();
            // This registration is separate from any caller's GenericUpdaterEventhandler.
            // OnGenericUpdaterEventInternalHandler stores the IP and DNS values, then raises
            // narrower IPAddress and DNSAddress notifications through the gated
            // OnGenericUpdaterEvent.
            m_serviceManager.RegisterCallback(EventType.GenericUpdaterEvent, new GenericUpdaterEventhandler(OnGenericUpdaterEventInternalHandler));
            m_serviceManager.StartNotify(EventType.GenericUpdaterEvent);

            return (int)Errors.NO_ERROR;
        }

        public int RequestStatusReport()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Reverses Open: updater notification is stopped and the internal handler removed before
        /// m_isOpen is cleared and the service manager is closed. Callbacks registered by callers
        /// and the m_toBeNotified list are kept, so they work again after a later Open.
        /// </summary>
        public void Close()
        {
            m_serviceManager.StopNotify(EventType.GenericUpdaterEvent);
            // A fresh delegate for the same method and target compares equal to the one registered
            // in Open, so this removes it.
            m_serviceManager.DeregisterCallback(EventType.GenericUpdaterEvent, new GenericUpdaterEventhandler(OnGenericUpdaterEventInternalHandler));
            m_isOpen = false;
            m_serviceManager.Close();
            
        }

        public int Reset()
        {
            return m_serviceManager.Reset();
        }

        /// <summary>
        /// Records the type in m_toBeNotified, which gates delivery in the On... methods. The types
        /// in the case list are produced by the service manager, so it is also told to start
        /// sending them and its result becomes the return value. All other types are produced by
        /// this class and return NO_ERROR. No open check is made, so types can be enabled before
        /// Open.
        /// </summary>
        public int StartNotify(EventType e)
        {
            if (!m_toBeNotified.Contains(e))
            {
                m_toBeNotified.Add(e);
            }

            // For example, StartNotify(GPSStatusEvent) adds the type and returns whatever
            // m_serviceManager.StartNotify returns, while StartNotify(SignalStrengthEvent) only
            // adds the type and returns NO_ERROR.
            switch (e)
            {
                case EventType.DeviceCommunicatingEvent:
                case EventType.ConnectionStatisticsEvent:
                case EventType.GPSDeviceFoundEvent:
                case EventType.GPSStatusEvent:
                case EventType.GPSModeChangedEvent:
                case EventType.GpsSuplNotify:
                case EventType.GpsStateChangedEvent:
                case EventType.CertificateUnknown:
                case EventType.ChannelUpdate:
                    return m_serviceManager.StartNotify(e);
                default:
                    break;
            }

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Requires the client to be open. Removes the type from the notify list and, for the same
        /// service-produced types that StartNotify starts, stops them at the service manager.
        /// Registered handlers stay attached but receive nothing until StartNotify is called again.
        /// </summary>
        public int StopNotify(EventType e)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            if (m_toBeNotified.Contains(e))
            {
                m_toBeNotified.Remove(e);
            }

            switch (e)
            {
                case EventType.DeviceCommunicatingEvent:
                case EventType.ConnectionStatisticsEvent:
                case EventType.GPSDeviceFoundEvent:
                case EventType.GPSStatusEvent:
                case EventType.GPSModeChangedEvent:
                case EventType.GpsSuplNotify:
                case EventType.GpsStateChangedEvent:
                case EventType.CertificateUnknown:
                case EventType.ChannelUpdate:

                    return m_serviceManager.StopNotify(e);
                default:
                    break;
            }

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// The handler is added to the local event, which OnCardInserted raises, and is also passed
        /// to the service manager, whose result is returned.
        /// </summary>
        public int RegisterCallback(EventType e, DeviceInsertedEventhandler handler)
        {
            DeviceInsertedEvent += handler;
            return m_serviceManager.RegisterCallback(e, handler);
        }

        /// <summary>
        /// The caller's handler is stored locally only. The service manager instead receives
        /// OnCommunicating, so service-side communicating events pass through the initialization,
        /// open and notify checks before they reach the caller. The service manager's result is not
        /// returned.
        /// </summary>
        public int RegisterCallback(EventType e, DeviceCommunicatingEventhandler handler)
        {
            DeviceCommunicatingEvent += handler;
            m_serviceManager.RegisterCallback(e, new DeviceCommunicatingEventhandler(OnCommunicating));
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Handlers for events this class raises itself are added only to the local event and
        /// return NO_ERROR. The EventType argument is not consulted. Adding the same handler twice
        /// makes it run twice per event.
        /// </summary>
        public int RegisterCallback(EventType e, RadioEventhandler handler)
        {
            RadioEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, ConnectionStatusEventhandler handler)
        {
            ConnectionStatusEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Statistics handlers go straight to the service manager and are not added to the local
        /// ConnectionStatisticsEvent list, so delivery to them does not pass through this class's
        /// open or notify checks.
        /// </summary>
        public int RegisterCallback(EventType e, ConnectionStatisticsEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        public int RegisterCallback(EventType e, SignalStrengthEventhandler handler)
        {
            SignalStrengthEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, NetworkStatusEventhandler handler)
        {
            NetworkStatusEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, SIMLockStatusEventhandler handler)
        {
            SIMLockStatusEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, SIMUnlockEventhandler handler)
        {
            SIMUnlockStatusEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, SIMUnlockRetryEventhandler handler)
        {
            SIMUnlockRetryEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, FacilityLockEventhandler handler)
        {
            FacilityLockEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, PLMNSIdentifiedEventhandler handler)
        {
            PLMNsIdentifiedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, PLMNSelectionModeEventhandler handler)
        {
            PLMNSelectionModeEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// GPS handlers, like the other service-produced types below, are registered only with the
        /// service manager, and its result is returned.
        /// </summary>
        public int RegisterCallback(EventType e, GPSDeviceFoundEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        public int RegisterCallback(EventType e, GPSStatusEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        public int RegisterCallback(EventType e, GPSModeChangedEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        public int RegisterCallback(EventType e, SMSRecivedEventhandler handler)
        {
            SMSRecivedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, SMSSentEventhandler handler)
        {
            SMSSentEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, SMSMemoryFullEventhandler handler)
        {
            SMSMemoryFullEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, ProfileStatusChangedEventhandler handler)
        {
            ProfileStatusChangedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, SMSRecivedDeliveryReportEventhandler handler)
        {
            SMSRecivedDeliveryReportEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, SMSRecivedClassZeroEventhandler handler)
        {
            SMSRecivedClassZeroEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, SMSRecivedPDUEventhandler handler)
        {
            SMSRecivedPDUEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, WirelessDisableStateChangedEventhandler handler)
        {
            WirelessDisableStateChangedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, GPSSuplNotifyEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        public int RegisterCallback(EventType e, GPSStateChangedEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        public int RegisterCallback(EventType e, ManuelPLMNSelectionAllowedChangedEventhandler handler)
        {
            ManuelPLMNSelectionAllowedChangedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, SATUpdatedNotificationEventhandler handler)
        {
            SATUpdatedNotificationEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, CertificateUnknownEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        /// <summary>
        /// Generic updater handlers are kept in both places. The local event carries the IPAddress
        /// and DNSAddress notifications raised by the internal handler, and the service manager
        /// receives the handler as well, and its result is returned.
        /// </summary>
        public int RegisterCallback(EventType e, GenericUpdaterEventhandler handler)
        {
            GenericUpdaterEvent += handler;
            return m_serviceManager.RegisterCallback(e, handler);
        }

        public int RegisterCallback(EventType e, ProvisioningDocumentRecivedEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        public int RegisterCallback(EventType e, GpsSuplConfigUpdatedEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        public int RegisterCallback(EventType e, ChannelUpdateEventHandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }
        
        /// <summary>
        /// Unlike registration, removing a locally held handler requires the client to be open.
        /// Otherwise API_NOT_OPEN is returned and the handler stays attached.
        /// </summary>
        public int DeregisterCallback(EventType e, DeviceInsertedEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            DeviceInsertedEvent -= handler;

            m_serviceManager.DeregisterCallback(e, handler);

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, DeviceCommunicatingEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            DeviceCommunicatingEvent -= handler;
            // The delegate passed here equals the OnCommunicating one registered earlier, since
            // delegate equality compares target and method.
            m_serviceManager.DeregisterCallback(e, new DeviceCommunicatingEventhandler(OnCommunicating));

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, RadioEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            RadioEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, ConnectionStatusEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            ConnectionStatusEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Service-held handlers are removed without an open check, and the service manager's
        /// result is returned.
        /// </summary>
        public int DeregisterCallback(EventType e, ConnectionStatisticsEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        public int DeregisterCallback(EventType e, SignalStrengthEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            SignalStrengthEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, NetworkStatusEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            NetworkStatusEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, SIMLockStatusEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            SIMLockStatusEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, SIMUnlockEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            SIMUnlockStatusEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, SIMUnlockRetryEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            SIMUnlockRetryEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, FacilityLockEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            FacilityLockEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, PLMNSIdentifiedEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            PLMNsIdentifiedEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, PLMNSelectionModeEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            PLMNSelectionModeEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, GPSDeviceFoundEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        public int DeregisterCallback(EventType e, GPSStatusEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        public int DeregisterCallback(EventType e, GPSModeChangedEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        public int DeregisterCallback(EventType e, SMSRecivedEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            SMSRecivedEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, SMSSentEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            SMSSentEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, SMSMemoryFullEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            SMSMemoryFullEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, ProfileStatusChangedEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            ProfileStatusChangedEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, SMSRecivedDeliveryReportEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            SMSRecivedDeliveryReportEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, SMSRecivedClassZeroEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            SMSRecivedClassZeroEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, SMSRecivedPDUEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            SMSRecivedPDUEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, WirelessDisableStateChangedEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            WirelessDisableStateChangedEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, GPSSuplNotifyEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        public int DeregisterCallback(EventType e, GPSStateChangedEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        public int DeregisterCallback(EventType e, ManuelPLMNSelectionAllowedChangedEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            ManuelPLMNSelectionAllowedChangedEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, SATUpdatedNotificationEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;

            SATUpdatedNotificationEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, CertificateUnknownEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        /// <summary>
        /// Checks that the client is open, drops the local subscription, then returns the service
        /// manager's result for removing the same handler there.
        /// </summary>
        public int DeregisterCallback(EventType e, GenericUpdaterEventhandler handler)
        {
            if (!m_isOpen)
                return (int)Errors.API_NOT_OPEN;
            this.GenericUpdaterEvent -= handler;
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        public int DeregisterCallback(EventType e, ProvisioningDocumentRecivedEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        public int DeregisterCallback(EventType e, GpsSuplConfigUpdatedEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        public int DeregisterCallback(EventType e, ChannelUpdateEventHandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        /// <summary>
        /// Reports the hardware radio switch. Only MBN_RADIO_ON counts as not activated; any other
        /// value read is reported as activated. The error is the radio object's LastError after the
        /// read, converted to this API's codes.
        /// </summary>
        public WirelessDisableState GetWirelessDisableState(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return WirelessDisableState.WirelessDisableUnknown;
            }

            
            MBN_RADIO mbnRadioState = m_interfaceManager.Interface.Radio.HardwareRadioState;
            err = ConvertError.FromMbnToMbm((int)m_interfaceManager.Interface.Radio.LastError);
                
            if(mbnRadioState == MBN_RADIO.MBN_RADIO_ON)
                return WirelessDisableState.WirelessDisableNotActivated;
            else 
                return WirelessDisableState.WirelessDisableActivated;
        }

        /// <summary>
        /// No precheck here; the service manager sets err itself.
        /// </summary>
        public bool GetIsManualPLMNSelectionModeAllowed(ref int err)
        {
            return m_serviceManager.GetIsManualPLMNSelectionModeAllowed(ref err);
        }

        /// <summary>
        /// Returns the enum member name for the code. For example, (int)Errors.API_NOT_OPEN gives
        /// the text API_NOT_OPEN, and a value with no matching member comes back as its decimal
        /// digits, because that is how Enum.ToString formats undefined values. A device must be
        /// present even though no device call is made.
        /// </summary>
        public string GetErrorMessage(int error, ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return String.Empty;
            }

            string errMess = ((Errors)error).ToString();
            err = (int)Errors.NO_ERROR;
            return errMess;

        }

        /// <summary>
        /// Passes the timeout and command text to the service manager without a precheck; the reply
        /// text and err come from there.
        /// </summary>
        public string SendAtCommand(Int32 timeout, string atCommand, ref int err)
        {
            return m_serviceManager.SendAtCommand(timeout, atCommand, ref err);
        }

        /// <summary>
        /// Reads the model from the interface capability, turns null into an empty string and trims
        /// padding. The error is the interface's LastError after the read.
        /// </summary>
        public string GetDeviceType(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return String.Empty;
            }

            string model = m_interfaceManager.Interface.InterfaceCapability.model;

            model = (null == model ? string.Empty : model.Trim());

            err = ConvertError.FromMbnToMbm((int)m_interfaceManager.Interface.LastError);
            return model;
        }

        /// <summary>
        /// Hardware and driver versions, customization, cell data and MSISDN come from the service
        /// manager, which applies its own checks. Model, firmware info, IMEI, IMSI and ICCID are
        /// read from MbnApi here.
        /// </summary>
        public string GetHardwareVersion(ref int err)
        {
            return m_serviceManager.GetHardwareVersion(ref err);
        }

        public string GetDriverVersion(ref int err)
        {
            return m_serviceManager.GetDriverVersion(ref err);
        }

        public string GetFirmwareVersion(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return String.Empty;
            }

            // Firmware info is trimmed and null becomes an empty string, the same way as the
            // model.
            string firmwareInfo = m_interfaceManager.Interface.InterfaceCapability.firmwareInfo;

            firmwareInfo = (null == firmwareInfo ? "" : firmwareInfo.Trim());


            err = ConvertError.FromMbnToMbm((int)m_interfaceManager.Interface.LastError);
            return firmwareInfo;
        }

        /// <summary>
        /// After the device check this reports API_NOT_SUPPORTED with an empty string every time.
        /// </summary>
        public string GetFirmwareBuildDate(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return String.Empty;
            }

            string buildDate = String.Empty;

            err = (int)Errors.API_NOT_SUPPORTED;

            return buildDate;
        }

        public string GetFirmwareCustomization(ref int err)
        {
            return m_serviceManager.GetFirmwareCustomization(ref err);
        }

        public string GetIMEI(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return String.Empty;
            }

            // The capability's deviceID is returned as the IMEI, trimmed and with null turned into
            // an empty string.
            string imei = m_interfaceManager.Interface.InterfaceCapability.deviceID;

            imei = (null == imei ? string.Empty : imei.Trim());

            err = ConvertError.FromMbnToMbm((int)m_interfaceManager.Interface.LastError);

            return imei;
        }

        /// <summary>
        /// The subscriber ID is returned untrimmed, with null turned into an empty string.
        /// GetNetworkStatus depends on this, because it calls StartsWith on the result.
        /// </summary>
        public string GetIMSI(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return String.Empty;
            }

            string imsi = m_interfaceManager.Interface.SubscriberID;

            imsi = (null == imsi ? string.Empty : imsi);

            err = ConvertError.FromMbnToMbm((int)m_interfaceManager.Interface.LastError);
            return imsi;
        }

        /// <summary>
        /// Returns the SIM ICC ID as read, without the null-to-empty step that the other identity
        /// getters apply.
        /// </summary>
        public string GetICCID(ref int err)
        {
            
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)(preCheck);
                return string.Empty;
            }

            
            string simIccId = m_interfaceManager.Interface.SimIccID;
            err = ConvertError.FromMbnToMbm((int)(m_interfaceManager.Interface.LastError));
            return simIccId;
        }

        public string GetCellID(ref int err)
        {
            return m_serviceManager.GetCellID(ref err);
        }

        public string GetLocationAreaCode(ref int err)
        {
            return m_serviceManager.GetLocationAreaCode(ref err);
        }

        /// <summary>
        /// Requires an unlocked SIM. The first three characters of the home provider ID are parsed
        /// as the country code, so "12345" gives 123. A read error returns 0 with that error. An ID
        /// shorter than five characters, or digits that fail to parse, return 0 with
        /// SERVICE_NOT_AVAILABLE.
        /// </summary>
        public int GetMCC(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.IsUnlocked);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return 0;
            }
            
            string homeProviderId = m_interfaceManager.Interface.HomeProvider.providerID;
            err = ConvertError.FromMbnToMbm((int)(m_interfaceManager.Interface.LastError));

            // Returning here means the length test below runs only after a successful read.
            if (err != (int)Errors.NO_ERROR)
            {
                return 0;
            }
            if (homeProviderId.Length < 5)
            {
                err = (int)Errors.SERVICE_NOT_AVAILABLE;
                return 0;
            }
            int mcc = 0;
            try
            {
                // Parse failures are logged and reported as SERVICE_NOT_AVAILABLE, and mcc stays
                // 0.
                mcc = Int32.Parse(homeProviderId.Substring(0, 3));
            }
            catch (Exception ex)
            {
                MbmDbg.Logg(Severity.Error, Block.API, "", ex.Message);
                err = (int)Errors.SERVICE_NOT_AVAILABLE;
            }
            
            return mcc;
        }

        /// <summary>
        /// Parses everything after the first three characters, so "12345" gives 45 and "123456"
        /// gives 456. Leading zeros are lost: "12305" gives 5, so GetMNCLength is needed to restore
        /// the width. No upper length limit is applied here.
        /// </summary>
        public int GetMNC(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.IsUnlocked);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return 0;
            }

            string homeProviderId = m_interfaceManager.Interface.HomeProvider.providerID;
            err = ConvertError.FromMbnToMbm((int)m_interfaceManager.Interface.LastError);

            if(err != (int)Errors.NO_ERROR)
            {
                return 0;
            }
            if (homeProviderId.Length < 5)
            {
                err = (int)Errors.SERVICE_NOT_AVAILABLE;
                return 0;
            }
            int mnc = 0;
            try
            {
                mnc = Int32.Parse(homeProviderId.Substring(3, homeProviderId.Length - 3)); //Skippar de tre första chiffrena
            }
            catch (Exception ex)
            {
                MbmDbg.Logg(Severity.Error, Block.API, "", ex.Message);
                err = (int)Errors.SERVICE_NOT_AVAILABLE;
            }

            return mnc;
        }

        /// <summary>
        /// Derives the width of the network code from the ID length: five characters give 2 and six
        /// give 3. Any other length, such as 4 or 7, gives SERVICE_NOT_AVAILABLE. The characters
        /// themselves are not checked to be digits here.
        /// </summary>
        public int GetMNCLength(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.IsUnlocked);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return 0;
            }

            string homeProviderId = m_interfaceManager.Interface.HomeProvider.providerID;
            err = ConvertError.FromMbnToMbm((int)m_interfaceManager.Interface.LastError);

            if (err != (int)Errors.NO_ERROR)
            {
                return 0;
            }
            if (homeProviderId.Length < 5 || homeProviderId.Length > 6 )
            {
                err = (int)Errors.SERVICE_NOT_AVAILABLE;
                return 0;
            }
            int mncLength = homeProviderId.Length - 3;
            return mncLength;
        }

        public string GetMSISDN(ref int err)
        {
            return m_serviceManager.GetMSISDN(ref err);
        }

        /// <summary>
        /// Asks the service manager first. If that reports any error, the provider name from the
        /// MbnApi registration is used instead and err is replaced by the interface's LastError, so
        /// the service's error only appears in the log.
        /// </summary>
        public string GetOperatorDisplayString(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return String.Empty;
            }

            string operatorDisplayString = m_serviceManager.GetOperatorDisplayString(ref err);

            if (err != (int)Errors.NO_ERROR)
            {
                operatorDisplayString = m_interfaceManager.Interface.Registration.ProviderName;
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.GetOperatorDisplayString", "There were a problem getting the Operator display name from WMCore: {0}, Getting The Provider Name from the MbnApi insted: {1}", (Errors)err, operatorDisplayString);
                err = ConvertError.FromMbnToMbm((int)m_interfaceManager.Interface.LastError);
            }
                

            return  operatorDisplayString;
        }

        /// <summary>
        /// Needs only Open. The device state starts from MbnApi as available or not. It becomes
        /// initializing when the service reports initializing, or when MbnApi has no device while
        /// the service reports anything but not available. isSystemInSleep is false on this path.
        /// Example: MbnApi has no device and the service says available, giving initializing;
        /// MbnApi has a device and the service says not available, giving available.
        /// </summary>
        public Diagnosis GetDiagnosis(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.IsOpen);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return new Diagnosis();
            }

            // The service's diagnosis only adjusts deviceState; its other fields are not copied
            // into the result.
            Diagnosis serviceDiagnosis = m_serviceManager.GetDiagnosis(ref err);

            Diagnosis diagnosis = new Diagnosis() { deviceState = (m_interfaceManager.Interface.HasDevice ? DeviceState.DeviceAviable : DeviceState.DeviceNotAviale), isSystemInSleep = false};

            //The devicestate should be initializing when( m_interfaceManager.Interface.HasDevice = false and serviceDiagnosis.deviceState != DeviceState.DeviceNotAviale) and NOT on OS resume. 
            if (diagnosis.deviceState == DeviceState.DeviceNotAviale && serviceDiagnosis.deviceState != DeviceState.DeviceNotAviale)
            {
               diagnosis.deviceState = DeviceState.DeviceInitializing;
            }

            if (serviceDiagnosis.deviceState == DeviceState.DeviceInitializing)
            {
                diagnosis.deviceState = DeviceState.DeviceInitializing;
            }


            MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.GetDiagnosis", "Diagnosis: deviceState = " + diagnosis.deviceState.ToString());

            return diagnosis;
        }

        public int GetChannelInfo(out FrequencyBands frequencyBand, out uint channelCenter)
        {
            return m_serviceManager.GetChannelInfo(out frequencyBand, out channelCenter);
        }

        public string GetFirmwareProduct(ref int err)
        {
            return m_serviceManager.GetFirmwareProduct(ref err);
        }

        public string GetNetworkCustomizationVersion(ref int err)
        {
            return m_serviceManager.GetNetworkCustomizationVersion(ref err);
        }

        public string GetCurrentNetworkSetting(ref int err)
        {
            return m_serviceManager.GetCurrentNetworkSetting(ref err);
        }

        public string GetDeviceManufacturer(ref int err)
        {
            return m_serviceManager.GetDeviceManufacturer(ref err);
        }





        /// <summary>
        /// Uses ThreeGPreferred as the mode, so turning the radio on or off through this overload
        /// also re-registers with that mode's data class if the current mode differs.
        /// </summary>
        public int SetRadioState(bool turnOn)
        {
            return SetRadioState(turnOn, RadioMode.ThreeGPreferred);
        }

        /// <summary>
        /// Aligns the radio mode first, then changes the software radio only if it differs from the
        /// requested state. Before a switch-off it records on the profile manager whether a live
        /// connection is being dropped: connected gives MbnAutoConnect true and
        /// DisconnectedByTurningOffRadio true, while not connected gives MbnAutoConnect false.
        /// Turning on leaves MbnAutoConnect as it was.
        /// </summary>
        public int SetRadioState(bool turnOn, RadioMode radioMode) 
        {
            MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.SetRadioState", "Set RadioState Called, turnOn = {0}, RadioMode = {1}", turnOn, radioMode);
            PreCheck(PreCheckState.HasDevice);

            int errorCode = (int)Errors.NO_ERROR;

            RadioMode currentRadioMode = GetRadioMode(ref errorCode);
            if (currentRadioMode != radioMode)
            {
                errorCode = SetRadioMode(radioMode);
            }

            // The result of the mode change is discarded and the error reset, so only the
            // radio-state read below decides whether to stop early.
            errorCode = (int)Errors.NO_ERROR;
            var currentRadioState = GetRadioState(ref errorCode);

            if (errorCode != (int)Errors.NO_ERROR)
            {
                return errorCode;
            }

            // Already in the requested state: returns success without touching the radio or the
            // profile manager flags.
            if (currentRadioState == turnOn)
            {
                return (int)Errors.NO_ERROR;
            }

            // Cleared first, so after this call it is true only when a connected session is being
            // switched off.
            m_profileManager.DisconnectedByTurningOffRadio = false;
            if (currentConnectionState == ConnectionState.Connected && turnOn == false)
            {
                m_profileManager.MbnAutoConnect = true; // Hack so the reconnect embeded in tSetRegisterMode comes after automatic disconnect of a connection. We also have to use SetRegisterMode. TO THIS FIX ITS NOT ALLOWED TO SET TO THE CONNECTION MANAGER!!!!!
                m_profileManager.DisconnectedByTurningOffRadio = true;
            }
            else if(turnOn == false)
                m_profileManager.MbnAutoConnect = false;

            // The MbnApi result is converted and returned. Completion arrives as an
            // OnSetSoftwareRadioStateComplete notification, which the event thread turns into a
            // radio event.
            int error = m_interfaceManager.Interface.Radio.SetSoftwareRadioState(turnOn == true ? MBN_RADIO.MBN_RADIO_ON : MBN_RADIO.MBN_RADIO_OFF);
           
            return ConvertError.FromMbnToMbm(error);
        }

        /// <summary>
        /// Reports the software radio state, not the hardware switch read by
        /// GetWirelessDisableState. True only for MBN_RADIO_ON.
        /// </summary>
        public bool GetRadioState(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return false;
            }

            bool radioState = m_interfaceManager.Interface.Radio.SoftwareRadioState == MBN_RADIO.MBN_RADIO_ON ? true : false;
            err = ConvertError.FromMbnToMbm((int)m_interfaceManager.Interface.Radio.LastError);
            return radioState;
        }

        /// <summary>
        /// Sets the mode by re-registering in automatic mode with an empty provider ID and the data
        /// class mapped from the mode. Any manual network selection is therefore replaced by
        /// automatic registration.
        /// </summary>
        public int SetRadioMode(RadioMode rat)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                return (int)preCheck;
            }
            
            int error = m_interfaceManager.Interface.Registration.SetRegisterMode(MBN_REGISTER_MODE.MBN_REGISTER_MODE_AUTOMATIC, "",ConvertEnum.RatToDataClass(rat));
            return ConvertError.FromMbnToMbm(error);
        }

        /// <summary>
        /// Maps the registration's available data classes back to a mode. When the precheck fails
        /// it still returns ThreeGPreferred with err set, so err must be checked to tell a real
        /// ThreeGPreferred from a failure.
        /// </summary>
        public RadioMode GetRadioMode(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return RadioMode.ThreeGPreferred;
            }

            uint currentDataClass = m_interfaceManager.Interface.Registration.AvailableDataClasses;
            err = ConvertError.FromMbnToMbm((int)m_interfaceManager.Interface.Registration.LastError);
            
            return ConvertEnum.DataClassToRat(currentDataClass);
        }

        /// <summary>
        /// Auto radio, sleep radio, statistics, auto-connect-after-sleep and band settings are held
        /// by the service manager and passed through without a precheck.
        /// </summary>
        public int SetAutoRadioState(bool turnOn)
        {
            return m_serviceManager.SetAutoRadioState(turnOn); 
        }

        public int SetAutoRadioState(bool turnOn, RadioMode radioMode)
        {
            return m_serviceManager.SetAutoRadioState(turnOn, radioMode);
        }

        public bool GetAutoRadioState(ref int err)
        {
            return m_serviceManager.GetAutoRadioState(ref err);
        }

        /// <summary>
        /// Refreshes currentConnectionState, then copies the flag to the profile manager when
        /// connected, or whenever the flag is being switched off. Switching on while not connected
        /// leaves MbnAutoConnect as it was. The setting itself goes to the service manager, whose
        /// result is returned.
        /// </summary>
        public int SetAutoConnect(bool turnOn)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                return (int)preCheck;
            }

            int err = (int)Errors.NO_ERROR; 
            // GetConnectionState applies the HasService check. If that fails the state is
            // Unkonown, so only the switch-off case reaches the profile manager.
            currentConnectionState = GetConnectionState(ref err);
            if (currentConnectionState == ConnectionState.Connected)
            {
                m_profileManager.MbnAutoConnect = turnOn;
            }
            else if (turnOn == false)
            {
                m_profileManager.MbnAutoConnect = turnOn;
            }
            
            return m_serviceManager.SetAutoconnect(turnOn);
        }

        public bool GetAutoConnect(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return false;
            }

            return m_serviceManager.GetAutoconnect(ref err);
        }

        public int SetSleepRadioState(bool turnOn)
        {
            return m_serviceManager.SetSleepRadioState(turnOn);
        }

        public int SetSleepRadioState(bool turnOn, RadioMode radioMode)
        {
            return m_serviceManager.SetSleepRadioState(turnOn, radioMode);
        }

        public bool GetSleepRadioState(ref int err)
        {
            return m_serviceManager.GetSleepRadioState(ref err);
        }

        public AccumulativeStatistics GetAccumulativeStatistics(ref int err)
        {
            return m_serviceManager.GetAccumulativeStatistics(ref err);
        }

        public void ResetAccumulativeStatistics(ref int err)
        {
            m_serviceManager.ResetAccumulativeStatistics(ref err);
        }

        public bool GetAutoconnectAfterSleep(ref int err)
        {
            return m_serviceManager.GetAutoconnectAfterSleep(ref err); 
        }

        public int SetAutoconnectAfterSleep(bool allowAutoConnectAfterSleep)
        {
            return m_serviceManager.SetAutoconnectAfterSleep(allowAutoConnectAfterSleep);
        }

        public int SetFrequencyBands(List<FrequencyBand> frequencyBands)
        {
            return m_serviceManager.SetFrequencyBands(frequencyBands);
        }

        public List<FrequencyBand> GetFrequencyBands(ref int err)
        {
            return m_serviceManager.GetFrequencyBands(ref err);
        }

        /// <summary>
        /// Needs HasService, which here means an initialized device. Connects with a temporary
        /// profile built by the profile manager from the current profile; the ConnectionType
        /// argument is not used. Completion arrives as OnConnectComplete, which checks reconnect
        /// status with the profile manager and raises a connection status event.
        /// </summary>
        public int Connect(ConnectionType type)
        {
            Errors preCheck = PreCheck(PreCheckState.HasService);
            if (preCheck != Errors.NO_ERROR)
            {
                return (int)preCheck;
            }

            int err = m_interfaceManager.Connection.Connect(MBN_CONNECTION_MODE.MBN_CONNECTION_MODE_TMP_PROFILE, m_profileManager.GetCurrentMbnProfile());
            err = ConvertError.FromMbnToMbm(err);
            return err;
        }

        public int Disconnect()
        {
            Errors preCheck = PreCheck(PreCheckState.HasService);
            if (preCheck != Errors.NO_ERROR)
            {
                return (int)preCheck;
            }

            int err = m_interfaceManager.Connection.Disconnect();
            err = ConvertError.FromMbnToMbm(err);
            return err;
        }

        /// <summary>
        /// Returns Unkonown with the precheck error when the client is closed, the device is
        /// missing or the SIM is not initialized. Otherwise it converts the MbnApi activation
        /// state, with err taken from the connection's LastError.
        /// </summary>
        public ConnectionState GetConnectionState(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasService);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return ConnectionState.Unkonown;
            }

            MBN_ACTIVATION_STATE mbnConnectionState = m_interfaceManager.Connection.ConnectionState;
            err = ConvertError.FromMbnToMbm((int)m_interfaceManager.Connection.LastError);
            ConnectionState connectionState = ConvertEnum.MbnActivationStateToConnectionState(mbnConnectionState);
            return connectionState;
        }

        /// <summary>
        /// Byte counters come from the service manager, not from MbnApi.
        /// </summary>
        public DataCount GetDataCounters(ref int err)
        {
            return m_serviceManager.GetDataCounters(ref err);

        }

        /// <summary>
        /// Reads the raw MbnApi signal strength and converts it to a bar count with
        /// Converter.ConvertSignalStrength. The error is the signal object's LastError, read before
        /// the conversion.
        /// </summary>
        public int GetRssiBar(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.IsUnlocked);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return 0;
            }

            int rssiBar = (int)m_interfaceManager.Interface.Signal.SignalStrength;
            err = ConvertError.FromMbnToMbm((int)m_interfaceManager.Interface.Signal.LastError);
            
            rssiBar = Converter.ConvertSignalStrength(rssiBar);

            


            return rssiBar;
        }

        /// <summary>
        /// Returns the IP cached from updater reports without any device call, and leaves err
        /// unchanged. The result is an empty string before the first report and after any
        /// ResetDnsAddresses.
        /// </summary>
        public string GetIPAddress(ref int err)
        {
            if (m_IPAddress == null)
                return String.Empty;

            return m_IPAddress;
        }

        /// <summary>
        /// Returns the cached pair, which stays null until an update, SetDNSAddress or a reset
        /// writes it, and returns 0 in every case.
        /// </summary>
        public int GetDNSAddress(ref String dns1, ref String dns2)
        {
            dns1 = m_DnsAddress1;
            dns2 = m_DnsAddress2;

            return 0;
        }

        /// <summary>
        /// Overwrites only the local cache. The next DNS updater report replaces these values, and
        /// the service manager's SetDnsAddress, used on connect, is not called.
        /// </summary>
        public int SetDNSAddress(String dns1, String dns2)
        {
            m_DnsAddress1 = dns1;
            m_DnsAddress2 = dns2;

            return 0;
        }


        /// <summary>
        /// Requires an unlocked SIM. The status is built by the private GetNetworkStatus, and err
        /// is the interface's LastError afterwards.
        /// </summary>
        public NetworkStatus GetNetworkStatus(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.IsUnlocked);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return new NetworkStatus();
            }

            NetworkStatus status = GetNetworkStatus();
            err = ConvertError.FromMbnToMbm((int)m_interfaceManager.Interface.LastError);
            return status;
        }

        /// <summary>
        /// Mode 0 registers automatically with an empty provider ID and data class 0. Any other
        /// value registers manually on data.networkCode with the data class mapped from data.rat.
        /// data is read only in the manual case.
        /// </summary>
        public int SetPLMNSelectionMode(int mode, PLMNData data)
        {
            Errors preCheck = PreCheck(PreCheckState.IsUnlocked);
            if (preCheck != Errors.NO_ERROR)
            {
                return (int)preCheck;
            }

            int err;
                      
            if(mode == 0) //Automatic
            {
                err = m_interfaceManager.Interface.Registration.SetRegisterMode(MBN_REGISTER_MODE.MBN_REGISTER_MODE_AUTOMATIC, "",0);
            }
            else //Manual
            {
                err = m_interfaceManager.Interface.Registration.SetRegisterMode(MBN_REGISTER_MODE.MBN_REGISTER_MODE_MANUAL, data.networkCode, ConvertEnum.PLMNRatToDataClass(data.rat));
            }
            err = ConvertError.FromMbnToMbm(err);
            return err;
        }

        /// <summary>
        /// Returns 0 for automatic and 1 for any other register mode, matching the values
        /// SetPLMNSelectionMode accepts. err is taken from the interface's LastError, not the
        /// registration's.
        /// </summary>
        public int GetPLMNSelectionMode(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.IsUnlocked);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return 0;
            }

            int mode = (m_interfaceManager.Interface.Registration.RegisterMode == MBN_REGISTER_MODE.MBN_REGISTER_MODE_AUTOMATIC ? 0 : 1);
            err = ConvertError.FromMbnToMbm((int)m_interfaceManager.Interface.LastError);
            return mode;
        }

        /// <summary>
        /// Starts a network scan and returns only the start result. The provider list arrives later
        /// as a PLMNs identified event raised on OnScanNetworkComplete.
        /// </summary>
        public int GetPLMNSelection()
        {
            Errors preCheck = PreCheck(PreCheckState.IsUnlocked);
            if (preCheck != Errors.NO_ERROR)
            {
                return (int)preCheck;
            }

            int err = m_interfaceManager.Interface.ScanNetwork();

            int PLMNSelectionError = ConvertError.FromMbnToMbm((int)err);
            return PLMNSelectionError;
        }

        /// <summary>
        /// Simple verification of PIN code
        /// </summary>
        public int SIMVerify(SimUnlockType mode, String pin, String puk)
        {
            // First checks the requested unlock type against the current lock: a PUK attempt while
            // PIN or PIN2 is asked for, or a PIN attempt while PUK or PUK2 is asked for, returns
            // the literal 1002 without trying. The unlock then takes one of three routes. Unless
            // an open check fails first, the chosen route's result is published as an unlock event
            // and a retry event before its error is returned.
            int err = (int)Errors.NO_ERROR;

            //Check so that we are have the correct mode
            LockType currentLockType = GetSIMLockState(ref err);
     
            if((currentLockType == LockType.Pin || currentLockType == LockType.PinTwo) && mode == SimUnlockType.Puk)
                return 1002;

            if ((currentLockType == LockType.Puk || currentLockType == LockType.PukTwo) && mode == SimUnlockType.Pin)
                return 1002;
           
            UnlockResult result = new UnlockResult();

            // PUK unblocking needs administrator rights. When this process lacks them, the PIN and
            // PUK are handed to an elevated helper process through Unblocker, and no open check is
            // made on this route.
            if (mode == SimUnlockType.Puk && Unblocker.AdminMode() == false)
            {
                MbmDbg.Logg(Severity.Info, Block.GUI, "Win7Client.SIMVerify", "Starting admin process to perform unblock operation");
                //We need admin mode to unlock a sim in five edition
                result = Unblocker.SpawnAdminProcessToUnblock(pin, puk);
            }
            else if(mode == SimUnlockType.Network && m_VendorManager.IsSupported)//Can not be run from admin process since we communicate using Com drvier.
            {
                // The vendor route needs the client open.
                if (m_isOpen == false)
                    return (int)Errors.API_NOT_OPEN;

                result = m_VendorManager.EnterNetworkUnlockCode(pin);
            }
            else
            {
                // A network unlock falls through to the MbnApi path when vendor operations are
                // unavailable. SIMVerifyEx then maps the Network type through ConvertEnum like the
                // others.
                if (mode == SimUnlockType.Network && m_VendorManager.IsSupported == false)
                {
                    MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.SIMVerify", "Vendor Specific Operations are NOT supported, forced to use MbnApi instead!");
                }
                
                if (m_isOpen == false)
                    return (int)Errors.API_NOT_OPEN;

                result = SIMVerifyEx(mode, pin, puk);
            }

            // Both events go through the On... gates, so subscribers see them only while the
            // client is open and the types are enabled.
            SIMUnlockEventArgs unlockEvent = new SIMUnlockEventArgs(result.error);
            OnSIMUnlockEvent(this, unlockEvent);

            SIMUnlockRetryEventArgs retryEvent = new SIMUnlockRetryEventArgs(result.error, result.pin, result.puk);
            OnSIMUnlockRetryEvent(this, retryEvent);

            return result.error;
        }

        /// <summary>
        /// Performs the MbnApi PIN entry or PUK unblock and describes the resulting PIN state. A
        /// missing device, or a SIM that is already Ready, returns at once with counts of 3 and 10.
        /// PUK unblocking without admin rights returns API_NOT_SUPPORTED and leaves the counts
        /// unset.
        /// </summary>
        public UnlockResult SIMVerifyEx(SimUnlockType mode, String pin, String puk)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                UnlockResult result2 = new UnlockResult() { pin = 3, puk = 10, error = (int)preCheck };
                return result2;
            }
           
            int err = (int)Errors.NO_ERROR;

            LockType lockState = GetSIMLockState(ref err);
            
            if (lockState == LockType.Ready)
            {
                UnlockResult result2 = new UnlockResult() { pin = 3, puk = 10, error = (int)Errors.ALREADY_UNLOCKED };
                return result2;
            }


            if (mode == SimUnlockType.Puk)
            {
                if (Unblocker.AdminMode() == false)
                {
                    MbmDbg.Logg(Severity.Warning, Block.GUI, "Win7Client.SIMVerifyEx", "Unblocking not supported without admin rights");
                    return new UnlockResult{error = (int)Errors.API_NOT_SUPPORTED};
                }
                // Unblock takes the PUK first and the new PIN second.
                err = m_interfaceManager.Interface.PinManager.Unblock(ConvertEnum.SimUnlockTypeToMbnPinType(mode), puk, pin);
            }
            else
            {
                err = m_interfaceManager.Interface.PinManager.Enter(ConvertEnum.SimUnlockTypeToMbnPinType(mode), pin);
            }


            {    
                // The call's own error is overwritten by the PIN state read afterwards. A state
                // that still asks for a PIN gives SIM_BLOCKED with the remaining PIN attempts; a
                // state that asks for the PUK gives PIN_ERROR_ILLEGAL_PUK with the remaining PUK
                // attempts; any other state is success. Example: a wrong PIN with two tries left
                // yields pin 2, puk 10 and SIM_BLOCKED.
                UnlockResult result = new UnlockResult();
                result.error = ConvertError.FromMbnToMbm(err);

                if (m_interfaceManager.Interface.PinManager.PinState == MBN_PIN_STATE.MBN_PIN_STATE_ENTER)
                {
                    result.pin = (int)m_interfaceManager.Interface.PinManager.AttemptsRemaining;
                    result.puk = 10;
                    result.error = (int)Errors.SIM_BLOCKED;
                }
                else if (m_interfaceManager.Interface.PinManager.PinState == MBN_PIN_STATE.MBN_PIN_STATE_UNBLOCK)
                {
                    result.pin = 0;
                    result.puk = (int)m_interfaceManager.Interface.PinManager.AttemptsRemaining;
                    result.error = (int)Errors.PIN_ERROR_ILLEGAL_PUK;
                }
                else
                {
                    result.pin = 3;
                    result.puk = 10;
                    result.error = (int)Errors.NO_ERROR;
                }

                return result;
            }
        }

        /// <summary>
        /// Classifies the SIM from the interface ready state. For device locked, the PIN manager's
        /// error and PIN type decide; blocked maps to Puk, no SIM to NoSim, bad SIM to Other and
        /// failure to Unknown, and any other ready state counts as Ready. The raw MbnApi error of
        /// the object consulted is converted at the end.
        /// </summary>
        public LockType GetSIMLockState(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return LockType.Unknown;
            }

            LockType lockState = LockType.Unknown;

            int mbmError = (int)Errors.NO_ERROR;
            if (m_interfaceManager.Interface.ReadyState == MBN_READY_STATE.MBN_READY_STATE_DEVICE_LOCKED)
            {
                // For the listed PIN manager error codes, and when the PIN type is still NONE, the
                // PIN state is refreshed and the whole method runs again. The recursion continues
                // until the refreshed state no longer matches these tests.
                if ((uint)(m_interfaceManager.Interface.PinManager.LastError) == 0x8054000F || (uint)(m_interfaceManager.Interface.PinManager.LastError) == 0x8000000A
                    || m_interfaceManager.Interface.PinManager.LastError == 0x7FFFFFFE)
                {
                    m_interfaceManager.Interface.PinManager.UpdatePinState();
                    return GetSIMLockState(ref err);
                }

                // This code leaves the lock state Unknown but still reports the PIN manager's
                // error.
                if ((uint)(m_interfaceManager.Interface.PinManager.LastError) == 0x80070006)
                {
                    lockState = LockType.Unknown;
                }
                else
                {
                    if (m_interfaceManager.Interface.PinManager.PinType == MBN_PIN_TYPE.MBN_PIN_TYPE_NONE)
                    {
                        m_interfaceManager.Interface.PinManager.UpdatePinState();
                        return GetSIMLockState(ref err);
                    }

                    lockState = ConvertEnum.MbnPinTypeToLockType(m_interfaceManager.Interface.PinManager.PinType);
                }
                mbmError = (int)m_interfaceManager.Interface.PinManager.LastError;
            }
            else if (m_interfaceManager.Interface.ReadyState == MBN_READY_STATE.MBN_READY_STATE_DEVICE_BLOCKED)
            {
                lockState = LockType.Puk;
                mbmError = (int)m_interfaceManager.Interface.PinManager.LastError;
            }
            else if (m_interfaceManager.Interface.ReadyState == MBN_READY_STATE.MBN_READY_STATE_SIM_NOT_INSERTED)
            {
                lockState = LockType.NoSim;
                mbmError = (int)m_interfaceManager.Interface.LastError;
            }
            else if (m_interfaceManager.Interface.ReadyState == MBN_READY_STATE.MBN_READY_STATE_BAD_SIM)
            {
                lockState = LockType.Other;
                mbmError = (int)m_interfaceManager.Interface.LastError;
            }
            else if (m_interfaceManager.Interface.ReadyState == MBN_READY_STATE.MBN_READY_STATE_FAILURE)
            {
                lockState = LockType.Unknown;
                mbmError = (int)m_interfaceManager.Interface.LastError;
            }
            else
            {
                lockState = LockType.Ready;
                mbmError = (int)m_interfaceManager.Interface.LastError;
            }

            // The raw error is logged under its MbnErrors name before conversion.
            MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.GetSIMLockState", "LockType = " + lockState.ToString() + " Error: " + ((MbnErrors)(uint)mbmError).ToString());
            err = ConvertError.FromMbnToMbm(mbmError);
            return lockState;

        }



        /// <summary>
        /// Enables or disables a PIN facility with the given code; Puk is refused as unsupported.
        /// If the PIN state afterwards asks for the PUK, the error becomes PIN_ERROR_ILLEGAL_PUK
        /// and a lock status event with Puk is raised. Otherwise the facility is read again and
        /// published as a facility lock event with the remaining attempts.
        /// </summary>
        public int SetSIMLock(SimUnlockType lockType, bool enableLock, String pin)
        {
            Errors preCheck = PreCheck(PreCheckState.IsUnlocked);
            if (preCheck != Errors.NO_ERROR)
            {
                return (int)preCheck;
            }

            if (lockType == SimUnlockType.Puk)
            {
                return (int)Errors.API_NOT_SUPPORTED;
            }

            MBN_PIN_TYPE type = ConvertEnum.SimUnlockTypeToMbnPinType(lockType);

            int err = 0; 
            if (enableLock) //Enable
            {
                err = m_interfaceManager.Interface.PinManager.Enable(type, pin);
            }
            else //disable
            {
                err = m_interfaceManager.Interface.PinManager.Disable(type, pin);
            }

            err = ConvertError.FromMbnToMbm(err);

            if (m_interfaceManager.Interface.PinManager.PinState == MBN_PIN_STATE.MBN_PIN_STATE_UNBLOCK)
            {
                err = (int)Errors.PIN_ERROR_ILLEGAL_PUK;
                OnSIMLockStatusEvent(this, new SIMLockStatusEventArgs(err, LockType.Puk));
            }
            else
            {
                int errorCode = (int)Errors.NO_ERROR;
                // The re-read uses its own error variable, so a failed read does not replace the
                // error being returned.
                bool lockResult = GetSIMLock(lockType, ref errorCode) == SimlockFacilityState.LockActive;


                OnFacilityLockEvent(this, new FacilityLockEventArgs(err, lockResult, (int)m_interfaceManager.Interface.PinManager.AttemptsRemaining));
            }

            return err;
            
        }

        /// <summary>
        /// Asks the PIN manager for the facility mode, with err set by GetPinMode. Only ENABLED
        /// counts as LockActive; any other mode, including the result of a failed read, is
        /// LockNotActive.
        /// </summary>
        public SimlockFacilityState GetSIMLock(SimUnlockType lockType, ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.IsUnlocked);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return SimlockFacilityState.LockNotAvailable;
            }

            if (lockType == SimUnlockType.Puk)
            {
                err = (int)Errors.API_NOT_SUPPORTED;
                return SimlockFacilityState.LockNotAvailable;
            }

            MBN_PIN_TYPE type = ConvertEnum.SimUnlockTypeToMbnPinType(lockType);
            
            MBN_PIN_MODE mode =  m_interfaceManager.Interface.PinManager.GetPinMode(type, ref err);

            SimlockFacilityState simLockState = SimlockFacilityState.LockNotAvailable;
            if(mode == MBN_PIN_MODE.MBN_PIN_MODE_ENABLED)
                simLockState = SimlockFacilityState.LockActive;
            else
                simLockState = SimlockFacilityState.LockNotActive;

            return simLockState;  
        }
     
        /// <summary>
        /// Changes PIN1. The error is taken from the PIN manager's LastError rather than from the
        /// call's return value. A facility lock event then reports the PIN lock state and the
        /// remaining attempts.
        /// </summary>
        public int SetSIMPassword(String oldPIN, String newPin)
        {
            Errors preCheck = PreCheck(PreCheckState.IsUnlocked);
            if (preCheck != Errors.NO_ERROR)
            {
                return (int)preCheck;
            }

            m_interfaceManager.Interface.PinManager.Change(MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1, oldPIN, newPin);
            int err = ConvertError.FromMbnToMbm((int)m_interfaceManager.Interface.PinManager.LastError);

            int errorCode = (int)Errors.NO_ERROR;

            bool lockResult = GetSIMLock(SimUnlockType.Pin, ref errorCode) == SimlockFacilityState.LockActive;


            OnFacilityLockEvent(this, new FacilityLockEventArgs(err, lockResult, (int)m_interfaceManager.Interface.PinManager.AttemptsRemaining));

            return err;
        }

       
        /// <summary>
        /// Reports attempt counts from the current PIN state with the same mapping as SIMVerifyEx.
        /// A failed precheck gives -1 for both counts along with its error.
        /// </summary>
        public UnlockResult GetPinInformation()
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                UnlockResult result = new UnlockResult { pin = -1, puk = -1, error = (int)preCheck};
                return result;
            }

            if (0x8054000F == (uint)m_interfaceManager.Interface.PinManager.LastError) //Bad SIM. A unknown state for a fixed time so UI can read it.
            {
                m_interfaceManager.Interface.PinManager.UpdatePinState();
            }
          
            UnlockResult unlockResult = new UnlockResult();

            if (m_interfaceManager.Interface.PinManager.PinState == MBN_PIN_STATE.MBN_PIN_STATE_ENTER)
            {
                unlockResult.pin = (int)m_interfaceManager.Interface.PinManager.AttemptsRemaining;
                unlockResult.puk = 10;
                unlockResult.error = (int)Errors.SIM_BLOCKED;
            }
            else if (m_interfaceManager.Interface.PinManager.PinState == MBN_PIN_STATE.MBN_PIN_STATE_UNBLOCK)
            {
                unlockResult.pin = 0;
                unlockResult.puk = (int)m_interfaceManager.Interface.PinManager.AttemptsRemaining;
                unlockResult.error = (int)Errors.PIN_ERROR_ILLEGAL_PUK;
            }
            else
            {
                unlockResult.pin = 3;
                unlockResult.puk = 10;
                unlockResult.error = (int)Errors.NO_ERROR;
            }

            return unlockResult;
        }

        /// <summary>
        /// Profile operations need only a present device, so they work while the SIM is still
        /// locked.
        /// </summary>
        public int SetCurrentProfile(int id)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                return (int)preCheck;
            }

            return m_profileManager.SetCurrentProfile(id); 
        }

        public CurrentProfile GetCurrentProfile(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return new CurrentProfile();
            }

            return m_profileManager.GetCurrentProfile(ref err);
        }

        public int AddProfile(Profile newProfile, ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return 0;
            }

            return m_profileManager.AddProfile(newProfile, ref err);
        }

        public System.Collections.ArrayList GetProfileList(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return new ArrayList();
            }

            return m_profileManager.GetProfileList(ref err);
        }

        public int ModifyProfile(Profile modifiedProfile)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                return (int)preCheck;
            }

            return m_profileManager.ModifyProfile(modifiedProfile);
        }

        public int DeleteProfile(int id)
        {
            Errors preCheck = PreCheck(PreCheckState.HasDevice);
            if (preCheck != Errors.NO_ERROR)
            {
                return (int)preCheck;
            }

            return m_profileManager.DeleteProfile(id);
        }

        /// <summary>
        /// GPS calls go straight to the service manager without a precheck; it reports its own
        /// errors.
        /// </summary>
        public int GetGPSPort(ref int err)
        {
            return m_serviceManager.GetGPSPort(ref err);
        }

        public int EnableGPS(GPSMode mode, int fixInterval)
        {
            return m_serviceManager.EnableGPS(mode, fixInterval);
        }

        public int DisableGPS()
        {
            return m_serviceManager.DisableGPS();
        }

        public int SetGPSMode(GPSMode mode)
        {
            return m_serviceManager.SetGPSMode(mode);
        }

        public GPSMode GetGPSMode(ref int err)
        {
            return m_serviceManager.GetGPSMode(ref err);
        }

        public int SetGPSFixInterval(int fixInterval)
        {
            return m_serviceManager.SetGPSFixInterval(fixInterval);
        }

        public int GetGPSFixInterval(ref int err)
        {
            return m_serviceManager.GetGPSFixInterval(ref err);
        }

        public GpsState GetGpsState(ref int err)
        {
            return m_serviceManager.GetGpsState(ref err);
        }

        public GpsSuplConfig GetGpsSuplConfig(ref int err)
        {
            return m_serviceManager.GetGpsSuplConfig(ref err);
        }

        public int SetGpsSuplConfig(GpsSuplConfig config)
        {
            return m_serviceManager.SetGpsSuplConfig(config);
        }

        public GpsSupport GetGpsSupport(ref int err)
        {
            return m_serviceManager.GetGpsSupport(ref err);
        }

        public int VerifySuplNotification(int p_messageID, bool p_allow)
        {
            return m_serviceManager.VerifySuplNotification(p_messageID, p_allow);
        }

        public GpsAutoSensingConfig GetGpsAutoSensingConfig(ref int err)
        {
            return m_serviceManager.GetGpsAutoSensingConfig(ref err);
        }

        public int SetGpsAutoSensingConfig(GpsAutoSensingConfig config)
        {
            return m_serviceManager.SetGpsAutoSensingConfig(config);
        }

        public Position GetGpsPosition(ref int err)
        {
            return m_serviceManager.GetGpsPosition(ref err);
        }

        /// <summary>
        /// Message reads and writes need HasService. On failure an empty result is returned with
        /// the precheck error.
        /// </summary>
        public SMSContent GetSMS(int index, ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasService);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return new SMSContent();
            }

            return m_smsManager.GetSMS(index, ref err);
        }

        public List<SMSContent> GetSMSList(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasService);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return new List<SMSContent>();
            }

            return m_smsManager.GetSMSList(ref err);
        }

        public int SendSMS(SMSContent sms, ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasService);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return 0;
            }

            return m_smsManager.SendSMS(sms, ref err);
        }

        /// <summary>
        /// Returns -1 with API_NOT_SUPPORTED without any precheck.
        /// </summary>
        public int SendStoredSMS(int index, ref int err)
        {
            err = (int)Errors.API_NOT_SUPPORTED;
            return -1;
        }

        public int SaveSMS(SMSContent sms, ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasService);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return 0;
            }

            return m_smsManager.SaveSMS(sms, ref err);
        }

        public int DeleteSMS(int index, ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasService);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return 0;
            }

            return m_smsManager.DeleteSMS(index, ref err);
        }

        public SMSStorageStatus GetSMSStorageStatus(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasService);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return new SMSStorageStatus();
            }

            return m_smsManager.GetSMSStorageStatus(ref err);
        }

        public SMSUnreadMsg GetNbrOfNewSMS(ref int err)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Needs only an unlocked SIM. On failure the returned config has an empty string as
        /// service centre rather than an unset value.
        /// </summary>
        public SMSConfig GetSMSConfig(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.IsUnlocked);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return new SMSConfig { serviceCenter = "" };
            }

            return m_smsManager.GetSMSConfig(ref err);
        }

        public int SetSMSConfig(SMSConfig smsConfig)
        {
            Errors preCheck = PreCheck(PreCheckState.IsUnlocked);
            if (preCheck != Errors.NO_ERROR)
            {
                return (int)preCheck;
            }

            return m_smsManager.SetSMSConfig(smsConfig);
        }

        /// <summary>
        /// Restoring defaults needs the full HasService check, unlike reading or setting the
        /// config.
        /// </summary>
        public SMSConfig SetSMSDefaultConfig(ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasService);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return new SMSConfig { serviceCenter = "" };
            }

            return m_smsManager.SetSMSDefaultConfig(ref err);
        }

        /// <summary>
        /// Needs only Open, so the mode can be set before a device is present.
        /// </summary>
        public int SetSMSMode(SMSMode mode)
        {
            Errors preCheck = PreCheck(PreCheckState.IsOpen);
            if (preCheck != Errors.NO_ERROR)
            {
                return (int)preCheck;
            }

            return m_smsManager.SetSMSMode(mode);
        }

        public SMSPdu GetSMS_PDU(int index, ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasService);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return new SMSPdu();
            }

            return m_smsManager.GetSMS_PDU(index, ref err);
        }

        public List<SMSPdu> GetSMSList_PDU(SMSReadParameter readParam, ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasService);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return new List<SMSPdu>();
            }

            return m_smsManager.GetSMSList_PDU(readParam, ref err);
        }

        public int SendSMS_PDU(SMSPdu sms, ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasService);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return 0;
            }

            return m_smsManager.SendSMS_PDU(sms, ref err);
        }

        public int SendStoredSMS_PDU(int index, ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasService);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return 0;
            }

            return m_smsManager.SendStoredSMS_PDU(index, ref err);
        }

        public int SaveSMS_PDU(SMSPdu sms, ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasService);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return 0;
            }

            return m_smsManager.SaveSMS_PDU(sms, ref err);
        }

        public int DeleteSMS_PDU(int index, ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasService);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return 0;
            }

            return m_smsManager.DeleteSMS_PDU(index, ref err);
        }

        public int DeleteSMS_PDU(SMSDeleteParameter deleteParam, ref int err)
        {
            Errors preCheck = PreCheck(PreCheckState.HasService);
            if (preCheck != Errors.NO_ERROR)
            {
                err = (int)preCheck;
                return 0;
            }

            return m_smsManager.DeleteSMS_PDU(deleteParam, ref err);
        }

        public int SetPreferredSmsStorage(SmsStorage mem1, SmsStorage mem2, SmsStorage mem3)
        {
            throw new System.NotImplementedException();
        }

        public SmsStorageStatusPdu GetSmsStorageStatus_PDU(ref int err)
        {
            throw new System.NotImplementedException();
        }

        public string GetSmsServiceCenterNumber(ref int err)
        {
            // Reads the service centre from the SMS manager without the precheck that GetSMSConfig
            // applies.
            return m_smsManager.GetSMSConfig(ref err).serviceCenter;
        }

        public SMSConnectionType GetSmsConnectionType(ref int err)
        {
            throw new System.NotImplementedException();
        }

        public int SetSmsConnectionType(SMSConnectionType type)
        {
            throw new System.NotImplementedException();
        }
        
        /// <summary>
        /// Phone book calls go straight to the service manager.
        /// </summary>
        public List<PhoneBookPost> GetPhoneBook(ref int err)
        {
            return m_serviceManager.GetPhoneBook(ref err);
        }

        public int DeletePostInPhoneBook(PhoneBookPost post)
        {
            return m_serviceManager.DeletePostInPhoneBook(post);
        }

        public int SavePostToPhoneBook(PhoneBookPost post)
        {
            return m_serviceManager.SavePostToPhoneBook(post);
        }

        public PhoneBookStorageStatus GetPhoneBookStorageStatus(ref int err)
        {
            return m_serviceManager.GetPhoneBookStorageStatus(ref err);
        }

        /// <summary>
        /// Answers a pending certificate prompt by its message ID. The prompt itself arrived as a
        /// CertificateUnknown event from the service manager.
        /// </summary>
        public int VerifyUnknownCertificate(int p_messageID, bool p_allow)
        {
            return m_serviceManager.VerifyUnknownCertificate(p_messageID, p_allow);
        }

        public int VerifyProvisioningDocument(int p_messageID, bool p_allow, string pin)
        {
            return m_serviceManager.VerifyProvisioningDocument(p_messageID, p_allow, pin);
        }


        /// <summary>
        /// Each level includes the ones below it. The tests run in order, so the first missing
        /// condition decides the error. Example: IsUnlocked on an open client with a device whose
        /// ready state is DEVICE_LOCKED returns SIM_PIN_REQUIRED. Any other ready state except
        /// INITIALIZED, such as no SIM or blocked, returns SIM_PUK_REQUIRED.
        /// </summary>
        private Errors PreCheck(PreCheckState preCheck)
        {
            if (!m_isOpen)
            {
                return Errors.API_NOT_OPEN;
            }

            // Comparing the cast values makes the enum order stand for the ladder, so the
            // PreCheckState values must keep increasing.
            if ((int)preCheck > (int)PreCheckState.IsOpen)
            {
                if (!m_interfaceManager.Interface.HasDevice)
                {
                    return Errors.NO_DEVICE_ACCESS;
                }
            }

            if ((int)preCheck > (int)PreCheckState.HasDevice)
            {
                if (m_interfaceManager.Interface.ReadyState != MBN_READY_STATE.MBN_READY_STATE_INITIALIZED)
                {
                    if (m_interfaceManager.Interface.ReadyState == MBN_READY_STATE.MBN_READY_STATE_DEVICE_LOCKED)
                    {
                        return Errors.SIM_PIN_REQUIRED;
                    }
                    else
                    {
                        return Errors.SIM_PUK_REQUIRED;
                    }
                }
            }

            // For HasService the last block tests HasDevice again after the ready-state check. No
            // registration state is tested here.
            if ((int)preCheck > (int)PreCheckState.IsUnlocked)
            {
                if (!m_interfaceManager.Interface.HasDevice)
                {
                    return Errors.NO_DEVICE_ACCESS;
                }
            }

            return Errors.NO_ERROR;
        }

        /// <summary>
        /// Fills each field from the MbnApi registration object without checking errors. Callers
        /// read a LastError afterwards.
        /// </summary>
        private NetworkStatus GetNetworkStatus()
        {
            NetworkStatus ns = new NetworkStatus();

            ns.hasService = ConvertEnum.MbnReqistrationStateToHasService(m_interfaceManager.Interface.Registration.RegisterState);
            ns.networkCode = m_interfaceManager.Interface.Registration.ProviderID;
            ns.OperatorName = m_interfaceManager.Interface.Registration.ProviderName; 
            ns.registration = ConvertEnum.MbnReqistrationStateToRegistrationType(m_interfaceManager.Interface.Registration.RegisterState);
            ns.service = ConvertEnum.MbnDataClassToServiceType(m_interfaceManager.Interface.Registration.CurrentDataClass);
            

            //MNC == 24004 are networks for internal use i.e the mobilephone operators
            int err = 0;
            // The IMSI is read through the public getter, which applies its own precheck. On
            // failure it is an empty string and neither override below matches.
            String imsi = GetIMSI(ref err);
            // Example: registered on network code 24004 as Roaming with an IMSI starting 24002 is
            // reported as Home, with the fixed operator name set below.
            if (ns.networkCode == "24004" && ns.registration == RegistrationType.Roaming && imsi.StartsWith("24002"))
            {
                ns.registration = RegistrationType.Home;
                ns.OperatorName = "3";

            }
            //MNC == 24004 are networks for internal use i.e the mobilephone operators
            if (ns.networkCode == "24004" && ns.registration == RegistrationType.Roaming && imsi.StartsWith("24008"))
            {
                ns.registration = RegistrationType.Home;
                ns.OperatorName = "Telenor SE";
            }

            return ns;
        }

        #region MBN API Event Handlers

        /// <summary>
        /// Runs each MbnApi notification on a new thread so the callback returns at once.
        /// Notifications can therefore be handled at the same time as each other and finish in any
        /// order. The thread is tracked for Dispose.
        /// </summary>
        private void ConvertToMBMEvent(MbnEvents e)
        {
            Thread newThread = new Thread(new ThreadStart(
                 delegate
                 {
                     // The start time is used only for the runtime written to the log when the
                     // thread finishes.
                     DateTime startTime = DateTime.Now;

                     try
                     {
                         ConvertToMBMEventThread(e);
                     }
                     catch (Exception exp)
                     {
                         MbmDbg.LogException(exp, Block.API, "Win7Client.ConvertToMBMEvent", "an exception occured while handling an event");
                         // The exception is logged and the worker thread then ends, so the log
                         // keeps the event name and the process keeps running.
                         return;
                     }


                     MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.ConvertToMBMEvent", "EventHandling: Thread finished, MbnEvent: {0},ThreadId:{1} Runtime {2}", e, Thread.CurrentThread.ManagedThreadId, DateTime.Now - startTime);
                 }
                    
                    ));
            
            m_activeEventThreads.Add(newThread);
            newThread.Start();

            // Pruning after Start can already drop the new thread if it has finished. The logged
            // count is taken after pruning.
            m_activeEventThreads.RemoveAll(p => !p.IsAlive);
            
            MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.ConvertToMBMEvent", "EventHandling: New Thread Started, MbnEvent:" + e + ", ActiveThreads: {0}, Incoming ThreadId: {1}, Outgoing ThreadId: {2}", m_activeEventThreads.Count, Thread.CurrentThread.ManagedThreadId, newThread.ManagedThreadId);

        }

        /// <summary>
        /// Translates each MbnApi notification into the MBM events it can affect. The Throw helpers
        /// read the current state instead of using data carried by the notification. Cases that
        /// only break raise nothing.
        /// </summary>
        private void ConvertToMBMEventThread(MbnEvents e)
        {
             int errorCode;
            switch (e)
            {
                case MbnEvents.OnInterfaceArrival:
                    break;
                case MbnEvents.OnInterfaceRemoval:
                    // The event carries the current HasDevice value rather than a fixed flag.
                    ThrowDeviceInsertedEvent();
                    break;
                case MbnEvents.OnInterfaceCapabilityAvailable:
                    m_interfaceManager.Interface.PinManager.UpdatePinState(); //Needed to update pinState(Check if SIM is attached and unlocked) when starting with out SIM.
                    ThrowDeviceCommunicatingEvent();
                    // Raised after the PIN state refresh above, so GetSIMLockState reads updated
                    // PIN data.
                    ThrowSIMLockStatusEvent();
                    m_profileManager.ReSetCurrentProfile();
                    break;
                case MbnEvents.OnEmergencyModeChange:
                    break;
                case MbnEvents.OnReadyStateChange:
                    ThrowSIMLockStatusEvent();
                    ThrowRadioEvent();
                    ThrowNetworkStatusEvent();
                    break;
                case MbnEvents.OnHomeProviderAvailable:
                    break;
                case MbnEvents.OnPreferredProvidersChange:
                    break;
                case MbnEvents.OnScanNetworkComplete:
                    ThrowPLMNsIdentifiedEvent();
                    break;
                case MbnEvents.OnSetPreferredProvidersComplete:
                    break;
                case MbnEvents.OnSubscriberInformationChange:
                    // The current profile is applied again whenever capability or subscriber
                    // information arrives.
                    m_profileManager.ReSetCurrentProfile();
                    break;
                case MbnEvents.OnSignalStateChange:
                    ThrowSignalStrengthEvent();
                    break;
                case MbnEvents.OnRadioStateChange:
                    ThrowRadioEvent();
                    ThrowWirelessDisableStateChanged();
                    break;
                case MbnEvents.OnSetSoftwareRadioStateComplete:
                    ThrowRadioEvent();
                    break;
                case MbnEvents.OnGetPinStateComplete:
                    break;
                case MbnEvents.OnPinListAvailable:
                    ThrowSIMLockStatusEvent();
                    break;
                case MbnEvents.OnProvisionedContextListChange:
                    break;
                case MbnEvents.OnSetProvisionedContextComplete:
                    break;
                case MbnEvents.OnPacketServiceStateChange:
                    ThrowNetworkStatusEvent();
                    break;
                case MbnEvents.OnRegisterModeAvailable:
                    ThrowNetworkStatusEvent();
                    ThrowPLMNSelectionModeEvent();
                    break;
                case MbnEvents.OnRegisterStateChange:
                    ThrowNetworkStatusEvent();
                    ThrowPLMNSelectionModeEvent();
                    break;
                case MbnEvents.OnSetRegisterModeComplete:
                    ThrowNetworkStatusEvent();
                    ThrowPLMNSelectionModeEvent();
                    break;
                case MbnEvents.OnConnectionArrival:
                    ThrowConnectionStatusEvent();
                    break;
                case MbnEvents.OnConnectionRemoval:
                    ThrowConnectionStatusEvent();
                    ThrowNetworkStatusEvent();
                    break;
                // The profile manager checks reconnect status against the new state before
                // subscribers hear of the connection change.
                case MbnEvents.OnConnectComplete:
                    errorCode = (int)Errors.NO_ERROR;
                    m_profileManager.CheckReconnectStatus(GetConnectionState(ref errorCode));
                    ThrowConnectionStatusEvent();
                    break;
                case MbnEvents.OnConnectStateChange:
                    ThrowConnectionStatusEvent();
                    break;
                case MbnEvents.OnDisconnectComplete:
                    ThrowConnectionStatusEvent();              
                    break;
                case MbnEvents.OnVoiceCallStateChange:
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// The Throw helpers wrap freshly read device state in CoreEventArgs and pass it to
        /// OnCoreEvent, the same entry point used by the managers' events.
        /// </summary>
        private void ThrowDeviceInsertedEvent()
        {
            OnCoreEvent(this, new CoreEventArgs(EventType.DeviceInsertedEvent, new DeviceInsertedEventArgs((uint)Errors.NO_ERROR, m_interfaceManager.Interface.HasDevice)));
        }

        private void ThrowDeviceCommunicatingEvent()
        {
            OnCoreEvent(this, new CoreEventArgs(EventType.DeviceCommunicatingEvent, new DeviceCommunicatingEventArgs((uint)Errors.NO_ERROR, m_interfaceManager.Interface.HasDevice)));
        }

        private void ThrowPLMNsIdentifiedEvent()
        {
            
            // No precheck: the interface's LastError and the visible providers, converted to a
            // PLMN list, are sent as read.
            OnCoreEvent(this, new CoreEventArgs(EventType.PLMNsIdentifiedEvent, new PLMNsIdentifiedEventArgs(m_interfaceManager.Interface.LastError, Converter.ProviderListToPLMNList(m_interfaceManager.Interface.VisibleProviders))));
        }

        /// <summary>
        /// Signal, radio, network and connection events are dropped unless PreCheck passes at
        /// IsUnlocked, so subscribers see none of them while a PIN is outstanding.
        /// </summary>
        private void ThrowSignalStrengthEvent()
        {
            if (PreCheck(PreCheckState.IsUnlocked) != Errors.NO_ERROR)
            {
                return;
            }

            int signalStrengthBar = Converter.ConvertSignalStrength((int)m_interfaceManager.Interface.Signal.SignalStrength);
            int error = m_interfaceManager.Interface.Signal.LastError;
                
            OnCoreEvent(this, new CoreEventArgs(EventType.SignalStrengthEvent, new SignalStrengthEventArgs(signalStrengthBar, error)));
        }

        private void ThrowRadioEvent()
        {
            if (PreCheck(PreCheckState.IsUnlocked) != Errors.NO_ERROR)
            {
                return;
            }

            int err = (int)Errors.NO_ERROR;
            bool isOn = GetRadioState(ref err);

            // A failed read is not published. The mode is reported as ThreeGPreferred whatever the
            // actual mode is.
            if (err == (int)Errors.NO_ERROR)
            {
                OnCoreEvent(this, new CoreEventArgs(EventType.RadioEvent, new RadioEventArgs(err, isOn, RadioMode.ThreeGPreferred)));
            }
        }

        private void ThrowNetworkStatusEvent()
        {
            if (PreCheck(PreCheckState.IsUnlocked) != Errors.NO_ERROR)
            {
                return;
            }

            NetworkStatus status = GetNetworkStatus();
             
            int error = ConvertError.FromMbnToMbm((int)m_interfaceManager.Interface.Registration.LastError);
            // Published only when the registration's LastError converts to NO_ERROR.
            if (error == (int)Errors.NO_ERROR)
            {
                OnCoreEvent(this, new CoreEventArgs(EventType.NetworkStatusEvent, new NetworkStatusEventArgs(error, status.hasService, status.service, status.registration, status.OperatorName, status.networkCode)));
            }


        }

        /// <summary>
        /// Publishes the connection state with the connection's LastError, even when that error is
        /// set. After a disconnect it waits 200 ms and asks the vendor manager to attach to the
        /// network, unless a suspend is in progress.
        /// </summary>
        private void ThrowConnectionStatusEvent()
        {
            if (PreCheck(PreCheckState.IsUnlocked) != Errors.NO_ERROR)
            {
                return;
            }

            ConnectionState status = ConvertEnum.MbnActivationStateToConnectionState(m_interfaceManager.Connection.ConnectionState);
            int error = ConvertError.FromMbnToMbm((int)m_interfaceManager.Connection.LastError);
           
            OnCoreEvent(this, new CoreEventArgs(EventType.ConnectionStatusEvent, new ConnectionStatusEventArgs(error, status, ConnectionType.Ndis, "")));

            if(status == ConnectionState.Disconnected)
            {
                if (enterSleepState == false)
                {
                    MbmDbg.Logg(Severity.Info, Block.API, "Win7Client", "A disconnect event was recived, Attach the module");
                    Thread.Sleep(200);
                    m_VendorManager.AttachToNetwork();
                }
                else
                    MbmDbg.Logg(Severity.Info, Block.API, "Win7Client", "A disconnect event was recived, Do not attach since we are in a suspended state.");
            }
        }

        private void ThrowPLMNSelectionModeEvent()
        {
            // The mapping here is the mirror of GetPLMNSelectionMode: MANUAL is 1 and any other
            // mode 0, while there AUTOMATIC is 0 and any other mode 1. The two agree for the
            // automatic and manual modes.
            int mode = m_interfaceManager.Interface.Registration.RegisterMode == MBN_REGISTER_MODE.MBN_REGISTER_MODE_MANUAL ? 1 : 0;

            int PLMNSelectionError = ConvertError.FromMbnToMbm((int)m_interfaceManager.Interface.Registration.LastError);
            OnCoreEvent(this, new CoreEventArgs(EventType.PLMNSelectionModeEvent, new PLMNSelectionModeEventArgs(PLMNSelectionError, mode)));
        }

        /// <summary>
        /// Suppressed only when the lock-state error is DEVICE_BLOCKED. Other errors are published
        /// along with the lock type.
        /// </summary>
        private void ThrowSIMLockStatusEvent()
        {
            int err = (int)Errors.NO_ERROR;
            LockType lockType = GetSIMLockState(ref err);

            if (err != (int)Errors.DEVICE_BLOCKED)
            {
                OnCoreEvent(this, new CoreEventArgs(EventType.SIMLockStatusEvent, new SIMLockStatusEventArgs(err, lockType)));
            }
        }

        /// <summary>
        /// Published only when the hardware radio read succeeded.
        /// </summary>
        private void ThrowWirelessDisableStateChanged()
        {
            if (PreCheck(PreCheckState.HasDevice) != Errors.NO_ERROR)
            {
                return;
            }

            int err = (int)Errors.NO_ERROR;
            WirelessDisableState wirelessDisableState = GetWirelessDisableState(ref err);

            if (err == (int)Errors.NO_ERROR)
            {
                OnCoreEvent(this, new CoreEventArgs(EventType.WirelessDisableStateChanged, new WirelessDisableStateChangedEventArgs(wirelessDisableState, err)));
            }
        }


        #endregion  //MBN API event Handlers//

        #region OnEvent    //Eventhantering av modulens event//

        /// <summary>
        /// Single dispatch point for every event, whether raised here or by a manager. It logs the
        /// event, casts EventArgs to the type for its EventType and calls the matching On...
        /// method. Statistics events are logged at Verbose and the rest at Info. Types without a
        /// case, such as ChannelUpdate, are ignored here.
        /// </summary>
        private void OnCoreEvent(object sender, CoreEventArgs e)
        {
            if (e.EventType == EventType.ConnectionStatisticsEvent)
                MbmDbg.Logg(Severity.Verbose, Block.API, "Win7Client.OnCoreEvent", "EventHandling: Event Sent From API, MbmEvent: {0}, Outgoing ThreadId: {1}", e.EventType.ToString(), Thread.CurrentThread.ManagedThreadId);
            else
                 MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.OnCoreEvent", "EventHandling: Event Sent From API, MbmEvent: {0}, Outgoing ThreadId: {1}", e.EventType.ToString(), Thread.CurrentThread.ManagedThreadId);

            switch (e.EventType)
            {
                case EventType.DeviceInsertedEvent:
                    DeviceInsertedEventArgs cardInsert = e.EventArgs as DeviceInsertedEventArgs;
                    OnCardInserted(this, cardInsert);
                    break;
                case EventType.DeviceCommunicatingEvent:
                    DeviceCommunicatingEventArgs communicating = e.EventArgs as DeviceCommunicatingEventArgs;
                    OnCommunicating(this, communicating);
                    break;
                case EventType.ConnectionStatusEvent:
                    ConnectionStatusEventArgs connect = e.EventArgs as ConnectionStatusEventArgs;
                    OnConnectionStatusEvent(this, connect);
                    break;
                case EventType.ConnectionStatisticsEvent:
                    ConnectionStatisticsEventArgs dataCounter = e.EventArgs as ConnectionStatisticsEventArgs;
                    OnConnectionStatisticsEvent(this, dataCounter);
                    break;
                case EventType.SIMLockStatusEvent:
                    SIMLockStatusEventArgs simLock = e.EventArgs as SIMLockStatusEventArgs;
                    OnSIMLockStatusEvent(this, simLock);
                    break;
                case EventType.SIMUnlockEvent:
                    SIMUnlockEventArgs simUnlock = e.EventArgs as SIMUnlockEventArgs;
                    OnSIMUnlockEvent(this, simUnlock);
                    break;
                case EventType.SIMUnlockRetryEvent:
                    SIMUnlockRetryEventArgs retry = e.EventArgs as SIMUnlockRetryEventArgs;
                    OnSIMUnlockRetryEvent(this, retry);
                    break;
                case EventType.FacilityLockEvent:
                    FacilityLockEventArgs facility = e.EventArgs as FacilityLockEventArgs;
                    OnFacilityLockEvent(this, facility);
                    break;
                case EventType.RadioEvent:
                    RadioEventArgs radio = e.EventArgs as RadioEventArgs;
                    OnRadioEvent(this, radio);
                    break;
                case EventType.SignalStrengthEvent:
                    SignalStrengthEventArgs signal = e.EventArgs as SignalStrengthEventArgs;
                    OnSignalStrengthEvent(this, signal);
                    break;
                case EventType.NetworkStatusEvent:
                    NetworkStatusEventArgs network = e.EventArgs as NetworkStatusEventArgs;
                    OnNetworkServiceEvent(this, network);
                    break;
                case EventType.PLMNsIdentifiedEvent:
                    PLMNsIdentifiedEventArgs identified = e.EventArgs as PLMNsIdentifiedEventArgs;
                    OnPLMNsIdentifiedEvent(this, identified);
                    break;
                case EventType.PLMNSelectionModeEvent:
                    PLMNSelectionModeEventArgs mode = e.EventArgs as PLMNSelectionModeEventArgs;
                    OnPLMNSelectionModeEvent(this, mode);
                    break;
                case EventType.GPSDeviceFoundEvent:
                    GPSDeviceFoundEventArgs deviceFound = e.EventArgs as GPSDeviceFoundEventArgs;
                    OnGPSDeviceFoundEvent(this, deviceFound);
                    break;
                case EventType.GPSStatusEvent:
                    GPSStatusEventArgs gps = e.EventArgs as GPSStatusEventArgs;
                    OnGPSStatusEvent(this, gps);
                    break;
                case EventType.GPSModeChangedEvent:
                    GPSModeChangedEventArgs gpsMode = e.EventArgs as GPSModeChangedEventArgs;
                    OnGPSModeChangedEvent(this, gpsMode);
                    break;
                case EventType.SMSRecivedEvent:
                    SMSRecivedEventArgs received = e.EventArgs as SMSRecivedEventArgs;
                    OnSMSRecivedEvent(this, received);
                    break;
                case EventType.SMSSentEvent:
                    SMSSentEventArgs sent = e.EventArgs as SMSSentEventArgs;
                    OnSmsSentEvent(this, sent);
                    break;
                case EventType.SMSMemoryFullEvent:
                    SMSMemoryFullEventArgs full = e.EventArgs as SMSMemoryFullEventArgs;
                    OnSMSMemoryFullEvent(this, full);
                    break;
                case EventType.ProfileStatusChangedEvent:
                    ProfileStatusChangedEventArgs profileStatus = e.EventArgs as ProfileStatusChangedEventArgs;
                    OnProfileStatusChangedEvent(this, profileStatus);
                    break;
                case EventType.SMSRecivedDeliveryReportEvent:
                    SMSRecivedDeliveryReportEventArgs deliveryReport = e.EventArgs as SMSRecivedDeliveryReportEventArgs;
                    OnSMSRecivedDeliveryReportEvent(this, deliveryReport);
                    break;
                case EventType.SMSRecivedClassZeroEvent:
                    SMSRecivedClassZeroEventArgs smsRecivedClassZero = e.EventArgs as SMSRecivedClassZeroEventArgs;
                    OnSMSRecivedClassZeroEvent(this, smsRecivedClassZero);
                    break;
                case EventType.SMSRecivedPDUEvent:
                    SMSRecivedPDUEventArgs smsRecivedPDU = e.EventArgs as SMSRecivedPDUEventArgs;
                    OnSMSRecivedPDUEvent(this, smsRecivedPDU);
                    break;
                case EventType.WirelessDisableStateChanged:
                    WirelessDisableStateChangedEventArgs wireless = e.EventArgs as WirelessDisableStateChangedEventArgs;
                    OnWirelessDisableStateChangedEvent(this, wireless);
                    break;
                case EventType.GpsSuplNotify:
                    GPSSuplNotifyEventArgs gpsSuplNotify = e.EventArgs as GPSSuplNotifyEventArgs;
                    OnGpsSuplNotifyEvent(this, gpsSuplNotify);
                    break;
                case EventType.GpsStateChangedEvent:
                    GPSStateChangedEventArgs gpsState = e.EventArgs as GPSStateChangedEventArgs;
                    OnGPSStateChangedEventArgsEvent(this, gpsState);
                    break;
                case EventType.ManuellPLMNSelectionAllowedChanged:
                    ManuelPLMNSelectionAllowedChangedEventArgs manuel = e.EventArgs as ManuelPLMNSelectionAllowedChangedEventArgs;
                    OnManuelPLMNSelectionAllowedChanged(this, manuel);
                    break;
                case EventType.SATUpdatedNotification:
                    SATUpdatedNotificationEventArgs sat = e.EventArgs as SATUpdatedNotificationEventArgs;
                    OnSATUpdatedNotificationEvent(this, sat);
                    break;
                case EventType.CertificateUnknown:
                    CertificateUnknownEventArgs certificate = e.EventArgs as CertificateUnknownEventArgs;
                    OnCertificateUnknownEvent(this, certificate);
                    break;
                case EventType.GenericUpdaterEvent:
                    GenericUpdaterEventArgs generic = e.EventArgs as GenericUpdaterEventArgs;
                    OnGenericUpdaterEvent(this, generic);
                    break;
                case EventType.ProvisioningDocumentRecivedEvent:
                    ProvisioningDocumentRecivedEventArgs provisipning = e.EventArgs as ProvisioningDocumentRecivedEventArgs;
                    OnProvisioningDocumentRecivedEvent(this, provisipning);
                    break;
                case EventType.GpsSuplConfigUpdatedEvent:
                    GpsSuplConfigUpdatedEventArgs updated = e.EventArgs as GpsSuplConfigUpdatedEventArgs;
                    OnGpsSuplConfigUpdatedEvent(this, updated);
                    break;                
                default:
                    break;
            }
        }

        /// <summary>
        /// List lookup made from every forwarding method, on whichever thread delivers the event.
        /// </summary>
        private bool NotificationON(EventType e)
        {
            return m_toBeNotified.Contains(e);
        }

        /// <summary>
        /// Forwarding gate shared by the On... methods: a closed client or a type not yet enabled
        /// drops the event. Otherwise the local event is raised on the calling thread, which may be
        /// an event worker thread.
        /// </summary>
        private void OnCardInserted(Object sender, DeviceInsertedEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.DeviceInsertedEvent))
                return;

            if (DeviceInsertedEvent != null)
                this.DeviceInsertedEvent(this, e);
        }

        /// <summary>
        /// A stricter gate than the others: the event is forwarded only when the service reports
        /// the device available and MbnApi has a device. This method is also the handler the
        /// service manager receives in RegisterCallback.
        /// </summary>
        private void OnCommunicating(Object sender, DeviceCommunicatingEventArgs e)
        {
            if (IsBothCoreAndMbnApiInitialized() == false)
            {
                MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.OnCommunicating", "Both core and MbnApi are not initialized, don't throw this event!");
                return;
            }
            else
                MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.OnCommunicating", "Both core and MbnApi are initialized, throw this event!");

            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.DeviceCommunicatingEvent))
                return;

            if (DeviceCommunicatingEvent != null)
                this.DeviceCommunicatingEvent(this, e);
        }

        /// <summary>
        /// Calls the service manager's GetDiagnosis on every check and ignores its error. A device
        /// still initializing on the service side counts as not ready.
        /// </summary>
        private bool IsBothCoreAndMbnApiInitialized()
        {
            int autoConnectErr = (int)Errors.NO_ERROR;
            Diagnosis diagnosis = m_serviceManager.GetDiagnosis(ref autoConnectErr);

            bool coreInitialized = diagnosis.deviceState == DeviceState.DeviceAviable;
            bool mbnApiInitialized = m_interfaceManager.Interface.HasDevice;
            MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.IsBothCoreAndMbnApiInitialized", "IsCoreInitialized = {0}, IsMbnApiInitialized = {1}", coreInitialized, mbnApiInitialized);

            if(mbnApiInitialized == false)              
                return false;

            return coreInitialized;
        }

        private void OnSIMUnlockEvent(Object sender, SIMUnlockEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.SIMUnlockEvent))
                return;

            if (SIMUnlockStatusEvent != null)
                this.SIMUnlockStatusEvent(this, e);
        }

        private void OnSIMUnlockRetryEvent(Object sender, SIMUnlockRetryEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.SIMUnlockRetryEvent))
                return;

            if (SIMUnlockRetryEvent != null)
                this.SIMUnlockRetryEvent(this, e);
        }

        /// <summary>
        /// The side effects run before the gates. Turning the radio off clears the cached IP and
        /// DNS and tells the service manager to count the connection as disconnected for
        /// statistics, even when the client is closed or nobody listens.
        /// </summary>
        private void OnRadioEvent(Object sender, RadioEventArgs e)
        {
            if (e.IsOn == false)
            {
                ResetDnsAddresses();

                m_serviceManager.EventToUpdateStatistics(new ConnectionStatusEventArgs((int)Errors.NO_ERROR, ConnectionState.Disconnected, ConnectionType.Ndis, String.Empty));
            }


            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.RadioEvent))
                return;

            if (RadioEvent != null)
                this.RadioEvent(this, e);
        }

        private void OnSignalStrengthEvent(Object sender, SignalStrengthEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.SignalStrengthEvent))
                return;

            if (SignalStrengthEvent != null)
                this.SignalStrengthEvent(this, e);
        }

        /// <summary>
        /// The profile manager's AutoConnectAfterInit runs only when there is service and the event
        /// is actually delivered to a subscriber. With no subscriber, auto-connect is not prompted
        /// from here.
        /// </summary>
        private void OnNetworkServiceEvent(Object sender, NetworkStatusEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.NetworkStatusEvent))
                return;

            if (NetworkStatusEvent != null)
            {
                if (e.HasService == true && m_profileManager != null)
                {
                    m_profileManager.AutoConnectAfterInit();
                }

                this.NetworkStatusEvent(this, e);
            }

        }

        /// <summary>
        /// Always records the state and manages DNS before the gates. On Connected, the profile's
        /// DNS servers are pushed to the service manager if at least one parses as an address. On
        /// Disconnecting, Unkonown or None the cached addresses are cleared. Statistics are updated
        /// only after subscribers run, and only when the event passed the gates.
        /// </summary>
        private void OnConnectionStatusEvent(Object sender, ConnectionStatusEventArgs e)
        {
            currentConnectionState = e.State;

            MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.OnConnectionStatusEvent", "Current ConnectionState: " + currentConnectionState);

            if(currentConnectionState == ConnectionState.Connected)
            {
                int err = (int)Errors.NO_ERROR;
                
                CurrentProfile profile = m_profileManager.GetCurrentProfile(ref err);
                if(err == (int)Errors.NO_ERROR)
                {
                    bool dns1IsValidAddress = false;
                    bool dns2IsValidAddress = false;
                    
                    try
                    {
                        IPAddress ipAddress;

                        // TryParse returns false for null or malformed text, so a profile without
                        // DNS entries reports both as invalid.
                        dns1IsValidAddress = System.Net.IPAddress.TryParse(profile.dns1, out ipAddress);
                        dns2IsValidAddress = System.Net.IPAddress.TryParse(profile.dns2, out ipAddress);
                    }
                    catch (Exception)
                    {
                        //Values not valid
                    }
   
                    if (dns1IsValidAddress == true || dns2IsValidAddress == true)
                    {
                        m_serviceManager.SetDnsAddress(dns1IsValidAddress == true ? profile.dns1 : "", dns2IsValidAddress == true ? profile.dns2 : "");
                    }
                }
                else{
                     MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.OnConnectionStatusEvent", "Can't set DNS - failed to get current profile ({0})", err);
                }
            }
            else if (currentConnectionState == ConnectionState.Disconnecting || currentConnectionState == ConnectionState.Unkonown || currentConnectionState == ConnectionState.None)
            {
                ResetDnsAddresses();
            }

            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.ConnectionStatusEvent))
                return;

            if (ConnectionStatusEvent != null)
                this.ConnectionStatusEvent(this, e);

            m_serviceManager.EventToUpdateStatistics(e);
        }

        private void OnConnectionStatisticsEvent(Object sender, ConnectionStatisticsEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.ConnectionStatisticsEvent))
                return;

            if (ConnectionStatisticsEvent != null)
                this.ConnectionStatisticsEvent(this, e);
        }

        /// <summary>
        /// For any lock other than Ready, Blocked, NoSim or Other, such as Pin or Puk, a retry
        /// event with the current attempt counts is raised first. Then, if the event is delivered,
        /// a Pin lock sets SimLocked on the profile manager before subscribers run.
        /// </summary>
        private void OnSIMLockStatusEvent(Object sender, SIMLockStatusEventArgs e)
        {
            if (e.Lock != LockType.Ready && e.Lock != LockType.Blocked && e.Lock != LockType.NoSim && e.Lock != LockType.Other)
            {
                UnlockResult result = GetPinInformation();

                SIMUnlockRetryEventArgs R = new SIMUnlockRetryEventArgs(result.error, result.pin, result.puk);

                OnSIMUnlockRetryEvent(this, R);
            }

            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.SIMLockStatusEvent))
                return;

            if (SIMLockStatusEvent != null)
            {
                if (e.Lock == LockType.Pin)
                { //Needed to before GetConnectionState is called on OnConnections as we need to know that we dont want to autoconnect.
                    if (m_profileManager != null)
                    {
                        m_profileManager.SimLocked = true;
                    }
                }

                this.SIMLockStatusEvent(this, e);
            }
                
        }

        private void OnFacilityLockEvent(Object sender, FacilityLockEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.FacilityLockEvent))
                return;

            if (FacilityLockEvent != null)
                this.FacilityLockEvent(this, e);
        }

        private void OnPLMNsIdentifiedEvent(Object sender, PLMNsIdentifiedEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.PLMNsIdentifiedEvent))
                return;

            if (PLMNsIdentifiedEvent != null)
                this.PLMNsIdentifiedEvent(this, e);
        }

        private void OnPLMNSelectionModeEvent(Object sender, PLMNSelectionModeEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.PLMNSelectionModeEvent))
                return;

            if (PLMNSelectionModeEvent != null)
                this.PLMNSelectionModeEvent(this, e);
        }

        private void OnGPSDeviceFoundEvent(Object sender, GPSDeviceFoundEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.GPSDeviceFoundEvent))
                return;

            if (GPSDeviceFoundEvent != null)
                this.GPSDeviceFoundEvent(this, e);
        }

        private void OnGPSStatusEvent(Object sender, GPSStatusEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.GPSStatusEvent))
                return;

            if (GPSStatusEvent != null)
                this.GPSStatusEvent(this, e);
        }

        private void OnGPSModeChangedEvent(Object sender, GPSModeChangedEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.GPSModeChangedEvent))
                return;

            if (GPSModeChangedEvent != null)
                this.GPSModeChangedEvent(this, e);
        }

        private void OnSMSRecivedEvent(Object sender, SMSRecivedEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.SMSRecivedEvent))
                return;

            if (SMSRecivedEvent != null)
                this.SMSRecivedEvent(this, e);
        }

        private void OnProfileStatusChangedEvent(Object sender, ProfileStatusChangedEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.ProfileStatusChangedEvent))
                return;

            if (ProfileStatusChangedEvent != null)
                this.ProfileStatusChangedEvent(this, e);
        }

        private void OnSMSMemoryFullEvent(Object sender, SMSMemoryFullEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.SMSMemoryFullEvent))
                return;

            if (SMSMemoryFullEvent != null)
                this.SMSMemoryFullEvent(this, e);
        }

        private void OnSmsSentEvent(Object sender, SMSSentEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.SMSSentEvent))
                return;

            if (SMSSentEvent != null)
                this.SMSSentEvent(this, e);
        }

        private void OnSMSRecivedClassZeroEvent(Object sender, SMSRecivedClassZeroEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.SMSRecivedClassZeroEvent))
                return;

            if (SMSRecivedClassZeroEvent != null)
                this.SMSRecivedClassZeroEvent(this, e);
        }

        private void OnSMSRecivedDeliveryReportEvent(Object sender, SMSRecivedDeliveryReportEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.SMSRecivedDeliveryReportEvent))
                return;

            if (SMSRecivedDeliveryReportEvent != null)
                this.SMSRecivedDeliveryReportEvent(this, e);
        }

        private void OnSMSRecivedPDUEvent(Object sender, SMSRecivedPDUEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.SMSRecivedPDUEvent))
                return;

            if (SMSRecivedPDUEvent != null)
                this.SMSRecivedPDUEvent(this, e);
        }

        /// <summary>
        /// Any state other than NotActivated clears cached addresses and marks statistics as
        /// disconnected before the gates. After subscribers run, auto-connect is decided from the
        /// connection state before the switch. On switch-off while Connected or ConnectingStart,
        /// MbnAutoConnect is set true, or left unchanged during a suspend with auto-connect after
        /// sleep disabled. Any other switch-off sets it false. NotActivated changes nothing here.
        /// </summary>
        private void OnWirelessDisableStateChangedEvent(Object sender, WirelessDisableStateChangedEventArgs e)
        {
            if (e.WirelessDisableState != WirelessDisableState.WirelessDisableNotActivated)
            {
                ResetDnsAddresses();

                m_serviceManager.EventToUpdateStatistics(new ConnectionStatusEventArgs((int)Errors.NO_ERROR, ConnectionState.Disconnected, ConnectionType.Ndis, String.Empty));
            }

            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.WirelessDisableStateChanged))
                return;

            if (WirelessDisableStateChangedEvent != null)
            {
                this.WirelessDisableStateChangedEvent(this, e);

                //NB. Cache Previous Connection state.
                //PreviousConnectionState is only valid once at the beginning(Between startup and when manually disconnecting, turning off radio or sim, NOT on entering sleeping state.),
                //and if doing GetConnectionState.
                //Otherwise it gives invalid information.

                int errorCode = (int)Errors.NO_ERROR;
                // The returned state is discarded; only the call's effect on the connection object
                // is used.
                this.GetConnectionState(ref errorCode);

                MBN_ACTIVATION_STATE prevConnectionState = m_interfaceManager.Connection.PreviousConnectionState; 
                ConnectionState prevConnectionStateLocal = ConvertEnum.MbnActivationStateToConnectionState(prevConnectionState);

                MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.OnWirelessDisableStateChangedEvent", "PreviousConnectionState: " + prevConnectionStateLocal);

                // errorCode is reused from the call above and neither value is checked.
                bool autoConnectAfterSleep = this.GetAutoconnectAfterSleep(ref errorCode);

                MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.OnWirelessDisableStateChangedEvent", "enterSleepState: {0}, autoConnectAfterSleep: {1}", this.enterSleepState, autoConnectAfterSleep);

                if (e.WirelessDisableState == WirelessDisableState.WirelessDisableActivated)
                {

                    //turning on radio take over the connection after TurnOffSim on UsbModem
                    if( prevConnectionStateLocal == ConnectionState.Connected || prevConnectionStateLocal == ConnectionState.ConnectingStart)
                    {
                        if(enterSleepState == true && autoConnectAfterSleep == false)
                        {
                          MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.OnWirelessDisableStateChangedEvent", "Don't autoConnect");
                          return;
                        }
                        
                        MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.OnWirelessDisableStateChangedEvent", "AutoConnect: " + m_profileManager.MbnAutoConnect);
                        
                        m_profileManager.MbnAutoConnect = true;
                        return;
                    }
                }

                if (e.WirelessDisableState == WirelessDisableState.WirelessDisableActivated)
                {
                    m_profileManager.MbnAutoConnect = false;
                }
            }
        }

        private void OnGpsSuplNotifyEvent(Object sender, GPSSuplNotifyEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.GpsSuplNotify))
                return;

            if (GPSSuplNotifyEvent != null)
                this.GPSSuplNotifyEvent(this, e);
        }

        private void OnGPSStateChangedEventArgsEvent(Object sender, GPSStateChangedEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.GpsStateChangedEvent))
                return;

            if (GPSStateChangedEvent != null)
                this.GPSStateChangedEvent(this, e);
        }

        private void OnManuelPLMNSelectionAllowedChanged(Object sender, ManuelPLMNSelectionAllowedChangedEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.ManuellPLMNSelectionAllowedChanged))
                return;

            if (ManuelPLMNSelectionAllowedChangedEvent != null)
                this.ManuelPLMNSelectionAllowedChangedEvent(this, e);
        }

        private void OnSATUpdatedNotificationEvent(Object sender, SATUpdatedNotificationEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.SATUpdatedNotification))
                return;

            if (SATUpdatedNotificationEvent != null)
                this.SATUpdatedNotificationEvent(this, e);
        }

        private void OnCertificateUnknownEvent(Object sender, CertificateUnknownEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.CertificateUnknown))
                return;

            if (CertificateUnknownEvent != null)
                this.CertificateUnknownEvent(this, e);
        }


        private void OnGenericUpdaterEvent(Object sender, GenericUpdaterEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.GenericUpdaterEvent))
                return;

            if (GenericUpdaterEvent != null)
                this.GenericUpdaterEvent(this, e);
        }

        /// <summary>
        /// Turns raw service updates into cached values and narrower notifications.
        /// IPAddressChanged with a string stores it and raises IPAddress. DNSAddressChanged with a
        /// string array stores the first two entries and raises DNSAddress only when the pair
        /// differs from the last one announced. Other update types are ignored here.
        /// </summary>
        private void OnGenericUpdaterEventInternalHandler(Object sender, GenericUpdaterEventArgs e)
        {
            switch (e.Type)
            {
                case GenericUpdaterEventType.IPAddressChanged:
                    // The exact type test rejects null and any other payload type.
                    if (e.Data != null && e.Data.GetType() == typeof(string)) 
                    {
                        MbmDbg.Logg(Severity.Info, Block.API, "Win7Device.OnGenericUpdaterEvent", "IP was updated, NewIP = {0}, LastIP = {1}", (string)e.Data, m_IPAddress);

                        m_IPAddress = e.Data as string;
                        OnGenericUpdaterEvent(this, new GenericUpdaterEventArgs(GenericUpdaterEventType.IPAddress));
                    }
                    break;
                case GenericUpdaterEventType.DNSAddressChanged:
                    if (e.Data != null && e.Data.GetType() == typeof(string[]))
                    {
                        string[] addresses = e.Data as String[];

                        // The first two entries are taken as the primary and secondary DNS and
                        // stored whether or not they changed.
                        m_DnsAddress1 = addresses[0];
                        m_DnsAddress2 = addresses[1];

                        if (addresses[0] != m_lastDNSAddress1 || addresses[1] != m_lastDNSAddress2)
                        {
                            MbmDbg.Logg(Severity.Info, Block.API, "Win7Device.OnGenericUpdaterEvent", "DNS was updated, NewDns1 = {0}, NewDns2 = {1}, LastDns1 = {2}, LastDns2 = {3}", addresses[0], addresses[1], m_lastDNSAddress1, m_lastDNSAddress2);

                            m_lastDNSAddress1 = addresses[0];
                            m_lastDNSAddress2 = addresses[1];

                            OnGenericUpdaterEvent(this, new GenericUpdaterEventArgs(GenericUpdaterEventType.DNSAddress));
                        }
                        else
                        {
                            MbmDbg.Logg(Severity.Info, Block.API, "Win7Device.OnGenericUpdaterEvent", "DNS was not updated, NewDns1 = {0}, NewDns2 = {1}, LastDns1 = {2}, LastDns2 = {3}", addresses[0], addresses[1], m_lastDNSAddress1, m_lastDNSAddress2);
                        }
                    }
                    break;
            }
        }


        private void OnProvisioningDocumentRecivedEvent(Object sender, ProvisioningDocumentRecivedEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.ProvisioningDocumentRecivedEvent))
                return;

            if (ProvisioningDocumentRecivedEvent != null)
                this.ProvisioningDocumentRecivedEvent(this, e);
        }

        private void OnGpsSuplConfigUpdatedEvent(Object sender, GpsSuplConfigUpdatedEventArgs e)
        {
            if (m_isOpen == false)
                return;

            if (!NotificationON(EventType.GpsSuplConfigUpdatedEvent))
                return;

            if (GpsSuplConfigUpdatedEvent != null)
                this.GpsSuplConfigUpdatedEvent(this, e);
        }

        #endregion //OnEvent    Eventhantering av modulens event//

        /// <summary>
        /// Clears both the returned and the last-announced DNS pairs, so the next updater report is
        /// announced unless it is empty, and empties the IP.
        /// </summary>
        private void ResetDnsAddresses()
        {
            m_DnsAddress1 = String.Empty;
            m_DnsAddress2 = String.Empty;

            m_lastDNSAddress1 = String.Empty;
            m_lastDNSAddress2 = String.Empty;

            m_IPAddress = String.Empty;
        }

        /// <summary>
        /// Formats a status as eight hex digits plus its MbnErrors name. For example, 255 becomes
        /// "Event status: 0x000000FF (" followed by the member name, or by the decimal value when
        /// Enum.ToString finds no member, and a closing parenthesis.
        /// </summary>
        public static String MbnEventStatusLogText(int status)
        {
            String s = "Event status: 0x" + status.ToString("X8") + " (" + ((MbnErrors)((uint)status)).ToString() + ")";
            return s;
        }
       

        /// <summary>
        /// Suspend sets enterSleepState and passes the current connection state to the profile
        /// manager. Resume clears the flag, lets the profile manager resume and clears the cached
        /// addresses. Other modes, such as StatusChange, are only logged.
        /// </summary>
        private void OnPowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.OnPowerModeChanged", "PowerModeChange: " + e.Mode);
            
            if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
            {
                enterSleepState = true;
                m_profileManager.EnterSleepState(this.currentConnectionState);
            }
            else if (e.Mode == Microsoft.Win32.PowerModes.Resume)
            {
                enterSleepState = false;
                m_profileManager.ResumeFromSleep();
                ResetDnsAddresses(); //There should be not need to reset the DNS, just the IP. The OS will sort this out after dhcp, but if the profile has stored DNS in it like "8.8.8.8" we need to reset it.

            }
        }

        /// <summary>
        /// Ordered levels for PreCheck. Each higher value adds one more condition, and PreCheck
        /// relies on the numeric order.
        /// </summary>
        private enum PreCheckState : int
        {
            IsOpen = 0,
            HasDevice = 1,
            IsUnlocked = 2,
            HasService = 3,
        }
    }
}
