/*
 * Error codes a core call can report, split into numeric ranges that never overlap: 0 for no
 * error, general core errors from 0x0A to 0x21, session management errors from 1000 to 1035, CMS
 * errors as 0xE000 plus the CMS number, and CME errors as 0xF000 plus the CME number. Because the
 * ranges are disjoint, the family of a code follows from its value alone, e.g. 57352 lies between
 * 0xE000 and 0xF000 and so is CMS 8. The two base offsets come from WMErrorConsts, and session
 * codes take their values from position rather than from the number in their names.
 */
using System;
using System.Linq;

namespace Calvalin.MBM
{
    internal enum WMCoreErrors
    {
        /// <summary>
        /// Zero is also the value of any unset WMCoreErrors field or default(WMCoreErrors), so an
        /// unset result reads as no error.
        /// </summary>
        WM_NO_ERRORS = 0,                // Default no errors

        //Core errors
        WM_INTERNAL_ERROR = 0x0A,      // An internal error has occured in API execution.
        /// <summary>
        /// Core errors step by one from 0x0A (10) to 0x21 (33); values 1 through 9 match no member,
        /// and casting any of them gives an unnamed WMCoreErrors value.
        /// </summary>
        WM_INVALID_PARAMETER = 0x0B,   // Invalid parameter
        WM_NOT_IMPLEMENTED = 0x0C,       // Command not implemented
        WM_TYPE_CONVERSION_ERROR = 0x0D, // Char string type could not be converted into a value type byte
        WM_AT_ERROR = 0x0E,             // AT command for opeartion returned with error
        WM_DEVICE_NOT_OPEN = 0x0F,       // Device driver is not opened.
        WM_DEVICE_ALREADY_OPEN = 0x10,   // Device driver is already open.
        WM_IMPLICITY_DETATCHED = 0x11,   // Device was implicitily detatched.
        WM_UNKNOWN_DETATCH_CAUSE = 0x12, // Device was implicitily detatched, cause is not known
        WM_FAILED_TO_CONNECT = 0x13,     // Failed to connect.
        WM_FAILED_TO_CONNECT_DUE_TO_169_254 = 0x14, // Failed to connect because an IP address in the 169.254.x.x range was detected.
        //// This indicates that the design in which the host driver,  
        //// MBM miniport, OS or applications utilizes a 169.254.x.x  
        //// generated IP address was not successful. 
        WM_TIMEOUT = 0x15,               // Command timed out.
        WM_NO_VALID_DATA = 0x16,         // No valid data in requested parameter 
        WM_MODULE_NOT_AVAILABLE = 0x17,  // Module is not available
        WM_NOT_ABLE_TO_SEND_PACKET = 0x18, // Could not send packet to driver. It may be from the fact that max number of pending Core request has been reached.
        WM_NOT_ENOUGH_SPACE_FOR_RESPONSE_DATA = 0x19, // Not enough space for response data to user space.
        WM_NO_PROFILE_SET = 0x1A,        // No profile is set for connecting.
        WM_NO_SUCH_CUSTOM_PROFILE = 0x1B,// No such custom profile.
        WM_NOT_CONNECTED = 0x1C,         // Not conencted
        WM_SMS_NOT_IN_PDU_MODE = 0x1D,   // SMS Messaging sevices are not in PDU mode. 
        WM_SMS_NOT_IN_MSG_MODE = 0x1E,   // SMS Messaging sevices are not in Message mode. 

        /// <summary>
        /// The blank lines do not change numbering: this member, WM_MODULE_INITIALIZING and
        /// WM_NOT_SUPPORTED continue the run at 0x1F, 0x20 and 0x21.
        /// </summary>
        WM_ALREADY_CONNECTED_OR_CONNECTING = 0x1F, // Module is already connected or trying to connect
        WM_MODULE_INITIALIZING = 0x20,

        WM_NOT_SUPPORTED = 0x21,


