using System;
using Calvalin.Mbm.Internal;

namespace Calvalin.MBM
{
    #region WCMCore

    /// <summary>
    /// Struct hold a SMS 
    /// </summary>
    public struct SMSContent
    {
        /// <summary>
        /// Index in the device memory
        /// </summary>
        public int index;
        /// <summary>
        /// Indicate if the SMS is stored on the device or SIM.
        /// </summary>
        public bool isOnSIM;
        /// <summary>
        /// Indicate if the SMS is a delivery report.
        /// </summary>
        public bool deliveryReport;
        /// <summary>
        /// Indicate if a reply is requested
        /// </summary>
        public bool replyRequest;
        /// <summary>
        /// Indicate how long the SMS is valid
        /// </summary>
        public SMSValidityPeriod validityPeriod;
        /// <summary>
        /// Indicate the status of the message
        /// </summary>
        public SMSStatus smsStatus;
        /// <summary>
        /// Class, from 0 (Flash) to 3 that indicate how the SMS should be handled.
        /// </summary>
        public SMSClass smsClass;
        /// <summary>
        /// Attachment to the message
        /// </summary>
        public SMSAttachment smsAttachment;
        /// <summary>
        /// Timestap of when the message where delivered
        /// </summary>
        public DateTime dateTime;
        /// <summary>
        /// The recipents phone number
        /// </summary>
        public string phoneNumber;
        /// <summary>
        /// The message body
        /// </summary>
        public string text;
    }

    /// <summary>
    /// Parameter that indicate what SMS should be deleted
    /// </summary>
    public enum SMSDeleteParameter
    {
        /// <summary>
        /// Delete only the message at the specified index.
        /// </summary>
        Index,
        /// <summary>
        /// Delete all read messages on the device.
        /// </summary>
        Read,
        /// <summary>
        /// Delete all messages on the device that are read or sent.
        /// </summary>
        ReadAndSent,
        /// <summary>
        /// Delete all messages on the device that are read or unsent.
        /// </summary>
        ReadAndUnsent,
        /// <summary>
        /// Delete all messages on the device.
        /// </summary>
        All
    }

    /// <summary>
    /// Handler raised when SMS storage becomes full.
    /// </summary>
    public delegate void SMSMemoryFullEventhandler(object sender, SMSMemoryFullEventArgs e);

    /// <summary>
    /// SMS mode
    /// </summary>
    public enum SMSMode
    {
        /// <summary>
        /// SMS disabled.
        /// </summary>
        Off,
        /// <summary>
        /// PDU mode.
        /// </summary>
        PDU,
        /// <summary>
        /// Text mode.
        /// </summary>
        MSG,
    }

    /// <summary>
    /// Struct holding a SMS in PDU format
    /// </summary>
    public struct SMSPdu
    {
        /// <summary>
        /// Index in the device or SIM storage.
        /// </summary>
        public int index;
        /// <summary>
        /// Statues of the message.
        /// </summary>
        public SMSStatus status;
        /// <summary>
        /// Size of the PDU in bytes.
        /// </summary>
        public int size;
        /// <summary>
        /// Message containing the PDU
        /// </summary>
        public string pdu;
    }

    /// <summary>
    /// Parameter that indicate what messages to read.
    /// </summary>
    public enum SMSReadParameter
    {
        /// <summary>
        /// Read all unread messages on the device.
        /// </summary>
        Unread,
        /// <summary>
        /// Read all read messages on the device.
        /// </summary>
        Read,
        /// <summary>
        /// Read all messages that is not sent on the device.
        /// </summary>
        Unsent,
        /// <summary>
        /// Read all messages that is sent on the device.
        /// </summary>
        Sent,
        /// <summary>
        /// Read all message on the device.
        /// </summary>
        All
    }

    /// <summary>
    /// Handler raised for a received class 0 message, the flash class.
    /// </summary>
    public delegate void SMSRecivedClassZeroEventhandler(object sender, SMSRecivedClassZeroEventArgs e);
    /// <summary>
    /// Handler raised when a delivery report is received.
    /// </summary>
    public delegate void SMSRecivedDeliveryReportEventhandler(object sender, SMSRecivedDeliveryReportEventArgs e);
    /// <summary>
    /// Handler raised for a received message in decoded form.
    /// </summary>
    public delegate void SMSRecivedEventhandler(object sender, SMSRecivedEventArgs e);
    /// <summary>
    /// Handler raised for a received message in PDU form.
    /// </summary>
    public delegate void SMSRecivedPDUEventhandler(object sender, SMSRecivedPDUEventArgs e);
    /// <summary>
    /// Handler raised once a message has been sent.
    /// </summary>
    public delegate void SMSSentEventhandler(object sender, SMSSentEventArgs e);

    /// <summary>
    /// SMS Status
    /// </summary>
    public enum SMSStatus
    {
        /// <summary>
        /// New unread message
        /// </summary>
        New,
        /// <summary>
        /// Old read message
        /// </summary>
        Old,
        /// <summary>
        /// Message is sent
        /// </summary>
        Sent,
        /// <summary>
        /// Message is in Outbox and waiting to be sent.
        /// </summary>
        Outbox,
        /// <summary>
        /// Message is in Draft.
        /// </summary>
        Draft
    }

