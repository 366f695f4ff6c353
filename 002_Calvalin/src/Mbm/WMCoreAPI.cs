using System;
using Calvalin.Mbm.Enums;

namespace Calvalin.MBM
{
    /// <summary>
    /// Callback interface for Device inserted, required in order to use Calvalins API. 
    /// </summary>
    /// <param name="sender">Object sending the notification.</param>
    /// <param name="e"> Event data.</param>
    public delegate void DeviceInsertedEventhandler(object sender, DeviceInsertedEventArgs e);

    /// <summary>
    /// Can be used to check the communication status between the application and module.
    /// </summary>
    /// <param name="sender">Object sending the notification.</param>
    /// <param name="e"> Event data.</param>
    public delegate void DeviceCommunicatingEventhandler(object sender, DeviceCommunicatingEventArgs e);

    /// <summary>
    /// Notification of Facility Locks state.
    /// </summary>
    /// <param name="sender">Object sending the notification.</param>
    /// <param name="e"> Event data.</param>
    public delegate void FacilityLockEventhandler(object sender, FacilityLockEventArgs e);

    /// <summary>
    /// Notification used for event driven GPS functionality 
    /// </summary>
    /// <param name="sender">Object sending the notification.</param>
    /// <param name="e"> Event data.</param>
    public delegate void GPSStatusEventhandler(object sender, GPSStatusEventArgs e);
    /// <param name="sender">Object sending the notification.</param>
    /// <param name="e"> Event data.</param>
    public delegate void GPSModeChangedEventhandler(object sender, GPSModeChangedEventArgs e);

    /// <summary>
    /// Notification that a GPS device was found.
    /// </summary>
    /// <param name="sender">Object sending the notification.</param>
    /// <param name="e"> Event data.</param>
    public delegate void GPSDeviceFoundEventhandler(object sender, GPSDeviceFoundEventArgs e);

    /// <summary>
    /// Notification about radio status  connected, disconnected, turned on, turned off.
    /// </summary>
    /// <param name="sender">Object sending the notification.</param>
    /// <param name="e"> Event data.</param>
    public delegate void RadioEventhandler(object sender, RadioEventArgs e);

    /// <summary>
    /// Notification for profile status changed.
    /// </summary>
    /// <param name="sender">Object sending the notification.</param>
    /// <param name="e"> Event data.</param>
    public delegate void ProfileStatusChangedEventhandler(object sender, ProfileStatusChangedEventArgs e);

    /// <summary>
    /// Handler for EventType.GpsStateChangedEvent. The delegate type alone picks the
    /// RegisterCallback overload. The EventType argument is passed separately, and nothing in the
    /// signature makes the two agree.
    /// </summary>
    public delegate void GPSStateChangedEventhandler(object sender, GPSStateChangedEventArgs e);
    
    /// <summary>
    /// Pairs with EventType.ManuellPLMNSelectionAllowedChanged. The delegate and the enum member
    /// are spelled differently, so search for both when tracing this notification.
    /// </summary>
    public delegate void ManuelPLMNSelectionAllowedChangedEventhandler(object sender, ManuelPLMNSelectionAllowedChangedEventArgs e);
    
    /// <summary>
    /// Handler for EventType.SATUpdatedNotification.
    /// </summary>
    public delegate void SATUpdatedNotificationEventhandler(object sender, SATUpdatedNotificationEventArgs e);

    /// <summary>
    /// Handler for EventType.GpsSuplConfigUpdatedEvent.
    /// </summary>
    public delegate void GpsSuplConfigUpdatedEventhandler(object sender, GpsSuplConfigUpdatedEventArgs e);

    /// <summary>
    /// Handler for EventType.ProvisioningDocumentRecivedEvent. IDevice.VerifyProvisioningDocument
    /// is the only Verify call that also takes a PIN.
    /// </summary>
    public delegate void ProvisioningDocumentRecivedEventhandler(object sender, ProvisioningDocumentRecivedEventArgs e);

    /// <summary>
    /// Handler for EventType.GpsSuplNotify.
    /// </summary>
    public delegate void GPSSuplNotifyEventhandler(object sender, GPSSuplNotifyEventArgs e);

    /// <summary>
    /// Handler for EventType.GenericUpdaterEvent. One event carries several kinds of update, and
    /// the kinds are listed in GenericUpdaterEventType.
    /// </summary>
    public delegate void GenericUpdaterEventhandler(object sender, GenericUpdaterEventArgs e);

    /// <summary>
    /// Handler for EventType.NetworkStatusEvent.
    /// </summary>
    public delegate void NetworkStatusEventhandler(object sender, NetworkStatusEventArgs e);

    /// <summary>
    /// Handler for EventType.PLMNsIdentifiedEvent. The delegate is spelled PLMNSIdentified, while
    /// its argument type and the enum member use PLMNsIdentified.
    /// </summary>
    public delegate void PLMNSIdentifiedEventhandler(object sender, PLMNsIdentifiedEventArgs e);

    /// <summary>
    /// Handler for EventType.PLMNSelectionModeEvent.
    /// </summary>
    public delegate void PLMNSelectionModeEventhandler(object sender, PLMNSelectionModeEventArgs e);

    /// <summary>
    /// One delegate serves both EventType.PSRegistrationTypeChangedEvent and
    /// EventType.CSRegistrationTypeChangedEvent, because IDevice has a single overload for it. Only
    /// the EventType passed at registration tells packet-switched from circuit-switched.
    /// </summary>
    public delegate void RegistrationTypeChangedEventhandler(object sender, RegistrationTypeChangedEventArgs e);

    /// <summary>
    /// Handler for EventType.SIMLockStatusEvent.
    /// </summary>
    public delegate void SIMLockStatusEventhandler(object sender, SIMLockStatusEventArgs e);

    /// <summary>
    /// Handler for EventType.SIMUnlockEvent.
    /// </summary>
    public delegate void SIMUnlockEventhandler(object sender, SIMUnlockEventArgs e);

    /// <summary>
    /// Handler for EventType.SIMUnlockRetryEvent.
    /// </summary>
    public delegate void SIMUnlockRetryEventhandler(object sender, SIMUnlockRetryEventArgs e);
    /// <summary>
    /// Notification when a SIM is inserted.
    /// </summary>
    /// <param name="sender">Object sending the notification.</param>
    /// <param name="e"> Event data.</param>
    public delegate void SIMInsertedEventhandler(object sender, SIMInsertedEventArgs e);