        // Session Management errors
        WM_SM8_OP_DETERMINED_BARRING = 1000,
        /// <summary>
        /// Only WM_SM8_OP_DETERMINED_BARRING has an explicit value; C# gives each later member the
        /// previous value plus one, so this member is 1001, WM_SM25_LLC_OR_SNDCP_FAILURE is 1002,
        /// and so on up to 1035. The number inside a session name is therefore neither its value
        /// nor an offset from 1000: WM_SM24 is 1001, not 1024.
        /// </summary>
        WM_SM24_INSUFFICIENT_CAPABILITIES,
        WM_SM25_LLC_OR_SNDCP_FAILURE,
        WM_SM26_INSUFFICIENT_RESOURCES,
        WM_SM27_MISSING_OR_UNKNOWN_APN,
        WM_SM28_UNKNOWN_PDP,
        WM_SM29_USER_AUTHENTICATION_FAILED,
        WM_SM30_ACTIVATION_REJECTED_GGSN,
        WM_SM31_ACTIVATION_REJECTED,
        WM_SM32_SERVICE_NOT_SUPPORTED,
        WM_SM33_SERVICE_NOT_SUBSCRIBED,
        WM_SM34_SERVICE_OUT_OF_ORDER,
        WM_SM35_NSAPI_ALREADY_USED,
        /// <summary>
        /// WM_SM37_QOS_NOT_ACCEPTED is 1013, right after WM_SM35 at 1012, because positions and not
        /// names fix the values; inserting, removing or reordering any member in this block shifts
        /// every later session code and changes the number each of them maps to.
        /// </summary>
        WM_SM37_QOS_NOT_ACCEPTED,
        WM_SM38_NETWORK_FAILURE,
        WM_SM39_REACTIVATION_REQUIRED,
        WM_SM40_FEATURE_NOT_SUPPORTED,
        WM_SM41_SEMANTIC_ERROR,
        WM_SM42_SYNTACTICAL_ERROR,
        WM_SM43_UNKNOWN_PDP_CONTEXT,
        WM_SM44_SEMANTIC_ERRORS,
        WM_SM45_SYNTACTICAL_ERRORS,
        WM_SM46_PDP_WITHOUT_TFT,
        WM_SM47_MULTICAST_TIMEOUOT,
        WM_SM48_BCM_VIOLATION,
        WM_SM49_PDP_AUTHENTICATIO_FAILURE,
        /// <summary>
        /// WM_SM81_INVALID_TRANSACTION_ID is 1026, one past WM_SM49_PDP_AUTHENTICATIO_FAILURE at
        /// 1025, despite the jump in the names.
        /// </summary>
        WM_SM81_INVALID_TRANSACTION_ID,
        WM_SM95_SEMANTICALLY_INCORRECT,
        WM_SM96_INVALID_INFORMATION,
        WM_SM97_MSG_TYPE_NON_EXISTENT,
        WM_SM98_INCOMPATIBLE_MSG_TYPE,
        WM_SM99_INFOELEMENT_NON_EXISTANT,
        WM_SM100_CONDITIONAL_IE_ERROR,
        WM_SM101_UNCOMPATIBLE_MSG,
        WM_SM111_UNSPECIFIED_PROTOCOL_ERROR,
        /// <summary>
        /// WM_SM112_APN_INCOMPATIBLE closes the block at 1035 as the 36th session code; the next
        /// member sets its value explicitly, so the implicit run stops here.
        /// </summary>
        WM_SM112_APN_INCOMPATIBLE,