    /// <summary>
    /// Struct holding the status of the SMS storage.
    /// </summary>
    public struct SMSStorageStatus
    {
        /// <summary>
        /// Indicate if the device storage is full
        /// </summary>
        public bool deviceFull;
        /// <summary>
        /// Indicate if the SIM storage is full.
        /// </summary>
        public bool simFull;
        /// <summary>
        /// Nbr of SMS on the device.
        /// </summary>
        public int nbrOfSMSOnDevice;
        /// <summary>
        /// Nbr of SMS it can still be stored on the device.
        /// </summary>
        public int spaceOnDevice;
        /// <summary>
        ///  Nbr of SMS on the SIM card.
        /// </summary>
        public int nbrOfSMSOnSIM;
        /// <summary>
        /// Nbr of SMS it can still be stored on the SIM.
        /// </summary>
        public int spaceOnSIM;
    }

    /// <summary>
    /// Struct holding the number of unread message and the first unread message index
    /// </summary>
    public struct SMSUnreadMsg
    {
        /// <summary>
        /// Nbr of new SMS.
        /// </summary>
        public int nbrOfNewSMS;
        /// <summary>
        /// The message storage index of the first unread message.
        /// </summary>
        public int messageIndex;
    }

    /// <summary>
    /// Enum holding the time a SMS is valid
    /// </summary>
    public enum SMSValidityPeriod
    {
        /// <summary>
        /// Valid for 1 hour
        /// </summary>
        OneHour = 3600,
        /// <summary>
        /// Valid for 12 hours
        /// </summary>
        TwelveHour = 43200,
        /// <summary>
        /// Valid for 24 hours
        /// </summary>
        OneDay = 86400,
        /// <summary>
        /// Valid for 1 week
        /// </summary>
        OneWeek = 604800,
        /// <summary>
        /// Network maximum time
        /// </summary>
        NetworkMaximum = 38102400
    }

    /// <summary>
    /// Service Type is the service used by the network, where the connection could be an advanced type, but the active data rate could still be lower
    /// An example is an HSDPA connection with data rate of 384kbit/s, this could also be called a busy HSDPA connection or a good UMTS connection
    /// </summary>
    public enum ServiceType
    {
        /// <summary>
        /// No service available
        /// </summary>
        None,
        /// <summary>
        /// The service is not currently known
        /// </summary>
        Unknown,
        /// <summary>
        /// The service is HSDPA (High Speed Downlink Packet Access)
        /// </summary>
        Hsdpa,
        /// <summary>
        /// The service is UMTS (Universal Mobile Telecommunications System)
        /// </summary>
        Umts,
        /// <summary>
        /// The service is GPRS (General Packet Radio Service)
        /// </summary>
        Gprs,
        /// <summary>
        /// The service is EDGE (Enhanced Data Rates for GSM Evolution)
        /// </summary>
        Edge,
        /// <summary>
        /// The service is ThreeG
        /// </summary>
        ThreeG,
        /// <summary>
        /// The service is HspaPlus
        /// </summary>
        HspaPlus,
        /// <summary>
        /// The service is LTE
        /// </summary>
        LTE
    };

    /// <summary>
    /// Enum defining the Simlock types, depending on what type the PIN unlock use is needed
    /// </summary>
    public enum SimUnlockType
    {
        /// <summary>
        /// Sim password
        /// </summary>
        Pin = 1,
        /// <summary>
        /// Sim password
        /// </summary>
        Puk = 2,
        /// <summary>
        /// Sim password
        /// </summary>
        Phone = 3,
        /// <summary>
        /// Sim password
        /// </summary>
        Network,
        /// <summary>
        /// Sim password
        /// </summary>
        NetworkSubset,
        /// <summary>
        /// Sim password
        /// </summary>
        ServiceProvider,
        /// <summary>
        /// Sim password
        /// </summary>
        Corporate,
        /// <summary>
        /// Sim password
        /// </summary>
        Extended
    };

    /// <summary>
    /// The FDN can be used to restrict calls and messages to a number set in a contact book, known as the Fixed Dialling Number directory. The FDN lock has to be disabled to allow calls to all numbers
    /// </summary>
    public enum SimlockFacilityState
    {
        /// <summary>
        /// Simlock off
        /// </summary>
        LockNotActive,
        /// <summary>
        /// Simlock on
        /// </summary>
        LockActive,
        /// <summary>
        /// Simlock states are not available
        /// </summary>
        LockNotAvailable
    };

    /// <summary>
    /// SMS Storage location
    /// </summary>
    public enum SmsStorage : uint
    {
        /// <summary>
        /// Device 
        /// </summary>
        Me = 1u << 30,
        /// <summary>
        /// SIM (Subscriber Identity module) card 
        /// </summary>
        Sim = 1u << 31,
    }

    /// <summary>
    /// Struct holding the Sms storage status for 3 memory locations
    /// </summary>
    public struct SmsStorageStatusPdu
    {
        /// <summary>
        /// Memory location 1
        /// </summary>
        public SmsStorage Mem1;
        /// <summary>
        /// Nbr of stored SMS in memry location 1.
        /// </summary>
        public int NbrOfSmsInMem1;
        /// <summary>
        /// Space left for SMS in memry location 1.
        /// </summary>
        public int SpaceOnMem1;
        /// <summary>
        /// Memory location 2
        /// </summary>
        public SmsStorage Mem2;
        /// <summary>
        /// Nbr of stored SMS in memry location 2.
        /// </summary>
        public int NbrOfSmsInMem2;
        /// <summary>
        /// Space left for SMS in memry location 2.
        /// </summary>
        public int SpaceOnMem2;
        /// <summary>
        /// Memory location 3
        /// </summary>
        public SmsStorage Mem3;
        /// <summary>
        /// Nbr of stored SMS in memry location 3.
        /// </summary>
        public int NbrOfSmsInMem3;
        /// <summary>
        /// Space left for SMS in memry location 3.
        /// </summary>
        public int SpaceOnMem3;
    }

