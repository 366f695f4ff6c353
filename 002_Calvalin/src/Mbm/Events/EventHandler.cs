/*
 * Turns packets from the core layer into typed .NET events for C# clients. HandleCoreEvent
 * dispatches unsolicited device events by command id, and HandleAsyncResponse dispatches replies
 * to commands issued earlier. Each handler reads fields from the packet payload, either at fixed
 * byte offsets or through converter extension methods, and builds an EventArgs object. Upgrade
 * results are raised as-is on UpgradeEvent; everything else is wrapped with an EventType and
 * raised on CoreEvent. Some handlers also cache device state (module presence, radio and RAT, SIM
 * lock, registration, connection state) behind the public properties, and later handlers read that
 * cache. For example, connection events are forced to Disconnected while the radio is cached as
 * off, and statistics are only reported while the cached state is Connected.
 */
using System;
using System.Collections.Generic;
using Calvalin.Mbm.Connection;
using Calvalin.Mbm.Internal;
using Calvalin.Mbm.Converter;
using Calvalin.Mbm.Events;
using Calvalin.MBM;


namespace Calvalin.Mbm.Events
{
    /// <summary>
    /// A c# event handler to be used by the Core wrapper.
    /// </summary>
    internal class EventHandler
    {
        // Internal constants
        private const string CIEV7 = "+CIEV: 7,1";

        // Internal variables
        private bool m_bIsInserted;
        /// <summary>
        /// Set by HandleRadioStateUpdate and read by HandleConnectionEvent, which reports
        /// Disconnected whatever the packet says while this is false.
        /// </summary>
        private bool m_bRadioIsOn;
        private bool m_bHasService;
        /// <summary>
        /// Replaced on each SIM lock event with the decoded lock type and exposed through SIMLock.
        /// </summary>
        private LockType m_SimLock;
        /// <summary>
        /// Holds the last radio access mode mapped from a radio state event; an off or unknown
        /// radio still leaves ThreeGPreferred here.
        /// </summary>
        private RadioMode m_RAT;
        private ConnectionType m_ConnectionType;
        /// <summary>
        /// Written by HandleSIMInsertedEvent from the hot-swap payload; no property in this class
        /// exposes it.
        /// </summary>
        private bool m_simInserted;

        /// <summary>
        /// Starts as Unkonown and stays so until a connection event arrives or a module or radio
        /// loss forces Disconnected; HandleNetworkStatistics only reports while this equals
        /// Connected.
        /// </summary>
        private ConnectionState m_ConnectionState = ConnectionState.Unkonown;
        #region Public Properties
        /// <summary>
        /// Cached presence of the module, recomputed on every module state event; a value assigned
        /// through the setter lasts only until the next such event.
        /// </summary>
        public bool IsInserted
        {
            get { return m_bIsInserted; }
            set { m_bIsInserted = value; }
        }

        public bool RadioOn
        {
            get { return m_bRadioIsOn; }
            set { m_bRadioIsOn = value; }
        }

        public bool HasService
        {
            get { return m_bHasService; }
            set { m_bHasService = value; }
        }

        public LockType SIMLock
        {
            get { return m_SimLock; }
            set { m_SimLock = value; }
        }

        public RadioMode RAT
        {
            get { return m_RAT; }
            set { m_RAT = value; }
        }

        /// <summary>
        /// Handlers assign through this property as well as the field directly; both paths change
        /// the value that gates statistics reporting.
        /// </summary>
        public ConnectionState ConnectionState
        {
            get { return m_ConnectionState; }
            set { m_ConnectionState = value; }
        }

        /// <summary>
        /// Written by HandleConnectionEvent, which fixes the value to Ndis whatever the payload
        /// holds.
        /// </summary>
        public ConnectionType ConnectionType
        {
            get { return m_ConnectionType; }
            set { m_ConnectionType = value; }
        }
        #endregion



        #region Private Variables

        /// <summary>
        /// Stays Unknown until the first network registration event; the PS and CS registration
        /// events report their own values but never update this field.
        /// </summary>
        private RegistrationType m_registrationType = RegistrationType.Unknown;
        private ServiceType m_serviceType = ServiceType.Unknown;
        /// <summary>
        /// Placeholder text for operator and network code until a network registration event
        /// supplies real values.
        /// </summary>
        private string m_operatorName = "Unknown";
        private string m_networkCode = "Unknown";        
        /// <summary>
        /// Lock object taken only by HandleConnectionEvent, so it orders concurrent connection
        /// events among themselves but not other writers of the connection state.
        /// </summary>
        private object m_lockConnectionEvent = new object();

        #endregion

        #region Public Properties

