namespace Calvalin.Mbm.Device
{
    using Calvalin.Mbm.Connection;
    using Calvalin.Mbm.Converter;
    using Calvalin.Mbm.Debug;
    using Calvalin.Mbm.Messaging;
    using Calvalin.Mbm.Modem;
    using Calvalin.Mbm.MbnComApi;
    using Calvalin.Mbm.Profile;
    using Calvalin.MBM;
    using Microsoft.Win32;
    using MbmFramework;
    using MbmFramework.Text;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading;


    /// <summary>
    /// Client class for accessing modem API. (Windows7).
    /// </summary>
    internal partial class Win7Client : IDevice
    {
        private const string API_VERSION = "7.2.3.0";

        private bool m_isOpen = false;
        private string m_IPAddress = null;
        private string m_DnsAddress1 = null;
        private string m_DnsAddress2 = null;
        private string m_lastDNSAddress1 = null;
        private string m_lastDNSAddress2 = null;

        private MbnApiManager m_interfaceManager;

        private List<EventType> m_toBeNotified;

        private SmsManager m_smsManager;

        private ServiceManager m_serviceManager;

        private ProfileManager m_profileManager;

        private VendorManager m_VendorManager;

        private ConnectionProfiles m_ConnectionProfiles;

        private object m_OnConnectionStatusEventLock;

        private event DeviceInsertedEventhandler DeviceInsertedEvent;
        private event DeviceCommunicatingEventhandler DeviceCommunicatingEvent;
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
        private event SIMInsertedEventhandler SIMInsertedEvent;
        private event ProfileStatusChangedEventhandler ProfileStatusChangedEvent;
        private event GPSDeviceFoundEventhandler GPSDeviceFoundEvent;
        private event GPSStatusEventhandler GPSStatusEvent;
        private event GPSModeChangedEventhandler GPSModeChangedEvent;
        private event GPSSuplNotifyEventhandler GpsSuplNotifyEvent;
        private event GPSStateChangedEventhandler GpsStateChangedEvent;
        private event GpsSuplConfigUpdatedEventhandler GpsSuplConfigUpdatedEvent;
        private event AssistedGpsDataEventhandler AssistedGpsDataEvent;
        private event SMSRecivedEventhandler SMSRecivedEvent;
        private event SMSSentEventhandler SmsSentEvent;
        private event SMSMemoryFullEventhandler SMSMemoryFullEvent;
        private event SMSRecivedDeliveryReportEventhandler SMSRecivedDeliveryReportEvent;
        private event SMSRecivedClassZeroEventhandler SMSRecivedClassZeroEvent;
        private event SMSRecivedPDUEventhandler SMSRecivedPDUEvent;
        private event CertificateUnknownEventhandler CertificateUnknownEvent;
        private event ProvisioningDocumentRecivedEventhandler ProvisioningDocumentRecivedEvent;

        private ConnectionState currentConnectionState;

        private bool enterSleepState;

        private DateTime smsEventDateTime = DateTime.Now;

        private object smsArrivedEventLock = new object();

        /// <summary>
        /// Levels of PreCheck, from least to most demanding; the numeric order of these members
        /// drives the comparisons in PreCheck.
        /// </summary>
        private enum PreCheckState
        {
            IsOpen,
            HasDevice,
            IsUnlocked,
            HasService,
        };

        /// <summary>
        /// Constructor.
        /// </summary>
        public Win7Client()
            : this(false)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p_useProfileManagerExtended">true: ProfileManagerExtended// false: ProfileManager</param>
        public Win7Client(bool p_useProfileManagerExtended)
        {
            // new an interface manager
            m_interfaceManager = new MbnApiManager();
            // Broadband events are converted and dispatched on their own threads; see
            // ConvertToMBMEvent.
            m_interfaceManager.MbnEvent += new MbnEventHandler(ConvertToMBMEvent);

            m_toBeNotified = new List<EventType>();

            // new an pin manager
            m_interfaceManager.Interface.PinManager.CoreEvent += new CoreEventhandler(OnCoreEvent);

            // new an sms manager
            m_smsManager = new SmsManager(m_interfaceManager.Interface.Sms);
            m_smsManager.CoreEvent += new CoreEventhandler(OnCoreEvent);

            // new a service manager
            m_serviceManager = new ServiceManager();
            m_serviceManager.CoreEvent += new CoreEventhandler(OnCoreEvent);

            // new a profile manager
            if (p_useProfileManagerExtended)
            {
                m_profileManager = new ProfileManagerExtended();
            }
            else
            {
                m_profileManager = new ProfileManager();
            }
            // The chosen profile manager is published through the factory before Initialize, so
            // code reaching it through the factory sees this same instance.
            ProfileManagerFactory.ProfileManager = m_profileManager;
            m_profileManager.Initialize(m_interfaceManager, m_serviceManager);
            m_profileManager.CoreEvent += new CoreEventhandler(OnCoreEvent);

            // new an vendor manager
            m_VendorManager = new VendorManager(m_interfaceManager.Interface.VendorSpecificOperation);

            // Sleep and resume adjust autoconnect and clear addresses; Dispose detaches this
            // handler again.
            SystemEvents.PowerModeChanged += this.OnPowerModeChanged;

            m_ConnectionProfiles = new ConnectionProfiles();
            m_OnConnectionStatusEventLock = new object();
        }

        #region IDisposable Members

        /// <summary>
        /// Dispose a win7 client.
        /// </summary>
        public void Dispose()
        {
            // force API to close
            m_isOpen = false;

            // Dispose does not call Close, so the GenericUpdater subscription in the service
            // manager is not removed here.
            m_profileManager.Close();
            m_interfaceManager.Dispose();
            m_serviceManager.Dispose();

            SystemEvents.PowerModeChanged -= this.OnPowerModeChanged;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Open API for used. Must be called prior to any other usage of API.
        /// </summary>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int Open()
        {
            if (m_isOpen)
            {
                return (int)Errors.API_ALREADY_OPEN;
            }

            Debug.Log(Severity.INFORM, "API version: " + API_VERSION);

            // The flag is set before the service manager opens so calls made during startup are
            // not rejected as not open.
            m_isOpen = true;
            m_serviceManager.Open();
            // IP and DNS updates are always captured internally, so the address getters work
            // whether or not a subscriber asked for them.
            m_serviceManager.RegisterCallback(EventType.GenericUpdaterEvent, new GenericUpdaterEventhandler(OnGenericUpdaterEventInternalHandler));
            m_serviceManager.StartNotify(EventType.GenericUpdaterEvent);

            return 0;
        }

        /// <summary>
        /// Close API.
        /// </summary>
        public void Close()
        {
            m_serviceManager.StopNotify(EventType.GenericUpdaterEvent);
            m_serviceManager.DeregisterCallback(EventType.GenericUpdaterEvent, new GenericUpdaterEventhandler(OnGenericUpdaterEventInternalHandler));

            m_isOpen = false;
            m_serviceManager.Close();
        }

        /// <summary>
        /// Reset the modem.
        /// </summary>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int Reset()
        {
            return m_serviceManager.Reset();
        }

        #region Event Notify

        /// <summary>
        /// Start notify of event type <paramref name="e"/>.
        /// </summary>
        /// <param name="e">Event type to start notify.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int StartNotify(EventType e)
        {
            // Notification is recorded per event type even when the API is not open; every On...
            // handler checks this list before raising the event.
            if (!m_toBeNotified.Contains(e))
            {
                Debug.Log(Severity.INFORM, "{0}", e);
                m_toBeNotified.Add(e);
            }

            switch (e)
            {
                // These events are subscribed to in the service manager
                case EventType.DeviceCommunicatingEvent:
                case EventType.ConnectionStatisticsEvent:
                case EventType.GPSDeviceFoundEvent:
                case EventType.GPSStatusEvent:
                case EventType.GPSModeChangedEvent:
                case EventType.GpsSuplNotify:
                case EventType.GpsStateChangedEvent:
                case EventType.CertificateUnknown:
                case EventType.ChannelUpdate:
                case EventType.SIMInsertedEvent:
                case EventType.PSRegistrationTypeChangedEvent:
                case EventType.CSRegistrationTypeChangedEvent:
                case EventType.ManuellPLMNSelectionAllowedChanged:
                    // These types are also started in the service manager, which produces them;
                    // others are raised from broadband events here.
                    return m_serviceManager.StartNotify(e);
                default:
                    break;
            }

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Stop notify of event type <paramref name="e"/>.
        /// </summary>
        /// <param name="e">Event type to stop notify.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int StopNotify(EventType e)
        {
            // Unlike StartNotify, stopping needs an open API, so types started before Open cannot
            // be stopped until it is open.
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            if (m_toBeNotified.Contains(e))
            {
                Debug.Log(Severity.INFORM, "{0}", e);
                m_toBeNotified.Remove(e);
            }

            switch (e)
            {
                // These events are unsubscribed from in the service manager
                case EventType.DeviceCommunicatingEvent:
                case EventType.ConnectionStatisticsEvent:
                case EventType.GPSDeviceFoundEvent:
                case EventType.GPSStatusEvent:
                case EventType.GPSModeChangedEvent:
                case EventType.GpsSuplNotify:
                case EventType.GpsStateChangedEvent:
                case EventType.CertificateUnknown:
                case EventType.ChannelUpdate:
                case EventType.SIMInsertedEvent:
                case EventType.PSRegistrationTypeChangedEvent:
                case EventType.CSRegistrationTypeChangedEvent:
                case EventType.ManuellPLMNSelectionAllowedChanged:
                    return m_serviceManager.StopNotify(e);
                default:
                    break;
            }

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, DeviceInsertedEventhandler handler)
        {
            DeviceInsertedEvent += handler;

            return m_serviceManager.RegisterCallback(e, handler);
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, DeviceCommunicatingEventhandler handler)
        {
            DeviceCommunicatingEvent += handler;
            // The service manager gets this class's own OnCommunicating, so the initialization
            // gate runs before subscribers are called.
            m_serviceManager.RegisterCallback(e, new DeviceCommunicatingEventhandler(OnCommunicating));

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, RadioEventhandler handler)
        {
            RadioEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, ConnectionStatusEventhandler handler)
        {
            ConnectionStatusEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, ConnectionStatisticsEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, SignalStrengthEventhandler handler)
        {
            SignalStrengthEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, NetworkStatusEventhandler handler)
        {
            NetworkStatusEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, RegistrationTypeChangedEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, SIMLockStatusEventhandler handler)
        {
            SIMLockStatusEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, SIMUnlockEventhandler handler)
        {
            SIMUnlockStatusEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, SIMUnlockRetryEventhandler handler)
        {
            SIMUnlockRetryEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, FacilityLockEventhandler handler)
        {
            FacilityLockEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, PLMNSIdentifiedEventhandler handler)
        {
            PLMNsIdentifiedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, PLMNSelectionModeEventhandler handler)
        {
            PLMNSelectionModeEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, GPSDeviceFoundEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, GPSStatusEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, GPSModeChangedEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, SMSRecivedEventhandler handler)
        {
            SMSRecivedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, SMSSentEventhandler handler)
        {
            SmsSentEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, SMSMemoryFullEventhandler handler)
        {
            SMSMemoryFullEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, ProfileStatusChangedEventhandler handler)
        {
            ProfileStatusChangedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, SMSRecivedDeliveryReportEventhandler handler)
        {
            SMSRecivedDeliveryReportEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, SMSRecivedClassZeroEventhandler handler)
        {
            SMSRecivedClassZeroEvent += handler;
            return (int) Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, SMSRecivedPDUEventhandler handler)
        {
            SMSRecivedPDUEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, WirelessDisableStateChangedEventhandler handler)
        {
            WirelessDisableStateChangedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, GPSSuplNotifyEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, GPSStateChangedEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, ManuelPLMNSelectionAllowedChangedEventhandler handler)
        {
            ManuelPLMNSelectionAllowedChangedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, SATUpdatedNotificationEventhandler handler)
        {
            SATUpdatedNotificationEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, CertificateUnknownEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, GenericUpdaterEventhandler handler)
        {
            GenericUpdaterEvent += handler;
            return m_serviceManager.RegisterCallback(e, handler);
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, ProvisioningDocumentRecivedEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, GpsSuplConfigUpdatedEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, ChannelUpdateEventHandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, SIMInsertedEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        /// <summary>
        /// Register and subscribe to an event type.
        /// </summary>
        /// <param name="e">The event type to register and subscribe to.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int RegisterCallback(EventType e, AssistedGpsDataEventhandler handler)
        {
            return m_serviceManager.RegisterCallback(e, handler);
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, DeviceInsertedEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            DeviceInsertedEvent -= handler;
            m_serviceManager.DeregisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, DeviceCommunicatingEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            DeviceCommunicatingEvent -= handler;
            // The internal handler is removed from the service manager even if other subscribers
            // are still registered.
            m_serviceManager.DeregisterCallback(e, new DeviceCommunicatingEventhandler(OnCommunicating));
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, RadioEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            RadioEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, ConnectionStatusEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            ConnectionStatusEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, ConnectionStatisticsEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, SignalStrengthEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            SignalStrengthEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, NetworkStatusEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            NetworkStatusEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, RegistrationTypeChangedEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, SIMLockStatusEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            SIMLockStatusEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister and unsubscribe an event type.
        /// </summary>
        /// <param name="e">The event type to deregister and unsubscribe.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, SIMUnlockEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            SIMUnlockStatusEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister and unsubscribe an event type.
        /// </summary>
        /// <param name="e">The event type to deregister and unsubscribe.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, SIMUnlockRetryEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            SIMUnlockRetryEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister and unsubscribe an event type.
        /// </summary>
        /// <param name="e">The event type to deregister and unsubscribe.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, FacilityLockEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            FacilityLockEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister and unsubscribe an event type.
        /// </summary>
        /// <param name="e">The event type to deregister and unsubscribe.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, PLMNSIdentifiedEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            PLMNsIdentifiedEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister and unsubscribe an event type.
        /// </summary>
        /// <param name="e">The event type to deregister and unsubscribe.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, PLMNSelectionModeEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            PLMNSelectionModeEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, GPSDeviceFoundEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, GPSStatusEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, GPSModeChangedEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, SMSRecivedEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            SMSRecivedEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, SMSSentEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            SmsSentEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, SMSMemoryFullEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            SMSMemoryFullEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, ProfileStatusChangedEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            ProfileStatusChangedEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, SMSRecivedDeliveryReportEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            SMSRecivedDeliveryReportEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, SMSRecivedClassZeroEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            SMSRecivedClassZeroEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, SMSRecivedPDUEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            SMSRecivedPDUEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, WirelessDisableStateChangedEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            WirelessDisableStateChangedEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, GPSSuplNotifyEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, GPSStateChangedEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, ManuelPLMNSelectionAllowedChangedEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            ManuelPLMNSelectionAllowedChangedEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, SATUpdatedNotificationEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            SATUpdatedNotificationEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, CertificateUnknownEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, GenericUpdaterEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            GenericUpdaterEvent -= handler;

            return m_serviceManager.DeregisterCallback(e, handler);
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, ProvisioningDocumentRecivedEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, GpsSuplConfigUpdatedEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, ChannelUpdateEventHandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, SIMInsertedEventhandler handler)
        {
            if (!m_isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }

            SIMInsertedEvent -= handler;
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        /// <summary>
        /// Deregister an event type.
        /// </summary>
        /// <param name="e">The event type to deregister.</param>
        /// <param name="handler">The callback to use when generating event type notifications.</param>
        /// <returns>see <see cref="Errors"/>.</returns>
        public int DeregisterCallback(EventType e, AssistedGpsDataEventhandler handler)
        {
            return m_serviceManager.DeregisterCallback(e, handler);
        }

        #endregion // Event Notify

        /// <summary>
        /// Get Wireless Disable State.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>Wireless Disable State.</returns>
        public WirelessDisableState GetWirelessDisableState(ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return WirelessDisableState.WirelessDisableUnknown;
            }

            MbnApi.MBN_RADIO mbnRadio = m_interfaceManager.Interface.Radio.HardwareRadioState;
            err = ConvertError.FromMbnToMbm(m_interfaceManager.Interface.Radio.LastError);

            Debug.Log(
                Severity.INFORM,
                "WirelessDisableState: {0}, error: {1}",
                (WirelessDisableState)((mbnRadio == MbnApi.MBN_RADIO.MBN_RADIO_ON) ? 0 : 1),
                err);
            // Only a hardware radio state of On counts as not disabled; Off and unknown values
            // count as disabled.
            return (mbnRadio != MbnApi.MBN_RADIO.MBN_RADIO_ON) ?
                   WirelessDisableState.WirelessDisableActivated :
                   WirelessDisableState.WirelessDisableNotActivated;
        }

        /// <summary>
        /// Get if Manual Public Land Mobile Network(PLMN) selection mode is allowed.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS if modem device is not accessible.</para>
        /// <para>CURRENT_RADIO_MODE_NOT_SUPPORTED if current radio mode is not supported.</para>
        /// </param>
        /// <returns>True if manual PLMN selection mode is allowed. Otherwise false.</returns>
        public bool GetIsManualPLMNSelectionModeAllowed(ref int err)
        {
            return m_serviceManager.GetIsManualPLMNSelectionModeAllowed(ref err);
        }

        /// <summary>
        /// Get readable error message.
        /// </summary>
        /// <param name="error">The error code to get the readable form of.</param>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: no device available.</para>
        /// </param>
        /// <returns>Text representation of the error code.</returns>
        public string GetErrorMessage(int error, ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return string.Empty;
            }

            string errorMessage = ((Errors)error).ToString();

            Debug.Log(Severity.INFORM, "Error message: {0}", errorMessage);
            err = (int)Errors.NO_ERROR;
            return errorMessage;
        }

        /// <summary>
        /// Sends AT command.
        /// </summary>
        /// <param name="timeout">Command timeout</param>
        /// <param name="atCommand">AT command string</param>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// </param>
        /// <returns>Result string.</returns>
        public string SendAtCommand(int timeout, string atCommand, ref int err)
        {
            return m_serviceManager.SendAtCommand(timeout, atCommand, ref err);
        }

        /// <summary>
        /// Gets Device Type.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>Device type.</returns>
        public string GetDeviceType(ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return string.Empty;
            }

            string deviceType = m_interfaceManager.Interface.InterfaceCapability.model;
            deviceType = (deviceType == null) ? string.Empty : deviceType.Trim();
            err = ConvertError.FromMbnToMbm(m_interfaceManager.Interface.LastError);

            Debug.Log(Severity.INFORM, "GetDeviceType: model {0}, error: {1}", deviceType, err);
            return deviceType;
        }

        /// <summary>
        /// Gets Hardware Version.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>Hardware version.</returns>
        public string GetHardwareVersion(ref int err)
        {
            return m_serviceManager.GetHardwareVersion(ref err);
        }

        /// <summary>
        /// Gets Driver Version.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>Driver version.</returns>
        public string GetDriverVersion(ref int err)
        {
            return m_serviceManager.GetDriverVersion(ref err);
        }

        /// <summary>
        /// Gets Firmware Version.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>Firmware version.</returns>
        public string GetFirmwareVersion(ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return string.Empty;
            }

            string fwVersion = m_interfaceManager.Interface.InterfaceCapability.firmwareInfo;
            fwVersion = (fwVersion == null) ? "" : fwVersion.Trim();
            err = ConvertError.FromMbnToMbm(m_interfaceManager.Interface.LastError);

            Debug.Log(Severity.INFORM, "FW version: {0}, error: {1}", fwVersion, err);
            return fwVersion;
        }