    /// <summary>
    /// Struct defining the status of a unlock operation
    /// </summary>
    public struct UnlockResult
    {
        /// <summary>
        /// Unlock operation successful
        /// </summary>
        public int error;
        /// <summary>
        /// PIN attempts left
        /// </summary>
        public int pin;
        /// <summary>
        /// PUK attempts left
        /// </summary>
        public int puk;
    }

    /// <summary>
    /// Carries the fields of an upgrade notification, which hold the module model, the current
    /// configuration and the target configuration.
    /// </summary>
    public struct UpgradeEventInfo
    {
        public ModuleUpgradeType Type;
        public string Model;
        public string CurrentConfig;
        public string TargetConfig;
    }

    /// <summary>
    /// Upgrade details that also report the state of the upgrade, next to the same model and
    /// configuration fields that the notification carries.
    /// </summary>
    public struct UpgradeInfo
    {
        public ModuleUpgradeType Type;
        public ModuleUpgradeStateType UpgradeState;
        public string Model;
        public string CurrentConfig;
        public string TargetConfig;
    }

    /// <summary>
    /// Reports how an upgrade ended, together with the model it applied to.
    /// </summary>
    public struct UpgradeResultInfo
    {
        public ModuleUpgradeResultType Type;
        public string Model;
    }

    /// <summary>
    /// Struct holding the version number
    /// </summary>
    public struct VersionNumber
    {
        /// <summary>
        /// Major version
        /// </summary>
        public UInt64 MajorVersion;
        /// <summary>
        /// Minor version
        /// </summary>
        public UInt64 MinorVersion;
        /// <summary>
        /// Build number of the firmware package
        /// </summary>
        public UInt64 BuildNumber;
        /// <summary>
        /// Revision number of the firmware package
        /// </summary>
        public UInt64 Revision;
    }

    /// <summary>
    /// The wireless disable state. See description in 3GPP TS 23.221 section 7.6
    /// </summary>
    public enum WirelessDisableState
    {
        /// <summary>
        /// The wireless disable is not activated.
        /// </summary>
        WirelessDisableNotActivated = 0,
        /// <summary>
        /// The wireless disable is activated.
        /// </summary>
        WirelessDisableActivated = 1,
        /// <summary>
        /// The wireless disable state is unknown.
        /// </summary>
        WirelessDisableUnknown = 2
    };

    /// <summary>
    /// Handler raised when the wireless disable state changes.
    /// </summary>
    public delegate void WirelessDisableStateChangedEventhandler(object sender, WirelessDisableStateChangedEventArgs e);

    #endregion

    #region New Feature

    /// <summary>
    /// These four values match the kinds of bands in SMS_STATUS: ok, temporary error while
    /// retrying, permanent error, and temporary error with no retry.
    /// </summary>
    public enum SMSDeliveryStatus
    {
        Ok = 0x00,
        TemporaryErrorIsRetrying = 0x01,
        PermanemtError = 0x02,
        TemporaryErrorIsNotRetrying = 0x03
    }

    
    /// <summary>
    /// Handler raised when a signal strength report arrives.
    /// </summary>
    public delegate void SignalStrengthEventhandler(object sender, SignalStrengthEventArgs e);
    #endregion
}

namespace Calvalin.Mbm.Internal
{
    #region Enums

    /// <summary>
    /// Identifies the application that a certificate of unknown origin was offered for.
    /// </summary>
    internal enum CERTIFICATE_UNKNOWN_APP_ID_TYPE
    {
        /// <summary>
        /// Minus one marks an unknown app id. Zero is not used, so a value left at zero never
        /// matches a defined member.
        /// </summary>
        CERTIFICATE_UNKNOWN_APP_ID_UNKNOWN = -1,
        CERTIFICATE_UNKNOWN_APP_ID_SUPL = 1
    }

    internal enum CONNECTION_STATE
    {
        NOT_CONNECTED = 0,
        /// <summary>
        /// Connected means both IP addresses have been fetched. While only one is known the state
        /// stays at acquiring IP.
        /// </summary>
        CONNECTED = 1, // Both IP addresses are fetched
        CONNECTING = 2,
        ACQUIRING_IP = 3 // Waiting for second IP address
    }

    /// <summary>
    /// Gives the direction of a message: values below 0x10 go from the API side, values from 0x10
    /// up come from the core side. Zero marks an illegal type and must never be sent.
    /// </summary>
    internal enum CmdType
    {
        WM_CMDTYPE_ILLEGAL = 0,
        WM_CMDTYPE_API_REQUEST = 0x01,
        WM_CMDTYPE_API_RESPONSE = 0x02,
        WM_CMDTYPE_CORE_RESPONSE = 0x10,
        WM_CMDTYPE_CORE_EVENT = 0x11,
        WM_CMDTYPE_CORE_REQUEST = 0x12
    }

    /// <summary>
    /// Ids are grouped by area in blocks of hundreds, and events start at 1000. Both sides read
    /// these numbers, so existing values must not be renumbered; a new id must go into a free slot
    /// in its own block.
    /// </summary>
    internal enum CommandId
    {
        /// <summary>
        /// Zero is reserved as the illegal id, so a message whose fields were never set cannot pass
        /// as a real command.
        /// </summary>
        WM_CMD_ILLEGAL = 0,