        /// <summary>
        /// Mirrors the registration reported by the last network registration event, not the
        /// separate PS or CS state events.
        /// </summary>
        public RegistrationType RegistrationType
        {
            get { return m_registrationType; }
            set { m_registrationType = value; }
        }

        public ServiceType ServiceType
        {
            get { return m_serviceType; }
            set { m_serviceType = value; }
        }

        public string OperatorName
        {
            get { return m_operatorName; }
            set { m_operatorName = value; }
        }

        public string NetworkCode
        {
            get { return m_networkCode; }
            set { m_networkCode = value; }
        }


        #endregion

        #region Event Handler

        /// <summary>
        /// Single channel for every non-upgrade notification; subscribers tell events apart by the
        /// EventType carried in CoreEventArgs, and handlers run synchronously on the thread that
        /// called the dispatch method.
        /// </summary>
        internal event CoreEventhandler CoreEvent;
        /// <summary>
        /// Carries the upgrade EventArgs without a CoreEventArgs wrapper, so subscribers
        /// distinguish status, result, notification and NDFU events by the runtime type of the
        /// arguments.
        /// </summary>
        internal event EventHandler<EventArgs> UpgradeEvent;
        #endregion
        
        /// <summary>
        /// No setup is done; all cached state starts from the field initializers and type defaults.
        /// </summary>
        internal EventHandler()
        {

        }

        /// <summary>
        /// Handler for connected core events (called by Core callback handler).
        /// </summary>
        /// <param name="corePacket">Packet holding the core event</param>