        /// <summary>
        /// Gets Firmware Build Date.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>Firmware build date.</returns>
        public string GetFirmwareBuildDate(ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return string.Empty;
            }

            string fwBuildDate = string.Empty;
            // The build date is not available on this platform; an empty string with
            // FUNCTION_NOT_SUPPORTED is always returned once the device check passes.
            err = (int)Errors.FUNCTION_NOT_SUPPORTED;

            Debug.Log(Severity.INFORM, "FW build date: {0}, error: {1}", fwBuildDate, err);
            return fwBuildDate;
        }

        /// <summary>
        /// Gets Firmware Customization.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>Firmware customer.</returns>
        public string GetFirmwareCustomization(ref int err)
        {
            return m_serviceManager.GetFirmwareCustomization(ref err);
        }

        /// <summary>
        /// Gets International Mobile Equipment Identity (IMEI).
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// <para>SIM_NOT_INSERTED: if SIM not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// </param>
        /// <returns>IMEI of the modem.</returns>
        public string GetIMEI(ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return string.Empty;
            }

            string imei = m_interfaceManager.Interface.InterfaceCapability.deviceID;
            imei = (imei == null) ? string.Empty : imei.Trim();
            err = ConvertError.FromMbnToMbm(m_interfaceManager.Interface.LastError);