        // System = Module related requests and responses
        WM_CMD_GET_IMEI = 1,
        WM_CMD_GET_IMSI = 2,
        WM_CMD_GET_ICCID = 3,
        WM_CMD_GET_MSISDN = 4,
        WM_CMD_GET_DEVICETYPE = 5,
        WM_CMD_GET_FIRMWARE_VERSION = 6,
        WM_CMD_GET_HARDWARE_VERSION = 7,
        WM_CMD_GET_DRIVER_VERSION = 8,
        WM_CMD_GET_CELLID = 9,
        WM_CMD_GET_OPERATOR_DISPLAYSTRING = 10,
        WM_CMD_GET_MNC_LENGTH = 11,
        WM_CMD_GET_SYSTEM_INDICATORS = 12,
        WM_CMD_GET_PLMNSEL_MODE = 13,
        WM_CMD_GET_RADIO_STATE = 14,
        WM_CMD_SET_RADIO_STATE = 15,
        WM_CMD_SET_PLMNSEL_MODE = 16,
        WM_CMD_GET_W_DISABLE_STATE = 17,
        WM_CMD_GET_IS_MANUAL_SELECTION_MODE_ALLOWED = 18,
        WM_CMD_CUSTOM_AT_COMMAND = 19,
        WM_CMD_GET_CHANNEL_INFO = 20,
        WM_CMD_RESET = 21,
        WM_CMD_GET_CUSTOMIZATION_VERSION = 22,
        WM_CMD_GET_OPERATOR_DISPLAYSTRING_W = 23,
        WM_CMD_GET_FIRMWARE_PRODUCT = 24,
        WM_CMD_GET_NETWORK_CUSTOMIZATION_VERSION = 25,
        WM_CMD_GET_CURRENT_NETWORK_SETTING = 26,
        WM_CMD_GET_DEVICE_MANUFACTURER = 27,
        WM_CMD_GET_LAC = 28,
        WM_CMD_SET_RSSI_REPORTING = 29,
        WM_CMD_GET_RSSI_REPORTING = 30,

        // Connect = Requests and responses for connection handling
        WM_CMD_GET_NETWORK_STATUS = 100,
        WM_CMD_CONNECT_NDIS = 101,
        WM_CMD_CONNECT_RAS = 102,
        WM_CMD_DISCONNECT = 103,
        WM_CMD_GET_CONNECTION_STATE = 104,
        WM_CMD_GET_NETWORK_STATS = 105,
        WM_CMD_GET_IP_ADDRESS = 106,
        WM_CMD_GET_ACC_NETWORK_STATS = 107,
        WM_CMD_RESET_ACC_NETWORK_STATS = 108,
        WM_CMD_GET_DNS_ADDRESS = 109,
        WM_CMD_SET_DNS_ADDRESS = 110,
        WM_CMD_GET_NETWORK_SUPPORT = 111,
        WM_CMD_GET_DISCONNECT_CAUSE = 112,
        WM_CMD_GET_REGISTRATION_STATE = 113,
        WM_CMD_GET_CURRENT_CELL_INFO = 114,

        // Simlock =Sim lock handling between API and Core
        WM_CMD_GET_SIMLOCK_STATE = 200,
        WM_CMD_UNLOCK_SIM = 201,
        WM_CMD_CHANGE_SIM_PASSWORD = 202,
        WM_CMD_QUERY_SIMLOCK_FACILITY = 203,
        WM_CMD_ENABLE_SIMLOCK_FACILITY = 204,
        WM_CMD_DISABLE_SIMLOCK_FACILITY = 205,
        WM_CMD_GET_PIN_INFORMATION = 206,
        WM_CMD_GET_PIN_INFORMATION_EX = 207,
        // Gps = Requests and responses for Gps functionality
        WM_CMD_GET_GPS_COMPORT = 300,
        WM_CMD_GET_GPS_STATE = 301,
        WM_CMD_GPS_CONTROL = 302,
        WM_CMD_SET_GPS_SUPL_CONFIG = 303,
        WM_CMD_GET_GPS_SUPL_CONFIG = 304,
        WM_CMD_GET_GPS_SUPPORT = 305,
        WM_CMD_GPS_SUPL_NOTIF_RESP = 306,
        WM_CMD_GPS_GET_POSITION = 307,
        WM_CMD_SET_GPS_AUTOSENSING = 308,
        WM_CMD_GET_GPS_AUTOSENSING = 309,
        WM_CMD_GPS_ENABLE_ASSISTANCE_DATA_EVENT = 310,
        WM_CMD_GPS_DISABLE_ASSISTANCE_DATA_EVENT = 311,
        WM_CMD_GPS_GET_ASSISTANCE_DATA_EVENT_STATE = 312,
        WM_CMD_GPS_ALLOW_ASSISTANCE_DATA_DOWNLOAD = 313,

        // Phonebook = Requests for phone reated behavior, such as contacts
        WM_CMD_PB_GET_STOREINFO = 320,
        WM_CMD_PB_READ_ALL = 321,
        WM_CMD_PB_WRITE_ENTRY = 322,
        WM_CMD_PB_DELETE_ENTRY = 323,