        // CME ERRORS
        WM_CME0_MODULE_FAILURE = ((int)WMErrorConsts.CME_ERROR_FLAG + 0),
        /// <summary>
        /// Each CME value is CME_ERROR_FLAG, 0xF000 (61440), plus the CME number in its name, so
        /// WM_CME0_MODULE_FAILURE above is 61440 and WM_CME3_OPERATION_NOT_ALLOWED is 61443. The
        /// cast to int is required: adding an int to a WMErrorConsts member yields a WMErrorConsts,
        /// which cannot serve as the value of a WMCoreErrors member without conversion.
        /// </summary>
        WM_CME3_OPERATION_NOT_ALLOWED = ((int)WMErrorConsts.CME_ERROR_FLAG + 3),
        WM_CME4_OPERATION_NOT_SUPPORTED = ((int)WMErrorConsts.CME_ERROR_FLAG + 4),
        WM_CME5_PHSIM_PIN_REQUIRED = ((int)WMErrorConsts.CME_ERROR_FLAG + 5),
        /// <summary>
        /// Subtracting 0xF000 recovers the CME number: 61450 − 61440 = 10, the value of this
        /// member.
        /// </summary>
        WM_CME10_SIM_NOT_INSERTED = ((int)WMErrorConsts.CME_ERROR_FLAG + 10),
        WM_CME11_SIM_PIN_REQUIRED = ((int)WMErrorConsts.CME_ERROR_FLAG + 11),
        WM_CME12_SIM_PUK_REQUIRED = ((int)WMErrorConsts.CME_ERROR_FLAG + 12),
        WM_CME13_SIM_FAILURE = ((int)WMErrorConsts.CME_ERROR_FLAG + 13),
        WM_CME16_INCORRECT_PASSWORD = ((int)WMErrorConsts.CME_ERROR_FLAG + 16),
        WM_CME17_SIM_PIN2_REQUIRED = ((int)WMErrorConsts.CME_ERROR_FLAG + 17),
        WM_CME18_SIM_PUK2_REQUIRED = ((int)WMErrorConsts.CME_ERROR_FLAG + 18),
        WM_CME20_MEMORY_FULL = ((int)WMErrorConsts.CME_ERROR_FLAG + 20),
        WM_CME21_INVALID_INDEX = ((int)WMErrorConsts.CME_ERROR_FLAG + 21),
        WM_CME22_NOT_FOUND = ((int)WMErrorConsts.CME_ERROR_FLAG + 22),
        WM_CME23_MEMORY_FAILURE = ((int)WMErrorConsts.CME_ERROR_FLAG + 23),
        WM_CME24_TEXT_STRING_TOO_LONG = ((int)WMErrorConsts.CME_ERROR_FLAG + 24),
        WM_CME25_INVALID_CHARACTERS_IN_TEXT_STRING = ((int)WMErrorConsts.CME_ERROR_FLAG + 25),
        WM_CME26_DIAL_STRING_TOO_LONG = ((int)WMErrorConsts.CME_ERROR_FLAG + 26),
        WM_CME27_INVALID_CHARACTERS_IN_DIAL_STRING = ((int)WMErrorConsts.CME_ERROR_FLAG + 27),
        WM_CME30_NO_NETWORK_SERVICE = ((int)WMErrorConsts.CME_ERROR_FLAG + 30),
        WM_CME31_NETWORK_TIMEOUT = ((int)WMErrorConsts.CME_ERROR_FLAG + 31),
        WM_CME32_NETWORK_NOT_ALLOWED = ((int)WMErrorConsts.CME_ERROR_FLAG + 32),
        WM_CME40_NETWORK_PERSONALIZATION_PIN_REQUIRED = ((int)WMErrorConsts.CME_ERROR_FLAG + 40),
        WM_CME42_NETWORK_SUBSET_PERSONALIZATION_PIN_REQUIRED = ((int)WMErrorConsts.CME_ERROR_FLAG + 42),
        WM_CME44_SERVICE_PROVIDER_PERSONALIZATION_PIN_REQUIRED = ((int)WMErrorConsts.CME_ERROR_FLAG + 44),
        WM_CME46_CORPORATE_PERSONALIZATION_PIN_REQUIRED = ((int)WMErrorConsts.CME_ERROR_FLAG + 46),
        WM_CME47_CORPORATE_PERSONALIZATION_PUK_REQUIRED = ((int)WMErrorConsts.CME_ERROR_FLAG + 47),
        /// <summary>
        /// CME offsets are sparse: 47 is followed by 100 and then 132, so offsets such as 48 or 101
        /// have no named member.
        /// </summary>
        WM_CME100_UNKNOWN = ((int)WMErrorConsts.CME_ERROR_FLAG + 100),
        WM_CME132_SERVICE_OPTION_NOT_SUPPORTED = ((int)WMErrorConsts.CME_ERROR_FLAG + 132),
        WM_CME133_REQUESTED_SERVICE_OPTION_NOT_SUBSCRIBED = ((int)WMErrorConsts.CME_ERROR_FLAG + 133),
        WM_CME134_SERVICE_OPTION_TEMPORARILY_OUT_OF_ORDER = ((int)WMErrorConsts.CME_ERROR_FLAG + 134),
        WM_CME148_UNSPECIFIED_GPRS_ERROR = ((int)WMErrorConsts.CME_ERROR_FLAG + 148),
        WM_CME150_INVALID_MOBILE_CLASS = ((int)WMErrorConsts.CME_ERROR_FLAG + 150),
        /// <summary>
        /// The largest CME offset, 272, gives 0xF110 (61712), the highest value in the enum.
        /// </summary>
        WM_CME272_WAN_DISABLED_ON_HOST = ((int)WMErrorConsts.CME_ERROR_FLAG + 272),