            Debug.Log(Severity.INFORM, "IMEI: {0}, error: {1}", imei, err);
            return imei;
        }

        /// <summary>
        /// Gets International Mobile Subscriber Identity (IMSI).
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// <para>SIM_NOT_INSERTED: if SIM not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// </param>
        /// <returns>IMSI of the modem.</returns>
        public string GetIMSI(ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return string.Empty;
            }

            string imsi = m_interfaceManager.Interface.SubscriberID;
            // The IMSI is not trimmed, unlike the model, firmware and IMEI strings.
            imsi = (imsi == null) ? string.Empty : imsi;
            err = ConvertError.FromMbnToMbm(m_interfaceManager.Interface.LastError);

            Debug.Log(Severity.INFORM, "IMSI: {0}, error: {1}", imsi, err);
            return imsi;
        }

        /// <summary>
        /// Gets Integrated Circuit Card ID (ICCID).
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// <para>NOT_REGISTERD: if not registered on network.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// </param>
        /// <returns>ICCID of the modem.</returns>
        public string GetICCID(ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return string.Empty;
            }

            string iccId = m_interfaceManager.Interface.SimIccID;
            err = ConvertError.FromMbnToMbm(m_interfaceManager.Interface.LastError);

            Debug.Log(Severity.INFORM, "ICCID: {0}, error: {1}", iccId, err);
            return iccId;
        }

        /// <summary>
        /// Gets CellID.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>Cell ID.</returns>
        public string GetCellID(ref int err)
        {
            return m_serviceManager.GetCellID(ref err);
        }

        /// <summary>
        /// Gets Location Area Code.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>Location area code of the network.</returns>
        public string GetLocationAreaCode(ref int err)
        {
            return m_serviceManager.GetLocationAreaCode(ref err);
        }

        /// <summary>
        /// Gets Subscriber Mobile Country Code (MCC).
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// </param>
        /// <returns>MCC of the Modem.</returns>
        public int GetMCC(ref int err)
        {
            Errors e = PreCheck(PreCheckState.IsUnlocked);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return 0;
            }

            string providerId = m_interfaceManager.Interface.HomeProvider.providerID;
            err = ConvertError.FromMbnToMbm(m_interfaceManager.Interface.LastError);
            if (err != (int)Errors.NO_ERROR)
            {
                return 0;
            }

            // Provider IDs shorter than five characters cannot hold a three-digit MCC plus an MNC.
            // Longer IDs pass here; the MCC is always the first three characters.
            if (providerId.Length < 5) //A valid mccmnc length is 5 or 6
            {
                err = (int)Errors.OPERATOR_DETERMINATION_FAILURE;
                return 0;
            }

            int mcc = 0;
            try
            {
                // Example: provider "310410" gives MCC 310.
                mcc = int.Parse(providerId.Substring(0, 3));
            }
            catch (Exception exc)
            {
                // if the parse of the provider id failed, we will just return the mcc set to 0
                Debug.Log(Severity.ERROR, exc.Message);
                err = (int)Errors.OPERATOR_DETERMINATION_FAILURE;
            }
            Debug.Log(Severity.INFORM, "MCC: {0}, error: {1}", mcc, err);
            return mcc;
        }

        /// <summary>
        /// Gets subscriber Mobile Network Code (MNC).
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// </param>
        /// <returns>MNC of the modem.</returns>
        public int GetMNC(ref int err)
        {
            Errors e = PreCheck(PreCheckState.IsUnlocked);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return 0;
            }

            string providerId = m_interfaceManager.Interface.HomeProvider.providerID;
            err = ConvertError.FromMbnToMbm(m_interfaceManager.Interface.LastError);
            if (err != (int)Errors.NO_ERROR)
            {
                return 0;
            }

            if (providerId.Length < 5) //A valid mccmnc length is 5 or 6
            {
                err = (int)Errors.OPERATOR_DETERMINATION_FAILURE;
                return 0;
            }

            int mnc = 0;
            try
            {
                // The MNC is everything after the first three characters: "310410" gives 410, and
                // "26201" gives 1, so leading zeros are lost. The length must come from
                // GetMNCLength.
                mnc = int.Parse(providerId.Substring(3, providerId.Length - 3));
            }
            catch (Exception exc)
            {
                // if the parsing failed then we will just return the mnc as 0
                Debug.Log(Severity.ERROR, exc.Message);
                err = (int)Errors.OPERATOR_DETERMINATION_FAILURE;
            }

            Debug.Log(Severity.INFORM, "MNC: {0}, error: {1}", mnc, err);
            return mnc;
        }

        /// <summary>
        /// Gets The length of the subscribers Mobile Network Code (MNC).
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// </param>
        /// <returns>MNC length.</returns>
        public int GetMNCLength(ref int err)
        {
            Errors e = PreCheck(PreCheckState.IsUnlocked);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return 0;
            }

            string providerId = m_interfaceManager.Interface.HomeProvider.providerID;
            err = ConvertError.FromMbnToMbm(m_interfaceManager.Interface.LastError);
            if (err != (int)Errors.NO_ERROR)
            {
                return 0;
            }

            if (providerId.Length < 5 || providerId.Length > 6) //A valid mccmnc length is 5 or 6
            {
                err = (int)Errors.OPERATOR_DETERMINATION_FAILURE;
                return 0;
            }

            // Example: "310410" gives length 3 and "26201" gives length 2. IDs longer than six
            // characters are rejected here, though GetMNC accepts them.
            int mncLength = providerId.Length - 3;
            Debug.Log(Severity.INFORM, "MNC length: {0}, error: {1}", mncLength, err);
            return mncLength;
        }

        /// <summary>
        /// Gets Mobile Subscribers ISDN Number. This is the same as the subscribers phone number.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// <para>NOT_REGISTERD: if not registered on network.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// </param>
        /// <returns>The Subscribers ISDN number.</returns>
        public string GetMSISDN(ref int err)
        {
            return m_serviceManager.GetMSISDN(ref err);
        }

        /// <summary>
        /// Gets current operator display string.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// <para>NOT_REGISTERD: if not registered on network.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// </param>
        /// <returns>Current operator display string.</returns>
        public string GetOperatorDisplayString(ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return string.Empty;
            }

            // The service manager's operator name is preferred; the broadband provider name is
            // used only when that query fails, and the error then comes from the registration.
            string operatorName = m_serviceManager.GetOperatorDisplayString(ref err);

            if (err != (int)Errors.NO_ERROR)
            {
                operatorName = m_interfaceManager.Interface.Registration.ProviderName;
                Debug.Log(
                    Severity.WARNING,
                    "There were a problem getting the Operator display name from WMCore: {0}, Getting The Provider Name from the MbnApi insted: {1}",
                        (Errors)err,
                        operatorName);
                err = ConvertError.FromMbnToMbm(m_interfaceManager.Interface.Registration.LastError);
            }

            return operatorName;
        }

        /// <summary>
        /// Gets diagnosis state of the connected device.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns><see cref="Diagnosis"/>.</returns>
        public Diagnosis GetDiagnosis(ref int err)
        {
            Errors e = PreCheck(PreCheckState.IsOpen);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return new Diagnosis();
            }

            Diagnosis diagnosis = m_serviceManager.GetDiagnosis(ref err);

            // Sleep is always reported as false here, whatever enterSleepState holds.
            Diagnosis d = new Diagnosis { deviceState = (m_interfaceManager.Interface.HasDevice ? DeviceState.DeviceAviable : DeviceState.DeviceNotAviable), isSystemInSleep = false };

            // A device the service manager already sees but the broadband interface does not yet
            // see is reported as initializing, not absent.
            if (d.deviceState == DeviceState.DeviceNotAviable && diagnosis.deviceState != DeviceState.DeviceNotAviable)
            {
                // Special case, before wmcore start to communicating after device start, we return
                // Diagnosisdata DeviceInitializing even if mbn have not found any device.
                d.deviceState = DeviceState.DeviceInitializing;
            }

            if (diagnosis.deviceState == DeviceState.DeviceInitializing)
            {
                d.deviceState = DeviceState.DeviceInitializing;
            }

            Debug.Log(
                Severity.INFORM,
                "Diagnosis: deviceState = {0}. Has device: {1}",
                d.deviceState,
                m_interfaceManager.Interface.HasDevice);

            return d;
        }

        /// <summary>
        /// Retrieve active channel and band from module
        /// </summary>
        /// <param name="frequencyBand">Current Frequency Band</param>
        /// <param name="channelCenter">Current Channel Center</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int GetChannelInfo(out FrequencyBands frequencyBand, out uint channelCenter)
        {
            return m_serviceManager.GetChannelInfo(out frequencyBand, out channelCenter);
        }

        /// <summary>
        /// Gets Firmware Product.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>Firmware Product.</returns>
        public string GetFirmwareProduct(ref int err)
        {
            return m_serviceManager.GetFirmwareProduct(ref err);
        }

        /// <summary>
        /// Gets network customization version number.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>Network Customization Version Number.</returns>
        public string GetNetworkCustomizationVersion(ref int err)
        {
            return m_serviceManager.GetNetworkCustomizationVersion(ref err);
        }

        /// <summary>
        /// Gets the current configuration for network settings.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessible.</para>
        /// </param>
        /// <returns>Network Setting.</returns>
        public string GetCurrentNetworkSetting(ref int err)
        {
            return m_serviceManager.GetCurrentNetworkSetting(ref err);
        }

        /// <summary>
        /// Gets device manifacturer.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessible.</para>
        /// </param>
        /// <returns>Device Manifacturer.</returns>
        public string GetDeviceManufacturer(ref int err)
        {
            return m_serviceManager.GetDeviceManufacturer(ref err);
        }

        /// <summary>
        /// Gets API version.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>FUNCTIONALITY_FAILED: if the version could not be parsed.</para>
        /// </param>
        /// <returns>API version.</returns>
        public VersionNumber GetAPIVersion(ref int err)
        {
            string api = API_VERSION;
            char[] delimiterChars = { '.' };
            string[] numbers = api.Split(delimiterChars, 4);

            VersionNumber ver;
            if (numbers.Length != 4)
            {
                err = (int)Errors.FUNCTIONALITY_FAILED;

                ver.MajorVersion = 0;
                ver.MinorVersion = 0;
                ver.BuildNumber = 0;
                ver.Revision = 0;
            }
            else
            {
                err = (int)Errors.NO_ERROR;
                ver.MajorVersion = UInt32.Parse(numbers[0]);
                ver.MinorVersion = UInt32.Parse(numbers[1]);
                ver.BuildNumber = UInt32.Parse(numbers[2]);
                ver.Revision = UInt32.Parse(numbers[3]);
            }
            return ver;
        }

        /// <summary>
        /// Sets Radio On/off.
        /// </summary>
        /// <param name="turnOn">
        /// <para>If true Radio set to on.</para>
        /// <para>If false Radio set to off.</para>
        /// </param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetRadioState(bool turnOn)
        {
            return this.SetRadioState(turnOn, RadioMode.ThreeGPreferred);
        }

        /// <summary>
        /// Sets radio to on or off and also sets radio mode.
        /// </summary>
        /// <param name="turnOn">
        /// <para>If true, turns radio on.</para>
        /// <para>If false, turns radio off.</para>
        /// </param>
        /// <param name="radioMode">The radio mode to set along with the radio state.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetRadioState(bool turnOn, RadioMode radioMode)
        {
            Debug.Log(Severity.INFORM, "Set RadioState Called, turnOn = {0}, RadioMode = {1}", turnOn, radioMode);

            // The PreCheck result is not used; failures show up through the radio mode and state
            // queries below.
            PreCheck(PreCheckState.HasDevice);

            //Set radio mode
            int tempErr = (int)Errors.NO_ERROR;
            RadioMode tempRadioMode = GetRadioMode(ref tempErr);
            if (tempRadioMode != radioMode)
            {
                tempErr = SetRadioMode(radioMode);
            }

            //Set radio state
            bool keepCurrentValue = false;
            bool isOn = GetRadioState(ref tempErr);

            // tempErr holds the result of GetRadioState, which overwrites any error from setting
            // the radio mode, so a failed mode change does not stop the state change.
            if (tempErr != (int)Errors.NO_ERROR)
            {
                return tempErr;
            }

            // Nothing is done when the radio is already in the requested state, even if the mode
            // was just changed.
            if (isOn == turnOn)
            {
                return (int) Errors.NO_ERROR;
            }

            m_profileManager.DisconnectedByTurningOffRadio = false;
            // Turning the radio off while connected arms autoconnect and marks the disconnect as
            // caused by the radio, so the connection can come back when the radio is turned on.
            // Turning it off while not connected clears autoconnect.
            if (currentConnectionState == ConnectionState.Connected && !turnOn)
            {
                m_profileManager.MbnAutoConnect = true;
                m_profileManager.DisconnectedByTurningOffRadio = true;
            }
            else if (!turnOn)
            {
                m_profileManager.MbnAutoConnect = keepCurrentValue;
            }

            int res = m_interfaceManager.Interface.Radio.SetSoftwareRadioState((turnOn ? MbnApi.MBN_RADIO.MBN_RADIO_ON : MbnApi.MBN_RADIO.MBN_RADIO_OFF));
            return ConvertError.FromMbnToMbm(res);
        }

        /// <summary>
        /// Gets set Radio state.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>
        /// <para>True if Radio is on.</para>
        /// <para>False if radio is off.</para>
        /// </returns>
        public bool GetRadioState(ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return false;
            }

            bool turnOn = m_interfaceManager.Interface.Radio.SoftwareRadioState ==
                                                            MbnApi.MBN_RADIO.MBN_RADIO_ON;
            err = ConvertError.FromMbnToMbm(m_interfaceManager.Interface.Radio.LastError);

            Debug.Log(Severity.INFORM, "RadioState on: {0}, error: {1}", turnOn, err);
            return turnOn;
        }

        /// <summary>
        /// Sets radio mode.
        /// </summary>
        /// <param name="rat">The radio mode to set.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetRadioMode(RadioMode rat)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                return (int)e;
            }

            Debug.Log(Severity.INFORM, "RadioMode: {0}", rat);
            // The radio mode is applied as an automatic register mode with no provider ID, so it
            // also resets any manual network selection.
            int res = m_interfaceManager.Interface.Registration.SetRegisterMode(MbnApi.MBN_REGISTER_MODE.MBN_REGISTER_MODE_AUTOMATIC, 
                                                                                "", ConvertEnum.RatToDataClass(rat));
            return ConvertError.FromMbnToMbm(res);
        }

        /// <summary>
        /// Gets the set radio mode.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>The radio mode.</returns>
        public RadioMode GetRadioMode(ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return RadioMode.ThreeGPreferred;
            }

            uint currentDataClasses = m_interfaceManager.Interface.Registration.AvailableDataClasses;
            err = ConvertError.FromMbnToMbm(m_interfaceManager.Interface.Registration.LastError);
            RadioMode mode = ConvertEnum.DataClassToRat(currentDataClasses);

            Debug.Log(Severity.INFORM, "RadioMode: {0}, error: {1}", mode, err);
            return mode;
        }

        /// <summary>
        /// Sets Auto Radio on/off.
        /// </summary>
        /// <param name="turnOn">
        /// <para>If true Auto Radio set to on.</para>
        /// <para>If false Auto Radio set to off.</para>
        /// </param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetAutoRadioState(bool turnOn)
        {
            return m_serviceManager.SetAutoRadioState(turnOn);
        }

        /// <summary>
        /// Sets the value to use for turning on the radio.
        /// </summary>
        /// <param name="turnOn">
        /// <para>True turns the auto radio on.</para>
        /// <para>False turns the auto radio off</para>
        /// </param>
        /// <param name="radioMode">The radio mode to set along with the radio state.</param>
        public int SetAutoRadioState(bool turnOn, RadioMode radioMode)
        {
            return m_serviceManager.SetAutoRadioState(turnOn, radioMode);
        }

        /// <summary>
        /// Gets Auto Radio.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>
        /// <para>true if Radio is on.</para>
        /// <para>false if radio is off.</para>
        /// </returns>
        public bool GetAutoRadioState(ref int err)
        {
            return m_serviceManager.GetAutoRadioState(ref err);
        }

        /// <summary>
        /// Sets Shutdown Radio Off.
        /// </summary>
        /// <param name="keepRadioState">
        /// <para>If true radio state is remembered.</para>
        /// <para>If false radio state is not remembered.</para>
        /// </param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetShutdownRadioState(bool keepRadioState)
        {
            return m_serviceManager.SetShutdownRadioState(keepRadioState);
        }

        /// <summary>
        /// Gets Shutdown Radio.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>
        /// <para>true if turn off Radio under current profile.</para>
        /// <para>false if not.</para>
        /// </returns>
        public bool GetShutdownRadioState(ref int err)
        {
            return m_serviceManager.GetShutdownRadioState(ref err);
        }

        /// <summary>
        /// Sets Autoconnect on/off.
        /// </summary>
        /// <param name="turnOn">If true Autoconnect set to on, otherwise off.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetAutoConnect(bool turnOn)
        {
            // These autoconnect calls are available only when the profile manager does not handle
            // autoconnect through the broadband API; the connection mode calls below need the
            // opposite.
            if(m_profileManager.IsMbnAutoConnectApi)
            {
                return (int)Errors.FUNCTION_NOT_SUPPORTED;
            }

            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                return (int)e;
            }

            int err = 0;
            // The connection state is cached before changing autoconnect so that SetRadioState and
            // sleep handling use a current value.
            currentConnectionState = this.GetConnectionState(ref err);

            // Only disabling is mirrored to the profile manager; enabling is left to the service
            // manager.
            if (!turnOn)
            {
                m_profileManager.MbnAutoConnect = turnOn;
            }

            return m_serviceManager.SetAutoconnect(turnOn);
        }

        /// <summary>
        /// Gets Autoconnect.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>If autoconnect is on.</returns>
        public bool GetAutoConnect(ref int err)
        {
            if (m_profileManager.IsMbnAutoConnectApi)
            {
                err = (int)Errors.FUNCTION_NOT_SUPPORTED;
                return false;
            }

            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return false;
            }

            return m_serviceManager.GetAutoconnect(ref err);
        }

        /// <summary>
        /// Sets radio state when system shutdown.
        /// </summary>
        /// <param name="turnOn">If true set radio state to on, otherwise off.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetSleepRadioState(bool turnOn)
        {
            return m_serviceManager.SetSleepRadioState(turnOn);
        }

        /// <summary>
        /// Sets radio state when system shutdown.
        /// </summary>
        /// <param name="turnOn">If true set radio state to on, otherwise off.</param>
        /// <param name="radioMode">The radio mode to set along with the radio state.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetSleepRadioState(bool turnOn, RadioMode radioMode)
        {
            return m_serviceManager.SetSleepRadioState(turnOn, radioMode);
        }

        /// <summary>
        /// Gets radio state when system shutdown.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>If radio state when system shutdown is on.</returns>
        public bool GetSleepRadioState(ref int err)
        {
            return m_serviceManager.GetSleepRadioState(ref err);
        }

        /// <summary>
        /// To read statistics that is counted since the last wakeup.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessible.</para>
        /// </param>
        /// <returns>Accumulative statistics.</returns>
        public AccumulativeStatistics GetAccumulativeStatistics(ref int err)
        {
            return m_serviceManager.GetAccumulativeStatistics(ref err);
        }

        /// <summary>
        /// To reset statistics that is counted since the last wakeup.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessible.</para>
        /// </param>
        public void ResetAccumulativeStatistics(ref int err)
        {
            m_serviceManager.ResetAccumulativeStatistics(ref err);
        }

        /// <summary>
        /// Gets if autoconnect is after sleep or not.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// </param>
        /// <returns>If autoconnect is after sleep or not.</returns>
        public bool GetAutoconnectAfterSleep(ref int err)
        {
            if (m_profileManager.IsMbnAutoConnectApi)
            {
                err = (int)Errors.FUNCTION_NOT_SUPPORTED;
                return false;
            }

            return m_serviceManager.GetAutoconnectAfterSleep(ref err);
        }

        /// <summary>
        /// To allow autoconnect if it is after system sleep.
        /// </summary>
        /// <param name="allowAutoConnectAfterSleep">
        /// <para>If true Autoconnect is allowed.</para>
        /// <para>If false Autoconnect is not allowed.</para>
        /// </param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetAutoconnectAfterSleep(bool allowAutoConnectAfterSleep)
        {
            if (m_profileManager.IsMbnAutoConnectApi)
            {
                return (int)Errors.FUNCTION_NOT_SUPPORTED;
            }

            return m_serviceManager.SetAutoconnectAfterSleep(allowAutoConnectAfterSleep);
        }

        /// <summary>
        /// To set the frequency bands to search for.
        /// </summary>
        /// <param name="frequencyBands">The frequency bands to search for.</param>
        public int SetFrequencyBands(List<FrequencyBand> frequencyBands)
        {
            return m_serviceManager.SetFrequencyBands(frequencyBands);
        }

        /// <summary>
        /// To get the frequency bands to search for.
        /// </summary>
        public List<FrequencyBand> GetFrequencyBands(ref int err)
        {
            return m_serviceManager.GetFrequencyBands(ref err);
        }

        /// <summary>
        /// Set mbn autoconnect connection mode
        /// </summary>
        public int SetAutoConnectionMode(ConnectionMode connectionMode)
        {
            if (!m_profileManager.IsMbnAutoConnectApi)
            {
                return (int)Errors.FUNCTION_NOT_SUPPORTED;
            }

            Debug.Log(Severity.INFORM, "ConnectionMode: {0}", connectionMode);

            m_profileManager.SetAutoConnectionMode(connectionMode);

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Returns the mbn api autoconnect connection mode
        /// </summary>
        public ConnectionMode GetAutoConnectionMode(ref int err)
        {
            if (!m_profileManager.IsMbnAutoConnectApi)
            {
                err = (int)Errors.FUNCTION_NOT_SUPPORTED;
                return ConnectionMode.Manual;
            }

            err = (int)Errors.NO_ERROR;

            ConnectionMode mode = m_profileManager.AutoConnectionMode;

            Debug.Log(Severity.INFORM, "ConnectionMode: {0}", mode);

            return mode;
        }

        /// <summary>
        /// Connect to the selected profile.
        /// </summary>
        /// <param name="type">The type to connect.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int Connect(ConnectionType type)
        {
            Errors e = PreCheck(PreCheckState.HasService);
            if (e != Errors.NO_ERROR)
            {
                return (int)e;
            }

            // Connects with a temporary profile built from the current profile each time, not a
            // stored one; the type argument is only logged.
            int res = m_interfaceManager.Connection.Connect(MbnApi.MBN_CONNECTION_MODE.MBN_CONNECTION_MODE_TMP_PROFILE,
                                                            m_profileManager.GetCurrentMbnProfile());

            Debug.Log(Severity.INFORM, "ConnectionType: {0}, error: {1}", type, res);

            res = ConvertError.FromMbnToMbm(res);
            return res;
        }

        /// <summary>
        /// Disconnect the current connection.
        /// </summary>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int Disconnect()
        {
            Errors e = PreCheck(PreCheckState.HasService);
            if (e != Errors.NO_ERROR)
            {
                return (int)e;
            }

            int res = m_interfaceManager.Connection.Disconnect();

            Debug.Log(Severity.INFORM, "error: {0}", res);

            res = ConvertError.FromMbnToMbm(res);
            return res;
        }

        /// <summary>
        /// Gets Network Error when activation failed.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>network error.</returns>
        public int GetActivationNetworkError(ref int err)
        {
            Errors e = PreCheck(PreCheckState.IsUnlocked);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return (int)-1;
            }

            int nw_err = -1;
            err = m_interfaceManager.Connection.GetActivationNetworkError(ref nw_err);
            err = ConvertError.FromMbnToMbm(err);

            Debug.Log(Severity.INFORM, "Network error: {0}, error: {1}", nw_err, err);
            return nw_err;
        }

        /// <summary>
        /// Gets status of current connection.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>The current connection state.</returns>
        public ConnectionState GetConnectionState(ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasService);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return ConnectionState.Unkonown;
            }

            MbnApi.MBN_ACTIVATION_STATE mbnConnectionState = m_interfaceManager.Connection.ConnectionState;
            err = ConvertError.FromMbnToMbm(m_interfaceManager.Connection.LastError);
            ConnectionState state = ConvertEnum.MbnActivationStateToConnectionState(mbnConnectionState);

            Debug.Log(Severity.INFORM, "ConnectionState: {0}, error: {1}", state, err);
            return state;
        }

        /// <summary>
        /// Gets data counters that is counted since the last established connection.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>Data counters.</returns>
        public DataCount GetDataCounters(ref int err)
        {
            return m_serviceManager.GetDataCounters(ref err);
        }

        /// <summary>
        /// Gets RSSI dBm value as 1 - 5 bars.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>Value of 1 - 5 bar.</returns>
        public int GetRssiBar(ref int err)
        {
            Errors e = PreCheck(PreCheckState.IsUnlocked);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return 0;
            }

            Int32 dbm = (int)m_interfaceManager.Interface.Signal.SignalStrength;
            err = ConvertError.FromMbnToMbm(m_interfaceManager.Interface.Signal.LastError);
            int val = Converter.ConvertSignalStrength(dbm);

            Debug.Log(
                Severity.INFORM,
                "RSSI bar: {0}, signal strength: {1}, error: {2}",
                val,
                (int)m_interfaceManager.Interface.Signal.SignalStrength,
                err);
            return val;
        }

        /// <summary>
        /// Gets Modem IP Address that is referred when autoconnect.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>Modem IP Adress.</returns>
        public string GetIPAddress(ref int err)
        {
            // The address comes from the last update event, not from a device query; err is not
            // set.
            Debug.Log(Severity.INFORM, "IP address: {0}", m_IPAddress != null ? m_IPAddress : "");
            return (m_IPAddress == null) ? string.Empty : m_IPAddress;
        }

        /// <summary>
        /// Gets Modem DNS addresses that is referred when Autoconnect.
        /// </summary>
        /// <param name="dns1">Primary DNS address.</param>
        /// <param name="dns2">Secondary DNS address.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int GetDNSAddress(ref string dns1, ref string dns2)
        {
            dns1 = m_DnsAddress1;
            dns2 = m_DnsAddress2;

            Debug.Log(Severity.INFORM, "DNS1: {0}, DNS2: {1}", dns1, dns2);
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Sets Modem DNS addresses that is referred when Autoconnect.
        /// </summary>
        /// <param name="dns1">DNS addresses that is referred.</param>
        /// <param name="dns2">DNS addresses that is referred.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetDNSAddress(string dns1, string dns2)
        {
            // The DNS values are only stored here and are not written to the device.
            Debug.Log(Severity.INFORM, "DNS1: {0}, DNS2: {1}", dns1, dns2);

            //since we need to mimic sierra's wmcore we need to store the dns
            //but they are not written directly anywhere.
            m_DnsAddress1 = dns1;
            m_DnsAddress2 = dns2;

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Gets network status the modem is registerd on.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>Network status.</returns>
        public NetworkStatus GetNetworkStatus(ref int err)
        {
            Errors e = PreCheck(PreCheckState.IsUnlocked);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return new NetworkStatus();
            }

            NetworkStatus networkStatus = this.GetNetworkStatus();
            err = ConvertError.FromMbnToMbm(m_interfaceManager.Interface.Registration.LastError);

            Debug.Log(Severity.INFORM, "{0}, error: {1}", MbmFramework.Text.String.StructMembersToString(networkStatus), err);
            return networkStatus;
        }

        /// <summary>
        /// Gets the Registration Type For the Packet-Switched Domain.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns><see cref="RegistrationType"/>.</returns>
        public RegistrationType GetPSRegistrationType(ref int err)
        {
            return m_serviceManager.GetPSRegistrationType(ref err);
        }

        /// <summary>
        /// Gets The Registration Type For the Circuit-Switched Domain.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns><see cref="RegistrationType"/>.</returns>
        public RegistrationType GetCSRegistrationType(ref int err)
        {
            return m_serviceManager.GetCSRegistrationType(ref err);
        }

        /// <summary>
        /// Sets Public Land Mobile Network(PLMN) selection mode.
        /// </summary>
        /// <param name="mode">
        /// <para>Select automatic PLMN selection.</para>
        /// <para>Select manual PLMN selection.</para>
        /// </param>
        /// <param name="data">
        /// <para>Data is requred when selecting manual PLMN selection,</para>
        /// <para>but data can be 'null' when choosing automatic PLMN selection</para>
        /// <para>since modem doesn't require data.</para>
        /// </param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetPLMNSelectionMode(int mode, PLMNData data)
        {
            Errors e = PreCheck(PreCheckState.IsUnlocked);
            if (e != Errors.NO_ERROR)
            {
                return (int)e;
            }

            int res = (int)Errors.NO_ERROR;

            // Mode 0 means automatic and any other value means manual; in manual mode data must
            // hold the network code and radio type.
            if (mode == 0) //auto
            {
                res = m_interfaceManager.Interface.Registration.SetRegisterMode(
                                                                                    MbnApi.MBN_REGISTER_MODE.MBN_REGISTER_MODE_AUTOMATIC, 
                                                                                    "", 
                                                                                    (uint)MbnApi.MBN_DATA_CLASS.MBN_DATA_CLASS_NONE);
            }
            else
            {
                res = m_interfaceManager.Interface.Registration.SetRegisterMode(
                                                                                    MbnApi.MBN_REGISTER_MODE.MBN_REGISTER_MODE_MANUAL, 
                                                                                    data.networkCode, 
                                                                                    ConvertEnum.PLMNRatToDataClass(data.rat));
            }

            res = ConvertError.FromMbnToMbm(res);

            Debug.Log(
                Severity.INFORM,
                "mode: {0}, {1}, error: {2}", 
                mode, MbmFramework.Text.String.StructMembersToString(data), res);
            return res;
        }

        /// <summary>
        /// Gets Public Land Mobile Network(PLMN) selection mode.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>
        /// The selected PLMN mode, manual or automatic.
        /// </returns>
        public int GetPLMNSelectionMode(ref int err)
        {
            Errors e = PreCheck(PreCheckState.IsUnlocked);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return 0;
            }

            // Manual and any other non-automatic register mode are both reported as 1.
            int plmnSelectionMode = (m_interfaceManager.Interface.Registration.RegisterMode ==
                                        MbnApi.MBN_REGISTER_MODE.MBN_REGISTER_MODE_AUTOMATIC) ? 0 : 1;
            err = ConvertError.FromMbnToMbm(m_interfaceManager.Interface.Registration.LastError);

            Debug.Log(Severity.INFORM, "PLMN selection mode: {0}, error: {1}", plmnSelectionMode, err);
            return plmnSelectionMode;
        }

        /// <summary>
        /// Manual selection of PLMN.
        /// </summary>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int GetPLMNSelection()
        {
            Errors e = PreCheck(PreCheckState.IsUnlocked);
            if (e != Errors.NO_ERROR)
            {
                return (int)e;
            }

            int res = m_interfaceManager.Interface.ScanNetwork();

            int error = ConvertError.FromMbnToMbm(res);
            Debug.Log(Severity.INFORM, "Error: {0}", error);
            return error;
        }

        /// <summary>
        /// Sets Signal Strength reporting.
        /// </summary>
        /// <param name="interval">interval of Signal Strength reporting.</param>
        /// <param name="level">level of Signal Strength.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetSignalStrengthReporting(int interval, int level)
        {
            return m_serviceManager.SetSignalStrengthReporting(interval, level);
        }

        /// <summary>
        /// Gets Signal Strength reporting.
        /// </summary>
        /// <param name="interval">interval of Signal Strength reporting.</param>
        /// <param name="level">level of Signal Strength.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int GetSignalStrengthReporting(ref int interval, ref int level)
        {
            return m_serviceManager.GetSignalStrengthReporting(ref interval, ref level);
        }

        /// <summary>
        /// Verifies SIM.
        /// </summary>
        /// <param name="mode">
        /// <para>Unlock sim using SIM PIN.</para>
        /// <para>Unlock sim using SIM PUK.</para>
        /// </param>
        /// <param name="pin">SIM PIN</param>
        /// <param name="puk">SIM PUK</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SIMVerify(SimUnlockType mode, string pin, string puk)
        {
            int err = (int)Errors.NO_ERROR;
            LockType lockType = this.GetSIMLockState(ref err);
            Debug.Log(
                Severity.INFORM,
                "SimUnlockType: {0}, LockType: {1}", 
                mode, lockType);

            if (lockType == LockType.Pin || lockType == LockType.PinTwo)
            {
                if (mode == SimUnlockType.Puk)
                {
                    Debug.Log(Severity.INFORM, "Error: OPERATION_NOT_ALLOWED_IN_CURRENT_STATE");
                    return (int)Errors.OPERATION_NOT_ALLOWED_IN_CURRENT_STATE;
                }
            }
            if (lockType == LockType.Puk || lockType == LockType.PukTwo)
            {
                if (mode == SimUnlockType.Pin)
                {
                    Debug.Log(Severity.INFORM, "Error: OPERATION_NOT_ALLOWED_IN_CURRENT_STATE");
                    return (int)Errors.OPERATION_NOT_ALLOWED_IN_CURRENT_STATE;
                }
            }

            UnlockResult result = new UnlockResult();
            // PUK unblock without admin rights is handed to a separate elevated process; every
            // other path requires the API to be open.
            if ((mode == SimUnlockType.Puk) && (!Process.AdminMode))
            {
                Debug.Log(Severity.INFORM, "Starting admin process to perform unblock operation");
                result = Unblocker.SpawnAdminProcessToUnblock(pin, puk);
            }
            else
            {
                if (!m_isOpen)
                {
                    Debug.Log(Severity.WARNING, "API is not open");
                    return (int)Errors.API_NOT_OPEN;
                }

                // With vendor support, the facility locks use the vendor long unlock code; without
                // it they go through the broadband API, which may not support them.
                if (m_VendorManager.IsSupported)
                {
                    switch (mode)
                    {
                        case SimUnlockType.Network:
                        case SimUnlockType.NetworkSubset:
                        case SimUnlockType.ServiceProvider:
                        case SimUnlockType.Corporate:
                            Debug.Log(Severity.INFORM, "Unlocking {0} lock with vendor specific command", mode.ToString());
                            result = m_VendorManager.EnterLongUnlockCode(pin);
                            break;
                        default:
                            Debug.Log(Severity.INFORM, "Unlocking {0} lock using MbnApi", mode.ToString());
                            result = SIMVerifyEx(mode, pin, puk);
                            break;
                    }
                }
                else
                {
                    switch (mode)
                    {
                        case SimUnlockType.Network:
                        case SimUnlockType.NetworkSubset:
                        case SimUnlockType.ServiceProvider:
                        case SimUnlockType.Corporate:
                            Debug.Log(Severity.WARNING, "Unlocking facility lock {0} using MbnApi", mode.ToString());
                            break;
                    }
                    result = SIMVerifyEx(mode, pin, puk);
                }
            }

            // Both the unlock and the retry events are raised for every attempt, including failed
            // and rejected ones.
            SIMUnlockEventArgs args = new SIMUnlockEventArgs(result.error);
            OnSIMUnlockEvent(this, args);

            SIMUnlockRetryEventArgs retryArgs = new SIMUnlockRetryEventArgs(result.error, result.pin, result.puk);
            OnSIMUnlockRetryEvent(this, retryArgs);

            Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.StructMembersToString(result));
            return result.error;
        }

        /// <summary>
        /// Verifies SIM.
        /// </summary>
        /// <param name="mode">
        /// <para>Unlock sim using SIM PIN.</para>
        /// <para>Unlock sim using SIM PUK.</para>
        /// </param>
        /// <param name="pin">SIM PIN</param>
        /// <param name="puk">SIM PUK</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public UnlockResult SIMVerifyEx(SimUnlockType mode, string pin, string puk)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                UnlockResult result = new UnlockResult();
                // 3 PIN and 10 PUK attempts are the counts reported when the real counts cannot be
                // read.
                result.pin = 3;
                result.puk = 10;
                result.error = (int)e;
                return result;
            }

            int err = (int)Errors.NO_ERROR;
            LockType lockType = this.GetSIMLockState(ref err);

            if (lockType == LockType.Ready)
            {
                UnlockResult result = new UnlockResult();
                result.pin = 3;
                result.puk = 10;
                result.error = (int)Errors.UNNECESSARY_PIN_OPERATION;
                return result;
            }

            if (mode == SimUnlockType.Puk)
            {
                if (!Process.AdminMode)
                {
                    Debug.Log(Severity.WARNING, "Unblocking not supported without admin rights");
                    return new UnlockResult() { error = (int)Errors.FUNCTION_NOT_SUPPORTED };
                }

                err = m_interfaceManager.Interface.PinManager.Unblock(
                                                                        ConvertEnum.SimUnlockTypeToMbnPinType(mode), 
                                                                        puk, 
                                                                        pin);
            }
            else
            {
                err = m_interfaceManager.Interface.PinManager.Enter(ConvertEnum.SimUnlockTypeToMbnPinType(mode), 
                                                                    pin);
            }

            UnlockResult res = new UnlockResult();
            res.error = ConvertError.FromMbnToMbm(err);

            // After the attempt, a pin state still asking for entry means the PIN was wrong and
            // one still asking for unblock means the PUK was wrong, whatever error the call itself
            // returned.
            if (m_interfaceManager.Interface.PinManager.PinState == MbnApi.MBN_PIN_STATE.MBN_PIN_STATE_ENTER)
            {
                res.pin = (int)m_interfaceManager.Interface.PinManager.AttemptsRemaining;
                res.puk = (int)SIMMaxAttemptsRemaining.Puk;
                res.error = (int)Errors.INCORRECT_PIN;
            }
            else if (m_interfaceManager.Interface.PinManager.PinState == MbnApi.MBN_PIN_STATE.MBN_PIN_STATE_UNBLOCK)
            {
                res.pin = 0;
                res.puk = (int)m_interfaceManager.Interface.PinManager.AttemptsRemaining;
                res.error = (int)Errors.INCORRECT_PUK;
            }
            else
            {
                res.pin = (int)SIMMaxAttemptsRemaining.Pin;
                res.puk = (int)SIMMaxAttemptsRemaining.Puk;
            }

            Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.StructMembersToString(res));
            return res;
        }

        /// <summary>
        /// Gets SIM Lock state.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>FUNCTION_FAILED: if function failed within API.</para>
        /// <para>SIM_NOT_INSERTED: if SIM not inserted.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>The current lock type of the SIM.</returns>
        public LockType GetSIMLockState(ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return LockType.Unknown;
            }

            // get ready state
            LockType lockState = LockType.Unknown;
            int res = (int)Errors.NO_ERROR;

            // A locked device whose pin manager last reported one of these HRESULTs is re-queried:
            // the pin state is refreshed and the method recurses until the error changes. Nothing
            // bounds the recursion, so it ends only when the pin manager stops reporting those
            // codes.
            if (m_interfaceManager.Interface.ReadyState == MbnApi.MBN_READY_STATE.MBN_READY_STATE_DEVICE_LOCKED)
            {
                if ((uint)m_interfaceManager.Interface.PinManager.LastError == 0x8054820F  ||
                    (uint)m_interfaceManager.Interface.PinManager.LastError == 0x8000000A  ||
                    m_interfaceManager.Interface.PinManager.LastError == 0x7FFFFFFE)
                {
                    m_interfaceManager.Interface.PinManager.UpdatePinState();
                    Debug.Log(Severity.INFORM, "ReadyState: MBN_READY_STATE_DEVICE_LOCKED");
                    return GetSIMLockState(ref err);
                }
                else if ((uint)m_interfaceManager.Interface.PinManager.LastError == 0x80070006)
                {
                    lockState = LockType.Unknown;
                }
                else
                {
                    // PinType None while the device is locked means the pin list is not loaded
                    // yet; refresh and recurse instead of reporting an unlocked type.
                    if (m_interfaceManager.Interface.PinManager.PinType == MbnApi.MBN_PIN_TYPE.MBN_PIN_TYPE_NONE)
                    {
                        m_interfaceManager.Interface.PinManager.UpdatePinState();
                        Debug.Log(Severity.INFORM, "PinType: MBN_PIN_TYPE_NONE");
                        return GetSIMLockState(ref err);
                    }
                    lockState = ConvertEnum.MbnPinTypeToLockType(m_interfaceManager.Interface.PinManager.PinType);
                }

                // The error reported for the locked case comes from the pin manager, not the
                // interface, so it reflects the last pin query.
                res = (int)m_interfaceManager.Interface.PinManager.LastError;
            }
            else if (m_interfaceManager.Interface.ReadyState == MbnApi.MBN_READY_STATE.MBN_READY_STATE_DEVICE_BLOCKED)
            {
                lockState = LockType.Puk;
                res = (int)m_interfaceManager.Interface.PinManager.LastError;
            }
            else if (m_interfaceManager.Interface.ReadyState == MbnApi.MBN_READY_STATE.MBN_READY_STATE_SIM_NOT_INSERTED)
            {
                lockState = LockType.NoSim;
                res = (int)m_interfaceManager.Interface.LastError;
            }
            else if (m_interfaceManager.Interface.ReadyState == MbnApi.MBN_READY_STATE.MBN_READY_STATE_BAD_SIM)
            {
                lockState = LockType.Other;
                res = (int)m_interfaceManager.Interface.LastError;
            }
            else if (m_interfaceManager.Interface.ReadyState == MbnApi.MBN_READY_STATE.MBN_READY_STATE_FAILURE)
            {
                lockState = LockType.Unknown;
                res = (int)m_interfaceManager.Interface.LastError;
            }
            else //may be unnecessary but ok to have a last else statement
            {
                lockState = LockType.Ready;
                res = (int)m_interfaceManager.Interface.LastError;
            }

            Debug.Log(Severity.INFORM, "LockType = " + lockState.ToString() + " Error: " + ((MbnErrors)(uint)res).ToString());
            err = ConvertError.FromMbnToMbm(res);
            return lockState;
        }

        /// <summary>
        /// Sets SIM autolock with pin.
        /// </summary>
        /// <param name="lockType">PIN or Facility lock.</param>
        /// <param name="enableLock">
        /// <para>Enable lock = true.</para>
        /// <para>Disable lock = false.</para>
        /// </param>
        /// <param name="pin">SIM PIN.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetSIMLock(SimUnlockType lockType, bool enableLock, string pin)
        {
            Errors e = PreCheck(PreCheckState.IsUnlocked);
            if (e != Errors.NO_ERROR)
            {
                return (int)e;
            }

            Debug.Log(Severity.INFORM, "SimUnlockType: {0}, enableLock: {1}", lockType, enableLock);

            if (lockType == SimUnlockType.Puk)
            {
                return (int)Errors.FUNCTION_NOT_SUPPORTED;
            }

            MbnApi.MBN_PIN_TYPE pinType = ConvertEnum.SimUnlockTypeToMbnPinType(lockType);

            int err = (int)Errors.NO_ERROR;
            if (enableLock)
            {
                err = m_interfaceManager.Interface.PinManager.Enable(pinType, pin);
            }
            else
            {
                err = m_interfaceManager.Interface.PinManager.Disable(pinType, pin);
            }
            err = ConvertError.FromMbnToMbm(err);

            // The unblock state means the last wrong PIN blocked the SIM, so a lock status event
            // with Puk is raised instead of a facility lock event.
            if (m_interfaceManager.Interface.PinManager.PinState == MbnApi.MBN_PIN_STATE.MBN_PIN_STATE_UNBLOCK)
            {
                err = (int)Errors.INCORRECT_PUK;
                OnSIMLockStatusEvent(this, new SIMLockStatusEventArgs(err, LockType.Puk));
            }
            else
            {
                int tempErr = (int)Errors.NO_ERROR;
                bool active = this.GetSIMLock(lockType, ref tempErr) == SimlockFacilityState.LockActive;
                OnFacilityLockEvent(this, new FacilityLockEventArgs(err, active, (int)m_interfaceManager.Interface.PinManager.AttemptsRemaining));
            }

            Debug.Log(
                Severity.INFORM,
                "SimUnlockType: {0}, enableLock: {1}, error: {2}", 
                lockType, enableLock, err);
            return err;
        }

        /// <summary>
        /// Gets SIM autolock state.
        /// </summary>
        /// <param name="lockType">PIN or Facility lock.</param>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>FUNCTION_FAILED: if function failed within API.</para>
        /// <para>SIM_NOT_INSERTED: if SIM not inserted.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// </param>
        /// <returns>
        /// <para>If Autolock is active.</para>
        /// <para>Lock = true.</para>
        /// <para>Unlock = false.</para>
        /// </returns>
        public SimlockFacilityState GetSIMLock(SimUnlockType lockType, ref int err)
        {
            Errors e = PreCheck(PreCheckState.IsUnlocked);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                Debug.Log(Severity.INFORM, "SimlockFacilityState: LockNotAvailable, error: {0}", err);
                return SimlockFacilityState.LockNotAvailable;
            }

            if (lockType == SimUnlockType.Puk)
            {
                err = (int)Errors.FUNCTION_NOT_SUPPORTED;
                Debug.Log(Severity.INFORM, "SimlockFacilityState: LockNotAvailable, error: FUNCTION_NOT_SUPPORTED");
                return SimlockFacilityState.LockNotAvailable;
            }

            MbnApi.MBN_PIN_TYPE pinType = ConvertEnum.SimUnlockTypeToMbnPinType(lockType);
            MbnApi.MBN_PIN_MODE mode = m_interfaceManager.Interface.PinManager.GetPinMode(pinType, ref err);

            SimlockFacilityState state = SimlockFacilityState.LockNotAvailable;
            if (mode == MbnApi.MBN_PIN_MODE.MBN_PIN_MODE_ENABLED)
            {
                state = SimlockFacilityState.LockActive;
            }
            else
            {
                state = SimlockFacilityState.LockNotActive;
            }

            Debug.Log(Severity.INFORM, "SimlockFacilityState: {0}, error: {1}", state, err);
            return state;
        }

        /// <summary>
        /// Sets SIM password.
        /// </summary>
        /// <param name="oldPIN">Old PIN.</param>
        /// <param name="newPin">New PIN.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetSIMPassword(string oldPIN, string newPin)
        {
            Errors e = PreCheck(PreCheckState.IsUnlocked);
            if (e != Errors.NO_ERROR)
            {
                return (int)e;
            }

            Debug.Log(Severity.INFORM, "Changing SIM PIN");

            m_interfaceManager.Interface.PinManager.Change(MbnApi.MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1,
                                                                            oldPIN,
                                                                            newPin);
            // The change result is read from the pin manager's LastError, not from the return
            // value of Change.
            int err = ConvertError.FromMbnToMbm(m_interfaceManager.Interface.PinManager.LastError);
                
            if (m_interfaceManager.Interface.PinManager.PinState == MbnApi.MBN_PIN_STATE.MBN_PIN_STATE_UNBLOCK)
            {
                err = (int)Errors.INCORRECT_PUK;
                OnSIMLockStatusEvent(this, new SIMLockStatusEventArgs(err, LockType.Puk));
            }
            else
            {
                int tempErr = (int) Errors.NO_ERROR;
                bool active = this.GetSIMLock(SimUnlockType.Pin, ref tempErr) == SimlockFacilityState.LockActive;
                OnFacilityLockEvent(this, new FacilityLockEventArgs(err, active, (int)m_interfaceManager.Interface.PinManager.AttemptsRemaining));
            }

            Debug.Log(Severity.INFORM, "Changing SIM PIN, error: {0}", err);
            return err;
        }

        /// <summary>
        /// Gets information about pins.
        /// </summary>
        /// <returns>Pin infromaion.</returns>
        public UnlockResult GetPinInformation()
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            
            if (e != Errors.NO_ERROR) 
            {
                // -1 counts mark that no device state could be read.
                return new UnlockResult() { pin = -1, puk = -1, error = (int)e };
            }

            // This HRESULT signals stale pin data; the state is refreshed once before reading the
            // counts.
            if ((uint)0x8054820F == (uint)m_interfaceManager.Interface.PinManager.LastError)
            {
                m_interfaceManager.Interface.PinManager.UpdatePinState();
            }

            UnlockResult result = new UnlockResult();
            if (m_interfaceManager.Interface.PinManager.PinState == MbnApi.MBN_PIN_STATE.MBN_PIN_STATE_ENTER)
            {
                result.pin = (int)m_interfaceManager.Interface.PinManager.AttemptsRemaining;
                result.puk = (int)SIMMaxAttemptsRemaining.Puk;
                result.error = (int)Errors.NO_ERROR;
            }
            else if (m_interfaceManager.Interface.PinManager.PinState == MbnApi.MBN_PIN_STATE.MBN_PIN_STATE_UNBLOCK)
            {
                result.pin = 0;
                result.puk = (int)m_interfaceManager.Interface.PinManager.AttemptsRemaining;
                result.error = (int)Errors.INCORRECT_PUK;
            }
            else
            {
                result.pin = (int)SIMMaxAttemptsRemaining.Pin;
                result.puk = (int)SIMMaxAttemptsRemaining.Puk;
                result.error = (int)Errors.NO_ERROR;
            }

            Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.StructMembersToString(result));
            return result;
        }

        /// <summary>
        /// Set a profile as current.
        /// </summary>
        /// <param name="id">ID of the selected profile.</param>
        /// <returns>ID of the selected profile.</returns>
        public int SetCurrentProfile(int id)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                return (int)e;
            }

            Debug.Log(Severity.INFORM, "ID: {0}", id);

            return m_profileManager.SetCurrentProfile(id);
        }

        /// <summary>
        /// Gets data about current profile.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// </param>
        public CurrentProfile GetCurrentProfile(ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return new CurrentProfile();
            }

            CurrentProfile currProfile = m_profileManager.GetCurrentProfile(ref err);

            Debug.Log(
                Severity.INFORM,
                "{0}, error: {1}", 
                MbmFramework.Text.String.StructMembersToString(currProfile), err);
            return currProfile;
        }

        /// <summary>
        /// Adds a new profile.
        /// </summary>
        /// <param name="newProfile">The profile to add.</param>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// </param>
        /// <returns>ID of the new profile.</returns>
        public int AddProfile(MBM.Profile newProfile, ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return 0;
            }

            int response = m_profileManager.AddProfile(newProfile, ref err);

            Debug.Log(
                Severity.INFORM,
                "{0}, id: {1}, error: {2}", 
                MbmFramework.Text.String.StructMembersToString(newProfile), response, err);
            return response;
        }

        /// <summary>
        /// Gets all existing profiles.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// </param>
        /// <returns>All existing profiles.</returns>
        public ArrayList GetProfileList(ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return new ArrayList();
            }

            return m_profileManager.GetProfileList(ref err);
        }

        /// <summary>
        /// Modifies a existing profile.
        /// </summary>
        /// <param name="modifiedProfile">The modified profile.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int ModifyProfile(MBM.Profile modifiedProfile)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                return (int)e;
            }

            int err = m_profileManager.ModifyProfile(modifiedProfile);

            Debug.Log(
                Severity.INFORM,
                "{0}, error: {1}",
                MbmFramework.Text.String.StructMembersToString(modifiedProfile), err);
            return err;
        }

        /// <summary>
        /// Deletes a existing profile.
        /// </summary>
        /// <param name="id">ID of the profile to delete.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeleteProfile(int id)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                return (int)e;
            }

            int err = m_profileManager.DeleteProfile(id);

            Debug.Log(Severity.INFORM, "ID: {0}, error: {1}", id, err);
            return err;
        }

        public int OpenImportedProfileList(string path, ref string alreadyExistingProfiles, ref string overwrittenProfiles)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                return (int) e;
            }
            return m_profileManager.OpenImportedProfileList(path, ref alreadyExistingProfiles, ref overwrittenProfiles);
        }
        #region GPS Methods

        /// <summary>
        /// Get the GPS port.
        /// </summary>
        /// <returns>The GPS COM Port number.</returns>
        public int GetGPSPort(ref int err)
        {
            return m_serviceManager.GetGPSPort(ref err);
        }

        /// <summary>
        /// Enable GPS.
        /// </summary>
        /// <param name="mode">GPS mode to use</param>
        /// <param name="fixInterval">FixInterval to use</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int EnableGPS(GPSMode mode, int fixInterval)
        {
            return m_serviceManager.EnableGPS(mode, fixInterval);
        }

        /// <summary>
        /// Disable GPS.
        /// </summary>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DisableGPS()
        {
            return m_serviceManager.DisableGPS();
        }

        /// <summary>
        /// Set GPS mode
        /// </summary>
        /// <param name="mode">GPS Mode to use</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetGPSMode(GPSMode mode)
        {
            return m_serviceManager.SetGPSMode(mode);
        }

        /// <summary>
        /// Get GPS mode
        /// </summary>
        /// <returns>Returns the GPS Mode</returns>
        public GPSMode GetGPSMode(ref int err)
        {
            return m_serviceManager.GetGPSMode(ref err);
        }

        /// <summary>
        /// Set GPS FixInterval
        /// </summary>
        /// <param name="fixInterval">FixInterval to use</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetGPSFixInterval(int fixInterval)
        {
            return m_serviceManager.SetGPSFixInterval(fixInterval);
        }

        /// <summary>
        /// Get GPS FixInterval
        /// </summary>
        /// <returns>Return the FixInterval</returns>
        public int GetGPSFixInterval(ref int err)
        {
            return m_serviceManager.GetGPSFixInterval(ref err);
        }

        /// <summary>
        /// Get the GPS State
        /// </summary>
        /// <returns>Returns the GPS State</returns>
        public GpsState GetGpsState(ref int err)
        {
            return m_serviceManager.GetGpsState(ref err);
        }

        /// <summary>
        /// Get the GPS S-UPL Configuration
        /// </summary>
        /// <returns>GPS S-UPL Configuration</returns>
        public GpsSuplConfig GetGpsSuplConfig(ref int err)
        {
            return m_serviceManager.GetGpsSuplConfig(ref err);
        }

        /// <summary>
        /// Set the GPS S-UPL Configuration
        /// </summary>
        /// <param name="config">GPS S-UPL Configuration</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetGpsSuplConfig(GpsSuplConfig config)
        {
            return m_serviceManager.SetGpsSuplConfig(config);
        }

        /// <summary>
        /// Get the GPS Support Configuration of the module
        /// </summary>
        /// <returns>GPS Support Configuration</returns>
        public GpsSupport GetGpsSupport(ref int err)
        {
            return m_serviceManager.GetGpsSupport(ref err);
        }

        /// <summary>
        /// Answer to a S-UPL Notification
        /// </summary>
        /// <param name="p_messageID">ID of the notification that should be answered</param>
        /// <param name="p_allow">Allow or Deny the S-UPL Notification</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int VerifySuplNotification(int p_messageID, bool p_allow)
        {
            return m_serviceManager.VerifySuplNotification(p_messageID, p_allow);
        }

        /// <summary>
        /// Get the Auto-Sensing configuration of the GPS
        /// </summary>
        /// <returns>GPS Auto-Sensing configuration</returns>
        public GpsAutoSensingConfig GetGpsAutoSensingConfig(ref int err)
        {
            return m_serviceManager.GetGpsAutoSensingConfig(ref err);
        }

        /// <summary>
        /// Set the Auto-Sensing configuration of the GPS
        /// </summary>
        /// <param name="config">GPS Auto-Sensing configuration</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetGpsAutoSensingConfig(GpsAutoSensingConfig config)
        {
            return m_serviceManager.SetGpsAutoSensingConfig(config);
        }

        /// <summary>
        /// Get the GPS Position
        /// </summary>
        /// <returns>GPS Position</returns>
        public Position GetGpsPosition(ref int err)
        {
            return m_serviceManager.GetGpsPosition(ref err);
        }

        /// <summary>
        /// Enable Assisted GPS (A-GPS) Data Event
        /// </summary>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int EnableAssistedGpsDataEvent()
        {
            return m_serviceManager.EnableAssistedGpsDataEvent();
        }

        /// <summary>
        /// Disable Assisted GPS (A-GPS) Data Event
        /// </summary>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DisableAssistedGpsDataEvent()
        {
            return m_serviceManager.DisableAssistedGpsDataEvent();
        }

        /// <summary>
        /// Get the Assisted GPS (A-GPS) Data Event State
        /// </summary>
        /// <returns>Assisted GPS Data Event State</returns>
        public AssistedGpsDataEventState GetAssistedGpsDataEventState(ref int err)
        {
            return m_serviceManager.GetAssistedGpsDataEventState(ref err);
        }

        /// <summary>
        /// Allow the download of Assisted GPS (A-GPS) Data
        /// </summary>
        /// <param name="allow">Allow or Deny download of A-GPS Data</param>
        public int AllowAssistedGpsDataDownload(bool allow)
        {
            return m_serviceManager.AllowAssistedGpsDataDownload(allow);
        }

        #endregion // GPS Methods

        #region SMS Methods

        /// <summary>
        /// Gets a SMS in the modem module.
        /// </summary>
        /// <param name="index">Index of the SMS to get. Use -1 to get the first index found in modem.</param>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// <para>MEMORY_NOT_ACCESSIBLE: if memory could not be accessed.</para>
        /// <para>INVALID_INDEX: if index not valid.</para>
        /// </param>
        /// <returns>SMS if succeeded. If failed, an empty SMS.</returns>
        public SMSContent GetSMS(int index, ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasService);
            if (e != Errors.NO_ERROR)
            {
                err = (int) e;
                return new SMSContent();
            }

            return m_smsManager.GetSMS(index, ref err);
        }

        /// <summary>
        /// Gets all SMS's in the module.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// <para>MEMORY_NOT_ACCESSIBLE: if memory could not be accessed.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// </param>
        /// <returns>List with all SMS's in the modem module.</returns>
        public List<SMSContent> GetSMSList(ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasService);
            if (e != Errors.NO_ERROR)
            {
                err = (int) e;
                return new List<SMSContent>();
            }

            return m_smsManager.GetSMSList(ref err);
        }

        /// <summary>
        /// Sends a new SMS.
        /// </summary>
        /// <param name="sms">SMS to send.</param>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessible.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>MEMORY_FULL: if memory is full.</para>
        /// </param>
        public int SendSMS(SMSContent sms, ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasService);
            if (e != Errors.NO_ERROR)
            {
                err = (int) e;
                return 0;
            }

            return m_smsManager.SendSMS(sms, ref err);
        }

        /// <summary>
        /// Send a stored SMS. Not supported on Win7
        /// </summary>
        /// <param name="index">Index of stored SMS to send</param>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>FUNCTION_NOT_SUPPORTED.</para>
        /// </param>
        /// <returns>-1.</returns>
        public int SendStoredSMS(int index, ref int err)
        {
            // Stored text SMS cannot be sent on this platform; the PDU variant is used instead.
            err = (int)Errors.FUNCTION_NOT_SUPPORTED;
            return -1;
        }

        /// <summary>
        /// Saves a SMS.
        /// </summary>
        /// <param name="sms">SMS to save.</param>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessible.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>MEMORY_FULL: if memory is full.</para>
        /// </param>
        /// <returns>Result from the SMS manager, 0 if the pre check failed.</returns>
        public int SaveSMS(SMSContent sms, ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasService);
            if (e != Errors.NO_ERROR)
            {
                err = (int) e;
                return 0;
            }

            return m_smsManager.SaveSMS(sms, ref err);
        }

        /// <summary>
        /// Deletes a SMS from modem.
        /// </summary>
        /// <param name="index">Index of SMS to delete.</param>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessible.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>MEMORY_NOT_ACCESSIBLE: if memory could not be accessed.</para>
        /// <para>INVALID_INDEX: if index not valid.</para>
        /// </param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeleteSMS(int index, ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasService);
            if (e != Errors.NO_ERROR)
            {
                err = (int) e;
                return 0;
            }

            return m_smsManager.DeleteSMS(index, ref err);
        }

        /// <summary>
        /// Gets SMS Storage Status.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessible.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// </param>
        /// <returns>SMS Storage status.</returns>
        public SMSStorageStatus GetSMSStorageStatus(ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasService);
            if (e != Errors.NO_ERROR)
            {
                err = (int) e;
                return new SMSStorageStatus();
            }

            return m_smsManager.GetSMSStorageStatus(ref err);
        }

        /// <summary>
        /// Gets SMS Config.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessible.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// </param>
        /// <returns>SMS Config.</returns>
        public SMSConfig GetSMSConfig(ref int err)
        {
            Errors e = PreCheck(PreCheckState.IsUnlocked);
            if (e != Errors.NO_ERROR)
            {
                err = (int) e;
                return new SMSConfig() { serviceCenter = string.Empty };
            }

            return m_smsManager.GetSMSConfig(ref err);
        }

        /// <summary>
        /// Sets SMS Config.
        /// </summary>
        /// <param name="smsConfig"><see cref="SMSConfig"/> to store in modem.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetSMSConfig(SMSConfig smsConfig)
        {
            Errors e = PreCheck(PreCheckState.HasDevice);
            if (e != Errors.NO_ERROR)
            {
                return (int)e;
            }

            return m_smsManager.SetSMSConfig(smsConfig);
        }

        /// <summary>
        /// Sets SMS Default Config.
        /// </summary>
        /// <param name="err"><see cref="Errors"/>.</param>
        /// <returns>Default SMS Configuration.</returns>
        public SMSConfig SetSMSDefaultConfig(ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasService);
            if (e != Errors.NO_ERROR)
            {
                err = (int) e;
                return new SMSConfig() { serviceCenter = string.Empty };
            }

            return m_smsManager.SetSMSDefaultConfig(ref err);
        }

        /// <summary>
        /// Sets SMS Mode.
        /// </summary>
        /// <param name="mode">PDU mode or Text mode.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetSMSMode(SMSMode mode)
        {
            Errors e = PreCheck(PreCheckState.IsOpen);
            if (e != Errors.NO_ERROR)
            {
                return (int) e;
            }

            Debug.Log(Severity.INFORM, "SMSMode: {0}", mode);

            return m_smsManager.SetSMSMode(mode);
        }

        #region PDU

        /// <summary>
        /// Gets one SMS in SMS Packet Data Unit(PDU) format from modem module.
        /// </summary>
        /// <param name="index">Index of the SMS to get.</param>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if the query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if the modem device is not accessible.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>MEMORY_NOT_ACCESSIBLE: if memory could not be accessed.</para>
        /// <para>INVALID_INDEX: if index is not a valid index.</para>
        /// </param>
        /// <returns>SMS.</returns>
        public SMSPdu GetSMS_PDU(int index, ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasService);
            if (e != Errors.NO_ERROR)
            {
                err = (int) e;
                return new SMSPdu();
            }

            return m_smsManager.GetSMS_PDU(index, ref err);
        }

        /// <summary>
        /// Gets all SMS's in SMS Packet Data Unit(PDU) format from modem module.
        /// </summary>
        /// <param name="readParam">SMS Put Data Unit Status.</param>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if the query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if the modem device is not accessible.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>MEMORY_NOT_ACCESSIBLE: if memory could not be accessed.</para>
        /// </param>
        /// <returns>List with all SMS's stored in modem module.</returns>
        public List<SMSPdu> GetSMSList_PDU(SMSReadParameter readParam, ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasService);
            if (e != Errors.NO_ERROR)
            {
                err = (int) e;
                return new List<SMSPdu>();
            }

            return m_smsManager.GetSMSList_PDU(readParam, ref err);
        }

        /// <summary>
        /// Sends a new SMS.
        /// </summary>
        /// <param name="sms">SMS to send.</param>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessible.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>MEMORY_FULL: if memory is full.</para>
        /// </param>
        public int SendSMS_PDU(SMSPdu sms, ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasService);
            if (e != Errors.NO_ERROR)
            {
                err = (int) e;
                return 0;
            }

            return m_smsManager.SendSMS_PDU(sms, ref err);
        }

        /// <summary>
        /// Sends a stored SMS in SMS Packet Data Unit(PDU) format.
        /// </summary>
        /// <param name="index">Index of stored SMS to send.</param>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessible.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>MEMORY_NOT_ACCESSIBLE: if memory could not be accessed.</para>
        /// <para>INVALID_INDEX: if index not valid.</para>
        /// <para>MEMORY_FULL: if memory is full.</para>
        /// </param>
        public int SendStoredSMS_PDU(int index, ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasService);
            if (e != Errors.NO_ERROR)
            {
                err = (int) e;
                return 0;
            }

            return m_smsManager.SendStoredSMS_PDU(index, ref err);
        }

        /// <summary>
        /// Saves SMS in SMS Packet Data Unit(PDU) format.
        /// </summary>
        /// <param name="sms">SMS to save.</param>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessible.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>MEMORY_FULL: if memory is full.</para>
        /// </param>
        /// <returns>Index in module that SMS is saved on.</returns>
        public int SaveSMS_PDU(SMSPdu sms, ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasService);
            if (e != Errors.NO_ERROR)
            {
                err = (int) e;
                return 0;
            }

            return m_smsManager.SaveSMS_PDU(sms, ref err);
        }

        /// <summary>
        /// Deletes SMS in SMS Packet Data Unit(PDU) format.
        /// </summary>
        /// <param name="index">Index of SMS to delete.</param>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessible.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>MEMORY_NOT_ACCESSIBLE: if memory could not be accessed.</para>
        /// <para>INVALID_INDEX: if index not valid.</para>
        /// </param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeleteSMS_PDU(int index, ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasService);
            if (e != Errors.NO_ERROR)
            {
                err = (int) e;
                return 0;
            }

            return m_smsManager.DeleteSMS_PDU(index, ref err);
        }

        /// <summary>
        /// Deletes SMS in SMS Packet Data Unit(PDU) format.
        /// </summary>
        /// <param name="deleteParam">Data containg information needed to delete an SMS message</param>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessible.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// <para>MEMORY_NOT_ACCESSIBLE: if memory could not be accessed.</para>
        /// <para>INVALID_INDEX: if index not valid.</para>
        /// </param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeleteSMS_PDU(SMSDeleteParameter deleteParam, ref int err)
        {
            Errors e = PreCheck(PreCheckState.HasService);
            if (e != Errors.NO_ERROR)
            {
                err = (int)e;
                return 0;
            }

            return m_smsManager.DeleteSMS_PDU(deleteParam, ref err);
        }

        /// <summary>
        /// Gets service center number.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessible.</para>
        /// </param>
        public string GetSmsServiceCenterNumber(ref int err)
        {
            // No PreCheck is done here, unlike GetSMSConfig.
            return m_smsManager.GetSMSConfig(ref err).serviceCenter;
        }

        #endregion // PDU

        #endregion // SMS Methods

        #region Phone Book Methods

        /// <summary>
        /// Gets the current Phone Book
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// <para>MEMORY_NOT_ACCESSIBLE: if memory could not be accessed.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// </param>
        /// <returns>List of PhoneBookPost.</returns>
        public List<PhoneBookPost> GetPhoneBook(ref int err)
        {
            return m_serviceManager.GetPhoneBook(ref err);
        }

        /// <summary>
        /// Deletes a specific post in the phone book.
        /// </summary>
        /// <param name="post">The post to delete from the phone book.</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeletePostInPhoneBook(PhoneBookPost post)
        {
            return m_serviceManager.DeletePostInPhoneBook(post);
        }

        /// <summary>
        /// Saves a specific post in the phone book.
        /// </summary>
        /// <param name="post">
        /// The post to store in the Phone Book.
        /// If <paramref name="PhoneBookPost.Index"/> is '-1'
        /// it indicates that the post is supposed to be
        /// added to the phone book.
        /// </param>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SavePostToPhoneBook(PhoneBookPost post)
        {
            return m_serviceManager.SavePostToPhoneBook(post);
        }

        /// <summary>
        /// Gets the status for the phone book.
        /// </summary>
        /// <param name="err">
        /// <para>See <see cref="Errors"/>.</para>
        /// <para>NO_ERROR: if query is ok.</para>
        /// <para>NO_DEVICE_ACCESS: if modem device is not accessable.</para>
        /// <para>MEMORY_FULL: if memory is full.</para>
        /// <para>MEMORY_NOT_ACCESSIBLE: if memory could not be accessed.</para>
        /// <para>SIM_NOT_INSERTED: if SIM is not inserted.</para>
        /// <para>PIN_LOCKED: if SIM PIN is locked.</para>
        /// <para>PUK_LOCKED: if SIM PUK is locked.</para>
        /// </param>
        /// <returns>See <see cref="PhoneBookStorageStatus"/>.</returns>
        public PhoneBookStorageStatus GetPhoneBookStorageStatus(ref int err)
        {
            return m_serviceManager.GetPhoneBookStorageStatus(ref err);
        }

        #endregion Phone Book Methods

        #region BROKER PROJECT

        /// <summary>
        /// To verify unknown certificate.
        /// </summary>
        /// <param name="p_messageID">The message identifier that requested this verification by the modem.</param>
        /// <param name="p_allow">
        /// <para>If true Verifier allows the network to continue with its action.</para>
        /// <para>If false network does not continue.</para>
        /// </param>
        public int VerifyUnknownCertificate(int p_messageID, bool p_allow)
        {
            return m_serviceManager.VerifyUnknownCertificate(p_messageID, p_allow);
        }

        /// <summary>
        /// To unlock provisioning document and set pin.
        /// </summary>
        /// <param name="p_messageID">The message identifier that requested this verification by the modem.</param>
        /// <param name="p_allow">
        /// <para>If true Verifier allows the network to continue with its action.</para>
        /// <para>If false network does not continue.</para>
        /// </param>
        /// <param name="pin">New PIN to be used after unlocking provisioning document.</param>
        public int VerifyProvisioningDocument(int p_messageID, bool p_allow, string pin)
        {
            return m_serviceManager.VerifyProvisioningDocument(p_messageID, p_allow, pin);
        }

        #endregion // BROKER PROJECT

        /// <summary>
        /// Performs pre checks for the specifed parameter.
        /// </summary>
        /// <param name="preCheck">The pre check to perform</param>
        /// <returns>See <see cref="Errors"/>.</returns>
        private Errors PreCheck(PreCheckState preCheck)
        {
            // Checks are cumulative and rely on the enum order IsOpen < HasDevice < IsUnlocked <
            // HasService: every level runs the checks of all lower levels first. Reordering the
            // enum changes what each caller is guarded against.
            if (!m_isOpen)
            {
                return Errors.API_NOT_OPEN;
            }

            if (preCheck > PreCheckState.IsOpen)
            {
                if (m_interfaceManager.Interface.HasDevice == false)
                {
                    return Errors.NO_DEVICE_ACCESS;
                }
            }

            if (preCheck > PreCheckState.HasDevice)
            {
                // Any ready state other than Initialized is reported as a SIM lock: DeviceLocked
                // maps to SIM_PIN_REQUIRED and every other state, including no SIM, maps to
                // SIM_PUK_REQUIRED.
                if (m_interfaceManager.Interface.ReadyState != MbnApi.MBN_READY_STATE.MBN_READY_STATE_INITIALIZED)
                {
                    return (m_interfaceManager.Interface.ReadyState == MbnApi.MBN_READY_STATE.MBN_READY_STATE_DEVICE_LOCKED ? Errors.SIM_PIN_REQUIRED : 
                                                                                                    Errors.SIM_PUK_REQUIRED);
                }
            }

            // HasService repeats the device check, so it currently guards no more than IsUnlocked
            // does.
            if (preCheck > PreCheckState.IsUnlocked)
            {
                if (m_interfaceManager.Interface.HasDevice == false)
                {
                    return Errors.NO_DEVICE_ACCESS;
                }
            }
            
            return Errors.NO_ERROR;
        }

        /// <summary>
        /// Gets Network Status.
        /// </summary>
        /// <returns>See <see cref="NetworkStatus"/>.</returns>
        private NetworkStatus GetNetworkStatus()
        {
            NetworkStatus networkStatus = new NetworkStatus();
            networkStatus.hasService = ConvertEnum.MbnReqistrationStateToHasService(m_interfaceManager.Interface.Registration.RegisterState);
            networkStatus.networkCode = m_interfaceManager.Interface.Registration.ProviderID;
            networkStatus.OperatorName = m_interfaceManager.Interface.Registration.ProviderName;
            networkStatus.registration = ConvertEnum.MbnReqistrationStateToRegistrationType(m_interfaceManager.Interface.Registration.RegisterState);
            networkStatus.service = ConvertEnum.MbnDataClassToServiceType(m_interfaceManager.Interface.Registration.CurrentDataClass);
            
            int err = 0;
            string imsi = this.GetIMSI(ref err);
            // The IMSI is read with its own PreCheck and is used to correct the reported status in
            // the converter.
            ConverterCommon.ApplyNetworkStatusWorkaround(ref networkStatus, imsi);

            Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.StructMembersToString(networkStatus));
            return networkStatus;
        }

        /// <summary>
        /// Converts mbn event to mbm event and calls the appropriate
        /// event handler.
        /// </summary>
        /// <param name="e">Event to convert and send.</param>
        private void ConvertToMBMEvent(MbnEvents e)
        {
            // Each broadband event is handled on a new thread so the broadband callback is not
            // blocked by the queries and subscriber callbacks that follow.
            ThreadStart ts = new ThreadStart(
                delegate { this.ConvertToMBMEventThread(e); }
            );
            MbmFramework.Thread.ExecuteOnNewThread(e.ToString(), ts);
        }
        /// <summary>
        /// Runs on its own thread, started by ConvertToMBMEvent, so handlers for separate broadband
        /// events can run at the same time and in any order.
        /// </summary>
        private void ConvertToMBMEventThread(MbnEvents e)
        {
            switch (e)
            {
                #region device removal/arrival event
                case MbnEvents.OnInterfaceRemoval:
                    ThrowDeviceInsertedEvent();
                    break;
                case MbnEvents.OnInterfaceCapabilityAvailable:
                    {
                        // The pin state is refreshed before the SIM lock event so that the event
                        // reports the state of the device that has just appeared.
                        m_interfaceManager.Interface.PinManager.UpdatePinState();

                        ThrowDeviceCommunicatingEvent();
                        // Must follow the communicating event so subscribers see the device as
                        // communicating before they get its lock state.
                        ThrowSIMLockStatusEvent(); //Do after interface communicating event,

                        // Re-applies autoconnect and the current profile when the interface
                        // capabilities change, since the available data class may differ from
                        // before.
                        if (m_profileManager != null)
                        {
                            //we do this in case we change from gsm to cdma or cdma to hspa
                            m_profileManager.AutoConnectAfterSleep();
                            m_profileManager.ReSetCurrentProfile();
                        }
                        break;
                    }
                
                //OnInterfaceArrival is not an event that is thrown until after waking up.
#endregion // device removal/arrival event

                #region wm communicating events
                case MbnEvents.OnReadyStateChange:
                    ThrowSIMLockStatusEvent();
                    ThrowRadioEvent();
                    ThrowNetworkStatusEvent();
                    break;
                case MbnEvents.OnScanNetworkComplete:
                    ThrowPLMNsIdentifiedEvent();
                    break;
                case MbnEvents.OnSubscriberInformationChange:
                    {
                        // A subscriber change can make the current profile invalid, so it is
                        // re-selected before the SAT notification is raised.
                        m_profileManager.ReSetCurrentProfile();
                        ThrowSATUpdatedNotification();
                        break;
                    }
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
                case MbnEvents.OnPinListAvailable:
                    ThrowSIMLockStatusEvent();
                    break;
                case MbnEvents.OnPacketServiceStateChange:
                    ThrowNetworkStatusEvent();
                    break;
                case MbnEvents.OnRegisterModeAvailable:
                    {
                        ThrowNetworkStatusEvent();
                        ThrowPLMNSelectionModeEvent();
                        break;
                    }
                case MbnEvents.OnRegisterStateChange:
                    {
                        // Notify E net change event
                        ThrowNetworkStatusEvent();
                        ThrowPLMNSelectionModeEvent();
                        break;
                    }
                case MbnEvents.OnSetRegisterModeComplete:
                    {
                        // Notify Event Network Status Change
                        ThrowNetworkStatusEvent();
                        ThrowPLMNSelectionModeEvent();
                        break;
                    }
                #endregion // wm communicating events

                #region WM Connection Events
                case MbnEvents.OnConnectionArrival:
                    ThrowConnectionStatusEvent();
                    break;
                case MbnEvents.OnConnectionRemoval:
                    ThrowConnectionStatusEvent();
                    ThrowNetworkStatusEvent();
                    break;
                case MbnEvents.OnConnectComplete:
                    {
                        int err = 0;
                        if (m_profileManager != null)
                        {
                            m_profileManager.ResetMbnAutoConnect(this.GetConnectionState(ref err));
                        }
                        ThrowConnectionStatusEvent();
                    }
                    break;
                case MbnEvents.OnConnectStateChange:
                    ThrowConnectionStatusEvent();
                    break;
                case MbnEvents.OnDisconnectComplete:
                    ThrowConnectionStatusEvent();
                    break;
                #endregion WM Connection Events
            }
        }


        /// <summary>
        /// Throw SATUpdatedNotificationEvent
        /// </summary>
        private void ThrowSATUpdatedNotification()
        {
            OnCoreEvent(this, new CoreEventArgs(EventType.SATUpdatedNotification, new SATUpdatedNotificationEventArgs()));
        }

        /// <summary>
        /// Throws 'DeviceInsertedEvent'.
        /// </summary>
        private void ThrowDeviceInsertedEvent()
        {
            OnCoreEvent(
                this,
                new CoreEventArgs(
                EventType.DeviceInsertedEvent,
                new DeviceInsertedEventArgs(0, this.m_interfaceManager.Interface.HasDevice)));
        }

        /// <summary>
        /// Throws 'DeviceCommunicatingEvent'.
        /// </summary>
        private void ThrowDeviceCommunicatingEvent()
        {
            OnCoreEvent(
                this,
                new CoreEventArgs(
                EventType.DeviceCommunicatingEvent,
                new DeviceCommunicatingEventArgs(0, this.m_interfaceManager.Interface.HasDevice)));
        }

        /// <summary>
        /// Throws 'PLMNsIdentifiedEvent'.
        /// </summary>
        private void ThrowPLMNsIdentifiedEvent()
        {
            List<MbnApi.MBN_PROVIDER> visibleProviders = m_interfaceManager.Interface.VisibleProviders;
            OnCoreEvent(
                this,
                new CoreEventArgs(
                EventType.PLMNsIdentifiedEvent,
                new PLMNsIdentifiedEventArgs((int)m_interfaceManager.Interface.LastError,
                                             Converter.ProviderListToPLMNList(visibleProviders))));
        }

        private void ThrowSignalStrengthEvent()
        {
            // Signal events are dropped while the SIM is locked or no device is present.
            Errors err = PreCheck(PreCheckState.IsUnlocked);
            if(err != Errors.NO_ERROR)
            {
                return;
            }

            OnCoreEvent(
                this,
                new CoreEventArgs(
                    EventType.SignalStrengthEvent,
                    new SignalStrengthEventArgs(Converter.ConvertSignalStrength((Int32)m_interfaceManager.Interface.Signal.SignalStrength),
                                                0)));
        }

        /// <summary>
        /// Throws 'RadioEvent'.
        /// </summary>
        private void ThrowRadioEvent()
        {
            if (this.PreCheck(PreCheckState.IsUnlocked) != Errors.NO_ERROR)
            {
                return;
            }

            // A pending radio error suppresses the event rather than reporting an unreliable
            // state.
            if (m_interfaceManager.Interface.Radio.LastError != (int)Errors.NO_ERROR)
            {
                return;
            }

            int err = (int)Errors.NO_ERROR;
            bool isOn = this.GetRadioState(ref err);

            if (err == (int)Errors.NO_ERROR)
            {
                OnCoreEvent(
                    this, 
                    new CoreEventArgs(
                        EventType.RadioEvent,
                        new RadioEventArgs(err, isOn, RadioMode.ThreeGPreferred))); //ThreeG prefered!
            }
        }

        private void ThrowNetworkStatusEvent()
        {
            if (this.PreCheck(PreCheckState.IsUnlocked) != Errors.NO_ERROR)
            {
                return;
            }

            NetworkStatus networkStatus = this.GetNetworkStatus();
            int err = ConvertError.FromMbnToMbm(m_interfaceManager.Interface.Registration.LastError);

            if (err == (int)Errors.NO_ERROR)
            {
                OnCoreEvent(
                    this,
                    new CoreEventArgs(
                        EventType.NetworkStatusEvent,
                        new NetworkStatusEventArgs(
                            err,
                            networkStatus.hasService, 
                            networkStatus.service, 
                            networkStatus.registration, 
                            networkStatus.OperatorName, 
                            networkStatus.networkCode)));
            }
        }

        private void ThrowConnectionStatusEvent()
        {
            // With no device, subscribers still get a Disconnected status with NW_ERROR so their
            // connection state does not remain stale.
            if (this.PreCheck(PreCheckState.HasDevice) == Errors.NO_DEVICE_ACCESS)
            {
                OnCoreEvent(
                    this, 
                    new CoreEventArgs(
                        EventType.ConnectionStatusEvent, 
                        new ConnectionStatusEventArgs(
                            (int)Errors.NW_ERROR, 
                            ConnectionState.Disconnected,
                            ConnectionType.Ndis,
                            string.Empty)));
                return;
            }

            if (this.PreCheck(PreCheckState.IsUnlocked) != Errors.NO_ERROR)
            {
                return;
            }

            ConnectionState connState = ConvertEnum.MbnActivationStateToConnectionState(m_interfaceManager.Connection.ConnectionState);
            int err = ConvertError.FromMbnToMbm(m_interfaceManager.Connection.LastError);
            // A clean Disconnected state carries no error from LastError, so the error of the last
            // connect attempt is reported instead.
            if ((connState == ConnectionState.Disconnected) && (err == (int)Errors.NO_ERROR))
            {
                err = ConvertError.FromMbnToMbm((int) m_interfaceManager.Connection.LastConnectionError);
            }
            OnCoreEvent(
                this, 
                new CoreEventArgs(
                    EventType.ConnectionStatusEvent,
                    new ConnectionStatusEventArgs(err, connState, ConnectionType.Ndis, "")));

            // Atach Triggering
            if (connState == ConnectionState.Disconnected)
            {
                if (!enterSleepState)
                {
                    Debug.Log(Severity.INFORM, "A disconnect event was recived, Attach the module");
                    // Attach to network (for the profile this might be your first connection for PC)
                    System.Threading.Thread.Sleep(200);
                    
                    m_VendorManager.AttachToNetwork();
                }
                else
                {
                    Debug.Log(Severity.INFORM, "A disconnect event was recived, Do not attach since we are in a suspended state.");
                }
            }
        }

        private void ThrowPLMNSelectionModeEvent()
        {
            // Here only Manual counts as 1, which differs from GetPLMNSelectionMode.
            int currentPLMNSelectionMode = (m_interfaceManager.Interface.Registration.RegisterMode ==
                                            MbnApi.MBN_REGISTER_MODE.MBN_REGISTER_MODE_MANUAL) ? 1 : 0;
            int err = ConvertError.FromMbnToMbm(m_interfaceManager.Interface.Registration.LastError);

            OnCoreEvent(
                this,
                new CoreEventArgs(
                    EventType.PLMNSelectionModeEvent,
                    new PLMNSelectionModeEventArgs(err, currentPLMNSelectionMode)));
        }

        private void ThrowSIMLockStatusEvent()
        {
            int err = (int) Errors.NO_ERROR;
            LockType simLockStatus = this.GetSIMLockState(ref err);
            // API_NOT_CONNECTED is the one result suppressed; every other error, including
            // PreCheck failures, is still raised with the lock state.
            if (err != (int) Errors.API_NOT_CONNECTED)
            {
                OnCoreEvent(
                    this,
                    new CoreEventArgs(
                        EventType.SIMLockStatusEvent,
                        new SIMLockStatusEventArgs(err, simLockStatus)));
            }
        }

        private void ThrowWirelessDisableStateChanged()
        {
            if (this.PreCheck(PreCheckState.HasDevice) != Errors.NO_ERROR)
            {
                return;
            }

            if (m_interfaceManager.Interface.Radio.LastError != (int)Errors.NO_ERROR)
            {
                return;
            }

            int err = (int)Errors.NO_ERROR;
            WirelessDisableState wirelessDisableState = this.GetWirelessDisableState(ref err);

            if (err == (int)Errors.NO_ERROR)
            {
                OnCoreEvent(
                    this,
                    new CoreEventArgs(
                        EventType.WirelessDisableStateChanged,
                        new WirelessDisableStateChangedEventArgs(wirelessDisableState, err)));
            }
        }


        /// <summary>
        /// Central dispatcher for events raised here and by the SMS, service, profile and pin
        /// managers. Each On... handler applies its own gate of open state, StartNotify
        /// registration and subscriber presence.
        /// </summary>
        private void OnCoreEvent(object sender, CoreEventArgs e)
        {
            // Statistics events arrive often, so they are logged at verbose level to keep the log
            // readable.
            if (e.EventType == EventType.ConnectionStatisticsEvent)
            {
                Debug.Log(
                    Severity.VERBOSE,
                    "EventHandling: Event Sent From API, MbmEvent: {0}, Outgoing ThreadId: {1}",
                    e.EventType.ToString(), System.Threading.Thread.CurrentThread.ManagedThreadId);
            }
            else
            {
                Debug.Log(
                    Severity.INFORM,
                    "EventHandling: Event Sent From API, MbmEvent: {0}, Outgoing ThreadId: {1}",
                    e.EventType.ToString(), System.Threading.Thread.CurrentThread.ManagedThreadId);
            }
            switch (e.EventType)
            {
                case EventType.DeviceInsertedEvent:
                    {
                        DeviceInsertedEventArgs eventArgs = e.EventArgs as DeviceInsertedEventArgs;
                        OnCardInserted(this, eventArgs);
                        return;
                    }
                case EventType.DeviceCommunicatingEvent:
                    {
                        DeviceCommunicatingEventArgs eventArgs = e.EventArgs as DeviceCommunicatingEventArgs;
                        OnCommunicating(this, eventArgs);
                        return;
                    }
                case EventType.ConnectionStatusEvent:
                    {
                        ConnectionStatusEventArgs eventArgs = e.EventArgs as ConnectionStatusEventArgs;
                        OnConnectionStatusEvent(this, eventArgs);
                        return;
                    }
                case EventType.ConnectionStatisticsEvent:
                    {
                        ConnectionStatisticsEventArgs eventArgs = e.EventArgs as ConnectionStatisticsEventArgs;
                        OnConnectionStatisticsEvent(this, eventArgs);
                        return;
                    }
                case EventType.SIMLockStatusEvent:
                    {
                        SIMLockStatusEventArgs eventArgs = e.EventArgs as SIMLockStatusEventArgs;
                        OnSIMLockStatusEvent(this, eventArgs);
                        return;
                    }
                case EventType.SIMUnlockEvent:
                    {
                        SIMUnlockEventArgs eventArgs = e.EventArgs as SIMUnlockEventArgs;
                        OnSIMUnlockEvent(this, eventArgs);
                        return;
                    }
                case EventType.SIMUnlockRetryEvent:
                    {
                        SIMUnlockRetryEventArgs eventArgs = e.EventArgs as SIMUnlockRetryEventArgs;
                        OnSIMUnlockRetryEvent(this, eventArgs);
                        return;
                    }
                case EventType.FacilityLockEvent:
                    {
                        FacilityLockEventArgs eventArgs = e.EventArgs as FacilityLockEventArgs;
                        OnFacilityLockEvent(this, eventArgs);
                        return;
                    }
                case EventType.RadioEvent:
                    {
                        RadioEventArgs eventArgs = e.EventArgs as RadioEventArgs;
                        OnRadioEvent(this, eventArgs);
                        return;
                    }
                case EventType.SignalStrengthEvent:
                    {
                        SignalStrengthEventArgs eventArgs = e.EventArgs as SignalStrengthEventArgs;
                        OnSignalStrengthEvent(this, eventArgs);
                        return;
                    }
                case EventType.NetworkStatusEvent:
                    {
                        NetworkStatusEventArgs eventArgs = e.EventArgs as NetworkStatusEventArgs;
                        OnNetworkServiceEvent(this, eventArgs);
                        return;
                    }
                case EventType.PLMNsIdentifiedEvent:
                    {
                        PLMNsIdentifiedEventArgs eventArgs = e.EventArgs as PLMNsIdentifiedEventArgs;
                        OnPLMNsIdentifiedEvent(this, eventArgs);
                        return;
                    }
                case EventType.PLMNSelectionModeEvent:
                    {
                        PLMNSelectionModeEventArgs eventArgs = e.EventArgs as PLMNSelectionModeEventArgs;
                        OnPLMNSelectionModeEvent(this, eventArgs);
                        return;
                    }
                case EventType.GPSDeviceFoundEvent:
                    {
                        GPSDeviceFoundEventArgs eventArgs = e.EventArgs as GPSDeviceFoundEventArgs;
                        OnGPSDeviceFoundEvent(this, eventArgs);
                        return;
                    }
                case EventType.GPSStatusEvent:
                    {
                        GPSStatusEventArgs eventArgs = e.EventArgs as GPSStatusEventArgs;
                        OnGPSStatusEvent(this, eventArgs);
                        return;
                    }
                case EventType.GPSModeChangedEvent:
                    {
                        GPSModeChangedEventArgs eventArgs = e.EventArgs as GPSModeChangedEventArgs;
                        OnGPSModeChangedEvent(this, eventArgs);
                        return;
                    }
                case EventType.SMSRecivedEvent:
                    {
                        SMSRecivedEventArgs eventArgs = e.EventArgs as SMSRecivedEventArgs;
                        OnSMSRecivedEvent(this, eventArgs);
                        return;
                    }
                case EventType.SMSSentEvent:
                    {
                        SMSSentEventArgs eventArgs = e.EventArgs as SMSSentEventArgs;
                        OnSmsSentEvent(this, eventArgs);
                        return;
                    }
                case EventType.SMSMemoryFullEvent:
                    {
                        SMSMemoryFullEventArgs eventArgs = e.EventArgs as SMSMemoryFullEventArgs;
                        OnSMSMemoryFullEvent(this, eventArgs);
                        return;
                    }
                case EventType.ProfileStatusChangedEvent:
                    {
                        ProfileStatusChangedEventArgs eventArgs = e.EventArgs as ProfileStatusChangedEventArgs;
                        OnProfileStatusChangedEvent(this, eventArgs);
                        return;
                    }
                case EventType.SMSRecivedDeliveryReportEvent:
                    {
                        SMSRecivedDeliveryReportEventArgs eventArgs = e.EventArgs as SMSRecivedDeliveryReportEventArgs;
                        OnSMSRecivedDeliveryReportEvent(this, eventArgs);
                        return;
                    }
                case EventType.SMSRecivedClassZeroEvent:
                    {
                        SMSRecivedClassZeroEventArgs eventArgs = e.EventArgs as SMSRecivedClassZeroEventArgs;
                        OnSMSRecivedClassZeroEvent(this, eventArgs);
                        return;
                    }
                case EventType.SMSRecivedPDUEvent:
                    {
                        SMSRecivedPDUEventArgs eventArgs = e.EventArgs as SMSRecivedPDUEventArgs;
                        OnSMSRecivedPDUEvent(this, eventArgs);
                        return;
                    }
                case EventType.WirelessDisableStateChanged:
                    {
                        WirelessDisableStateChangedEventArgs eventArgs = e.EventArgs as WirelessDisableStateChangedEventArgs;
                        OnWirelessDisableStateChangedEvent(this, eventArgs);
                        return;
                    }
                case EventType.GpsSuplNotify:
                    {
                        GPSSuplNotifyEventArgs eventArgs = e.EventArgs as GPSSuplNotifyEventArgs;
                        OnGpsSuplNotifyEvent(this, eventArgs);
                        return;
                    }
                case EventType.GpsStateChangedEvent:
                    {
                        GPSStateChangedEventArgs eventArgs = e.EventArgs as GPSStateChangedEventArgs;
                        OnGPSStateChangedEventArgsEvent(this, eventArgs);
                        return;
                    }
                case EventType.ManuellPLMNSelectionAllowedChanged:
                    {
                        ManuelPLMNSelectionAllowedChangedEventArgs eventArgs = e.EventArgs as ManuelPLMNSelectionAllowedChangedEventArgs;
                        OnManuelPLMNSelectionAllowedChanged(this, eventArgs);
                        return;
                    }
                case EventType.SATUpdatedNotification:
                    {
                        SATUpdatedNotificationEventArgs eventArgs = e.EventArgs as SATUpdatedNotificationEventArgs;
                        OnSATUpdatedNotificationEvent(this, eventArgs);
                        return;
                    }
                case EventType.CertificateUnknown:
                    {
                        CertificateUnknownEventArgs eventArgs = e.EventArgs as CertificateUnknownEventArgs;
                        OnCertificateUnknownEvent(this, eventArgs);
                        return;
                    }
                case EventType.GenericUpdaterEvent:
                    {
                        GenericUpdaterEventArgs eventArgs = e.EventArgs as GenericUpdaterEventArgs;
                        OnGenericUpdaterEvent(this, eventArgs);
                        return;
                    }
                case EventType.ProvisioningDocumentRecivedEvent:
                    {
                        ProvisioningDocumentRecivedEventArgs eventArgs = e.EventArgs as ProvisioningDocumentRecivedEventArgs;
                        OnProvisioningDocumentRecivedEvent(this, eventArgs);
                        return;
                    }
                case EventType.GpsSuplConfigUpdatedEvent:
                    {
                        GpsSuplConfigUpdatedEventArgs eventArgs = e.EventArgs as GpsSuplConfigUpdatedEventArgs;
                        OnGpsSuplConfigUpdatedEvent(this, eventArgs);
                        return;
                    }
                // Channel updates are subscribed in the service manager but are not forwarded to
                // any subscriber here.
                case EventType.ChannelUpdate:
                    {
                        return;
                    }
                case EventType.SIMInsertedEvent:
                    {
                        SIMInsertedEventArgs eventArgs = e.EventArgs as SIMInsertedEventArgs;
                        OnSIMInsertedEvent(this, eventArgs);
                        return;
                    }
                case EventType.AssistedGpsDataEvent:
                    {
                        AssistedGpsDataEventArgs eventArgs = e.EventArgs as AssistedGpsDataEventArgs;
                        OnAssistedGpsDataEvent(this, eventArgs);
                        return;
                    }
                // NOTE: the following events are not supported, so there is no event handler for them
                case EventType.PSRegistrationTypeChangedEvent:
                    {
                        return;
                    }
                case EventType.CSRegistrationTypeChangedEvent:
                    {
                        return;
                    }
            }
        }

        private bool NotificationON(EventType e)
        {
            return m_toBeNotified.Contains(e);
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'DeviceInsertedEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnCardInserted(object sender, DeviceInsertedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.DeviceInsertedEvent) && DeviceInsertedEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                DeviceInsertedEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'DeviceCommunicatingEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnCommunicating(object sender, DeviceCommunicatingEventArgs e)
        {
            // The communicating event is suppressed until both the service diagnosis reports the
            // device available and the broadband interface has a device.
            if (!IsBothCoreAndMbnApiInitialized())
            {
                Debug.Log(
                    Severity.INFORM,
                    "Both core and MbnApi are not initialized, don't throw this event!");
                return;
            }

            Debug.Log(
                  Severity.INFORM,
                  "Both core and MbnApi are initialized, throw this event!");

            if (m_isOpen && NotificationON(EventType.DeviceCommunicatingEvent) && DeviceCommunicatingEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                DeviceCommunicatingEvent(this, e);
            }
        }

        /// <summary>
        /// Used to decide if we are to run the OnCommunicating event or not.
        /// We are only supposed to run this event once Core and MbnApi both say that everything is initilaized
        /// </summary>
        private bool IsBothCoreAndMbnApiInitialized()
        {
            int err = (int)Errors.NO_ERROR;
            Diagnosis diagnosis = m_serviceManager.GetDiagnosis(ref err);
            bool isCoreInitialized = diagnosis.deviceState == DeviceState.DeviceAviable ;
            bool isMbnApiInitialized = m_interfaceManager.Interface.HasDevice;

            Debug.Log(
                Severity.INFORM,
                "IsCoreInitialized = {0}, IsMbnApiInitialized = {1}",
                isCoreInitialized,
                isMbnApiInitialized);

            // Without a broadband device the result is false whatever the core reports.
            if (isMbnApiInitialized==false)
            {
                return false;
            }
            else
            {
                return isCoreInitialized;
            }
        }


        /// <summary>
        /// Invokes the event handler (if available) for 'SIMUnlockEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSIMUnlockEvent(object sender, SIMUnlockEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SIMUnlockEvent) && SIMUnlockStatusEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SIMUnlockStatusEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'SIMUnlockRetryEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSIMUnlockRetryEvent(object sender, SIMUnlockRetryEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SIMUnlockRetryEvent) && SIMUnlockRetryEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SIMUnlockRetryEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'RadioEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnRadioEvent(object sender, RadioEventArgs e)
        {
            // Radio off is treated as a disconnect: addresses are cleared and statistics get a
            // synthetic Disconnected event even if nobody is subscribed.
            if (e.IsOn == false)
            {
                this.ResetDnsAddresses();
                m_serviceManager.EventToUpdateStatistics(new ConnectionStatusEventArgs(
                                (int)Errors.NO_ERROR,
                                ConnectionState.Disconnected,
                                ConnectionType.Ndis,
                                string.Empty));
            }
            if (m_isOpen && NotificationON(EventType.RadioEvent) && RadioEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                RadioEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'SignalStrengthEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSignalStrengthEvent(object sender, SignalStrengthEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SignalStrengthEvent) && SignalStrengthEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SignalStrengthEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'NetworkStatusEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnNetworkServiceEvent(object sender, NetworkStatusEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.NetworkStatusEvent) && NetworkStatusEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                NetworkStatusEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'ConnectionStatusEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnConnectionStatusEvent(object sender, ConnectionStatusEventArgs e)
        {
            Debug.Log(Severity.INFORM, "Enter");
            // The lock serialises connection status handling, which can arrive on several event
            // threads, so currentConnectionState, the DNS values and the statistics update stay
            // consistent with each other.
            lock (m_OnConnectionStatusEventLock)
            {
                currentConnectionState = e.State;
                Debug.Log(Severity.INFORM, "Current ConnectionState: " + currentConnectionState);

                // So far we know that Android requires DNS addresses for all established connections
                // In order to link to profiles the used has to be in control over starting connections
                // so this shouldn't matter at this point in time.
                if (currentConnectionState == ConnectionState.Connected)
                {
                    int err = 0;
                    CurrentProfile currentProfile = m_profileManager.GetCurrentProfile(ref err);
                    if(err == (int)Errors.NO_ERROR)
                    {
                        IPAddress addr;
                        bool dns1Ok = false;
                        bool dns2Ok = false;
                        try
                        {
                            // The DNS values come from the current profile; a value that is not a
                            // valid IP address is sent as an empty string rather than skipping
                            // both.
                            dns1Ok = IPAddress.TryParse(currentProfile.dns1, out addr);
                            dns2Ok = IPAddress.TryParse(currentProfile.dns2, out addr);
                        }
                        catch(Exception) {}

                        if(dns1Ok || dns2Ok)
                        {
                            //since the profile manager will actually make changes to
                            //how the connections are reported to the device api client
                            //we set the dns addresses.
                            m_serviceManager.SetDnsAddress(dns1Ok ? currentProfile.dns1 : "", dns2Ok ? currentProfile.dns2 : "");
                        }

                    }
                    else
                    {
                        Debug.Log(Severity.WARNING, "Can't set DNS - failed to get current profile ({0})", err);
                    }
                }
                else if ((currentConnectionState == ConnectionState.Disconnecting) ||
                         (currentConnectionState == ConnectionState.Unkonown) ||
                         (currentConnectionState == ConnectionState.Disconnected))
                {
                    //since the profile manager will actually make changes to
                    //how the connections are reported to the device api client
                    //we reset the dns addresses.
                    this.ResetDnsAddresses();
                }

                if (m_isOpen && NotificationON(EventType.ConnectionStatusEvent) && ConnectionStatusEvent != null)
                {
                    Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                    ConnectionStatusEvent(this, e);
                }

                // Statistics are updated even when no subscriber is notified.
                m_serviceManager.EventToUpdateStatistics(e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'ConnectionStatisticsEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnConnectionStatisticsEvent(object sender, ConnectionStatisticsEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.ConnectionStatisticsEvent) && ConnectionStatisticsEvent != null)
            {
                ConnectionStatisticsEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'SIMLockStatusEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSIMLockStatusEvent(object sender, SIMLockStatusEventArgs e)
        {
            // In any pending-lock state, retry counts are sent as their own retry event, because
            // this platform has no native event for them.
            if (e.Lock != LockType.Ready && e.Lock != LockType.Blocked &&
                e.Lock != LockType.NoSim && e.Lock != LockType.Other)
            {
                // also send unlock pin / unlock puk information
                // that is not availible in win7 as a event on its own
                UnlockResult unlockResult = GetPinInformation();

                // Send pin and puk count
                SIMUnlockRetryEventArgs sIMUnlockRetryEventArgs = new SIMUnlockRetryEventArgs(
                                                                                                unlockResult.error,
                                                                                                unlockResult.pin,
                                                                                                unlockResult.puk);
                OnSIMUnlockRetryEvent(this, sIMUnlockRetryEventArgs);
            }

            if (m_isOpen && NotificationON(EventType.SIMLockStatusEvent) && SIMLockStatusEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SIMLockStatusEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'FacilityLockEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnFacilityLockEvent(object sender, FacilityLockEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.FacilityLockEvent) && FacilityLockEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                FacilityLockEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'PLMNsIdentifiedEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnPLMNsIdentifiedEvent(object sender, PLMNsIdentifiedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.PLMNsIdentifiedEvent) && PLMNsIdentifiedEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                PLMNsIdentifiedEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'PLMNSelectionModeEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnPLMNSelectionModeEvent(object sender, PLMNSelectionModeEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.PLMNSelectionModeEvent) && PLMNSelectionModeEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                PLMNSelectionModeEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'GPSDeviceFoundEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnGPSDeviceFoundEvent(object sender, GPSDeviceFoundEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.GPSDeviceFoundEvent) && GPSDeviceFoundEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                GPSDeviceFoundEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'GPSStatusEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnGPSStatusEvent(object sender, GPSStatusEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.GPSStatusEvent) && GPSStatusEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                GPSStatusEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'GPSModeChangedEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnGPSModeChangedEvent(object sender, GPSModeChangedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.GPSModeChangedEvent) && GPSModeChangedEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                GPSModeChangedEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'SMSRecivedEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSMSRecivedEvent(object sender, SMSRecivedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SMSRecivedEvent) && SMSRecivedEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SMSRecivedEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'ProfileStatusChangedEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnProfileStatusChangedEvent(object sender, ProfileStatusChangedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.ProfileStatusChangedEvent) && ProfileStatusChangedEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                ProfileStatusChangedEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'SMSMemoryFullEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSMSMemoryFullEvent(object sender, SMSMemoryFullEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SMSMemoryFullEvent) && SMSMemoryFullEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SMSMemoryFullEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'SMSSentEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSmsSentEvent(object sender, SMSSentEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SMSSentEvent) && SmsSentEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SmsSentEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'SMSRecivedClassZeroEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSMSRecivedClassZeroEvent(object sender, SMSRecivedClassZeroEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SMSRecivedClassZeroEvent) && SMSRecivedClassZeroEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SMSRecivedClassZeroEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'SMSRecivedDeliveryReportEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSMSRecivedDeliveryReportEvent(object sender, SMSRecivedDeliveryReportEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SMSRecivedDeliveryReportEvent) && SMSRecivedDeliveryReportEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SMSRecivedDeliveryReportEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'SMSRecivedPDUEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSMSRecivedPDUEvent(object sender, SMSRecivedPDUEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SMSRecivedPDUEvent) && SMSRecivedPDUEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SMSRecivedPDUEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'WirelessDisableStateChangedEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnWirelessDisableStateChangedEvent(object sender, WirelessDisableStateChangedEventArgs e)
        {
            // Any state other than NotActivated, including Unknown, clears the addresses and books
            // a disconnect in the statistics.
            if (e.WirelessDisableState != WirelessDisableState.WirelessDisableNotActivated)
            {
                this.ResetDnsAddresses();
                m_serviceManager.EventToUpdateStatistics(new ConnectionStatusEventArgs(
                                    (int)Errors.NO_ERROR,
                                    ConnectionState.Disconnected,
                                    ConnectionType.Ndis,
                                    string.Empty));
            }
            // The autoconnect changes below run only when a wireless-disable subscriber is
            // registered and notification is on.
            if (m_isOpen && NotificationON(EventType.WirelessDisableStateChanged) && WirelessDisableStateChangedEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                WirelessDisableStateChangedEvent(this, e);

                int err = (int)Errors.NO_ERROR;
                this.GetConnectionState(ref err);
                MbnApi.MBN_ACTIVATION_STATE mbnPrevConnectionState = m_interfaceManager.Connection.PreviousConnectionState;
                ConnectionState previousConnectionState = ConvertEnum.MbnActivationStateToConnectionState(mbnPrevConnectionState);
                Debug.Log(Severity.INFORM, "PreviousConnectionState: " + previousConnectionState);

                bool autoConnectAfterSleep = this.GetAutoconnectAfterSleep(ref err);
                Debug.Log(Severity.INFORM, "enterSleepState: {0}, autoConnectAfterSleep: {1}",
                            enterSleepState, autoConnectAfterSleep);

                if (e.WirelessDisableState == WirelessDisableState.WirelessDisableActivated)
                {
                    // A hardware disable during a connection, or while one is starting, arms
                    // autoconnect so the link comes back, unless the system is entering sleep and
                    // autoconnect after sleep is off.
                    if (previousConnectionState == ConnectionState.Connected || previousConnectionState == ConnectionState.ConnectingStart)
                    {
                        //if enterSleepState == true, autoConnectAfterSleep == false, do not autoConnect
                        if(enterSleepState && (!autoConnectAfterSleep))
                        {
                            Debug.Log(Severity.INFORM, "Don't autoConnect");
                            return;
                        }
                        Debug.Log(Severity.INFORM, "AutoConnect: " + m_profileManager.MbnAutoConnect);
                        m_profileManager.MbnAutoConnect = true;
                        return;
                    }
                }

                // A hardware disable with no prior connection turns autoconnect off.
                if (e.WirelessDisableState == WirelessDisableState.WirelessDisableActivated)
                {
                    m_profileManager.MbnAutoConnect = false;
                }
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'GPSSuplNotifyEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnGpsSuplNotifyEvent(object sender, GPSSuplNotifyEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.GpsSuplNotify) && GpsSuplNotifyEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                GpsSuplNotifyEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'GPSStateChangedEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnGPSStateChangedEventArgsEvent(object sender, GPSStateChangedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.GpsStateChangedEvent) && GpsStateChangedEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                GpsStateChangedEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'ManuelPLMNSelectionAllowedChangedEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnManuelPLMNSelectionAllowedChanged(object sender, ManuelPLMNSelectionAllowedChangedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.ManuellPLMNSelectionAllowedChanged) && ManuelPLMNSelectionAllowedChangedEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                ManuelPLMNSelectionAllowedChangedEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'SATUpdatedNotificationEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSATUpdatedNotificationEvent(object sender, SATUpdatedNotificationEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SATUpdatedNotification) && SATUpdatedNotificationEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SATUpdatedNotificationEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'CertificateUnknownEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnCertificateUnknownEvent(object sender, CertificateUnknownEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.CertificateUnknown) && CertificateUnknownEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                CertificateUnknownEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'GenericUpdaterEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnGenericUpdaterEvent(object sender, GenericUpdaterEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.GenericUpdaterEvent) && GenericUpdaterEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                GenericUpdaterEvent(this, e);
            }
        }

        /// <summary>
        /// Used to catch IP and DNS update events from ServiceManager to make sure they are only thrown when
        /// the API client want these notifications.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnGenericUpdaterEventInternalHandler(object sender, GenericUpdaterEventArgs e)
        {
            Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));

            switch (e.Type)
            {
                case GenericUpdaterEventType.IPAddressChanged:
                    // The type must match exactly; payloads of any other type are ignored without
                    // notice.
                    if (e.Data != null && e.Data.GetType() == typeof(string))
                    {
                        Debug.Log(Severity.INFORM,"IP was updated, NewIP = {0}, LastIP = {1}", e.Data as string, m_IPAddress);
                        m_IPAddress = e.Data as string;
                        OnGenericUpdaterEvent(this, new GenericUpdaterEventArgs(GenericUpdaterEventType.IPAddress));
                    }
                    break;
                case GenericUpdaterEventType.DNSAddressChanged:
                    if (e.Data != null && e.Data.GetType() == typeof(string[]))
                    {
                        string[] dnsArray = e.Data as string[];
                        // The DNS payload is assumed to hold at least two entries; fewer throws an
                        // IndexOutOfRangeException on this event thread.
                        m_DnsAddress1 = dnsArray[0];
                        m_DnsAddress2 = dnsArray[1];

                        // The current DNS values are always stored, but subscribers are notified
                        // only when the pair differs from the last one announced.
                        if ((dnsArray[0] != m_lastDNSAddress1) || (dnsArray[1] != m_lastDNSAddress2))
                        {
                            Debug.Log(Severity.INFORM, "DNS was updated, NewDns1 = {0}, " +
                                                                         "NewDns2 = {1}, " +
                                                                         "LastDns1 = {2}, "+
                                                                         "LastDns2 = {3}", dnsArray[0], dnsArray[1], m_lastDNSAddress1, m_lastDNSAddress2);
                            m_lastDNSAddress1 = dnsArray[0];
                            m_lastDNSAddress2 = dnsArray[1];
                            OnGenericUpdaterEvent(this, new GenericUpdaterEventArgs(GenericUpdaterEventType.DNSAddress));
                        }
                        else
                        {
                            Debug.Log(Severity.INFORM, "DNS was not updated, NewDns1 = {0}, " +
                                                                          "NewDns2 = {1}, " +
                                                                          "LastDns1 = {2}, " +
                                                                          "LastDns2 = {3}", dnsArray[0], dnsArray[1], m_lastDNSAddress1, m_lastDNSAddress2);
                        }
                    }
                    break;
                case GenericUpdaterEventType.IPv6IPAddressChanged:
                    if (e.Data != null && e.Data.GetType() == typeof(string))
                    {
                        Debug.Log(Severity.INFORM, "IPv6 IP was updated, NewIP = {0}, LastIP = {1}", e.Data as string, IPv6DataHolder.Instance.IPv6IPAddress);
                        IPv6DataHolder.Instance.IPv6IPAddress = e.Data as string;
                        OnGenericUpdaterEvent(this, new GenericUpdaterEventArgs(GenericUpdaterEventType.IPv6IPAddress));
                    }
                    break;
                case GenericUpdaterEventType.IPv6DNSAddressChanged:
                    if (e.Data != null && e.Data.GetType() == typeof(string[]))
                    {
                        string[] dnsArray = e.Data as string[];
                        IPv6DataHolder.Instance.IPv6DnsAddress1 = dnsArray[0];
                        IPv6DataHolder.Instance.IPv6DnsAddress2 = dnsArray[1];

                        // Same de-duplication as the IPv4 DNS case, kept in the shared IPv6
                        // holder.
                        if ((dnsArray[0] != IPv6DataHolder.Instance.IPv6lastDNSAddress1) 
                            || (dnsArray[1] != IPv6DataHolder.Instance.IPv6lastDNSAddress2))
                        {
                            Debug.Log(Severity.INFORM, "IPv6 DNS was updated, NewDns1 = {0}, " +
                                                                         "NewDns2 = {1}, " +
                                                                         "LastDns1 = {2}, " +
                                                                         "LastDns2 = {3}", dnsArray[0], dnsArray[1], IPv6DataHolder.Instance.IPv6lastDNSAddress1, IPv6DataHolder.Instance.IPv6lastDNSAddress2);
                            IPv6DataHolder.Instance.IPv6lastDNSAddress1 = dnsArray[0];
                            IPv6DataHolder.Instance.IPv6lastDNSAddress2 = dnsArray[1];
                            OnGenericUpdaterEvent(this, new GenericUpdaterEventArgs(GenericUpdaterEventType.IPv6DNSAddress));
                        }
                        else
                        {
                            Debug.Log(Severity.INFORM, "IPv6 DNS was not updated, NewDns1 = {0}, " +
                                                                          "NewDns2 = {1}, " +
                                                                          "LastDns1 = {2}, " +
                                                                          "LastDns2 = {3}", dnsArray[0], dnsArray[1], IPv6DataHolder.Instance.IPv6lastDNSAddress1, IPv6DataHolder.Instance.IPv6lastDNSAddress2);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'ProvisioningDocumentRecivedEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnProvisioningDocumentRecivedEvent(object sender, ProvisioningDocumentRecivedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.ProvisioningDocumentRecivedEvent) && ProvisioningDocumentRecivedEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                ProvisioningDocumentRecivedEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'GpsSuplConfigUpdatedEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnGpsSuplConfigUpdatedEvent(object sender, GpsSuplConfigUpdatedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.GpsSuplConfigUpdatedEvent) && GpsSuplConfigUpdatedEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                GpsSuplConfigUpdatedEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'SIMInsertedEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSIMInsertedEvent(object sender, SIMInsertedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SIMInsertedEvent) && SIMInsertedEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SIMInsertedEvent(this, e);
            }
        }

        /// <summary>
        /// Invokes the event handler (if available) for 'AssistedGpsDataEvent'.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Event arguments.</param>
        private void OnAssistedGpsDataEvent(object sender, AssistedGpsDataEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.AssistedGpsDataEvent) && AssistedGpsDataEvent != null)
            {
                Debug.Log(Severity.INFORM, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                AssistedGpsDataEvent(this, e);
            }
        }

        /// <summary>
        /// Empty strings, not null, mark cleared addresses; GetIPAddress and the DNS de-duplication
        /// both see the empty value.
        /// </summary>
        private void ResetDnsAddresses()
        {
            m_DnsAddress1 = string.Empty;
            m_DnsAddress2 = string.Empty;
            m_lastDNSAddress1 = string.Empty;
            m_lastDNSAddress2 = string.Empty;
            m_IPAddress = string.Empty;
            IPv6DataHolder.Instance.ResetAddresses();
        }

        /// <summary>
        /// Returns log text for status
        /// </summary>
        /// <param name="status">if status value</param>
        /// <returns>status to log text</returns>
        public static string MbnEventStatusLogText(Int32 status)
        {
            // Example: status -2147024890 is shown as "0x80070006" followed by its MbnErrors name,
            // or by the number when the enum has no such member.
            return "Event status: 0x" + status.ToString("X8") + " (" + ((MbnErrors)(System.UInt32)status).ToString() + ")";
        }

        /// <summary>
        /// Invoked when the system is shut down, put to sleep, or awakened.
        /// </summary>
        private void OnPowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            Debug.Log(Severity.INFORM, "PowerModeChange: " + e.Mode);

            // The profile update mutex is held while the sleep state changes so profile updates do
            // not interleave with suspend or resume. If it cannot be acquired, the work still runs
            // and the release below fails and is logged.
            try
            {
                m_ConnectionProfiles.ProfileUpdateMutex.WaitOne();
                Debug.Log(Severity.INFORM, "Acquired ProfileUpdateMutex");
            }
            catch (Exception)
            {
                Debug.Log(Severity.ERROR, "Failed to acquire ProfileUpdateMutex");
            }

            if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
            {
                enterSleepState = true;
                // The connection state is passed before sleep so the profile manager can decide on
                // reconnection after resume.
                m_profileManager.EnterSleepState(currentConnectionState);    
            }
            else if (e.Mode == Microsoft.Win32.PowerModes.Resume)
            {
                enterSleepState = false;
                // Addresses from before sleep are no longer valid after resume; they are cleared
                // until new update events arrive.
                this.ResetDnsAddresses();
            }

            try
            {
                m_ConnectionProfiles.ProfileUpdateMutex.ReleaseMutex();
                Debug.Log(Severity.INFORM, "Released ProfileUpdateMutex");
            }
            catch (Exception)
            {
                Debug.Log(Severity.ERROR, "Failed to release ProfileUpdateMutex");
            }
        }

        #endregion // Methods

        #region IModuleUpgrade
        public IModuleUpgrade ModuleUpgrade
        {
            get
            {
                return m_serviceManager.ModuleUpgrade;
            }
        }
        #endregion //IModuleUpgrade

    }
}