    /// <summary>
    /// EventID that will trigger the callback.
    /// </summary>
    public enum EventType
    {
        /**
         * \brief EventID for DeviceInsertedEvent.
         *
         * This event is generated when a communication device (CDMA device, ISDN device, GSM device, multi-mode device) is connected to your computer through USB. 
         */
        DeviceInsertedEvent = 0,
        /**
         * \brief EventID for DeviceCommunicatingEvent.
         *
         * Communication status between the application and the module. This event will be generated if the connection stop possible to communicate with the module or it is recovered. 
         */
        DeviceCommunicatingEvent,
        /**
         * \brief EventID for ConnectionStatusEvent.
         *
         * Connection Status - This event is generated when a connection to a network has changed (connected or disconnected).  
         */
        ConnectionStatusEvent,
        /**
         * \brief EventID for ConnectionStatisticsEvent.
         *
         * Connection Statistics - This event is generated every 30seconds when the connection is OK and the RSSI values are sent with the event. If the radio state changed, the event is also generated when it is OFF.  
         */
        ConnectionStatisticsEvent,
        /**
         * \brief EventID for SIMLockStatusEvent.
         *
         * SIM Lock Status - This event is generated when a SIM cannot be used due to SIM Lock. 
         */
        SIMLockStatusEvent,
        /**
         * \brief EventID for SIMUnlockEvent.
         */
        SIMUnlockEvent,
        /**
         * \brief EventID for SIMUnlockRetryEvent.
         *
         * SIM Unlock Retry - This event is generated when a SIM unlock operation fails. 
         */
        SIMUnlockRetryEvent,
        /**
         * \brief EventID for FacilityLockEvent.
         *
         * Facility Locks State - This event is generated after successful registration on the network if a facility lock has changed state.  
         */
        FacilityLockEvent,
        /**
         * \brief EventID for RadioEvent.
         *
         * Radio Status - This event is automatically generated when the radio is turned off by the module due to e.g. remote communication, too high temp. etc. 
         */
        RadioEvent,
        /**
         * \brief EventID for SignalStrengthEvent.
         *
         * Signal Strength - This event is generated whenever a new signal strength, ie. RSSI (received signal strength indication).  
         */
        SignalStrengthEvent,
        /**
         * \brief EventID for NetworkStatusEvent.
         *  
         *  Network Status - This event is automatically generated when the network status changes. 
         */
        NetworkStatusEvent,
        /**
         * \brief EventID for PLMNsIdentifiedEvent.
         *
         * PLMN Selection Search Ended - This event is generated when a network scan, as a consequence of a set manual mode request from the app, has been done. 
         */
        PLMNsIdentifiedEvent,
        /**
         * \brief EventID for PLMNSelectionModeEvent.
         *
         *  PLMN Selection Mode Event - This event is generated after a registration procedure has been done (Automatic or Manual mode). The event is also generated then the RAT is changed manually or autmatically. 
         */
        PLMNSelectionModeEvent,
        /**
         * \brief EventID for GPSDeviceFoundEvent.
         *
         * GPS Device Found - This event is generated when an active GNSS (Global Navigation Satellite Systems) receiver is found.
         */
        GPSDeviceFoundEvent,
        /**
         * \brief EventID for GPSStatusEvent.
         *
         * GPS Status - This event is generated when the status of the GNSS (Global Navigation Satellite Systems) receiver are changed. 
         */
        GPSStatusEvent,
        /**
         * \brief EventID for GPSModeChangedEvent.
         *
         *  GPS Mode Changed - This event is generated when the mode of the GNSS (Global Navigation Satellite Systems) receiver are changed. 
         */
        GPSModeChangedEvent,
        /**
         * \brief EventID for SMSRecivedEvent.
         */
        SMSRecivedEvent,
        /**
         * \brief EventID for SMSSentEvent.
         *
         *  SMS has been sent - This event is generated when a SMS is sent. The event is sent after both TX and transmit confirmation (+CMGS) from the network has been accomplished. 
         */
        SMSSentEvent,
        /// <summary>
        /// From here on, members have no doc comment but still take implicit values counted from
        /// DeviceInsertedEvent = 0, so SMSMemoryFullEvent is 18. Constants of a public enum are
        /// compiled into callers. Inserting or reordering a member therefore shifts every later
        /// value and breaks clients that are already built.
        /// </summary>
        SMSMemoryFullEvent,
        ProfileStatusChangedEvent,
        SMSRecivedDeliveryReportEvent,
        SMSRecivedClassZeroEvent,
        /// <summary>
        /// SMSRecivedPDUEvent is 22 and has its own handler type, separate from SMSRecivedEvent at
        /// 16.
        /// </summary>
        SMSRecivedPDUEvent,
        /// <summary>
        /// WirelessDisableStateChanged is 23. Several members after it drop the Event suffix; the
        /// names are part of the public API as they stand.
        /// </summary>
        WirelessDisableStateChanged,
        GpsSuplNotify,
        GpsStateChangedEvent,
        /// <summary>
        /// ManuellPLMNSelectionAllowedChanged is 26. Its delegate is named
        /// ManuelPLMNSelectionAllowedChangedEventhandler.
        /// </summary>
        ManuellPLMNSelectionAllowedChanged,
        SATUpdatedNotification,
        CertificateUnknown,
        GenericUpdaterEvent,
        ProvisioningDocumentRecivedEvent,
        GpsSuplConfigUpdatedEvent,
        /// <summary>
        /// ChannelUpdate is 32. It is registered with ChannelUpdateEventHandler, the one handler
        /// type here spelled with a capital H.
        /// </summary>
        ChannelUpdate,
        SIMInsertedEvent,
        /// <summary>
        /// PSRegistrationTypeChangedEvent is 34 and CSRegistrationTypeChangedEvent is 35. Both
        /// share RegistrationTypeChangedEventhandler.
        /// </summary>
        PSRegistrationTypeChangedEvent,
        CSRegistrationTypeChangedEvent,
        /// <summary>
        /// This is the last member, with value 36. Append new members after it so existing values
        /// stay put.
        /// </summary>
        AssistedGpsDataEvent
    };

    /// <summary>
    /// Generic updater event type.
    /// </summary>
    public enum GenericUpdaterEventType
    {
        /// <summary>
        /// Values are positional from AutoConnect = 0, so UnsolicitedAtCommand is 6 and the IPv6
        /// members run from 7 to 10. The IPv6 entries sit after the IPv4 ones rather than beside
        /// them, which keeps every earlier value fixed.
        /// </summary>
        AutoConnect = 0,
        SMSArrived,
        IPAddressChanged,
        IPAddress,
        DNSAddress,
        DNSAddressChanged,
        UnsolicitedAtCommand,
        IPv6IPAddressChanged,
        IPv6DNSAddressChanged,
        IPv6IPAddress,
        IPv6DNSAddress
    };

    /// <summary>
    /// Device state.
    /// </summary>
    public enum DeviceState
    {
        /**
           * \brief Device is not ready for normal operation.
           */
        DeviceNotAviable = 0,
        /**
          * \brief Device is initializing.
         */
        DeviceInitializing,
        /**
         * \brief Device is ready for normal operation.
         */
        DeviceAviable
    };

    /// <summary>
    /// Device diagnosis.
    /// </summary>
    public struct Diagnosis
    {
        /// <Device state.>
        public DeviceState deviceState;
        /// <True if module is in sleep mode.>
        public bool isSystemInSleep;
    }
    
    /// <summary>
    ///  This enum keeps the frequency band alternatives. 
    /// </summary>
    public enum FrequencyBands
    {
        /// <summary>
        /// Values are explicit: WCDMA bands 1 to 10 and GSM bands 32 to 36. Nothing is named for 11
        /// to 31, so a number in that gap casts to an unnamed FrequencyBands value, and ToString()
        /// returns the digits.
        /// </summary>
        NoBand = 0,
        Wcdma1 = 1,
        Wcdma2 = 2,
        Wcdma3 = 3,
        Wcdma4 = 4,
        Wcdma5 = 5,
        Wcdma6 = 6,
        Wcdma7 = 7,
        Wcdma8 = 8,
        Wcdma9 = 9,
        Wcdma10 = 10,
        GsmGsm850 = 32,
        GsmPgsm900 = 33,
        GsmEgsm900 = 34,
        GsmDcs1800 = 35,
        GsmPcs1900 = 36
    };

    /// <summary>
    /// Holds one band and whether it is enabled. IDevice.SetFrequencyBands and GetFrequencyBands
    /// exchange these as a List.
    /// </summary>
    public struct FrequencyBand
    {
        /// <summary>
        /// The default is NoBand (0), so a zeroed entry names no band.
        /// </summary>
        public FrequencyBands type;
        public bool isEnabled;
    }

    /// <summary>
    /// Errors constants.
    /// </summary>
    public enum Errors
    {
        /// <summary>
        /// Error codes are grouped in numeric blocks: 1001 general, 1100 device, 1200 SIM, 1300
        /// profile, 1400 network service, 1500 connection, 1600 radio, 1700 SMS app, 1800 GPS and
        /// internal, 2200 SMS send. Only the first member of each block is explicit; the rest count
        /// up from it.
        /// </summary>
        NO_ERROR = 0,