        // coreEvent
        public void HandleCoreEvent(Packet corePacket)
        {
           // Command ids not listed here reach default and are dropped without raising anything,
           // so a new device event needs both a case and a handler.
           switch (corePacket.CmdId)
            {
                case CommandId.WM_EVENT_MODULE_STATE:
                    HandleModuleStateEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_INITIALIZATION_DONE:
                    HandleModuleInitEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_RADIO_STATE:
                    HandleRadioStateUpdate(corePacket);
                    break;
                case CommandId.WM_EVENT_SIMLOCK_STATE:
                    HandleSimLockEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_NET_REGISTRATION:
                    HandleNetRegistration(corePacket);
                    break;
                case CommandId.WM_EVENT_PS_REGISTRATION_STATE:
                    HandlePSRegistrationStateEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_CS_REGISTRATION_STATE:
                    HandleCSRegistrationStateEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_CONNECTION:
                    HandleConnectionEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_GPS_STATUS:
                    HandleGpsStatusEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_SMS_RECIVED_MSG:
                    HandleSmsRecivedEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_SMS_MEMORY_FULL:
                    HandleSmsMemoryFullEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_PROFILE_STATUS:
                    HandleProfileStatusEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_RSSI:
                    HandleRSSIEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_SMS_RECIVED_DELIVERY_REPORT:
                    HandleSmsRecivedDeliveryReportEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_SMS_RECIVED_CLASS_ZERO:
                    HandleSmsRecivedClassZeroEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_SMS_RECIVED_PDU:
                    HandleSmsRecivedPDUEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_W_DISABLE:
                    HandleWDisableEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_GPS_SUPL_NOTIF:
                    HandleGpsSuplNotifyEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_ALLOW_MANUAL_SELECTION_MODE:
                    HandleAllowManualPLMNSelectionEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_SAT_REFRESH:
                    HandleSatRefreshEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_CERTIFICATE_UNKNOWN:
                    HandleCertificateUnknownEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_CUSTOM_UNSOLICITED_AT_RESPONSE:
                    HandleCustomUnsolicitedAtResponseEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_PROVISIONING_DOCUMENT_RECEIVED:
                    HandleProvisioningDocumentRecivedEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_SUPL_SETTINGS_UPDATE:
                    HandleGpsSuplConfigUpdatedEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_CHANNEL_UPDATE:
                    HandleChannelUpdate(corePacket);
                    break;
                case CommandId.WM_EVENT_SIM_HOTSWAP_STATE:
                    HandleSIMInsertedEvent(corePacket);
                    break;
                case CommandId.WM_EVENT_UPGRADE_NOTIF:
                    HandleUpgradeNotification(corePacket);
                    break;
                case CommandId.WM_EVENT_UPGRADE_RESULT:
                    HandleUpgradeResult(corePacket);
                    break;
                case CommandId.WM_EVENT_UPGRADE_STATUS:
                    HandleUpgradeStatus(corePacket);
                    break;

                case CommandId.WM_EVENT_NDFU_ACTIVATION:
                    HandleUpgradeNDFU(corePacket);
                    break;

                case CommandId.WM_EVENT_GPS_ASSISTANCE_DATA_EVENT:
                    HandleAssistedGpsData(corePacket);
                    break;

                // Relay messages and cell info are recognised but ignored, with the same outcome
                // as the default branch.
                case CommandId.WM_EVENT_MSG_RELAY_NEW_MSG_RECEIVED:
                case CommandId.WM_EVENT_CURRENT_CELL_INFO:
                    break;

                default:
                    break;
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        // Functions handling the event values
        ///////////////////////////////////////////////////////////////////////////
        private void HandleUpgradeStatus(Packet corePacket)
        {
            // Payload layout is progress at byte 0 and downloaded byte count at byte 4, each read
            // as a 4-byte unsigned value and then cast to int.
            int progress = (int)corePacket.Payload.ArrayToUint(0);
            int downloadedBytes = (int)corePacket.Payload.ArrayToUint(4);
            // The error comes from the packet header, not the payload; it is forwarded even when
            // nonzero, and the payload is still parsed.
            int error = (int)corePacket.Error;
            UpgradeStatusChangeEventArgs eventArgs = new UpgradeStatusChangeEventArgs(progress, downloadedBytes, error);

            OnUpgradeEvent(eventArgs);
        }
        /// <summary>
        /// Decodes the whole payload with the upgrade result converter and forwards it with the
        /// header error on UpgradeEvent.
        /// </summary>
        private void HandleUpgradeResult(Packet corePacket)
        {
            UpgradeResultInfo upgradeResult = corePacket.Payload.PayloadToUpgradeResultInfo();
            int error = (int)corePacket.Error;
            UpgradeResultEventArgs eventArgs = new UpgradeResultEventArgs(upgradeResult, error);
            OnUpgradeEvent(eventArgs);
        }
        /// <summary>
        /// Same pattern as the other upgrade handlers, using the NDFU converter.
        /// </summary>
        private void HandleUpgradeNDFU(Packet corePacket)
        {
            NDFUInfo ndfuInfo = corePacket.Payload.PayloadToNDFUInfo();
            int error = (int)corePacket.Error;
            UpgradeNDFUEventArgs eventArgs = new UpgradeNDFUEventArgs(ndfuInfo, error);
            OnUpgradeEvent(eventArgs);
        }
        /// <summary>
        /// Same pattern, decoding the payload into upgrade notification info.
        /// </summary>
        private void HandleUpgradeNotification(Packet corePacket)
        {
            UpgradeEventInfo upgradeEvent = corePacket.Payload.PayloadToUpgradeEventInfo();
            int error = (int)corePacket.Error;
            UpgradeNotificationEventArgs eventArgs = new UpgradeNotificationEventArgs(upgradeEvent, error);
            OnUpgradeEvent(eventArgs);
        }
        private void HandleModuleStateEvent(Packet corePacket)
        {
            // Defaults to not available, so a packet whose payload is not exactly 4 bytes, or
            // whose Error is nonzero, is treated as module removal; for example PayloadSize 8 with
            // Error 0 reports the module as gone.
            DeviceState mhs = DeviceState.DeviceNotAviable;

            if (corePacket.PayloadSize == 4 && corePacket.Error == 0)
            {
                mhs = (DeviceState)corePacket.Payload.ArrayToUint(0);
            }

            // Any decoded state other than DeviceNotAviable counts as inserted.
            m_bIsInserted = !(mhs == DeviceState.DeviceNotAviable);
            // On removal the cached connection state is forced to Disconnected, while radio, RAT
            // and network caches keep their last values.
            if (!m_bIsInserted)
                ConnectionState = ConnectionState.Disconnected;
            if (!m_bIsInserted)
            {
                ConnectionStatusEventArgs e = new ConnectionStatusEventArgs(0, ConnectionState.Disconnected, ConnectionType.Ndis, "0.0.0.0");
                OnCoreEvent(EventType.ConnectionStatusEvent, e);
            }
            DeviceInsertedEventArgs eventData = new DeviceInsertedEventArgs(corePacket.Error, m_bIsInserted);
            OnCoreEvent(EventType.DeviceInsertedEvent, eventData);
        }
        private void HandleModuleInitEvent(Packet corePacket)
        {
            // Reports communicating as true unconditionally; the packet error is passed along for
            // subscribers to judge.
            DeviceCommunicatingEventArgs eventData = new DeviceCommunicatingEventArgs(corePacket.Error, true);
            OnCoreEvent(EventType.DeviceCommunicatingEvent, eventData);
        }
        private void HandleRadioStateUpdate(Packet corePacket)
        {
            Calvalin.Mbm.Internal.RADIO_STATE rs = Calvalin.Mbm.Internal.RADIO_STATE.RADIO_UNKNOWN;
            // A payload size other than 4 leaves RADIO_UNKNOWN, which falls into the default
            // branch and marks the radio as off.
            if (corePacket.PayloadSize == 4)
            {
                rs = (Calvalin.Mbm.Internal.RADIO_STATE)corePacket.Payload.ArrayToUint(0);
            }


            // Maps the raw state to on/off plus access mode; for example RADIO_3G_ONLY gives on
            // with ThreeG, and any unlisted value gives off with ThreeGPreferred.
            switch (rs)
            {
                case Calvalin.Mbm.Internal.RADIO_STATE.RADIO_2G_ONLY:
                    m_bRadioIsOn = true;
                    m_RAT = RadioMode.TwoG;
                    break;
                case Calvalin.Mbm.Internal.RADIO_STATE.RADIO_3G_ONLY:
                    m_bRadioIsOn = true;
                    m_RAT = RadioMode.ThreeG;
                    break;
                case Calvalin.Mbm.Internal.RADIO_STATE.RADIO_FULL_FUNCTIONALITY:
                    m_bRadioIsOn = true;
                    m_RAT = RadioMode.ThreeGPreferred;
                    break;
                default:
                    m_bRadioIsOn = false;
                    m_RAT = RadioMode.ThreeGPreferred;
                    break;
            }

            
            // A radio that is off forces the cached connection state to Disconnected, but no
            // ConnectionStatusEvent is raised here; only the RadioEvent below goes out.
            if (!m_bRadioIsOn)
                ConnectionState = ConnectionState.Disconnected;
            

            // Unlike the module state handler, the radio state is decoded whether or not Error is
            // zero; the error is only forwarded.
            RadioEventArgs e = new RadioEventArgs((int)corePacket.Error, m_bRadioIsOn, m_RAT);
            

            OnCoreEvent(EventType.RadioEvent, e);

        }
        private void HandleSimLockEvent(Packet corePacket)
        {
            int err = 0;
            // The decoded lock type replaces the cache before the event is built, so a subscriber
            // reading SIMLock inside its handler sees the new value.
            m_SimLock = corePacket.Payload.PayloadToLockType(ref err);

            SIMLockStatusEventArgs e = new SIMLockStatusEventArgs((int)corePacket.Error, m_SimLock);
            OnCoreEvent(EventType.SIMLockStatusEvent, e);
        }
        private void HandleNetRegistration(Packet corePacket)
        {
            // The whole network status is decoded at once, and all five cached fields are replaced
            // together, so the properties always reflect the same event.
            NetworkStatus ns = corePacket.Payload.PayloadToNetworkStatus();
            m_bHasService = (ns.hasService);
            m_networkCode = (ns.networkCode);
            m_operatorName = (ns.OperatorName);
            m_registrationType = (ns.registration);
            m_serviceType = (ns.service);

            NetworkStatusEventArgs e = new NetworkStatusEventArgs((int)corePacket.Error, m_bHasService, m_serviceType, m_registrationType, m_operatorName, m_networkCode);

            OnCoreEvent(EventType.NetworkStatusEvent, e);
        }
        private void HandlePSRegistrationStateEvent(Packet corePacket)
        {
            // PS and CS events decode the same way, a 4-byte value at offset 0 converted to
            // RegistrationType, and differ only in the EventType raised.
            uint value = corePacket.Payload.ArrayToUint(0);
            RegistrationType registrationType = value.UintToRegistrationType();
            RegistrationTypeChangedEventArgs eventData = new RegistrationTypeChangedEventArgs(registrationType, (int)corePacket.Error);
            OnCoreEvent(EventType.PSRegistrationTypeChangedEvent, eventData);
        }
        private void HandleCSRegistrationStateEvent(Packet corePacket)
        {
            uint value = corePacket.Payload.ArrayToUint(0);
            RegistrationType registrationType = value.UintToRegistrationType();
            RegistrationTypeChangedEventArgs eventData = new RegistrationTypeChangedEventArgs(registrationType, (int)corePacket.Error);
            OnCoreEvent(EventType.CSRegistrationTypeChangedEvent, eventData);
        }

        private void HandleConnectionEvent(Packet corePacket)
        {

            // The whole read, override and raise sequence runs under the lock, so a second
            // connection event cannot interleave its state with this one's address.
            lock (m_lockConnectionEvent)
            {

                // The connection state is taken from the start of the payload, and the IP address
                // string follows at byte 4.
                m_ConnectionState = corePacket.Payload.ArrayToConnectionState();
                // While the radio is cached as off, the reported state becomes Disconnected; for
                // example a packet saying Connected with the radio off produces a Disconnected
                // event.
                if (!m_bRadioIsOn)
                    ConnectionState = ConnectionState.Disconnected;
                uint offset = 4;
                string ip = ConverterXP.ArrayToASCIIString(corePacket.Payload, ref offset);

                // Snapshot taken after the radio override, so the event carries the possibly
                // overridden state.
                ConnectionState currentConnectionState = m_ConnectionState;


                // The connection type is fixed to Ndis for every connection event; nothing in the
                // payload selects another type.
                m_ConnectionType = ConnectionType.Ndis;
                ConnectionStatusEventArgs eventData = new ConnectionStatusEventArgs((int)corePacket.Error, currentConnectionState, m_ConnectionType, ip);
                OnCoreEvent(EventType.ConnectionStatusEvent, eventData);

            }
        }

        private void HandleGpsStatusEvent(Packet corePacket)
        {
            // The GPS payload holds four consecutive 4-byte values at offsets 0, 4, 8 and 12:
            // status, temperature, mode and assisted GPS status.
            GpsState gpsState = new GpsState();
            gpsState.gpsStatus = (GPSStatus)corePacket.Payload.ArrayToUint(0);
            gpsState.gpsTemperature = (GpsTemperatureStatus)corePacket.Payload.ArrayToUint(4);
            gpsState.gpsMode = (GPSMode)corePacket.Payload.ArrayToUint(8);
            gpsState.gpsAgpsStatus = (GPSAgpsStatus)corePacket.Payload.ArrayToUint(12);
            // No fix interval is read from this payload, so -1 is passed on in both the mode event
            // and the full state.
            gpsState.fixInterval = -1;

            // One packet fans out into three events in this order: status, then mode, then the
            // full state, all carrying the same error.
            GPSStatusEventArgs eventData = new GPSStatusEventArgs(gpsState.gpsStatus, (int)corePacket.Error);
            OnCoreEvent(EventType.GPSStatusEvent, eventData);

            GPSModeChangedEventArgs eventData2 = new GPSModeChangedEventArgs(gpsState.gpsMode, gpsState.fixInterval, (int)corePacket.Error);
            OnCoreEvent(EventType.GPSModeChangedEvent, eventData2);

            GPSStateChangedEventArgs eventData3 = new GPSStateChangedEventArgs(gpsState, (int)corePacket.Error);
            OnCoreEvent(EventType.GpsStateChangedEvent, eventData3);

        }

        private void HandleSmsRecivedEvent(Packet corePacket)
        {
            SMSContent sms = corePacket.Payload.PayloadToSms();
            SMSRecivedEventArgs eventData = new SMSRecivedEventArgs(sms, (int)corePacket.Error);
            OnCoreEvent(EventType.SMSRecivedEvent, eventData);
        }
        private void HandleSmsMemoryFullEvent(Packet corePacket)
        {
            SMSStorageStatus status = corePacket.Payload.PayloadToSMSStorageStatus();
            SMSMemoryFullEventArgs eventData = new SMSMemoryFullEventArgs(status, (int)corePacket.Error);
            OnCoreEvent(EventType.SMSMemoryFullEvent, eventData);
        }
        private void HandleProfileStatusEvent(Packet corePacket)
        {
            // The status comes from the first 4 bytes, while the profile list converter is given
            // the whole payload.
            ProfileStatus profileStatus = (ProfileStatus)corePacket.Payload.ArrayToUint(0);
            List<MBM.Profile> profiles = corePacket.Payload.ProfileChangedPayloadToProfileList();
            ProfileStatusChangedEventArgs eventData = new ProfileStatusChangedEventArgs(profileStatus,profiles , (int)corePacket.Error);
            OnCoreEvent(EventType.ProfileStatusChangedEvent, eventData);
        }

        private void HandleRSSIEvent(Packet corePacket)
        {
            // The raw signal value is forwarded without scaling or range checks.
            int value = (int)corePacket.Payload.ArrayToUint(0);

            SignalStrengthEventArgs eventData = new SignalStrengthEventArgs((int)value, (int)corePacket.Error);

            OnCoreEvent(EventType.SignalStrengthEvent, eventData);
        }
        private void HandleSmsRecivedClassZeroEvent(Packet corePacket)
        {
            // The offset is shared, so the Unicode string is read from wherever the ASCII string
            // ended; swapping the two reads would misparse both.
            uint offset = 0;
            string ascii = corePacket.Payload.ArrayToASCIIString(ref offset);
            string uniString = corePacket.Payload.ArrayToUnicodeString(ref offset);
            SMSRecivedClassZeroEventArgs eventData = new SMSRecivedClassZeroEventArgs(ascii,
                uniString, (int)corePacket.Error);

            OnCoreEvent(EventType.SMSRecivedClassZeroEvent, eventData);
        }
        private void HandleSmsRecivedDeliveryReportEvent(Packet corePacket)
        {
            // The message index is always read from byte 0, even when the payload has no status
            // field.
            int smsIndex = (int)corePacket.Payload.ArrayToUint(0);

            // Ok is kept unless the payload is exactly 8 bytes; a 4-byte delivery report therefore
            // reports success.
            SMSDeliveryStatus deliveryStatus = SMSDeliveryStatus.Ok;

            if (corePacket.PayloadSize == 8)
            {
                Calvalin.Mbm.Internal.SMS_STATUS status = (Calvalin.Mbm.Internal.SMS_STATUS)corePacket.Payload.ArrayToUint(4);
                switch (status)
                {
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_RECIVED_BT_SME:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_FORWARDED_NO_CONFIRMED_DELIVERY:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_REPLACED_BY_SC:
                        {
                            deliveryStatus = SMSDeliveryStatus.Ok;
                        }
                        break;

                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_ERROR_REMOTE_PROCEDURE_ERROR:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_ERROR_INCOMPATIBLE_DESTINATION:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_ERROR_CONNECTION_REJECTED_BY_SME:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_ERROR_NOT_OBTAINABLE:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_ERROR_QUALITY_OF_SERVICE_NOT_AVAILABLE:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_ERROR_NO_INTERWORKING_AVAILABLE:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_ERROR_SM_VALIDITY_PERIOD_EXPIRED:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_ERROR_SM_DELETED_BY_ORIGINATING_SME:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_ERROR_SM_DELETED_BY_SC_ADMINISTRATION:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_ERROR_SM_DOES_NOT_EXIST:
                        {

                            deliveryStatus = SMSDeliveryStatus.PermanemtError;

                        }
                        break;

                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_TEMP_ERROR_CONGESTION:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_TEMP_ERROR_SME_BUSY:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_TEMP_ERROR_NO_RESPONSE_FROM_SME:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_TEMP_ERROR_SERVICE_REJECTED:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_TEMP_ERROR_SERVICE_NOT_AVAILABLE:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_TEMP_ERROR_IN_SME:
                        {
                            deliveryStatus = SMSDeliveryStatus.TemporaryErrorIsNotRetrying;
                        }
                        break;

                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_TEMP_ERROR_RETRY_CONGESTION:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_TEMP_ERROR_RETRY_SME_BUSY:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_TEMP_ERROR_RETRY_NO_RESPONSE_FROM_SME:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_TEMP_ERROR_RETRY_SERVICE_REJECTED:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_TEMP_ERROR_RETRY_SERVICE_NOT_AVAILABLE:
                    case Calvalin.Mbm.Internal.SMS_STATUS.SMS_TEMP_ERROR_RETRY_IN_SME:
                    // Any status not listed above, including unknown codes, is treated as a
                    // temporary error that is still being retried.
                    default:
                        {
                            deliveryStatus = SMSDeliveryStatus.TemporaryErrorIsRetrying;
                        }
                        break;
                }
            }

            // The timestamp is the local time the report was handled, not a value from the
            // payload.
            DateTime serviceCenterTimeStamp = DateTime.Now;
            SMSRecivedDeliveryReportEventArgs eventData = new SMSRecivedDeliveryReportEventArgs(smsIndex, deliveryStatus, serviceCenterTimeStamp, (int)corePacket.Error);
            OnCoreEvent(EventType.SMSRecivedDeliveryReportEvent, eventData);
        }
        private void HandleSmsRecivedPDUEvent(Packet corePacket)
        {
            SMSPdu smsPdu = corePacket.Payload.PayloadToSMSPdu();
            SMSRecivedPDUEventArgs eventData = new SMSRecivedPDUEventArgs(smsPdu, (int)corePacket.Error);
            OnCoreEvent(EventType.SMSRecivedPDUEvent, eventData);
        }
        private void HandleWDisableEvent(Packet corePacket)
        {
            // The raw 4-byte value is cast straight to the enum with no range check.
            WirelessDisableState wirelessDisableState = (WirelessDisableState)corePacket.Payload.ArrayToUint(0);

            WirelessDisableStateChangedEventArgs eventData = new WirelessDisableStateChangedEventArgs(wirelessDisableState, (int)corePacket.Error);

            OnCoreEvent(EventType.WirelessDisableStateChanged, eventData);
        }
        private void HandleAssistedGpsData(Packet corePacket)
        {
            int error = (int)corePacket.Error;
            // No payload is read; only the header error is reported.
            AssistedGpsDataEventArgs eventArgs = new AssistedGpsDataEventArgs(error);

            OnCoreEvent(EventType.AssistedGpsDataEvent, eventArgs);
        }
        private void HandleGpsSuplNotifyEvent(Packet corePacket)
        {
            // Layout: four 4-byte fields at offsets 0, 4, 8 and 12, then the requestor id and
            // client name as Unicode strings starting at byte 16, read in that order through the
            // advancing offset.
            uint offset = 0;
            int SUPLUserId = (int)corePacket.Payload.ArrayToUint(offset);
            offset += 4;
            GPSSuplNIMessageType messageType = (GPSSuplNIMessageType)corePacket.Payload.ArrayToUint(offset);
            offset += 4;
            GPSSuplNITextType requestorIdType = (GPSSuplNITextType)corePacket.Payload.ArrayToUint(offset);
            offset += 4;
            GPSSuplNITextType clientNameType = (GPSSuplNITextType)corePacket.Payload.ArrayToUint(offset);
            offset += 4;
            string requestorId = corePacket.Payload.ArrayToUnicodeString(ref offset);
            string clientName = corePacket.Payload.ArrayToUnicodeString(ref offset);
            GPSSuplNotifyEventArgs eventData = new GPSSuplNotifyEventArgs(SUPLUserId, messageType, requestorIdType, clientNameType, requestorId, clientName, (int)corePacket.Error);
            OnCoreEvent(EventType.GpsSuplNotify, eventData);
        }

        private void HandleAllowManualPLMNSelectionEvent(Packet corePacket)
        {
            // Any nonzero value means allowed; for example 2 yields true.
            bool allowed = corePacket.Payload.ArrayToUint(0) == 0 ? false : true;
            ManuelPLMNSelectionAllowedChangedEventArgs eventData = new ManuelPLMNSelectionAllowedChangedEventArgs(allowed, (int)corePacket.Error);
            OnCoreEvent(EventType.ManuellPLMNSelectionAllowedChanged, eventData);
        }
        private void HandleSatRefreshEvent(Packet corePacket)
        {
            // The payload is not read; the event only signals that a refresh happened.
            SATUpdatedNotificationEventArgs eventData = new SATUpdatedNotificationEventArgs();

            OnCoreEvent(EventType.SATUpdatedNotification, eventData);
        }
        private void HandleCertificateUnknownEvent(Packet corePacket)
        {
            // Application index at byte 0 and the application type at byte 4.
            int appIndex = (int)corePacket.Payload.ArrayToUint(0);
            CertificateUnknownAppIdType appType = (CertificateUnknownAppIdType)corePacket.Payload.ArrayToUint(4);
            CertificateUnknownEventArgs e = new CertificateUnknownEventArgs(appIndex, appType, (int)corePacket.Error);
            OnCoreEvent(EventType.CertificateUnknown, e);

        }
        private void HandleCustomUnsolicitedAtResponseEvent(Packet corePacket)
        {
            // The entire payload is decoded as one ASCII string, and the switch needs it to match
            // CIEV7 exactly.
            string responde = corePacket.Payload.ArrayToASCIIString();
            switch (responde)
            {
                case CIEV7:

                    OnCoreEvent(EventType.GenericUpdaterEvent, new GenericUpdaterEventArgs(GenericUpdaterEventType.SMSArrived));

                    break;

            }
            // Raised for every custom response, so a CIEV7 match produces two events: SMSArrived
            // first, then the raw text.
            OnCoreEvent(EventType.GenericUpdaterEvent, new GenericUpdaterEventArgs(GenericUpdaterEventType.UnsolicitedAtCommand, responde));

        }
        private void HandleProvisioningDocumentRecivedEvent(Packet corePacket)
        {
            // Document size at byte 0 and a success flag at byte 4, where any nonzero value means
            // true.
            int docSize = (int)corePacket.Payload.ArrayToUint(0);
            bool ok = (corePacket.Payload.ArrayToUint(4) == 0) ? false : true;
            ProvisioningDocumentRecivedEventArgs eventData = new ProvisioningDocumentRecivedEventArgs(docSize, ok, (int)corePacket.Error);
            OnCoreEvent(EventType.ProvisioningDocumentRecivedEvent, eventData);
        }
        private void HandleGpsSuplConfigUpdatedEvent(Packet corePacket)
        {
            // The profile status is at byte 0, and the SUPL configuration is decoded starting at
            // byte 4.
            ProfileStatus profileStatus = (ProfileStatus)corePacket.Payload.ArrayToUint(0);
            GpsSuplConfig gpsSuplConfig = corePacket.Payload.PayloadToGpsSuplConfig(4);
            GpsSuplConfigUpdatedEventArgs eventData = new GpsSuplConfigUpdatedEventArgs(profileStatus, gpsSuplConfig, (int)corePacket.Error);
            OnCoreEvent(EventType.GpsSuplConfigUpdatedEvent, eventData);
        }

        private void HandleChannelUpdate(Packet corePacket)
        {
            // Frequency band at byte 0 and channel number at byte 4; the channel stays unsigned.
            Calvalin.MBM.FrequencyBands frequencyBand = (Calvalin.MBM.FrequencyBands)corePacket.Payload.ArrayToUint(0);
            uint channel = corePacket.Payload.ArrayToUint(4);
            ChannelUpdateEventArgs eventData = new ChannelUpdateEventArgs(frequencyBand, channel, (int)corePacket.Error);

            OnCoreEvent(EventType.ChannelUpdate, eventData);
        }

        private void HandleSIMInsertedEvent(Packet corePacket)
        {
            // This offset is an int, unlike the uint offsets used elsewhere, to match the SIM
            // converter's ref parameter; it is not read after the call.
            int offset = 0;
            m_simInserted = corePacket.Payload.PayloadToSIMInserted(ref offset);
            SIMInsertedEventArgs eventData = new SIMInsertedEventArgs((int)corePacket.Error, m_simInserted);
            OnCoreEvent(EventType.SIMInsertedEvent, eventData);
        }

        // async responses
        public void HandleAsyncResponse(Packet corePacket)
        {
            // Replies are routed by the id of the command that produced them; ids not listed are
            // dropped.
            switch (corePacket.CmdId)
            {
                case CommandId.WM_CMD_REQUEST_PLMN_LIST:
                    HandlePlmnListResponse(corePacket);
                    break;
                case CommandId.WM_CMD_GET_NETWORK_STATS:
                    HandleNetworkStatistics(corePacket);
                    break;
                case CommandId.WM_CMD_SMS_SEND_MSG:
                    HandleSmsSentEvent(corePacket);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The PLMN list is decoded into an untyped ArrayList and passed with the error to
        /// PLMNsIdentifiedEvent.
        /// </summary>
        private void HandlePlmnListResponse(Packet corePacket)
        {
            System.Collections.ArrayList plmnList = corePacket.Payload.PayloadToPlmnList();
            PLMNsIdentifiedEventArgs eventData = new PLMNsIdentifiedEventArgs((int)corePacket.Error, plmnList);
            OnCoreEvent(EventType.PLMNsIdentifiedEvent, eventData);
        }

        private void HandleNetworkStatistics(Packet corePacket)
        {
            // Three 8-byte values at offsets 0, 8 and 16 (sent bytes, received bytes, duration)
            // are read as long and cast to ulong.
            ulong sentBytes = (ulong)corePacket.Payload.ArrayToLong(0);
            ulong receivedBytes = (ulong)corePacket.Payload.ArrayToLong(8);

            ulong connectionDuration = (ulong)corePacket.Payload.ArrayToLong(16);

            // Statistics are dropped unless the cached state is Connected, so a reply that arrives
            // while the state is Unkonown or Disconnected raises nothing.
            if (m_ConnectionState == ConnectionState.Connected)
            {
                ConnectionStatisticsEventArgs eventData = new ConnectionStatisticsEventArgs(sentBytes, receivedBytes,
                                connectionDuration, (int)corePacket.Error);
                OnCoreEvent(EventType.ConnectionStatisticsEvent, eventData);
            }
        }

        private void HandleSmsSentEvent(Packet corePacket)
        {
            // The request id comes from the packet's UserData rather than the payload, and success
            // depends only on the header error being zero.
            int requestId = (int)corePacket.UserData;
            bool ok = (corePacket.Error == 0);

            // The reference number is read from byte 0 even when the send failed.
            int refecenceNumber = (int)corePacket.Payload.ArrayToUint(0);

            SMSSentEventArgs e = new SMSSentEventArgs(requestId, refecenceNumber, ok, (int)corePacket.Error);

            OnCoreEvent(EventType.SMSSentEvent, e);

        }



        /// <summary>
        /// Call to notify outside c# clients
        /// </summary>
        /// <param name="p_eventArgs">Event arguments</param>
        private void OnCoreEvent(EventType p_eventType, EventArgs p_eventArgs)
        {

            // The null check skips raising when no client has subscribed, so events before
            // subscription are lost and are not queued.
            if (CoreEvent != null)
            {
                CoreEvent(this, new CoreEventArgs(p_eventType, p_eventArgs));
            }
        }

        private void OnUpgradeEvent(EventArgs p_eventArgs)
        {
            // Same subscription check as OnCoreEvent, but the arguments are passed without a
            // CoreEventArgs wrapper.
            if (UpgradeEvent != null)
            {
                UpgradeEvent(this, p_eventArgs);
            }
        }


    }
}