        // Sms = Requests for sms/cbs related behavior
        WM_CMD_SMS_READ_ALL_MSG = 400,
        WM_CMD_SMS_READ_ALL_PDU = 401,
        WM_CMD_SMS_READ_MSG = 402,
        WM_CMD_SMS_READ_PDU = 403,
        WM_CMD_SMS_DELETE_MSG = 404,
        WM_CMD_SMS_DELETE_PDU = 405,
        WM_CMD_SMS_SAVE_MSG = 406,
        WM_CMD_SMS_SAVE_PDU = 407,
        WM_CMD_SMS_SEND_MSG = 408,
        WM_CMD_SMS_SEND_PDU = 409,
        WM_CMD_SMS_SEND_STORED_MSG = 410,
        WM_CMD_SMS_SEND_STORED_PDU = 411,
        WM_CMD_SMS_GET_CONFIG = 412,
        WM_CMD_SMS_SET_CONFIG = 413,
        WM_CMD_SMS_PREFERRED_STORAGE = 414,
        WM_CMD_SMS_ENABLE = 415,
        WM_CMD_GET_SMS_STORAGE_STATUS_MSG = 416,
        WM_CMD_GET_SMS_STORAGE_STATUS_PDU = 417,
        WM_CMD_SET_DEFAULT_SMS_SETTINGS_MSG = 418,
        WM_CMD_GET_SERVICE_CENTER_NUMBER = 419,
        WM_CMD_SET_SMS_SERVICE = 420,
        WM_CMD_GET_SMS_SERVICE = 421,
        WM_CMD_SMS_UNREAD_PDUS = 422,
        WM_CMD_SMS_FILTER_ADD = 423,
        WM_CMD_SMS_FILTER_DELETE = 424,
        WM_CMD_SMS_FILTER_DELETE_ALL = 425,
        WM_CMD_SMS_FILTER_LIST_ALL = 426,

        // MsgRelay = Requests for MsgRelay functionality
        WM_CMD_MSG_RELAY_SHOW_AVAILABLE_MSGS = 450,
        WM_CMD_MSG_RELAY_READ_MSG = 451,
        WM_CMD_MSG_RELAY_SEND_MSG = 452,
        WM_CMD_MSG_RELAY_SEND_TEST_MSG = 453,
        WM_CMD_MSG_RELAY_DELETE_MSG = 454,

        // Profile = Requests for auto-match profile handling
        WM_CMD_PROFILE_GET_CURRENT = 500,
        WM_CMD_PROFILE_GET_LIST = 501,
        WM_CMD_PROFILE_UPDATE = 502,
        WM_CMD_PROFILE_DELETE = 503,
        WM_CMD_PROFILE_SET_CURRENT = 504,
        WM_CMD_PROFILE_GET_EXTENDED_LIST = 505,
        WM_CMD_PROFILE_IMPORT_LIST = 506,

        // Misc = Various requests
        WM_CMD_REQUEST_STATUS_REPORT = 600,
        WM_CMD_REQUEST_PLMN_LIST = 601,
        WM_CMD_REQUEST_DEBUG_STATUS_DUMP = 602,

        // Config = Handling of various persistent configurations
        WM_CMD_CONFIG_GET_AUTORADIO = 700,
        WM_CMD_CONFIG_SET_AUTORADIO = 701,
        WM_CMD_CONFIG_GET_AUTOCONNECT = 702,
        WM_CMD_CONFIG_SET_AUTOCONNECT = 703,
        WM_CMD_CONFIG_GET_SLEEP_CFUN = 704,
        WM_CMD_CONFIG_SET_SLEEP_CFUN = 705,
        WM_GET_DIAGNOSIS = 706,
        WM_CMD_CONFIG_GET_ALLOW_AUTOCONNECT_AFTER_SLEEP = 707,
        WM_CMD_CONFIG_SET_ALLOW_AUTOCONNECT_AFTER_SLEEP = 708,
        WM_CMD_CONFIG_GET_KEEP_RADIOSTATE_DURING_SLEEP = 709,
        WM_CMD_CONFIG_SET_KEEP_RADIOSTATE_DURING_SLEEP = 710,
        WM_CMD_CONFIG_GET_KEEP_RADIOSTATE_DURING_SHUTDOWN = 711,
        WM_CMD_CONFIG_SET_KEEP_RADIOSTATE_DURING_SHUTDOWN = 712,

        // Provisioning = Requests and responses for Certificate Upgrade
        WM_CMD_CERTIFICATE_UNKNOWN_RESP = 750,
        WM_CMD_INSTALL_CERTIFICATE = 751,
        WM_CMD_PROVISIONING_DOCUMENT_RESP = 760,
        WM_CMD_GET_FREQUENCY_BANDS = 770,
        WM_CMD_SET_FREQUENCY_BANDS = 771,

        // Transparent Channel = Requests to open/close/send messages to a channel
        WM_CMD_TRANSFER_BUFFER = 790,
        WM_CMD_CLEAR_BUFFER = 791,
        WM_CMD_TRANSPARENT_CHANNEL_OPEN = 800,
        WM_CMD_TRANSPARENT_CHANNEL_CLOSE = 801,
        WM_CMD_TRANSPARENT_CHANNEL_SEND = 802,
        WM_CMD_TRANSPARENT_CHANNEL_SEND_BUFFER = 803,

        // Upgrade = Requests and responses for Upgrade
        WM_CMD_UPGRADE_GET_INFO = 900,
        WM_CMD_UPGRADE_RESP = 901,
        WM_CMD_UPGRADE_ACTIVATION_RESP = 902,
        WM_CMD_NDFU_ACTIVATION_RESP = 903,

        // Wake = Handling of various wake configurations
        WM_CMD_GET_WAKE_CONFIG = 920,
        WM_CMD_SET_WAKE_CONFIG = 921,