        NO_VALID_DATA = 1001,

        /**
        * \brief Operation can't be performed in current state.
        * \cond INTERNAL */
        OPERATION_NOT_ALLOWED_IN_CURRENT_STATE,
        /// <summary>
        /// API_NOT_OPEN is 1003, counting up from NO_VALID_DATA = 1001 and
        /// OPERATION_NOT_ALLOWED_IN_CURRENT_STATE = 1002. The general block ends with
        /// REQUEST_CANCELED_BY_SERVICE at 1012.
        /// </summary>
        API_NOT_OPEN,
        API_ALREADY_OPEN,
        API_NOT_READY_FOR_OPERATION,
        TIMEOUT,
        FUNCTION_NOT_SUPPORTED,
        INVALID_CHARACTERS_IN_TEXT_STRING,
        OPERATION_NOT_SUPPORTED,
        /** \brief Invalid parameter to function.
        * \cond INTERNAL */
        INVALID_PARAMETER,
        /** \brief Error type not recognized.
        * \cond INTERNAL */
        UNKNOWN,
        /** \brief Request service is canceled by the service.
        * \cond INTERNAL */
        REQUEST_CANCELED_BY_SERVICE,

        /// <summary>
        /// NO_DEVICE_ACCESS follows as 1101.
        /// </summary>
        NO_DEVICE = 1100,
        NO_DEVICE_ACCESS,

