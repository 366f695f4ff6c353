/*
 * Numeric identifiers for commands and events, grouped by feature into numbered blocks: general at
 * 0–28, connection 100–110, SIM lock 200–206, GPS 300–309, phonebook 320–323, messaging 400–421,
 * message relay 450–454, profile 500–504, misc 600–601, config 700–708, provisioning 750–760,
 * frequency band 770–771, and events from 1000 to 1023. Every value is written out explicitly, so
 * a member is identified by its number and not by its place in the list.
 */
namespace Calvalin.MBM
{
    internal enum CommandId
    {
        // ***** CID 1 -  1000 General *****
        WM_CMD_ILLEGAL = 0,
        /// <summary>
        /// Numbering starts at 1 because 0 is the illegal marker, which is also what a CommandId
        /// field or default(CommandId) holds before anything is assigned.
        /// </summary>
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

        /// <summary>
        /// This run continues the general block after the blank line with 25 through 28; values 29
        /// to 99 stay free before the connection block starts at 100.
        /// </summary>
        WM_CMD_GET_NETWORK_CUSTOMIZATION_VERSION = 25,
        WM_CMD_GET_CURRENT_NETWORK_SETTING = 26,
        WM_CMD_GET_DEVICE_MANUFACTURER = 27,
        WM_CMD_GET_LAC = 28,

        // ***** CID 2 -  1100 Connection *****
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

        // ***** CID 3 -  1200 Simlock *****
        WM_CMD_GET_SIMLOCK_STATE = 200,
        WM_CMD_UNLOCK_SIM = 201,
        WM_CMD_CHANGE_SIM_PASSWORD = 202,
        WM_CMD_QUERY_SIMLOCK_FACILITY = 203,
        WM_CMD_ENABLE_SIMLOCK_FACILITY = 204,
        WM_CMD_DISABLE_SIMLOCK_FACILITY = 205,
        WM_CMD_GET_PIN_INFORMATION = 206,

        // ***** CID 4 -  1300 GPS *****
        WM_CMD_GET_GPS_COMPORT = 300,
        /// <summary>
        /// GPS values stop at 309 and phonebook starts at 320, leaving 310 to 319 unused between
        /// them.
        /// </summary>
        WM_CMD_GET_GPS_STATE = 301,
        WM_CMD_GPS_CONTROL = 302,
        WM_CMD_SET_GPS_SUPL_CONFIG = 303,
        WM_CMD_GET_GPS_SUPL_CONFIG = 304,
        WM_CMD_GET_GPS_SUPPORT = 305,
        WM_CMD_GPS_SUPL_NOTIF_RESP = 306,
        WM_CMD_GPS_GET_POSITION = 307,
        WM_CMD_SET_GPS_AUTOSENSING = 308,
        WM_CMD_GET_GPS_AUTOSENSING = 309,

        // ***** CID 5 -  1400 Phonebook *****
        WM_CMD_PB_GET_STOREINFO = 320,
        WM_CMD_PB_READ_ALL = 321,
        WM_CMD_PB_WRITE_ENTRY = 322,
        WM_CMD_PB_DELETE_ENTRY = 323,

        // ***** CID 6 -  1500 Messaging *****
        WM_CMD_SMS_READ_ALL_MSG = 400,
        /// <summary>
        /// From 400 to 411 the messaging operations come in pairs, the _MSG value even and the _PDU
        /// value the next odd number, e.g. READ_ALL_MSG 400 and READ_ALL_PDU 401; the storage
        /// status pair at 416 and 417 repeats the pattern.
        /// </summary>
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

        // ***** CID 7 -  1600 Messaging Relay *****
        WM_CMD_MSG_RELAY_SHOW_AVAILABLE_MSGS = 450,
        WM_CMD_MSG_RELAY_READ_MSG = 451,
        WM_CMD_MSG_RELAY_SEND_MSG = 452,
        WM_CMD_MSG_RELAY_SEND_TEST_MSG = 453,
        WM_CMD_MSG_RELAY_DELETE_MSG = 454,

        // ***** CID 8 -  1700 Profile *****
        WM_CMD_PROFILE_GET_CURRENT = 500,
        WM_CMD_PROFILE_GET_LIST = 501,
        WM_CMD_PROFILE_UPDATE = 502,
        WM_CMD_PROFILE_DELETE = 503,
        WM_CMD_PROFILE_SET_CURRENT = 504,

        // ***** CID 9 -  1800 Misc *****
        WM_CMD_REQUEST_STATUS_REPORT = 600,
        WM_CMD_REQUEST_PLMN_LIST = 601,

        // ***** CID 10 -  1900 Config *****
        WM_CMD_CONFIG_GET_AUTORADIO = 700,
        WM_CMD_CONFIG_SET_AUTORADIO = 701,
        WM_CMD_CONFIG_GET_AUTOCONNECT = 702,
        WM_CMD_CONFIG_SET_AUTOCONNECT = 703,
        WM_CMD_CONFIG_GET_SLEEP_CFUN = 704,
        WM_CMD_CONFIG_SET_SLEEP_CFUN = 705,
        /// <summary>
        /// WM_GET_DIAGNOSIS lacks the WM_CMD_ prefix but sits at 706 inside the config block like
        /// the members around it.
        /// </summary>
        WM_GET_DIAGNOSIS = 706,
        WM_CMD_CONFIG_GET_ALLOW_AUTOCONNECT_AFTER_SLEEP = 707,
        WM_CMD_CONFIG_SET_ALLOW_AUTOCONNECT_AFTER_SLEEP = 708,

        // ***** CID 11 - 2000 Server Provisioning *****
        WM_CMD_CERTIFICATE_UNKNOWN_RESP = 750,
        WM_CMD_INSTALL_CERTIFICATE = 751,
        /// <summary>
        /// Provisioning jumps from 751 to 760, so 752 to 759 are free within this block.
        /// </summary>
        WM_CMD_PROVISIONING_DOCUMENT_RESP = 760,

        // ***** CID 12 - 2100 Frequency band *****
        WM_CMD_GET_FREQUENCY_BANDS = 770,
        WM_CMD_SET_FREQUENCY_BANDS = 771,

        // ***** EVENTS *****
        WM_EVENT_MODULE_STATE = 1000,
        /// <summary>
        /// Every member from 1000 to 1023, starting with WM_EVENT_MODULE_STATE just above, is a
        /// WM_EVENT_ value and no member below 1000 has that prefix, so comparing a value against
        /// 1000 tells events from the rest.
        /// </summary>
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
        /// <summary>
        /// WM_EVENT_SUPL_SETTINGS_UPDATE at 1023 is the last event. C# accepts two members with the
        /// same value without complaint, but a switch using both as case labels fails to compile,
        /// so a new member needs a number not used above, such as 1024.
        /// </summary>
        WM_EVENT_SUPL_SETTINGS_UPDATE = 1023,

    }
}