        // CMS ERRORS
        WM_CMS1_UNASSIGNED_NUMBER = ((int)WMErrorConsts.CMS_ERROR_FLAG + 1),
        /// <summary>
        /// Each CMS value is CMS_ERROR_FLAG, 0xE000 (57344), plus the CMS number in its name, so
        /// WM_CMS1_UNASSIGNED_NUMBER above is 57345 and WM_CMS8_OPERATOR_DETERMINED_BARRING is
        /// 57352. The largest offset used, 999, gives 58343, which stays below 0xF000, so CMS and
        /// CME codes cannot share a value, and the smallest, 57345, stays far above the session
        /// codes.
        /// </summary>
        WM_CMS8_OPERATOR_DETERMINED_BARRING = ((int)WMErrorConsts.CMS_ERROR_FLAG + 8),
        WM_CMS10_CALL_BARRED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 10),
        WM_CMS21_SHORT_MESSAGE_TRANSFER_REJECTED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 21),
        WM_CMS27_DESTINATION_OUT_OF_SERVICE = ((int)WMErrorConsts.CMS_ERROR_FLAG + 27),
        WM_CMS28_UNIDENTIFIED_SUBSCRIBER = ((int)WMErrorConsts.CMS_ERROR_FLAG + 28),
        WM_CMS29_FACILITY_REJECTED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 29),
        WM_CMS30_UNKNOWN_SUBSCRIBER = ((int)WMErrorConsts.CMS_ERROR_FLAG + 30),
        WM_CMS38_NETWORK_OUT_OF_ORDER = ((int)WMErrorConsts.CMS_ERROR_FLAG + 38),
        WM_CMS41_TEMPORARY_FAILURE = ((int)WMErrorConsts.CMS_ERROR_FLAG + 41),
        WM_CMS42_CONGESTION = ((int)WMErrorConsts.CMS_ERROR_FLAG + 42),
        WM_CMS47_RESOURCES_UNAVAILABLE_UNSPECIFIED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 47),
        WM_CMS50_REQUESTED_FACILITY_NOT_SUBSCRIBED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 50),
        WM_CMS69_REQUESTED_FACILITY_NOT_IMPLEMENTED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 69),
        WM_CMS81_INVALID_SHORT_MESSAGE_TRANSFER_REFERENCE_VALUE = ((int)WMErrorConsts.CMS_ERROR_FLAG + 81),
        WM_CMS95_INVALID_MESSAGE_UNSPECIFIED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 95),
        WM_CMS96_INVALID_MANDATORY_INFORMATION = ((int)WMErrorConsts.CMS_ERROR_FLAG + 96),
        WM_CMS97_MESSAGE_TYPE_NON_EXISTENT_OR_NOT_IMPLEMENTED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 97),
        WM_CMS98_MESSAGE_NOT_COMPATIBLE_WITH_SHORT_MESSAGE_PROTOCOL_STATE = ((int)WMErrorConsts.CMS_ERROR_FLAG + 98),
        WM_CMS99_INFORMATION_ELEMENT_NON_EXISTENT_OR_NOT_IMPLEMENTED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 99),
        WM_CMS111_PROTOCOL_ERROR_UNSPECIFIED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 111),
        WM_CMS127_INTERWORKING_UNSPECIFIED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 127),
        WM_CMS128_TELEMATIC_INTERWORKING_NOT_SUPPORTED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 128),
        WM_CMS129_SHORT_MESSAGE_TYPE_0_NOT_SUPPORTED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 129),
        WM_CMS130_CANNOT_REPLACE_SHORT_MESSAGE = ((int)WMErrorConsts.CMS_ERROR_FLAG + 130),
        WM_CMS143_UNSPECIFIED_TP_PID_ERROR = ((int)WMErrorConsts.CMS_ERROR_FLAG + 143),
        WM_CMS144_DATA_CODING_SCHEME_ALPHABET_NOT_SUPPORTED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 144),
        WM_CMS145_MESSAGE_CLASS_NOT_SUPPORTED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 145),
        WM_CMS159_UNSPECIFIED_TP_DCS_ERROR = ((int)WMErrorConsts.CMS_ERROR_FLAG + 159),
        WM_CMS160_COMMAND_CANNOT_BE_ACTIONED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 160),
        WM_CMS161_COMMAND_UNSUPPORTED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 161),
        WM_CMS175_UNSPECIFIED_TP_COMMAND_ERROR = ((int)WMErrorConsts.CMS_ERROR_FLAG + 175),
        WM_CMS176_TPDU_NOT_SUPPORTED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 176),
        /// <summary>
        /// WM_CMS192_SC_BUSY is 57344 + 192 = 57536; offsets 192 to 199 run without gaps.
        /// </summary>
        WM_CMS192_SC_BUSY = ((int)WMErrorConsts.CMS_ERROR_FLAG + 192),
        WM_CMS193_NO_SC_SUBSCRIPTION = ((int)WMErrorConsts.CMS_ERROR_FLAG + 193),
        WM_CMS194_SC_SYSTEM_FAILURE = ((int)WMErrorConsts.CMS_ERROR_FLAG + 194),
        WM_CMS195_INVALID_SME_ADDRESS = ((int)WMErrorConsts.CMS_ERROR_FLAG + 195),
        WM_CMS196_DESTINATION_SME_BARRED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 196),
        WM_CMS197_SM_REJECTED_DUPLICATE_SM = ((int)WMErrorConsts.CMS_ERROR_FLAG + 197),
        WM_CMS198_TP_VPF_NOT_SUPPORTED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 198),
        WM_CMS199_TP_VP_NOT_SUPPORTED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 199),
        WM_CMS208_SIM_SMS_STORAGE_FULL = ((int)WMErrorConsts.CMS_ERROR_FLAG + 208),
        WM_CMS209_NO_SMS_STORAGE_CAPABILITY_IN_SIM = ((int)WMErrorConsts.CMS_ERROR_FLAG + 209),
        WM_CMS210_ERROR_IN_MS = ((int)WMErrorConsts.CMS_ERROR_FLAG + 210),
        WM_CMS211_MEMORY_CAPACITY_EXCEEDED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 211),
        WM_CMS212_SIM_APPLICATION_TOOLKIT_BUSY = ((int)WMErrorConsts.CMS_ERROR_FLAG + 212),
        WM_CMS213_SIM_DATA_DOWNLOAD_ERROR = ((int)WMErrorConsts.CMS_ERROR_FLAG + 213),
        WM_CMS255_UNSPECIFIED_ERROR_CAUSE = ((int)WMErrorConsts.CMS_ERROR_FLAG + 255),
        WM_CMS300_ME_FAILURE = ((int)WMErrorConsts.CMS_ERROR_FLAG + 300),
        WM_CMS301_SMS_SERVICE_OF_ME = ((int)WMErrorConsts.CMS_ERROR_FLAG + 301),
        WM_CMS302_OPERATION_NOT_ALLOWED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 302),
        WM_CMS303_OPERATION_NOT_SUPPORTED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 303),
        WM_CMS304_INVALID_PDU_MODE_PARAMETER = ((int)WMErrorConsts.CMS_ERROR_FLAG + 304),
        WM_CMS305_INVALID_TEXT_MODE_PARAMETER = ((int)WMErrorConsts.CMS_ERROR_FLAG + 305),
        /// <summary>
        /// Offsets from 310 name SIM conditions that also appear among the CME codes, but the two
        /// families stay distinct: WM_CMS310_SIM_NOT_INSERTED is 57654 while
        /// WM_CME10_SIM_NOT_INSERTED is 61450, so comparing against one never matches the other.
        /// </summary>
        WM_CMS310_SIM_NOT_INSERTED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 310),
        WM_CMS311_SIM_PIN_REQUIERD = ((int)WMErrorConsts.CMS_ERROR_FLAG + 311),
        WM_CMS312_PH_SIM_PIN_REQUIERD = ((int)WMErrorConsts.CMS_ERROR_FLAG + 312),
        WM_CMS313_SIM_FAILURE = ((int)WMErrorConsts.CMS_ERROR_FLAG + 313),
        WM_CMS314_SIM_BUSY = ((int)WMErrorConsts.CMS_ERROR_FLAG + 314),
        WM_CMS315_SIM_WRONG = ((int)WMErrorConsts.CMS_ERROR_FLAG + 315),
        WM_CMS316_SIM_PUK_REQUIERD = ((int)WMErrorConsts.CMS_ERROR_FLAG + 316),
        WM_CMS317_SIM_PIN2_REQUIERD = ((int)WMErrorConsts.CMS_ERROR_FLAG + 317),
        WM_CMS318_SIM_PUK2_REQUIERD = ((int)WMErrorConsts.CMS_ERROR_FLAG + 318),
        WM_CMS320_MEMORY_FAILURE = ((int)WMErrorConsts.CMS_ERROR_FLAG + 320),
        WM_CMS321_INVALID_MEMORY_INDEX = ((int)WMErrorConsts.CMS_ERROR_FLAG + 321),
        WM_CMS322_MEMORY_FULL = ((int)WMErrorConsts.CMS_ERROR_FLAG + 322),
        WM_CMS330_SMSC_ADDRESS_UNKNOWN = ((int)WMErrorConsts.CMS_ERROR_FLAG + 330),
        WM_CMS331_NO_NETWORK_SERVICE = ((int)WMErrorConsts.CMS_ERROR_FLAG + 331),
        WM_CMS332_NETWORK_TIMEOUT = ((int)WMErrorConsts.CMS_ERROR_FLAG + 332),
        WM_CMS340_NO_CNMA_ACK_EXPECTED = ((int)WMErrorConsts.CMS_ERROR_FLAG + 340),
        WM_CMS500_UNKNOWN_ERROR = ((int)WMErrorConsts.CMS_ERROR_FLAG + 500),
        /// <summary>
        /// WM_CMS999_OK lies inside the CMS range at 58343 and is not equal to WM_NO_ERRORS, so
        /// code that treats only 0 as success will not treat this value as success.
        /// </summary>
        WM_CMS999_OK = ((int)WMErrorConsts.CMS_ERROR_FLAG + 999)


    }
}