        /// <summary>
        /// The SIM block runs from 1200 to SIM_NETWORK_UNLOCK_ERROR at 1213. For example,
        /// SIM_PIN_REQUIRED is 1207 and SIM_PUK_REQUIRED is 1208.
        /// </summary>
        NO_SIM_CARD_ACCESS = 1200,
        /** \brief SIM already unlocked.
         * \cond INTERNAL */
        SIM_ALREADY_UNLOCKED,
        /** \brief Not valid pin code.
         * \cond INTERNAL */
        NOT_VALID_PIN_CODE,
        /** \brief SIM locked.
         * \cond INTERNAL */
        SIM_LOCKED,
        /** \brief SIM lock already enabled.
         * \cond INTERNAL */
        SIM_LOCK_ALREADY_ENABLED,
        /** \brief SIM lock already disabled.
         * \cond INTERNAL */
        SIM_LOCK_ALREADY_DISABLED,
        /** \brief SIM not inserted.
         * \cond INTERNAL */
        SIM_NOT_INSERTED,
        /** \brief SIM PIN required.
         * \cond INTERNAL */
        SIM_PIN_REQUIRED,
        /** \brief SIM PUK required.
         * \cond INTERNAL */
        SIM_PUK_REQUIRED,
        /** \brief SIM incorrect password.
         * \cond INTERNAL */
        INCORRECT_PASSWORD,
        /** \brief Admin privileges required.
         * \cond INTERNAL */
        ADMIN_PRIVILEGES_REQUIRED,
        /** \brief Admin access denied by user.
         * \cond INTERNAL */
        ADMIN_ACCESS_DENIED_BY_USER,
        /** \brief SIM network lock time.
         * \cond INTERNAL */
        SIM_NETWORK_LOCK_TIMER,
        /** \brief SIM network unlock error.
         * \cond INTERNAL */
        SIM_NETWORK_UNLOCK_ERROR,
        /// <summary>
        /// The profile block runs from 1300, with NO_PROFILE_MATCHING_ID at 1301, up to
        /// CANNOT_MODIFY_STANDARD_PROFILES at 1307.
        /// </summary>
        NO_ACTIVE_PROFILE = 1300,
        NO_PROFILE_MATCHING_ID,
        PROFILE_NOT_SAVED,
        CANNOT_DELETE_STANDARD_PROFILES,
        /** \brief Not a valid Profile.
         * \cond INTERNAL */
        NOT_VALID_PROFILE,
        /** \brief Profile already exists.
         * \cond INTERNAL */
        PROFILE_ALREADY_EXISTS,
        AUTOMATIC_PROFILE_SELECTION_NOT_AVAILABLE,
        CANNOT_MODIFY_STANDARD_PROFILES,
        /// <summary>
        /// NO_NETWORK_SERVICE (1400) is alone in its block. The connection block below restarts
        /// explicitly at 1500.
        /// </summary>
        NO_NETWORK_SERVICE = 1400,
        /** \brief Module not connected to network.
         * \cond INTERNAL */
        NOT_CONNECTED = 1500,
        /** \brief Module not ready to connect to network.
         * \cond INTERNAL */
        NOT_READY_TO_CONNECT,
        /** \brief Module already connected to network.
         * \cond INTERNAL */
        ALREADY_CONNECTED,
        /** \brief Authentication failed - wrong user name/password
         * \cond INTERNAL */
        AUTHENTICATION_FAILED,
        /** \brief PDP Authentication Failure
         * \cond INTERNAL */
        PDP_AUTHENTICATION_FAILURE,
        /** \brief Operator determined barring
         * \cond INTERNAL */
        OPERATOR_DETERMINED_BARRING,
        /** \brief MBMS bearer capabilities insufficient for the service
         * \cond INTERNAL */
        MBMS_BEARER_CAPABILITIES_INSUFFICIENT_FOR_THE_SERVICE,
        /** \brief Insufficent service resources for Llc or Sndcp level
         * \cond INTERNAL */
        LLC_OR_SNDCP_FAILURE,
        /** \brief Insufficient resources
         * \cond INTERNAL */
        INSUFFICIENT_RESOURCES,
        /** \brief Missing or unknown APN
         * \cond INTERNAL */
        MISSING_OR_UNKNOWN_APN,
        /** \brief Unknown PDP address or Pdp Type
         * \cond INTERNAL */
        UNKNOWN_PDP_ADDRESS_OR_PDP_TYPE,
        /** \brief User authentication failed
         * \cond INTERNAL */
        USER_AUTHENTICATION_FAILED,
        /** \brief Activation rejected by GGSN. Specific cause value not available
         * \cond INTERNAL */
        ACTIVATION_REJECTED_BY_GGSN,
        /** \brief Activation rejected, unspecified error
         * \cond INTERNAL */
        ACTIVATION_REJECTED_UNSPECIFIED,
        /** \brief Service option not supported
         * \cond INTERNAL */
        SERVICE_OPTION_NOT_SUPPORTED,
        /** \brief Requested service option not subscribed
         * \cond INTERNAL */
        REQUESTED_SERVICE_OPTION_NOT_SUBSCRIBED,
        /** \brief Service option temporarily out of order
         * \cond INTERNAL */
        SERVICE_OPTION_TEMPORARILY_OUT_OF_ORDER,
        /** \brief NSAPI already used
         * \cond INTERNAL */
        NSAPI_ALREADY_USED,
        /** \brief Regular deacivation
         * \cond INTERNAL */
        REGULAR_DEACTIVATION,
        /** \brief QoS not accepted
         * \cond INTERNAL */
        QOS_NOT_ACCEPTED,
        /** \brief Network failure
         * \cond INTERNAL */
        NETWORK_FAILURE,
        /** \brief Reactivation requested
         * \cond INTERNAL */
        REACTIVATION_REQUIRED,
        /** \brief Feature not supported
         * \cond INTERNAL */
        FEATURE_NOT_SUPPORTED,
        /** \brief Semantic error in the TFT operation
         * \cond INTERNAL */
        SEMANTIC_ERROR_IN_THE_TFT_OPERATION,
        /** \brief Syntactic error in the TFT operation
         * \cond INTERNAL */
        SYNTACTICAL_ERROR_IN_THE_TFT_OPERATION,
        /** \brief Unknown PDP context
         * \cond INTERNAL */
        UNKNOWN_PDP_CONTEXT,
        /** \brief Semantic errors in packet filter(s)
         * \cond INTERNAL */
        SEMANTIC_ERRORS_IN_PACKET_FILTER,
        /** \brief Syntactic errors in packet filter(s)
         * \cond INTERNAL */
        SYNTACTICAL_ERRORS_IN_PACKET_FILTER,
        /** \brief PDP context without TFT already activated
         * \cond INTERNAL */
        PDP_CONTEXT_WITHOUT_TFT_ALREADY_ACTIVATED,
        /** \brief Multicast group membership time-out
         * \cond INTERNAL */
        MULTICAST_GROUP_MEMBERSHIP_TIMEOUT,
        /** \brief Activation rejected, Bearer Control Mode violation
         * \cond INTERNAL */
        ACTIVATION_REJECTED_BCM_VIOLATION,
        /** \brief Invalid transaction identifier value
         * \cond INTERNAL */
        INVALID_TRANSACTION_IDENTIFIER_VALUE,
        /** \brief Semantically incorrect message
         * \cond INTERNAL */
        SEMANTICALLY_INCORRECT_MESSAGE,
        /** \brief Invalid mandatory information
         * \cond INTERNAL */
        INVALID_MANDATORY_INFORMATION,
        /** \brief Message type non-existent or not implemented
         * \cond INTERNAL */
        MESSAGE_TYPE_NONEXISTENT_OR_NOT_IMPLEMENTED,
        /** \brief Message type not compatible with the protocol state
         * \cond INTERNAL */
        MESSAGE_TYPE_NOT_COMPATIBLE_WITH_THE_PROTOCOL_STATE,
        /** \brief Information element non-existent or not implemented
         * \cond INTERNAL */
        INFORMATION_ELEMENT_NONEXISTENT_OR_NOT_IMPLEMENTED,
        /** \brief Conditional IE error
         * \cond INTERNAL */
        CONDITIONAL_IE_ERROR,
        /** \brief Message not compatible with the protocol state
         * \cond INTERNAL */
        MESSAGE_NOT_COMPATIBLE_WITH_THE_PROTOCOL_STATE,
        /** \brief Protocol error, unspecified
         * \cond INTERNAL */
        PROTOCOL_ERROR_UNSPECIFIED,
        /** \brief APN restriction value incompatible with active PDP
         * context
         * \cond INTERNAL */
        APN_RESTRICTION_VALUE_INCOMPATIBLE_WITH_ACTIVE_PDP_CONTEXT,
        /// <summary>
        /// The connection block above holds 41 codes, from 1500 to 1540
        /// (APN_RESTRICTION_VALUE_INCOMPATIBLE_WITH_ACTIVE_PDP_CONTEXT). Up to 59 more fit before
        /// RADIO_OFF at 1600.
        /// </summary>
        RADIO_OFF = 1600,
        /** \brief Radio is already ON.
         * \cond INTERNAL */
        RADIO_ALREADY_ON,
        /** \brief Radio is already OFF.
         * \cond INTERNAL */
        RADIO_ALREADY_OFF,
        /** \brief Radiomode was allready set.
         * \cond INTERNAL */
        RADIOMODE_ALREADY_SET,
        /// <summary>
        /// W_DISABLE_ACTIVE is 1604. It follows RADIO_ALREADY_ON at 1601, RADIO_ALREADY_OFF at 1602
        /// and RADIOMODE_ALREADY_SET at 1603.
        /// </summary>
        W_DISABLE_ACTIVE,
        /// <summary>
        /// SMS_APP_ALREADY_STARTED is the only code in the 1700 block.
        /// </summary>
        SMS_APP_ALREADY_STARTED = 1700,
        /// <summary>
        /// GPS codes run from 1800 to GPS_ALREADY_ENABLED at 1805, and INTERNAL_ERROR is pinned at
        /// 1806 right after them. A member added after GPS_ALREADY_ENABLED would also get 1806. C#
        /// accepts duplicate enum values without complaint, so the two members would compare equal.
        /// </summary>
        NO_GPS_RECEIVER = 1800,
        /** \brief GPS receiver is already turned off.
         * \cond INTERNAL */
        GPS_RECEIVER_ALREADY_OFF,
        /** \brief GPS receiver is turned OFF.
         * \cond INTERNAL */
        GPS_RECEIVER_OFF,
        /** \brief GPS mode already set.
         * \cond INTERNAL */
        GPS_MODE_ALREADY_SET,
        /** \brief GPS fix interval already set.
         * \cond INTERNAL */
        GPS_FIX_INTERVAL_ALREADY_SET,
        /** \brief GPS is already enabled.
         * \cond INTERNAL */
        GPS_ALREADY_ENABLED,
        //other errors
        INTERNAL_ERROR = 1806,
        /// <summary>
        /// The internal and device codes continue the 1800 numbering, from TYPE_CONVERSION_ERROR at
        /// 1807 through FAILED_TO_CONNECT at 1814. A range test for 1800 to 1899 catches these as
        /// well as the GPS codes. The SMS send codes then restart at 2200 and end at
        /// SAVE_SMS_FAILED_MEMORY_FULL at 2203.
        /// </summary>
        TYPE_CONVERSION_ERROR,
        INTERNAL_AT_ERROR,
        /** \brief The device is being initialized.
         * \cond INTERNAL */
        DEVICE_INITIALIZING,
        /** \brief The device is not opened.
         * \cond INTERNAL */
        DEVICE_NOT_OPEN,
        /** \brief The device is already opened.
         * \cond INTERNAL */
        DEVICE_ALREADY_OPEN,
        /** \brief Implicity detached.
         * \cond INTERNAL */
        IMPLICITY_DETACHED,
        /** \brief Unknown detach cause.
         * \cond INTERNAL */
        UNKNOWN_DETACH_CAUSE,
        /** \brief Failed to Connect.
         * \cond INTERNAL */
        FAILED_TO_CONNECT,
        /** \brief SMS could not be sent due to no network service.
         * \cond INTERNAL */
        SEND_SMS_FAILED_NO_NETWORK_SERVICE = 2200,
        /** \brief SMS could not be sent due to no fixed dial number in the PC settings
         * \cond INTERNAL */
        SEND_SMS_FAILED_NO_FIXED_DIAL_NUMBER,
        /** \brief SMS could not be sent due to no recipient in the SMS.
         * \cond INTERNAL */
        SEND_SMS_FAILED_NO_RECIVER,
        /** \brief SMS could not saved to memory (e.g in no space in memory.
         * \cond INTERNAL */
        SAVE_SMS_FAILED_MEMORY_FULL,
        /// <summary>
        /// Later codes, each given its number in its block after the last implicit one.
        /// </summary>
        ERROR_COULD_NOT_OPEN_CONNECTION = 1013,
        BUFFER_TOO_SHORT = 1014,
        INTEGER_OVERFLOW = 1015,
        MISMATCH_API_CALL_DEVICE = 1016,
        API_NOT_CONNECTED = 1017,
        FUNCTIONALITY_FAILED = 1018,
        UNNECESSARY_PIN_OPERATION = 1214,
        INCORRECT_PIN = 1215,
        INCORRECT_PUK = 1216,
        OPERATOR_DETERMINATION_FAILURE = 1401,
        NW_ERROR = 1402,
        ATTEMPT_SCRIPT_DIALOUT_MODEM_EFAILED = 1541,
        RADIOMODE_UNKNOWN = 1605
    };

    /// <summary>
    /// Unlock lock type.
    /// </summary>
    public enum LockType
    {
        /// <Unknown state.>
        Unknown = 0,
        /// <Sim is not present.>
        NoSim,
        /// <Sim is ready.>
        Ready,
        /// <Pin is needed.>
        Pin,
        /// <Puk is needed.>
        Puk,
        /// <Other.>
        Other,
        /// <PinTwo is needed.>
        PinTwo,
        /// <PukTwo is needed.>
        PukTwo,
        /// <Phone lock is needed.>
        Phone,
        /// <Network lock is needed.>
        Network,
        /// <Network subset lock is needed.>
        NetworkSubset,
        /// <Service provider lock is needed.>
        ServiceProvider,
        /// <Corporate lock is needed.>
        Corporate,
        /// <Extended lock is needed.>
        Extended,
        /// <Blocked.>
        Blocked
    }

