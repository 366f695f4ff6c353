/*
 * Gathers status codes as long values. They include failure codes with the high bit set, MBN codes
 * in the 0x805482xx range, and internal codes just under 0x7FFFFFFF. A second group of names
 * reuses many of these values, so one number can carry two names.
 */
namespace Calvalin.Mbm.MbnComApi
{
    /// <summary>
    /// A long base is needed because values such as 0x80004005 exceed int's maximum of 0x7FFFFFFF.
    /// Stored as long, they stay positive instead of wrapping to negative.
    /// </summary>
    internal enum MbnErrors : long
    {
        S_OK = 0x00000000,

        ERROR_NOT_FOUND = 0x00000001,
        ERROR_ALREADY_EXISTS = 0x800700B7,
        ERROR_DATA_AREA_TOO_SMALL = 0x8007007A,
        ERROR_DATA_NOT_YET_AVAILABLE = 0x8000000A,

        E_HANDLE = 0x80070006,           // Invalid handle

        // MBN specific error codes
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
        /// <summary>
        /// The MBN run leaves out 0x80548213 to 0x80548217 and 0x8054821A to 0x8054821F, so no
        /// member carries those codes.
        /// </summary>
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

        E_FAIL = 0x80004005,

        /// <summary>
        /// The internal codes stay at or below 0x7FFFFFFF, so they cannot share a value with the
        /// high-bit codes above.
        /// </summary>
        INTERNAL_AT_ERROR = 0x7FFFFFFB,
        INTERFACE_EXCEPTION = 0x7FFFFFFC,
        INCORRECT_PASSWORD = 0x7FFFFFFD,
        TIMEOUT_INTERFACE = 0x7FFFFFFE,
        NO_INTERFACE = 0x7FFFFFFF,

        /// <summary>
        /// The names ConvertError maps. Where an MBN code above means the same, the name takes its
        /// value; the others take values of their own below the internal codes.
        /// </summary>
        SUCCESS = S_OK,
        FAILED = E_FAIL,
        OPERATION_TIMEOUT = TIMEOUT_INTERFACE,
        ERROR_FDN_RESTRICTION = INCORRECT_PASSWORD,
        ERROR_INSUFFICIENT_RESOURCES = E_MBN_MAX_ACTIVATED_CONTEXTS,
        SIM_NOT_ACCESSIBLE = E_MBN_BAD_SIM,
        /// <summary>
        /// SIM_PUK_REQUIRED and ERROR_CDMA_NOT_UP have no matching code above. They take 0x7FFFFFF0
        /// and 0x7FFFFFF1, just below INTERNAL_AT_ERROR at 0x7FFFFFFB.
        /// </summary>
        SIM_PUK_REQUIRED = 0x7FFFFFF0,
        SIM_NOT_INSERTED = E_MBN_SIM_NOT_INSERTED,
        SIM_PIN_REQUIRED = E_MBN_PIN_REQUIRED,
        ERROR_INVALID_CONTEXT_INFORMATION = E_MBN_INVALID_ACCESS_STRING,
        ERROR_PACKET_SVC_DETACHED = E_MBN_PACKET_SVC_DETACHED,
        ERROR_CDMA_NOT_UP = 0x7FFFFFF1,
        ERROR_CARRIER_NOT_PROVISIONED = E_MBN_SERVICE_NOT_ACTIVATED,
        ERROR_SIM_RADIO_POWER_OFF = E_MBN_RADIO_POWER_OFF,
        ERROR_GENERIC_FAILURE = INTERNAL_AT_ERROR,
    }
}
