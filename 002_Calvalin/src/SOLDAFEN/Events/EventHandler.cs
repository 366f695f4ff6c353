/*
 * Turns packets from the lower layer into typed CoreEvent notifications and keeps a cache of the
 * module's last known state. HandleCoreEvent routes unsolicited module events by command id, and
 * HandleAsyncResponse routes replies to three commands. Each private handler decodes the payload
 * at fixed offsets, builds an event-args object that carries the packet error, and raises it
 * through OnCoreEvent. Several handlers also write the cached fields behind the properties, and
 * these caches depend on each other: module removal or radio off forces ConnectionState to
 * Disconnected, and network statistics are forwarded only while ConnectionState is Connected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Calvalin.Soldafen.Internal;
using Calvalin.SOLDAFEN.Common.SystemResources;
using Calvalin.SOLDAFEN.Connection.MCTDirect;
using Calvalin.SOLDAFEN.Common.Log;
using Calvalin.SOLDAFEN.Connection;
using Calvalin.SOLDAFEN.Connection.MCTDirect.ResourceManagers;

namespace Calvalin.SOLDAFEN.Events
{
    /// <summary>
    /// Core internal event handler
    /// </summary>
    internal class EventHandler
    {
        #region Attributes
        /// <summary>
        /// Compared by exact string equality in HandleCustomUnsolicitedAtResponseEvent; any other
        /// text, even this one with extra whitespace, does not raise the SMSArrived notification.
        /// </summary>
        private const string CIEV7 = "+CIEV: 7,1";
        /// <summary>
        /// Cached module state. The packet handlers write these fields, and the properties below
        /// read or overwrite them. The defaults hold until the first matching event arrives.
        /// </summary>
        private bool m_bIsInserted = false;
        private bool m_bRadioIsOn = false;

        private bool m_bHasService = false;
        private LockType m_SimLock;

        private RadioMode m_RAT;

        /// <summary>
        /// Forced to Disconnected by module removal, by radio off, or by a connection packet that
        /// arrives while the radio is off. HandleNetworkStatistics forwards statistics only while
        /// this is Connected.
        /// </summary>
        private ConnectionState m_ConnectionState = ConnectionState.Unkonown;
        private ConnectionType m_ConnectionType;

        private RegistrationType m_registrationType = RegistrationType.Unknown;
        private ServiceType m_serviceType = ServiceType.Unknown;
        /// <summary>
        /// Text placeholders that are reported until a network registration packet replaces them.
        /// </summary>
        private string m_operatorName = "Unknown";
        private string m_networkCode = "Unknown";
        
        /// <summary>
        /// Serializes HandleConnectionEvent, so two connection packets handled at the same time
        /// cannot interleave their state write and the event they raise.
        /// </summary>
        private object m_lockConnectionEvent = new object();
        /// <summary>
        /// Public event for raising core event
        /// </summary>
        internal event CoreEventhandler CoreEvent;

        #endregion

        internal EventHandler()
        {
        }

        /// <summary>
        /// These properties only read or write the cached fields. Setting one raises no event, and
        /// the next matching packet overwrites the value.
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
            get { return m_RAT; ; }
            set { m_RAT = value; }
        }

        public ConnectionState ConnectionState
        {
            get { return m_ConnectionState; }
            set { m_ConnectionState = value; }
        }

        public ConnectionType ConnectionType
        {
            get
            {
                return m_ConnectionType;
            }
            set
            {
                m_ConnectionType = value;
            }
        }

        #region External properties
        public RegistrationType RegistrationType
        {
            get
            {
                return m_registrationType;
            }
            set
            {
                m_registrationType = value;
            }
        }
        
        public ServiceType ServiceType
        {
            get
            {
                return m_serviceType;
            }
            set
            {
                m_serviceType = value;
            }
        }

        public string OperatorName
        {
            get
            {
                return m_operatorName;
            }
            set
            {
                m_operatorName = value;
            }
        }
        
        public string NetworkCode
        {
            get
            {
                return m_networkCode;
            }
            set
            {
                m_networkCode = value;
            }
        }
        #endregion

        #region Handle event from core

        /// <summary>
        /// Handle packet recived from lower layer
        /// </summary>
        /// <param name="corePacket"></param>
        public void HandleCoreEvent(Packet corePacket)
        {            
            // Each unsolicited module event goes to one handler by command id;
            // WM_EVENT_MSG_RELAY_NEW_MSG_RECEIVED and any unlisted id are dropped without an
            // event.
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
                    {
                        HandleSmsRecivedDeliveryReportEvent(corePacket);
                    }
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
                case CommandId.WM_EVENT_MSG_RELAY_NEW_MSG_RECEIVED:
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Module InsertedEvent
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleModuleStateEvent(Packet corePacket)
        {
            DeviceState moduleState = DeviceState.DeviceNotAviable;
            // The state is decoded only from an error-free packet of exactly 4 bytes. Anything
            // else, such as Error 5 or a 2-byte payload, keeps DeviceNotAviable, so the module is
            // reported as removed.
            if ((4 == corePacket.PayloadSize) && (0 == corePacket.Error))
            {
                moduleState = (DeviceState)Converter.ArrayToUint(corePacket.Payload, 0);
            }

            m_bIsInserted = (moduleState != DeviceState.DeviceNotAviable);
            if (!m_bIsInserted)
            {
                // Removal forces the cached connection state to Disconnected through the property.
                this.ConnectionState = ConnectionState.Disconnected;
            }

            if (!m_bIsInserted)
            {
                ConnectionStatusEventArgs connectionArgsDiconnected = new ConnectionStatusEventArgs(0, ConnectionState.Disconnected, ConnectionType.Ndis, "0.0.0.0");
                OnCoreEvent(EventType.ConnectionStatusEvent, connectionArgsDiconnected);
            }

            // Carries the packet error and the derived insertion flag, so an error packet produces
            // IsInserted false.
            DeviceInsertedEventArgs deviceInsertedCoreEventArgs = new DeviceInsertedEventArgs(corePacket.Error, m_bIsInserted);
            OnCoreEvent(EventType.DeviceInsertedEvent, deviceInsertedCoreEventArgs);
        }

        /// <summary>
        /// Module DeviceCommunicatingEvent
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleModuleInitEvent(Packet corePacket)
        {
            // Communicating is always reported as true; only the packet error tells a failed
            // initialization apart.
            DeviceCommunicatingEventArgs deviceCommunicatingEventArgs = new DeviceCommunicatingEventArgs(corePacket.Error, true);
            OnCoreEvent(EventType.DeviceCommunicatingEvent, deviceCommunicatingEventArgs);
        }

        /// <summary>
        /// Module RadioEvent
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleRadioStateUpdate(Packet corePacket)
        {
            RADIO_STATE radioState = RADIO_STATE.RADIO_UNKNOWN;
            // A payload that is not exactly 4 bytes leaves RADIO_UNKNOWN and falls through to the
            // default branch.
            if (corePacket.PayloadSize == 4)
            {
                radioState = (RADIO_STATE)Converter.ArrayToUint(corePacket.Payload, 0);
            }
            switch (radioState)
            {
                case RADIO_STATE.RADIO_2G_ONLY:
                    m_bRadioIsOn = true;
                    m_RAT = RadioMode.TwoG;
                    break;
                case RADIO_STATE.RADIO_3G_ONLY:
                    m_bRadioIsOn = true;
                    m_RAT = RadioMode.ThreeG;
                    break;
                // Full functionality is reported as ThreeGPreferred.
                case RADIO_STATE.RADIO_FULL_FUNCTIONALITY:
                    m_bRadioIsOn = true;
                    m_RAT = RadioMode.ThreeGPreferred;
                    break;
                // Every other state, including an unknown one, means the radio is off, and the RAT
                // is still set to ThreeGPreferred.
                default:
                    m_bRadioIsOn = false;
                    m_RAT = RadioMode.ThreeGPreferred;                    
                    break;
            }
            
            if (!m_bRadioIsOn)
            {
                // Only the cached state changes here. Unlike module removal, no
                // ConnectionStatusEvent is raised for it.
                this.ConnectionState = ConnectionState.Disconnected;
            }           

            // The packet error is passed along but not checked, so an error packet with a valid
            // 4-byte state still updates the cache.
            RadioEventArgs radioCoreEventArgs = new RadioEventArgs((int)corePacket.Error, m_bRadioIsOn, m_RAT);
            OnCoreEvent(EventType.RadioEvent, radioCoreEventArgs);
        }

        /// <summary>
        /// SimLockEvent
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleSimLockEvent(Packet corePacket)
        {
            // Read position passed by ref to the lock-type converter, starting at the beginning of
            // the payload.
            int payloadPos = 0;

            m_SimLock = Calvalin.SOLDAFEN.Common.SystemResources.Converter.PayloadToLockType(corePacket.Payload, ref payloadPos);

            SIMLockStatusEventArgs simLockCoreEventArgs = new SIMLockStatusEventArgs((int)corePacket.Error, m_SimLock);
            OnCoreEvent(EventType.SIMLockStatusEvent, simLockCoreEventArgs);
        }

        /// <summary>
        /// NetworkRegistration
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleNetRegistration(Packet corePacket)
        {
            Calvalin.Soldafen.Internal.NetworkStatus network = Calvalin.SOLDAFEN.Common.SystemResources.Converter.PayloadToNetworkStatus(corePacket.Payload);

            // The cache is updated before the event is raised, so subscribers that read the
            // properties inside their handler see the new values.
            m_bHasService = network.hasService;
            m_networkCode = network.networkCode;
            m_operatorName = network.OperatorName;
            m_registrationType = network.registration;
            m_serviceType = network.service;

            NetworkStatusEventArgs networkStatusCoreEventArgs = new NetworkStatusEventArgs((int)corePacket.Error, 
                m_bHasService, m_serviceType, m_registrationType, m_operatorName, m_networkCode);
            OnCoreEvent(EventType.NetworkStatusEvent, networkStatusCoreEventArgs);
        }

        /// <summary>
        /// ConnectionEvent
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleConnectionEvent(Packet corePacket)
        {
            lock (m_lockConnectionEvent)
            {
                // The payload's leading state value is decoded first, and the radio check below
                // can still override it.
                m_ConnectionState = Converter.ArrayToConnectionState(corePacket.Payload);

                // With the radio off, the decoded state is overridden. For example, a Connected
                // payload that arrives after a radio-off event is cached and reported as
                // Disconnected.
                if (!m_bRadioIsOn)
                {
                    this.ConnectionState = ConnectionState.Disconnected;
                }

                uint size = 4; // first 4 bytes is enum.
                // The IP address text is read with size passed by ref, starting at offset 4, after
                // the state value.
                string ip = Converter.ArrayToASCIIString(corePacket.Payload, ref size);

                // The connection type is always reported as Ndis; it is not read from the payload.
                m_ConnectionType = ConnectionType.Ndis;

                ConnectionStatusEventArgs connectionArgs = new ConnectionStatusEventArgs((int)corePacket.Error, m_ConnectionState, m_ConnectionType, ip);
                OnCoreEvent(EventType.ConnectionStatusEvent, connectionArgs);
            }
        }

        /// <summary>
        /// GpsStatus
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleGpsStatusEvent(Packet corePacket)
        {
            GpsState gpsState = new GpsState();
            // Four uint fields in fixed order at offsets 0, 4, 8 and 12.
            gpsState.gpsStatus = (GPSStatus)Converter.ArrayToUint(corePacket.Payload, 0);
            gpsState.gpsTemperature = (GpsTemperatureStatus)Converter.ArrayToUint(corePacket.Payload, 4);
            gpsState.gpsMode = (GPSMode)Converter.ArrayToUint(corePacket.Payload, 8);
            gpsState.gpsAgpsStatus = (GPSAgpsStatus)Converter.ArrayToUint(corePacket.Payload, 12);
            // The fix interval is not read from this packet, so -1 is reported.
            gpsState.fixInterval = -1;

            // One packet raises three events in this order: status, mode change, then the full
            // state.
            GPSStatusEventArgs gpsStateArgs = new GPSStatusEventArgs(gpsState.gpsStatus, (int)corePacket.Error);
            OnCoreEvent(EventType.GPSStatusEvent, gpsStateArgs);

            GPSModeChangedEventArgs eventArgs = new GPSModeChangedEventArgs(gpsState.gpsMode, gpsState.fixInterval, (int)corePacket.Error);
            OnCoreEvent(EventType.GPSModeChangedEvent, eventArgs);

            GPSStateChangedEventArgs eventArgs2 = new GPSStateChangedEventArgs(gpsState, (int)corePacket.Error);
            OnCoreEvent(EventType.GpsStateChangedEvent, eventArgs2);
        }

        /// <summary>
        /// SMSReceived
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleSmsRecivedEvent(Packet corePacket)
        {
            // The converter does all decoding of the message, and the packet error travels with
            // the content.
            SMSContent content = Calvalin.SOLDAFEN.Common.SystemResources.Converter.PayloadToSms(corePacket.Payload);
            SMSRecivedEventArgs smsReceivedArgs = new SMSRecivedEventArgs(content, (int)corePacket.Error);
            OnCoreEvent(EventType.SMSRecivedEvent, smsReceivedArgs);
        }

        /// <summary>
        /// SmsMemoryFullStatus
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleSmsMemoryFullEvent(Packet corePacket)
        {
            SMSStorageStatus storageStatus = Calvalin.SOLDAFEN.Common.SystemResources.Converter.PayloadToSMSStorageStatus(corePacket.Payload);
            SMSMemoryFullEventArgs smsMemoryFullArgs = new SMSMemoryFullEventArgs(storageStatus, (int)corePacket.Error);
            OnCoreEvent(EventType.SMSMemoryFullEvent, smsMemoryFullArgs);
        }

        /// <summary>
        /// ProfileChanged
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleProfileStatusEvent(Packet corePacket)
        {
            // The status is read from the first 4 bytes, but the profile-list converter receives
            // the whole payload, including those bytes.
            ProfileStatus status = (ProfileStatus)Converter.ArrayToUint(corePacket.Payload, 0);
            List<Profile> profiles = Converter.ProfileChangedPayloadToProfileList(corePacket.Payload);
            ProfileStatusChangedEventArgs profileStatusChangedArgs = new ProfileStatusChangedEventArgs(status, profiles, (int)corePacket.Error);
            OnCoreEvent(EventType.ProfileStatusChangedEvent, profileStatusChangedArgs);
        }

        /// <summary>
        /// RSSI
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleRSSIEvent(Packet corePacket)
        {
            // The unsigned value read at offset 0 is cast to int for the event argument.
            int rssi = (int)Converter.ArrayToUint(corePacket.Payload, 0);
            SignalStrengthEventArgs signalStrengthArgs = new SignalStrengthEventArgs(rssi, (int)corePacket.Error);
            OnCoreEvent(EventType.SignalStrengthEvent, signalStrengthArgs);
        }

        /// <summary>
        /// received CLASS0 SMS
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleSmsRecivedClassZeroEvent(Packet corePacket)
        {
            // Both strings use one offset variable that starts at 0 and is passed by ref: the
            // ASCII smsCenter string first, then the Unicode message text.
            uint payloadSize = 0;
            string smsCenter = Converter.ArrayToASCIIString(corePacket.Payload, ref payloadSize);
            string Sms = Converter.ArrayToUnicodeString(corePacket.Payload, ref payloadSize);
            SMSRecivedClassZeroEventArgs smsClassZeroArgs = new SMSRecivedClassZeroEventArgs(smsCenter, Sms, (int)corePacket.Error);
            OnCoreEvent(EventType.SMSRecivedClassZeroEvent, smsClassZeroArgs);
        }

        private void HandleSmsRecivedDeliveryReportEvent(Packet corePacket)
        {
            // The message index is always read from offset 0. The status is read only when the
            // payload is exactly 8 bytes.
            int index = (int)Converter.ArrayToUint(corePacket.Payload, 0);
            // A payload that is not 8 bytes, such as a 4-byte one, carries no status read here and
            // is reported as Ok.
            SMSDeliveryStatus deliveryStatus = SMSDeliveryStatus.Ok;
            if (corePacket.PayloadSize == 8)
            {
                SMS_STATUS r_value = (SMS_STATUS)Converter.ArrayToUint(corePacket.Payload, 4);
                switch (r_value)
                {
                    case SMS_STATUS.SMS_RECIVED_BT_SME:
                    case SMS_STATUS.SMS_FORWARDED_NO_CONFIRMED_DELIVERY:
                    case SMS_STATUS.SMS_REPLACED_BY_SC:
                        deliveryStatus = SMSDeliveryStatus.Ok;
                        break;
                    case SMS_STATUS.SMS_TEMP_ERROR_CONGESTION:
                    case SMS_STATUS.SMS_TEMP_ERROR_SME_BUSY:
                    case SMS_STATUS.SMS_TEMP_ERROR_NO_RESPONSE_FROM_SME:
                    case SMS_STATUS.SMS_TEMP_ERROR_SERVICE_REJECTED:
                    case SMS_STATUS.SMS_TEMP_ERROR_SERVICE_NOT_AVAILABLE:
                    case SMS_STATUS.SMS_TEMP_ERROR_IN_SME:
                        deliveryStatus = SMSDeliveryStatus.TemporaryErrorIsNotRetrying;
                        break;
                    case SMS_STATUS.SMS_TEMP_ERROR_RETRY_CONGESTION:
                    case SMS_STATUS.SMS_TEMP_ERROR_RETRY_SME_BUSY:
                    case SMS_STATUS.SMS_TEMP_ERROR_RETRY_NO_RESPONSE_FROM_SME:
                    case SMS_STATUS.SMS_TEMP_ERROR_RETRY_SERVICE_REJECTED:
                    case SMS_STATUS.SMS_TEMP_ERROR_RETRY_SERVICE_NOT_AVAILABLE:
                    case SMS_STATUS.SMS_TEMP_ERROR_RETRY_IN_SME:
                    // Default shares this group, so any status not listed in the switch maps to
                    // TemporaryErrorIsRetrying, just like the retrying temporary errors.
                    default:
                        deliveryStatus = SMSDeliveryStatus.TemporaryErrorIsRetrying;
                        break;
                    // Permanent failures. These cases come after default in the switch, which does
                    // not change how they match.
                    case SMS_STATUS.SMS_ERROR_REMOTE_PROCEDURE_ERROR:
                    case SMS_STATUS.SMS_ERROR_INCOMPATIBLE_DESTINATION:
                    case SMS_STATUS.SMS_ERROR_CONNECTION_REJECTED_BY_SME:
                    case SMS_STATUS.SMS_ERROR_NOT_OBTAINABLE:
                    case SMS_STATUS.SMS_ERROR_QUALITY_OF_SERVICE_NOT_AVAILABLE:
                    case SMS_STATUS.SMS_ERROR_NO_INTERWORKING_AVAILABLE:
                    case SMS_STATUS.SMS_ERROR_SM_VALIDITY_PERIOD_EXPIRED:
                    case SMS_STATUS.SMS_ERROR_SM_DELETED_BY_ORIGINATING_SME:
                    case SMS_STATUS.SMS_ERROR_SM_DELETED_BY_SC_ADMINISTRATION:
                    case SMS_STATUS.SMS_ERROR_SM_DOES_NOT_EXIST:
                        deliveryStatus = SMSDeliveryStatus.PermanemtError;
                        break;
                }
            }

            // The time is the local clock at the moment the report is handled, not a value taken
            // from the payload.
            DateTime timeSent = DateTime.Now;
            SMSRecivedDeliveryReportEventArgs smsSentArgs = new SMSRecivedDeliveryReportEventArgs(index, deliveryStatus, timeSent, (int)corePacket.Error);
            OnCoreEvent(EventType.SMSRecivedDeliveryReportEvent, smsSentArgs);
        }

        /// <summary>
        /// received PDU SMS
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleSmsRecivedPDUEvent(Packet corePacket)
        {
            SMSPdu content = Converter.PayloadToSMSPdu(corePacket.Payload);
            SMSRecivedPDUEventArgs smsRecivedPDUArgs = new SMSRecivedPDUEventArgs(content, (int)corePacket.Error);
            OnCoreEvent(EventType.SMSRecivedPDUEvent, smsRecivedPDUArgs);
        }

        /// <summary>
        /// Wireless disable
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleWDisableEvent(Packet corePacket)
        {
            // The first uint of the payload is cast straight to the enum, so a value the enum does
            // not define is passed on unchanged.
            WirelessDisableState state = (WirelessDisableState)Converter.ArrayToUint(corePacket.Payload, 0);
            WirelessDisableStateChangedEventArgs args = new WirelessDisableStateChangedEventArgs(state, (int)corePacket.Error);
            OnCoreEvent(EventType.WirelessDisableStateChanged, args);
        }

        /// <summary>
        /// Assisted GPS notification / Gps Supl notification
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleGpsSuplNotifyEvent(Packet corePacket)
        {
            // Four uint fields sit at offsets 0, 4, 8 and 12, and two Unicode strings follow from
            // offset 16. The offset is advanced by hand for the numbers and passed by ref for the
            // strings.
            uint payloadSize = 0;
            
            int notificationID = (int)Converter.ArrayToUint(corePacket.Payload, payloadSize);
            payloadSize += 4;
            GPSSuplNIMessageType messageType = (GPSSuplNIMessageType)Converter.ArrayToUint(corePacket.Payload, payloadSize);
            payloadSize += 4;
            // Both coding-scheme fields use the same enum type.
            GPSSuplNITextType textToUserDataCoding = (GPSSuplNITextType)Converter.ArrayToUint(corePacket.Payload, payloadSize);
            payloadSize += 4;
            GPSSuplNITextType clientAppCodingScheme = (GPSSuplNITextType)Converter.ArrayToUint(corePacket.Payload, payloadSize);
            payloadSize += 4;
            
            string textToUser = Converter.ArrayToUnicodeString(corePacket.Payload, ref payloadSize);
            string clientApp = Converter.ArrayToUnicodeString(corePacket.Payload, ref payloadSize);

            GPSSuplNotifyEventArgs args = new GPSSuplNotifyEventArgs(notificationID, messageType, 
                textToUserDataCoding, clientAppCodingScheme, textToUser, clientApp, (int)corePacket.Error);
            OnCoreEvent(EventType.GpsSuplNotify, args);
        }

        /// <summary>
        /// Allow manual planmn selection changed notification
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleAllowManualPLMNSelectionEvent(Packet corePacket)
        {
            // Any nonzero value means allowed, so 1 and 2 both give true; only 0 gives false.
            bool allow = !(Converter.ArrayToUint(corePacket.Payload, 0) == 0);
            ManuelPLMNSelectionAllowedChangedEventArgs args = new ManuelPLMNSelectionAllowedChangedEventArgs(allow, (int)corePacket.Error);
            OnCoreEvent(EventType.ManuellPLMNSelectionAllowedChanged, args);
        }

        /// <summary>
        /// handle SAT update
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleSatRefreshEvent(Packet corePacket)
        {
            // Neither the payload nor the packet error is used; the event only signals that a
            // refresh happened.
            SATUpdatedNotificationEventArgs args = new SATUpdatedNotificationEventArgs();
            OnCoreEvent(EventType.SATUpdatedNotification, args);
        }

        private void HandleCertificateUnknownEvent(Packet corePacket)
        {
            // The reason is passed as a plain int, and the app id is the enum read from offset 4.
            int certificateReason = (int)Converter.ArrayToUint(corePacket.Payload, 0);
            CertificateUnknownAppIdType certificateAppId = (CertificateUnknownAppIdType)Converter.ArrayToUint(corePacket.Payload, 4);
            
            CertificateUnknownEventArgs args = new CertificateUnknownEventArgs(certificateReason, certificateAppId, (int)corePacket.Error);
            OnCoreEvent(EventType.CertificateUnknown, args);
        }

        /// <summary>
        /// handle unsolicited at response - only sms is used
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleCustomUnsolicitedAtResponseEvent(Packet corePacket)
        {
            // The whole payload is read as one ASCII string.
            string at_string = Converter.ArrayToASCIIString(corePacket.Payload);

            switch (at_string)
            {
                // An exact match to CIEV7 raises SMSArrived before the generic notification below.
                case CIEV7:
                    OnCoreEvent(EventType.GenericUpdaterEvent, new GenericUpdaterEventArgs(GenericUpdaterEventType.SMSArrived));
                    break;
                default:
                    break;
            }

            // Raised for every unsolicited line, matched or not, so a CIEV7 line produces two
            // events. The packet error is not forwarded.
            OnCoreEvent(EventType.GenericUpdaterEvent, new GenericUpdaterEventArgs(GenericUpdaterEventType.UnsolicitedAtCommand, at_string));
        }

        private void HandleProvisioningDocumentRecivedEvent(Packet corePacket)
        {
            // The index comes from offset 0 and the activation flag from offset 4, where any
            // nonzero value means activate.
            int provisioningIndex = (int)Converter.ArrayToUint(corePacket.Payload, 0);
            bool activateProfile = !(Converter.ArrayToUint(corePacket.Payload, 4) == 0);
            
            ProvisioningDocumentRecivedEventArgs args = new ProvisioningDocumentRecivedEventArgs(provisioningIndex, activateProfile, (int)corePacket.Error);
            OnCoreEvent(EventType.ProvisioningDocumentRecivedEvent, args);
        }

        private void HandleGpsSuplConfigUpdatedEvent(Packet corePacket)
        {
            ProfileStatus status = (ProfileStatus)Converter.ArrayToUint(corePacket.Payload, 0);
            // The config is decoded from offset 4, after the 4-byte status.
            GpsSuplConfig gpsSuplConfig = Converter.PayloadToGpsSuplConfig(corePacket.Payload, 4);

            GpsSuplConfigUpdatedEventArgs gpsSuplConfigChangedArgs = new GpsSuplConfigUpdatedEventArgs(status, gpsSuplConfig, (int)corePacket.Error);
            OnCoreEvent(EventType.GpsSuplConfigUpdatedEvent, gpsSuplConfigChangedArgs);
        }

        private void HandleChannelUpdate(Packet corePacket)
        {
            FrequencyBands band = (FrequencyBands)Converter.ArrayToUint(corePacket.Payload, 0);
            // The band is read from offset 0 and the channel number from offset 4.
            uint channel = Converter.ArrayToUint(corePacket.Payload, 4);
            ChannelUpdateEventArgs channelUpdateArgs = new ChannelUpdateEventArgs(band, channel, (int)corePacket.Error);
            OnCoreEvent(EventType.ChannelUpdate, channelUpdateArgs);
        }

        #endregion

        #region Handle Async Event

        /// <summary>
        /// Handle packet recived from lower layer
        /// </summary>
        /// <param name="corePacket"></param>
        public void HandleAsyncResponse(Packet corePacket)
        {
            // Replies to earlier commands, routed by the command they answer. Any other command id
            // is ignored without an event.
            switch (corePacket.CmdId)
            {
                case Calvalin.Soldafen.Internal.CommandId.WM_CMD_REQUEST_PLMN_LIST:
                    HandlePlmnListResponse(corePacket);
                    break;
                case Calvalin.Soldafen.Internal.CommandId.WM_CMD_GET_NETWORK_STATS:
                    HandleNetworkStatistics(corePacket);
                    break;
                case Calvalin.Soldafen.Internal.CommandId.WM_CMD_SMS_SEND_MSG:
                    HandleSmsSentEvent(corePacket);
                    break;
            } 
            
        }

        /// <summary>
        /// PlmnList
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandlePlmnListResponse(Packet corePacket)
        {
            // The converter's ArrayList is handed to the event unchanged.
            ArrayList plmnList = Converter.PayloadToPlmnList(corePacket.Payload);
            PLMNsIdentifiedEventArgs plmnListCoreEventArgs = new PLMNsIdentifiedEventArgs((int)corePacket.Error, plmnList);
            OnCoreEvent(EventType.PLMNsIdentifiedEvent, plmnListCoreEventArgs);
        }

        /// <summary>
        /// NetworkStatistics
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleNetworkStatistics(Packet corePacket)
        {
            // Three 8-byte values at offsets 0, 8 and 16: elapsed milliseconds, received bytes and
            // transmitted bytes, each cast to ulong.
            ulong milliseconds = (ulong)Converter.ArrayToLong(corePacket.Payload, 0);
            ulong rxBytes = (ulong)Converter.ArrayToLong(corePacket.Payload, 8);
            ulong txBytes = (ulong)Converter.ArrayToLong(corePacket.Payload, 16);

            // Statistics are dropped unless the cached state is Connected. For example, a reply
            // that arrives after radio off forced Disconnected raises nothing.
            if (m_ConnectionState == ConnectionState.Connected)
            {
                ConnectionStatisticsEventArgs args = new ConnectionStatisticsEventArgs(milliseconds, rxBytes, txBytes, (int)corePacket.Error);
                OnCoreEvent(EventType.ConnectionStatisticsEvent, args);
            }            
        }

        /// <summary>
        /// Handle sent of sms event
        /// </summary>
        /// <param name="corePacket"></param>
        private void HandleSmsSentEvent(Packet corePacket)
        {
            // The packet's UserData is reported as the message id.
            int id = (int)corePacket.UserData;
            // Success depends only on the packet error, and the message reference is read from the
            // payload even when the send failed.
            bool result = corePacket.Error == 0 ? true : false;
            int messageReference = (int)Converter.ArrayToUint(corePacket.Payload, 0);

            SMSSentEventArgs args = new SMSSentEventArgs(id, messageReference, result, (int)corePacket.Error);
            OnCoreEvent(EventType.SMSSentEvent, args);
        }

        #endregion
        #region Raise Public Event
        /// <summary>
        /// proxy for raising event
        /// </summary>
        /// <param name="p_eventType"></param>
        /// <param name="p_eventArgs"></param>
        private void OnCoreEvent(EventType p_eventType, EventArgs p_eventArgs)
        {
            // The delegate is copied before the check, so a subscriber removed on another thread
            // between the check and the call cannot cause a null invocation. Handlers run
            // synchronously on the calling thread.
            CoreEventhandler handler = CoreEvent;
            if (handler != null)
                handler(this, new CoreEventArgs(p_eventType, p_eventArgs));
        }
        #endregion
    }
}