    /// <summary>
    /// Unknown is -1, so a zeroed or default field of this type is VerificationAllowedOnNoAnswer,
    /// not Unknown. Unknown must be assigned explicitly.
    /// </summary>
    public enum GPSSuplNIMessageType
    {
        /// <Undefined.>
        Unknown = -1,
        /// <Verification allowed on no answer.>
        VerificationAllowedOnNoAnswer = 0,
        /// <Verification not allowed on no answer.>
        VerificationDeniedOnNoAnswer,
        /// <Notification only.>
        NotificationAllowed,
        /// <Notification only in error cases.>
        NotificationDenied
    }

    /// <summary>
    /// This enum has the same layout: Unknown is -1 and the default value 0 is LogicalName, so an
    /// unset field reads as LogicalName.
    /// </summary>
    public enum GPSSuplNITextType
    {
        /// <Undefined.>
        Unknown = -1,
        /// <The identiy is a logical name.>
        LogicalName = 0,
        /// <The identiy is a msisdn.>
        MSISDN,
        /// <The identiy is a email address.>
        EmailAddress,
        /// <The identiy is a url.>
        URL,
        /// <The identiy is a SIP url.>
        SIPURL,
        /// <The identiy is a IMS public ID.>
        IMSPublicID,
        /// <The identiy is a min.>
        MIN,
        /// <The identiy is a mdn.>
        MDN
    }

    /// <summary>
    /// Network data used in manually registration.
    /// </summary>
    public struct NetworkData
    {
        /// *brief Holds current availability.
        public Availability availability;
        /// *brief Holds current name.
        public string name;
        /// *brief Holds current networkCode.
        public string networkCode;
        /// *brief Holds current rat.
        public int rat;
    }

    /// <summary>
    /// NDFU info.
    /// </summary>
    public struct NDFUInfo
    {
        /// <NDFU type.>
        public ModuleUpgradeNDFUType Type;
        /// <Model.>
        public string Model;
        /// <Operator domain.>
        public string OperatorDomain;
        /// <HPLMN.>
        public string HPLMN;
    }

    /// <summary>
    /// Profile status.
    /// </summary>
    public enum ProfileStatus
    {
        /** \brief No Profile set.
        * \cond INTERNAL */
        NoProfileSet = 0,

        /** \brief No auto profile match could be found.
         * \cond INTERNAL */
        NoAutoProfileMatchFound = 1,

        /** \brief Auto profile is set.
         * \cond INTERNAL */
        AutoProfileSet = 2,

        /** \brief Manual profile is set.
         * \cond INTERNAL */
        ManualProfileSet = 3,

        /** \brief Multiple auto profiles are found.
         * \cond INTERNAL */
        MultipleAutoProfilesFound = 4,

        /** \brief Manual profile set by MNO (Mobile Network Operator)
         * \cond INTERNAL */
        ManualProfileSetProvisioning = 5
    };

    /// <summary>
    /// Module update type.
    /// </summary>
    public enum ModuleUpgradeType
    {
        /// <Unknwon.>
        Unknown = 0,
        /// <Confirmed, the end user must allow the module update.>
        Confirmed = 1,
        /// <Notified, inform the end user that module update is detected.>
        Notified = 2,
        /// <Silent, the module update is processed by the module, no notification is issued.>
        Silent = 3,
        /// <Package not applicable product or rejected by server.>
        InvalidPackage = 4,
        /// <No package available for this module and version.>
        NoPackage = 5,
        /// <Current version is already uptodate, no upgrade needed.>
        NoUpgradeNeeded = 6
    }

    /// <summary>
    /// Radio mode.
    /// </summary>
    public enum RadioMode
    {
        /** \brief 3G preferred on DL, or 3G only on TDD and HSPA+.
         * \cond INTERNAL */
        ThreeGPreferred = 0,
        /** \brief 2G
         * \cond INTERNAL */
        TwoG,
        /** \brief 3G
         * \cond INTERNAL */
        ThreeG
    };

    /// <summary>
    /// Network data.
    /// </summary>
    public struct PLMNData
    {
        /** \brief The network code 
        * \cond INTERNAL */
        public string networkCode;

        /** \brief The RAT 
         * \cond INTERNAL */
        public int rat;
    };

    /// <summary>
    /// GPS mode.
    /// </summary>
    public enum GPSMode
    {
        /// <summary>
        /// Values are explicit, from 0 to 4. Disabled is 0, so a default GpsState or
        /// GpsAutoSensingConfig reports GPS as disabled.
        /// </summary>
        Disabled = 0, // Off
        Standalone = 1, //Standalone/Autonomous
        LTO = 2, // Stored relative navigation information
        Supl = 3, //Secure User Plan Location
        Pgps = 4 // Stored extended navigation information
    };
    
    /// <summary>
    /// GPS agps status.
    /// </summary>
    public enum GPSAgpsStatus
    {
        /// <Agps status is unknown.>
        Unknown = -1,
        /// <Agps is ok.>
        OK = 0, 
        /// <SUPL internal failure>
        SuplInternalFailure = 1, 
        /// <SUPL connection failure>
        SuplConnectionFailure = 2, 
        /// <SUPL communication failure>
        SuplCommunicationFailure = 3, 
        /// <SUPL TLS failure>
        SuplTlsFailure = 4, 
        /// <SUPL certification failure>
        SuplCertFailure = 5, 
        /// <SUPL protocol failure>
        SuplProtocolFailure = 6, 
        /// <SUPL position failure>
        SuplPositionFailure = 7, 
        /// <LTO internal failure>
        LtoInternalFailure = 8, 
        /// <LTO internet failure>
        LtoInternetFailure = 9, 
        /// <LTO module failure>
        LtoModuleFailure = 10, 
        /// <Pgps module failure>
        PgpsModuleFailure = 100
    };

    /// <summary>
    /// GPS status.
    /// </summary>
    public enum GPSStatus
    {
        /// <summary>
        /// Initializing is the only negative member, so the default value 0 is Off.
        /// </summary>
        Initializing = -1, // Error
        Off = 0, // Off
        Searching = 1, // Searching
        LockedAndTracking = 2 // Locked And Tracking
    };

    /// <summary>
    /// Temperature status.
    /// </summary>
    public enum GpsTemperatureStatus
    {
        /// <Temperature state is unknown.>
        Unknown = -1,
        /// <Temperature is ok.>
        Normal = 0, 
        /// <Temperature is in warning level.>
        Warning = 1, 
        /// <Temperature is overheated.>
        Overheated = 2 
    }

    /// <summary>
    /// GPS state.
    /// </summary>
    public struct GpsState
    {
        /// <summary>
        /// A zeroed GpsState reads as Disabled, Off, Normal temperature and OK AGPS status, because
        /// 0 is each of those members and the Unknown values are -1. Read these fields together
        /// with the err result of GetGpsState.
        /// </summary>
        public GPSMode gpsMode;
        public int fixInterval;
        public GPSStatus gpsStatus;
        public GpsTemperatureStatus gpsTemperature;
        public GPSAgpsStatus gpsAgpsStatus;
    }

    /// <summary>
    /// GPS auto sensing configuration.
    /// </summary>
    public struct GpsAutoSensingConfig
    {
        /// <summary>
        /// IDevice offers only whole-struct get and set for this type, through
        /// GetGpsAutoSensingConfig and SetGpsAutoSensingConfig.
        /// </summary>
        public bool isAutoSensingEnabled;
        public GPSMode gpsMode;
        public int fixInterrval;
    }

