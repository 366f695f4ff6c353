namespace Calvalin.MBM.Win7Client.MbnApiWrapper
{
    /// <summary>
    /// This is an enumeration of possible error codes from the API and Windows
    /// </summary>
    internal enum MbnErrors : long
    {
        S_OK = 0x00000000, // Command Succeeded
        /// <summary>
        /// Unlike the other errors this value is 1, which still counts as success under the usual
        /// HRESULT sign test.
        /// </summary>
        ERROR_NOT_FOUND = 0x00000001,
        ERROR_ALREADY_EXISTS = 0x800700B7, // Object already exists
        ERROR_DATA_AREA_TOO_SMALL = 0x8007007A, // When buffers in operations are too short.
        ERROR_DATA_NOT_YET_AVAILABLE = 0x8000000A, // When data is still being read from the modem
        E_HANDLE = 0x80070006, // This happens when there is no Mobile broadband interfaces available
        E_MBN_CONTEXT_NOT_ACTIVATED = 0x80548201,
        E_MBN_BAD_SIM = 0x80548202,
        E_MBN_DATA_CLASS_NOT_AVAILABLE = 0x80548203,
        E_MBN_INVALID_ACCESS_STRING = 0x80548204,
        E_MBN_MAX_ACTIVATED_CONTEXTS = 0x80548205,
        E_MBN_PACKET_SVC_DETACHED = 0x80548206,
        E_MBN_PROVIDER_NOT_VISIBLE = 0x80548207,
        E_MBN_RADIO_POWER_OFF = 0x80548208,
        E_MBN_SERVICE_NOT_ACTIVATED = 0x80548209, 
        E_MBN_SIM_NOT_INSERTED = 0x8054820A,
        E_MBN_VOICE_CALL_IN_PROGRESS = 0x8054820B,
        E_MBN_INVALID_CACHE = 0x8054820C,
        E_MBN_NOT_REGISTERED = 0x8054820D,
        E_MBN_PROVIDERS_NOT_FOUND = 0x8054820E,
        E_MBN_PIN_NOT_SUPPORTED = 0x8054820F,
        E_MBN_PIN_REQUIRED = 0x80548210,
        E_MBN_PIN_DISABLED = 0x80548211,
        E_MBN_FAILURE = 0x80548212,
        E_MBN_INVALID_PROFILE = 0x80548218,
        E_MBN_DEFAULT_PROFILE_EXIST = 0x80548219,
        E_MBN_SMS_ENCODING_NOT_SUPPORTED = 0x80548220,
        E_MBN_SMS_FILTER_NOT_SUPPORTED = 0x80548221,
        E_MBN_SMS_INVALID_MEMORY_INDEX = 0x80548222,
        E_MBN_SMS_LANG_NOT_SUPPORTED = 0x80548223,
        E_MBN_SMS_MEMORY_FAILURE = 0x80548224,
        E_MBN_SMS_NETWORK_TIMEOUT = 0x80548225,
        E_MBN_SMS_UNKNOWN_SMSC_ADDRESS = 0x80548226,
        E_MBN_SMS_FORMAT_NOT_SUPPORTED = 0x80548227,
        E_MBN_SMS_OPERATION_NOT_ALLOWED = 0x80548228,
        E_MBN_SMS_MEMORY_FULL = 0x80548229,
        E_FAIL = 0x80004005, //Generic failure
        /// <summary>
        /// These client-defined codes sit just below 0x80000000, so they are positive and cannot
        /// collide with the API failure codes.
        /// </summary>
        INTERNAL_AT_ERROR = 0x7FFFFFFB, // Modem AT internal error
        INTERFACE_EXCEPTION = 0x7FFFFFFC, // Unexpected interface exception
        INCORRECT_PASSWORD = 0x7FFFFFFD, // Request might have failed due to incorrect password
        TIMEOUT_INTERFACE = 0x7FFFFFFE, // Request might have failed due to interface Timeout
        NO_INTERFACE = 0x7FFFFFFF // No interface availible for request
    }
}