        // Events
        WM_EVENT_MODULE_STATE = 1000,
        WM_EVENT_RADIO_STATE = 1001,
        WM_EVENT_SIMLOCK_STATE = 1002,
        WM_EVENT_NET_REGISTRATION = 1003,
        WM_EVENT_CONNECTION = 1004,
        WM_EVENT_GPS_STATUS = 1005,
        WM_EVENT_SMS_RECIVED_MSG = 1006,
        WM_EVENT_SMS_MEMORY_FULL = 1007,
        WM_EVENT_PROFILE_STATUS = 1008,
        WM_EVENT_RSSI = 1009,
        WM_EVENT_SMS_RECIVED_DELIVERY_REPORT = 1010,
        WM_EVENT_SMS_RECIVED_CLASS_ZERO = 1011,
        WM_EVENT_SMS_RECIVED_PDU = 1012,
        WM_EVENT_W_DISABLE = 1013,
        WM_EVENT_INITIALIZATION_DONE = 1014,
        WM_EVENT_MSG_RELAY_NEW_MSG_RECEIVED = 1015,
        WM_EVENT_GPS_SUPL_NOTIF = 1016,
        WM_EVENT_ALLOW_MANUAL_SELECTION_MODE = 1017,
        WM_EVENT_SAT_REFRESH = 1018,
        WM_EVENT_CERTIFICATE_UNKNOWN = 1019,
        WM_EVENT_CUSTOM_UNSOLICITED_AT_RESPONSE = 1020,
        WM_EVENT_CHANNEL_UPDATE = 1021,
        WM_EVENT_PROVISIONING_DOCUMENT_RECEIVED = 1022,
        WM_EVENT_SUPL_SETTINGS_UPDATE = 1023,
        WM_EVENT_SIM_HOTSWAP_STATE = 1024,
        WM_EVENT_UPGRADE_NOTIF = 1025,
        WM_EVENT_UPGRADE_STATUS = 1026,
        WM_EVENT_UPGRADE_RESULT = 1027,
        WM_EVENT_NDFU_ACTIVATION = 1028,
        WM_EVENT_PS_REGISTRATION_STATE = 1029,
        WM_EVENT_CS_REGISTRATION_STATE = 1030,
        WM_EVENT_CURRENT_CELL_INFO = 1031,
        WM_EVENT_GPS_ASSISTANCE_DATA_EVENT = 1032
    }

    internal enum ERROR_MASKS
    {
        /// <summary>
        /// Error codes combine a flag in the top four bits with a 12-bit code, so 0xF003 is a CME
        /// error with code 3 and 0xE003 a CMS error with code 3.
        /// </summary>
        CME_ERROR_FLAG = 0xF000,
        /// <summary>
        /// The CMS flag differs from the CME flag only in bit 12, so testing just one bit cannot
        /// tell the two apart; compare the whole top nibble (value AND 0xF000).
        /// </summary>
        CMS_ERROR_FLAG = 0xE000,
        /// <summary>
        /// Masking with 0x0FFF removes the flag and keeps codes 0 to 4095; a code above 4095 would
        /// spill into the flag bits and be read as the wrong error type.
        /// </summary>
        ERROR_CODE_MASK = 0x0FFF
    }

    internal enum GPS_AGPS_STATUS_TYPE
    {
        /// <summary>
        /// Minus one marks an unknown status. The members run from 0 to 10, then jump to 0x64,
        /// which is 100, so this enum is not a continuous range.
        /// </summary>
        GPS_AGPS_STATUS_UNKNOWN = -1,
        GPS_AGPS_STATUS_OK = 0,
        GPS_AGPS_STATUS_SUPL_INTERNAL_FAILURE = 1,
        GPS_AGPS_STATUS_SUPL_CONNECTION_FAILURE = 2,
        GPS_AGPS_STATUS_SUPL_COMMUNICATION_FAILURE = 3,
        GPS_AGPS_STATUS_SUPL_TLS_FAILURE = 4,
        GPS_AGPS_STATUS_SUPL_CERT_FAILURE = 5,
        GPS_AGPS_STATUS_SUPL_PROTOCOL_FAILURE = 6,
        GPS_AGPS_STATUS_SUPL_POSITION_FAILURE = 7,
        GPS_AGPS_STATUS_LTO_INTERNAL_FAILURE = 8,
        GPS_AGPS_STATUS_LTO_INTERNET_FAILURE = 9,
        GPS_AGPS_STATUS_LTO_MODULE_FAILURE = 10,
        GPS_AGPS_STATUS_PGPS_MODULE_FAILURE = 0x64
    }

    internal enum GPS_EVENT_MODE_TYPE
    {
        /// <summary>
        /// The enable member has no value written, so it takes 1, one more than disabled.
        /// </summary>
        GPS_EVENT_MODE_UNSOLICITED_DISABLED = 0, /**< Unsolicited event reporting is disabled. No call back events will be sent.  */
        GPS_EVENT_MODE_UNSOLICITED_ENABLE  /**< Unsolicited event reporting is enabled. Call back events will occur.  */
    }

    /// <summary>
    /// Minus one marks an unknown mode, and zero means GPS is off.
    /// </summary>
    internal enum GPS_MODE_TYPE
    {
        GPS_MODE_UNKNOWN = -1,
        GPS_MODE_DISABLED = 0,
        GPS_MODE_ENABLE_STANDALONE = 1,
        GPS_MODE_ENABLE_LTO = 2,
        GPS_MODE_SUPL = 3,
        GPS_MODE_ENABLE_PGPS = 4
    }

    internal enum GPS_STATUS_TYPE
    {
        GPS_STATUS_UNKONWN = -1,
        GPS_STATUS_OFF = 0,
        GPS_STATUS_SEARCHING = 1,
        GPS_STATUS_LOCKED_TRACKING = 2
    }