    /// <summary>
    /// GPS SUPL configuration.
    /// </summary>
    public struct GpsSuplConfig
    {
        /// <summary>
        /// IDevice offers only GetGpsSuplConfig and SetGpsSuplConfig for this struct. Changing one
        /// field therefore means reading the whole configuration, editing it and writing it back. A
        /// freshly declared value has every bool false and every string null.
        /// </summary>
        public bool enableSupl;
        public bool allowNetworkInitiatedSupl;
        public string slpAddress;
        public string userName;
        public string password;
        public string apn;
        public string authenticationProtocols;
        public bool isAutomaticSuplConfigUsed;
        public bool isAutomaticSuplServerUsed;
        public IpType selectedIpType;
    }

    /// <summary>
    /// GPS features supported by the module.
    /// </summary>
    public struct GpsSupport
    {
        public bool standAlone;
        public bool lto;
        public bool supl;
        public bool singleShot;
        public bool pgps;
    }

    /// <summary>
    /// GPS position.
    /// </summary>
    public struct Position
    {
        /// <summary>
        /// Latitude and Longitude each come with a separate hemisphere character, which is '\0' in
        /// a default Position. Altitude and both uncertainties are uint, with a range of 0 to
        /// 4294967295.
        /// </summary>
        public double Latitude;
        public char LatitudeHemisphere;
        public double Longitude;
        public char LongitudeHemisphere;
        public uint Altitude;
        public uint HorizontalUncertainty;
        public uint VerticalUncertainty;
    }

    /// <summary>
    /// Firmware Upgrade result types.
    /// </summary>
    public enum ModuleUpgradeResultType
    {
        /// <Firmware upgrade activated>
        Activated = 0,
        /// <Firmware upgrade confirmed/accepted>
        Confirmed,
        /// <Firmware upgrade notified>
        Notified
    }

    /// <summary>
    /// Firmware Upgrade NDFU types.
    /// </summary>
    public enum ModuleUpgradeNDFUType
    {
        /// Confirmed/Accepted 
        Confirmed = 0,
        /// Notified.
        Notified
    }

    /// <summary>
    /// Update_State_Updated is 0, so a default value of this type reads as Updated rather than
    /// Update_State_Unknown, which is 4.
    /// </summary>
    public enum ModuleUpgradeStateType
    {
        // The State with which IpcChannelUpdateStateProgressW will be sent when AT update state is download confirmation or upgrade state is download confirmation
        Update_State_Updated = 0, 
        // The State with which IpcChannelUpdateStateProgressW will be sent when AT update state is push messsage
        Update_State_Presentation, 
        // The State with which IpcChannelUpdateStateProgressW will be sent when AT update state is download only 
        Update_State_Progress, 
        // The State with which IpcChannelUpdateStateProgressW will be sent any of "update state is upgrade state is updated, upgraded, updateack, updateack fail"  
        Update_State_Completion, 
        Update_State_Unknown
    }

    /// <summary>
    /// All the registration types that Calvalin use.
    /// </summary>
    public enum RegistrationType
    {
        /// <No registration.>
        None = 0,
        /// <Home registration.>
        Home = 1,
        /// <Searching registration.>
        Searching = 2,
        /// <Denied registration.>
        Denied = 3,
        /// <Unknown registration.>
        Unknown = 4,
        /// <Roaming registration.>
        Roaming = 5
    }

    /// <summary>
    /// All the SMS classes that are supported.
    /// </summary>
    public enum SMSClass
    {
        /// <Message is displayed at screen.>
        Screen = 0,
        /// <Message is stored in module memory.>
        Module,
        /// <Message is stored in sim memory.>
        SIM,
        /// <TE specific.>
        Four
    }

    /// <summary>
    /// Values are positional, from 0 to 3, and the default is PacketSwitch. The same type is
    /// carried in SMSConfig.connectionType and used by Get/SetSmsConnectionType.
    /// </summary>
    public enum SMSConnectionType
    {
        /// <Packet switched.>
        PacketSwitch = 0,
        /// <Circuit switched.>
        CircuitSwitch,
        /// <Packet switched preferred, circuit switched fallback.>
        PSPrefered,
        /// <Circuit switched preferred, packet switched fallback.>
        CSPrefered
    };

    /// <summary>
    /// Values are explicit, and a default field is None.
    /// </summary>
    public enum SMSAttachment
    {
        None = 0,
        vCard = 1
    };

    /// <summary>
    /// validityPeriod holds an SMSValidityPeriod index, not minutes: Day is 5 and Week is 6. The
    /// minute counts live in SMSValidityPeriodTime, where DayTime = 144*10 = 1440 and WeekTime =
    /// 168*60 = 10080. Both enums use 0 for no period but otherwise differ, so casting Day (5) to
    /// SMSValidityPeriodTime gives Period5minTime.
    /// </summary>
    public struct SMSConfig
    {
        /// *brief Holds sms service center.
        public string serviceCenter;
        /// *brief Holds sms validity period.
        public SMSValidityPeriod validityPeriod;
        /// *brief Holds sms delivery report.
        public bool deliveryReport;
        /// *brief Holds sms request reply.
        public bool requestReply;
        /// *brief Holds sms connection type.
        public SMSConnectionType connectionType;
    };

    /// <summary>
    /// Holds the profile structure
    /// </summary>
    public struct Profile
    {
        /// <current profile ID.
        public int id;

        /// <user supplied profile name.
        public String name;
        /// <password used for the profile during network connection.
        public String password;

        /// <apn to use.
        public String apn;
        /// <apn2 to use.
        public string apn2;

        /// <user supplied profile name.
        public String profileName;
        /// <Authentication used for the profile during network connection.
        public String authenticationProtocols;

        /// <Setting that decides whether the user want to ask for password before the connection is established
        public bool askForPwd;

        /// <  primary DNS add.
        public string dns1;

        /// <  Secondary DNS add.
        public string dns2;

        /// < If non zero specifies the static IP address to use instead of obtaining one from the WWAN.
        public string staticIP;
        public string country;
    }

    /// <summary>
    /// Network status.
    /// </summary>
    public struct NetworkStatus
    {
        /// <summary>
        /// A default NetworkStatus has hasService false and null OperatorName and networkCode.
        /// </summary>
        public bool hasService;
        public ServiceType service;
        public string OperatorName;
        public RegistrationType registration;
        public string networkCode;
    }

    /*
     * \brief Regulated Delivery Report period for SMS
     * 
     */
    //(1 day = 144 (*10 minutes), 1 week = 168 (1 hour), 4 weeks = 255 weeks
    public enum SMSValidityPeriodTime
    {
        /** \brief No Validity Period. In minutes. */
        InvalidTime = 0,
        /** \brief 5 minutes. In minutes. */
        Period5minTime = 5,
        /** \brief 30 minutes. In minutes.*/
        Period30minTime =30,
        /** \brief 6 hours. In minutes.*/
        Period6hTime =360,
        /** \brief 12 hours. In minutes.*/
        Period12hTime = 720,
        /** \brief Day. In minutes.*/
        DayTime = 144*10,
        /** \brief Week. In minutes.*/
        WeekTime = 168*60

    };
    /// <summary>
    /// SMSMsgType has the same members and values as SmsMsgType below. They are distinct types, so
    /// passing one where the other is expected needs a cast.
    /// </summary>
    public enum SMSMsgType
    {
        MsgTypeSmsSubmit = 0,
        MsgTypeSmsCommand,
        MsgTypeSmsMsgRef,
        MsgTypeSmsBroadcast
    }
    /// <summary>
    /// BirthdayNull is -1, so the default 0 is BirthdaySent, followed by Arrived at 1 and Read at
    /// 2.
    /// </summary>
    public enum SMSPDUBirthday
    {
        BirthdayNull = -1,
        BirthdaySent,
        BirthdayArrived,
        BirthdayRead
    }
    /// <summary>
    /// Values are explicit: 0 and 1.
    /// </summary>
    public enum SMSDeleteFlag
    {
        DeleteIndex = 0,
        DeleteByType = 1
    }
    /// <summary>
    /// Numbering starts at 1, from stDelNoRead at 1 to stDelAll at 4, the same numbers as
    /// SMSDeleteType's DeleteNotReadSMS to DeleteAllSMS. No member is named for 0.
    /// </summary>
    public enum SMSDelType
    {
        stDelNoRead = 1,
        stDelArrRead,
        stDelsent,
        stDelAll
    }

    /// <summary>
    /// A default post has index 0 and a null name and number.
    /// </summary>
    public struct PhoneBookPost
    {
        public int index;
        public string name;
        public string number;
    }

    public struct PhoneBookStorageStatus
    {
        public int nbrOfPostsOnSIM;
        public int spaceOnSIM;
        public int maxContactNumberLength;
        public int maxContactNameLength;
    }

    /// <summary>
    /// AT_CMD is 0 and AT_UCMD is 1.
    /// </summary>
    public enum AT_MSG_TYPE
    {
        AT_CMD,
        AT_UCMD
    };

    /// <summary>
    /// Values are positional, from 0 to 3. LEFT_MSG is 3 here but 2 in SMSUnreadMsgIndex, while
    /// UNREAD_MSG is 0 in both, so the same names carry different values across the two enums.
    /// </summary>
    public enum SmsStorageStatusIndex
    {
        UNREAD_MSG,
        READ_MSG,
        SEND_MSG,
        LEFT_MSG
    };

    public enum SMSUnreadMsgIndex
    {
        UNREAD_MSG,
        RAED_MSG,
        LEFT_MSG
    };

    /// <summary>
    /// Values are positional, from NONE_CMD_SENT at 0 to SECOND_CME_ERROR at 4. Reordering the
    /// members changes every stored value.
    /// </summary>
    public enum AT_STATE
    {
        NONE_CMD_SENT,
        FIRST_CMD_SENT,
        FIRST_CME_ERROR,
        SECOND_CMD_SENT,
        SECOND_CME_ERROR
    };


    /// <summary>
    /// Numbering starts at BUSY = 1 and ends with RDR_DONE_REJECT_RECEIVED at 8. No member is named
    /// for 0.
    /// </summary>
    public enum WCHDMS_EVENT
    {
        BUSY = 1,
        PACKET_DROPPED,
        REJECT_RECEIVED,
        RECOVERY_COMPLETED,
        RECOVERY_FAILED,
        RDR_DONE_RECOVERY_OK_UNSTABLE,
        RDR_DONE_RECOVERY_OK_STABLE,
        RDR_DONE_REJECT_RECEIVED
    };

    /// <summary>
    /// SMS delete type.
    /// </summary>
    public enum SMSDeleteType
    { 
        /// <summary>
        /// Values 1 to 4 match SMSDelType member for member.
        /// </summary>
        DeleteNotReadSMS = 1,
    	DeleteReadSMS,
    	DeleteSentSMS,
    	DeleteAllSMS
    }
    
    /// <summary>
    /// SMS mode.
    /// </summary>
    public enum SmsMode
    {
        /// <summary>
        /// This is not the SMSMode that IDevice.SetSMSMode takes. This SmsMode covers text, PDU,
        /// and PDU with text, with values 0 to 2, and differs from that type only in letter case.
        /// </summary>
        SMS_MODE_TEXT_ONLY = 0,
        SMS_MODE_PDU_ONLY,
        SMS_MODE_PDU_INCL_TEXT
    }

    /// <summary>
    /// SMS message type.
    /// </summary>
    public enum SmsMsgType
    { 
        MsgTypeSmsSubmit = 0,
        MsgTypeSmsCommand,
        MsgTypeSmsMsgRef,
        MsgTypeSmsBroadcast
    }

    /// <summary>
    /// SMS delivery report confirmation mode.
    /// </summary>
    public enum SmsConfirmationMode
    {
        /// <summary>
        /// NoCallback is 0 and WithCallback is 1.
        /// </summary>
        NoCallback = 0,
        WithCallback
    }

    // receive message types according to http://stackoverflow.com/questions/6304027/the-simple-way-to-read-a-pdu-sms-using-at-commands

    /// <summary>
    /// SMS message PDU type.
    /// </summary>
    public enum SmsMsgTypePDU
    { 
        /// <summary>
        /// Values are positional, from SMS_DELIVER at 0 through SMS_COMMAND at 4.
        /// </summary>
        SMS_DELIVER = 0,        // 185/gsm10.40/SMS_DELIVER
        SMS_SUBMIT,             //  /submit
        SMS_DELIVER_REPORT,     //  /deliver r.
        SMS_SUBMIT_REPORT,      //  /submit r.  
        SMS_COMMAND             //  /command
    }

    /// <summary>
    /// SMS status report qualifier.
    /// </summary>
    public enum SmsSrrq                      // : bit int:1 STATUS-REPORT-REQUEST
    {
        /// <summary>
        /// Each one-bit flag enum from here to SmsRp holds only 0 and 1, matching the one-bit width
        /// its trailing comment gives.
        /// </summary>
        SMS_SRRQ_NOT_REQUEST = 0,
        SMS_SRRQ_IS_REQUEST
    }

    /// <summary>
    /// SMS reject duplicates.
    /// </summary>
    public enum SmsRd                       // : bit int:1 REJECT-DUPLICATE
    {
        SMS_RD_ACCEPT = 0,
        SMS_RD_REJECT
    }

    /// <summary>
    /// SMS status report indication.
    /// </summary>
    public enum SmsSri                       // : bit int:1 STATUS-REPORT-INDICATION
    {
        SMS_SRI_REPORT_NOT_MATCH_SUBMIT = 0,
        SMS_SRI_IS_STATUS_REPORT

    }

    /// <summary>
    /// SMS more message to send.
    /// </summary>
    public enum SmsMms                        // : bit int:1 MORE-MESSAGE-TO-SEND
    {
        SMS_MMS_NO_MORE = 0,
        SMS_MMS_YES
    }

    /// <summary>
    /// SMS locating shift.
    /// </summary>
    public enum SmsLp                        // : bit int:1 LOCATING-SHIFT
    {
		SMS_LP_NO_FOLLOW = 0,
        SMS_LP_SHIFT
    }
    
    /// <summary>
    /// SMS user date header indicator.
    /// </summary>
    public enum SmsUdhi                       // : bit int:1 USER-DATA-HEADER-INDICATOR
    {
        SMS_UDHI_NO_UDH = 0,
        SMS_UDHI_UDH
    }

    /// <summary>
    /// SMS returns a reply path.
    /// </summary>
    public enum SmsRp                      // : bit int:1 REPLY-PATH
    {
        SMS_RP_NO_REPLY = 0,
        SMS_RP_RETURN_REPLY
    }


    /// <summary>
    /// SMS type for number.
    /// </summary>
    public enum SmsTonTypeForNumber            //  : int int:3 TYPE-OF-NUMBER
    {
        /// <summary>
        /// Values 0 to 6 fit in the three-bit field the comment names, whose highest value is 7.
        /// </summary>
        SMS_TON_UNKNOWN_TYPE = 0,  //                : value(0)
        SMS_TON_INTERNATIONAL_TYPE,
        SMS_TON_NATIONAL_TYPE,
        SMS_TON_NETWORK_SPECIFIC,
        SMS_TON_SUBSCRIBER_NUMBER,
        SMS_TON_ALPHANUMERIC,
        SMS_TON_ABBREVIATED_NUMBER
    }