    internal enum GPS_SUPL_NI_MESSAGE_TYPE
    {
        GPS_SUPL_NI_MESSAGE_UNKNOWN = -1,
        GPS_SUPL_NI_MESSAGE_VERIFICATION_ALLOWED_ON_NO_ANSWER = 0,
        GPS_SUPL_NI_MESSAGE_VERIFICATION_DENIED_ON_NO_ANSWER = 1,
        GPS_SUPL_NI_MESSAGE_NOTIFICATION_ALLOWED = 2,
        GPS_SUPL_NI_MESSAGE_NOTIFICATION_DENIED = 3
    }

    internal enum GPS_SUPL_NI_TEXT_TYPE
    {
        GPS_SUPL_NI_TEXT_TYPE_UNKNOWN = -1,
        GPS_SUPL_NI_TEXT_TYPE_LOGICAL_NAME = 0,
        GPS_SUPL_NI_TEXT_TYPE_MSISDN = 1,
        GPS_SUPL_NI_TEXT_TYPE_EMAIL_ADDRESS = 2,
        GPS_SUPL_NI_TEXT_TYPE_URL = 3,
        GPS_SUPL_NI_TEXT_TYPE_SIP_URL = 4,
        GPS_SUPL_NI_TEXT_TYPE_IMS_PUBLIC_ID = 5,
        GPS_SUPL_NI_TEXT_TYPE_MIN = 6,
        GPS_SUPL_NI_TEXT_TYPE_MDN = 7
    }

    internal enum GPS_T_STATUS_TYPE
    {
        GPS_T_STATUS_TEMP_UNKNOWN = -1,
        GPS_T_STATUS_TEMP_NORMAL = 0,
        GPS_T_STATUS_SEARCHING_TIME_LIMITED = 1,
        GPS_T_STATUS_MODULE_OVER_TEMP_DISABLED = 2
    }

    /// <summary>
    /// Picks which address family an IP address request or answer refers to.
    /// </summary>
    internal enum IP_TYPE
    {
        IP_TYPE_IPV4 = 0,
        IP_TYPE_IPV6 = 1
    }

    /// <summary>
    /// These values line up one to one with SimUnlockType, from 1 for the PIN through 8 for the
    /// extended lock, so a cast between the two keeps the meaning.
    /// </summary>
    internal enum LOCK_TYPE
    {
        LOCK_PIN = 0x01,
        LOCK_PUK = 0x02,
        LOCK_PH = 0x03,
        LOCK_PH_NET = 0x04,
        LOCK_PH_NETSUB = 0x05,
        LOCK_SP = 0x06,
        LOCK_CORP = 0x07,
        LOCK_ESL = 0x08
    }

    /// <summary>
    /// Says whether a pending activation needs confirmation or is only being notified.
    /// </summary>
    internal enum MODULE_NDFU_ACTIVATION_TYPE
    {
        NDFU_ACTIVATION_CONFIRMED = 0,
        NDFU_ACTIVATION_NOTIFIED = 1
    }

    internal enum MODULE_STATE
    {
        MODULE_UNAVAILABLE = 0,
        MODULE_ALIVE = 1
    }

    internal enum MODULE_UPDATE_STATE_TYPE
    {
        STATE_UPDATED = 0,
        STATE_UPDATE_PRESENTATION = 1,
        STATE_UPDATE_PROGRESS = 2,
        STATE_UPDATE_COMPLETION = 3,
        STATE_UNKNOWN = 4
    }

    /// <summary>
    /// Tells whether the upgrade was activated, confirmed or only notified.
    /// </summary>
    internal enum MODULE_UPGRADE_RESULT_TYPE
    {
        RESULT_ACTIVATED = 0,
        RESULT_CONFIRMED = 1,
        RESULT_NOTIFIED = 2
    }

    /// <summary>
    /// Zero means unknown. Values 4 to 6 say that no upgrade will follow: the package is invalid,
    /// there is no package, or no upgrade is needed.
    /// </summary>
    internal enum MODULE_UPGRADE_TYPE
    {
        UNKNOWN = 0,
        CONFIRMED = 1,
        NOTIFIED = 2,
        SILENT = 3,
        INVALID_PACKAGE = 4,
        NO_PACKAGE = 5,
        NO_UPGRADE_NEEDED = 6
    }

    /// <summary>
    /// Zero selects the network automatically and one selects it by hand.
    /// </summary>
    internal enum PLMNSEL_MODE
    {
        PLMNSEL_AUTO = 0,
        PLMNSEL_MANUAL = 1
    }

    internal enum PROFILE_STATUS
    {
        NO_PROFILE_SET = 0,
        NO_AUTO_PROFILE_MATCH_FOUND = 1,
        AUTO_PROFILE_SET = 2,
        MANUAL_PROFILE_SET = 3,
        MULTIPLE_AUTO_PROFILE_MATCHES_FOUND = 4,
        MANUAL_PROFILE_SET_PROVISIONING = 5
    }

    /// <summary>
    /// The values skip 2 and 3. An incoming value is not guaranteed to match a member, so check it
    /// before treating it as a state.
    /// </summary>
    internal enum RADIO_STATE
    {
        RADIO_SHUTDOWN = 0,
        RADIO_FULL_FUNCTIONALITY = 1,
        RADIO_INACTIVE = 4,
        RADIO_2G_ONLY = 5,
        RADIO_3G_ONLY = 6,
        RADIO_UNKNOWN = 7
    }

    /// <summary>
    /// The values are not in order of how well the device is connected: roaming is 5, after unknown
    /// at 4.
    /// </summary>
    internal enum REG_STATE
    {
        REG_NOT_REGISTERED = 0,
        REG_REGISTERED_HOME = 1,
        REG_SEARCHING = 2,
        REG_DENIED = 3,
        REG_UNKNOWN = 4,
        REG_ROAMING = 5
    }

    internal enum SERVICE_SUPPORT_TYPE
    {
        /// <summary>
        /// These values are single bits, so a support mask can hold several at once, for example
        /// 0x31 for GPRS, UMTS and HSDPA together; test them with AND and not with equality.
        /// </summary>
        SERVICE_SUPPORT_NONE = 0x00,
        SERVICE_SUPPORT_GPRS = 0x01,
        SERVICE_SUPPORT_EGPRS = 0x02,
        SERVICE_SUPPORT_UMTS = 0x10,
        SERVICE_SUPPORT_HSDPA = 0x20,
        SERVICE_SUPPORT_HSPA_EVO = 0x40
    }

    internal enum SERVICE_TYPE
    {
        /// <summary>
        /// The high nibble groups the service into a family (0x1 for the first packet family, 0x2
        /// for the second) and the low nibble picks the variant, so SERVICE_HSDPA is family 2,
        /// variant 2.
        /// </summary>
        SERVICE_UNKNOWN = 0x000,

        // Packetswitched, connection types
        SERVICE_GPRS = 0x11,
        SERVICE_EGPRS = 0x12,
        SERVICE_UMTS = 0x21,
        SERVICE_HSDPA = 0x22,
        SERVICE_HSPA_EVO = 0x23,
        SERVICE_LTE = 0x24
    }

    /// <summary>
    /// Same order and values as SimlockFacilityState (0, 1, 2), so a direct cast between the two
    /// enums maps each state to its match.
    /// </summary>
    internal enum SIMLOCK_FACILITY_STATE
    {
        LOCK_FACILITY_NOT_ACTIVE = 0x00,
        LOCK_FACILITY_ACTIVE = 0x01,
        LOCK_FACILITY_NOT_AVAILABLE = 0x02
    }

    /// <summary>
    /// Values start at 1, so a zero value matches no member; a field left at default should not be
    /// read as a SIM state.
    /// </summary>
    internal enum SIMLOCK_STATE
    {
        SIM_NOT_INSERTED = 1,
        SIM_BUSY = 2,
        SIM_FAILURE = 3,
        SIM_WRONG = 4,
        SIM_READY = 5,
        SIM_PIN_LOCKED = 6,
        SIM_PUK_LOCKED = 7,
        SIM_PIN2_LOCKED = 8,
        SIM_PUK2_LOCKED = 9,
        PH_SIM_PIN_LOCKED = 10,
        PH_NET_PIN_LOCKED = 11,
        PH_NETSUB_PIN_LOCKED = 12,
        PH_SP_PIN_LOCKED = 13,
        PH_CORP_PIN_LOCKED = 14,
        PH_ESL_PIN_LOCKED = 15,
        SIM_BLOCKED = 16,
        SIM_UNKNOWN_STATE = 17,
        SIM_NEW_SIM_INSERTED = 18
    }

    /// <summary>
    /// Reports whether the SIM was taken out or a new one was put in while the device was running.
    /// </summary>
    internal enum SIM_HOTSWAP_STATE
    {
        SIM_HOTSWAP_REMOVED = 0,
        SIM_HOTSWAP_NEW_INSERTED = 1
    }

    /// <summary>
    /// Values come in bands: 0x00 to 0x02 for completed delivery, 0x20 to 0x25 for a temporary
    /// error while still retrying, 0x40 to 0x49 for a permanent error, and 0x50 to 0x55 for a
    /// temporary error with no further retry.
    /// </summary>
    internal enum SMS_STATUS
    {
        SMS_RECIVED_BT_SME = 0x00,
        SMS_FORWARDED_NO_CONFIRMED_DELIVERY = 0x01,
        SMS_REPLACED_BY_SC = 0x02,
        SMS_TEMP_ERROR_RETRY_CONGESTION = 0x20,
        SMS_TEMP_ERROR_RETRY_SME_BUSY = 0x21,
        SMS_TEMP_ERROR_RETRY_NO_RESPONSE_FROM_SME = 0x22,
        SMS_TEMP_ERROR_RETRY_SERVICE_REJECTED = 0x23,
        SMS_TEMP_ERROR_RETRY_SERVICE_NOT_AVAILABLE = 0x24,
        SMS_TEMP_ERROR_RETRY_IN_SME = 0x25,
        SMS_ERROR_REMOTE_PROCEDURE_ERROR = 0x40,
        SMS_ERROR_INCOMPATIBLE_DESTINATION = 0x41,
        SMS_ERROR_CONNECTION_REJECTED_BY_SME = 0x42,
        SMS_ERROR_NOT_OBTAINABLE = 0x43,
        SMS_ERROR_QUALITY_OF_SERVICE_NOT_AVAILABLE = 0x44,
        SMS_ERROR_NO_INTERWORKING_AVAILABLE = 0x45,
        SMS_ERROR_SM_VALIDITY_PERIOD_EXPIRED = 0x46,
        SMS_ERROR_SM_DELETED_BY_ORIGINATING_SME = 0x47,
        SMS_ERROR_SM_DELETED_BY_SC_ADMINISTRATION = 0x48,
        SMS_ERROR_SM_DOES_NOT_EXIST = 0x49,
        SMS_TEMP_ERROR_CONGESTION = 0x50,
        SMS_TEMP_ERROR_SME_BUSY = 0x51,
        SMS_TEMP_ERROR_NO_RESPONSE_FROM_SME = 0x52,
        SMS_TEMP_ERROR_SERVICE_REJECTED = 0x53,
        SMS_TEMP_ERROR_SERVICE_NOT_AVAILABLE = 0x54,
        SMS_TEMP_ERROR_IN_SME = 0x55
    }
    #endregion

}