    /// <summary>
    /// SMS numbering plan indentification.
    /// </summary>
    public enum SmsNpi                         // : int int:4 NUMBERING-PLAN-IDENTIFICATION
    {
        /// <summary>
        /// Values are positional, from 0 to 7, which is well inside the four-bit field the comment
        /// names (maximum 15).
        /// </summary>
        SMS_NPI_UNKNOW = 0,
        SMS_NPI_ISDN_TELEPHONE,
        SMS_NPI_DATA_NUMBERING,
        SMS_NPI_TELEX,
        SMS_NPI_SERVICE_CENTRE_SPECIFIC_PLAN,
        SMS_NPI_NATIONAL,
        SMS_NPI_PRIVATE,
        SMS_NPI_ERMES
    }

    /// <summary>
    /// SMS numeric type.
    /// </summary>
    public enum SmsTpMTI                      // : int int:2 MESSAGE-TYPE-INDICATOR
    {
        /// <summary>
        /// Values 0 to 3 fill the two-bit field completely.
        /// </summary>
        SMS_MTI_SMS_DELIVER_REPORT = 0,
        SMS_MTI_SMS_SUBMIT_REPORT,
        SMS_MTI_SMS_STATUS_REPORT,
        SMS_MTI_SMS_COMMAND
    }

    /// <summary>
    /// SMS validflag value.
    /// </summary>
    public enum SmsTpVPFvalidflag             // : int int:2 VALIDITY-PERIOD-FORMAT
    {
        /// <summary>
        /// SmsTpVPFvalidflag and SmsTpVPF below both use 0 to 3 for none, enhanced, relative and
        /// absolute. They are still distinct types.
        /// </summary>
        SMS_VP_NO_RESERVED = 0,
        SMS_VP_ENHANCED,
        SMS_VP_RELATIVE,
        SMS_VP_ABSOLUTE

    }

    /// <summary>
    /// SMS validity period.
    /// </summary>
    public enum SmsTpVPF                     // : int int:2 
    {
        SMS_VP_FF_NOT_PRESENT = 0,
        SMS_VP_FF_ENHANCED,
        SMS_VP_FF_RELATIVE,
        SMS_VP_FF_ABSOLUTE
    }

    /// <summary>
    /// SMS status report type.
    /// </summary>
    public enum SmsStatusReportStatus
    {
        /// <summary>
        /// Values are positional, and SMS_STATUS_REPORT_FAIL is 3.
        /// </summary>
        SMS_STATUS_REPORT_PASS_OVER= 0,
        SMS_STATUS_REPORT_TYPE,
        SMS_STATUS_REPORT_RESERVED,
        SMS_STATUS_REPORT_FAIL 	// The failure cause is in SMSC-Transfer-Status field
    }

    /// <summary>
    /// SMS status report recipient address type.
    /// </summary>
    public enum SmsStatusReportStatusRa
    {
        STATUS_REPORT_STATUS_RA_SC_PASS_OVER_NO_FORWARDING= 0,
        STATUS_REPORT_STATUS_RA_SC_PASS_OVER_FORWARD_FAIL
    }

    /// <summary>
    /// SMS user data length.
    /// </summary>
    public enum SmsUdl
    {
        /// <summary>
        /// SMS_UDL_TEN_CHAR_LEN jumps to 10, so values 3 to 9 have no name.
        /// </summary>
        SMS_UDL_NO_DATA = 0,
        SMS_UDL_ONE_CHAR_LEN,
        SMS_UDL_TWO_CHAR_LEN,
        SMS_UDL_TEN_CHAR_LEN = 10
    }

    /// <summary>
    /// SMS service center time stamp length.
    /// </summary>
    public enum SmsScts
    {
        /// <summary>
        /// SMS_SCTS_NOT_SET is 0, while SmsSmsDisTime below marks not set with -1. Both use 7 for
        /// the full length.
        /// </summary>
        SMS_SCTS_NOT_SET = 0,
        SMS_SCTS_FULL_LEN = 7
    }

    /// <summary>
    /// SMS discharge time length.
    /// </summary>
	public enum SmsSmsDisTime
    {
        SMS_SMS_DIS_TIME_NOT_SET = -1,
        SMS_SMS_DIS_TIME_FULL_LEN = 7
    }

    /// <summary>
    /// SMS command length.
    /// </summary>
	public enum SmsCommandLen
    {
        /// <summary>
        /// These enums serve as named constants and need a cast to use. For example,
        /// (int)SmsCommandLen.SMS_COMMAND_TEN_LEN is 10.
        /// </summary>
        SMS_COMMAND_NOT_SET = 0,
        SMS_COMMAND_TEN_LEN = 10
    }

    /// <summary>
    /// SMS command data length.
    /// </summary>
	public enum SmsCommandDlen
    {
        /// <summary>
        /// Likewise, (int)SmsCommandDlen.SMS_COMMAND_DATA_LEN is 18.
        /// </summary>
        SMS_COMMAND_DATA_NOT_SET = 0,
        SMS_COMMAND_DATA_LEN = 18
    }

    /// <summary>
    /// SMS destination address length.
    /// </summary>
	public enum SmsDaAField
    {
        /// <summary>
        /// The destination and originating address enums both use 8 for the set length and 0 for
        /// not set.
        /// </summary>
        SMS_DA_AFIELD_NOT_SET = 0,
        SMS_DA_AFIELD_EIGHT_LEN = 8
    }

    /// <summary>
    /// SMS originating address length.
    /// </summary>
	public enum SmsOaAField
    {
        SMS_OA_AFIELD_NOT_SET = 0,
        SMS_OA_AFIELD_EIGHT_LEN = 8
    }

    /// <summary>
    /// SMS message reference size.
    /// </summary>
    public enum SmsMrSize
    {
        /// <summary>
        /// This is a one-member enum used as a constant, so cast it to int before doing arithmetic
        /// with it.
        /// </summary>
        STK_SMS_MR_SIZE = 1
    }
    /// <summary>
    /// SMS recipient address length.
    /// </summary>
    public enum SmsRaLen
    {
        STK_SMS_RA_LEN_FIELD = 8
    }
    /// <summary>
    /// SMS user data strip bit.
    /// </summary>
    public enum TsUserDataStripBit
    {
        /// <summary>
        /// This is a mask for the low seven bits. For example, 0xC1 &amp;
        /// (int)STK_USER_DATA_STRIP_BIT7 gives 0x41, dropping the top bit.
        /// </summary>
        STK_USER_DATA_STRIP_BIT7 = 0x7f
    }
    /// <summary>
    /// SMS user data length.
    /// </summary>
    public enum TsUserDataBitLen
    {
        /// <summary>
        /// This is a constant of 160. Cast it to int before comparing it with a length.
        /// </summary>
        MAX_TS_USER_DATA_BIT_LEN = 160
    }


    /// <summary>
    /// Connect type.
    /// </summary>
    public enum ConnectionTypeControl
    {
        //Autoconnect control
        STOP_AUTO_CONNECT = 0,
        /// <summary>
        /// STOP_AUTO_CONNECT is 0 and AUTO_CONNECT is 1. The two manual entries are 2 and 3, equal
        /// to the same-named members of ConnectionType, though the two types are distinct.
        /// </summary>
        AUTO_CONNECT,
        //Manual connect control
        /** \brief User selected connectivity mode with Packet Data. <br> 
            * No callback is made since this is a blocking call. Use commands connect/disconnect asynchronously to prevent blocking of the main thread.<br>
            * Depending on the operational state including network configurations defines the connection time.<br>
            * If no network is available the connection attempt will fail.<br>
            * \cond INTERNAL */
        CONNECT_TYPE_PACKET_DATA,
        /** \brief IP-Over-Circuit Data Call <br> 
            * Used to dial on to the Network.<br> 
            * \cond INTERNAL */
        CONNECT_TYPE_CIRCUIT_DATA
    }
}
