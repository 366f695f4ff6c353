/*
 * Converts between the device core's byte payloads and the API's types, and maps core error codes
 * to API errors. Payloads are built from 4-byte little-endian words and zero-terminated strings:
 * ASCII with a one-byte terminator, or UTF-16 with a two-byte one. Readers pass a uint pointer by
 * ref through ArrayToUint, ArrayToASCIIString and ArrayToUnicodeString; writers size a buffer with
 * getAsciiByteCount and getUnicodeByteCount and then fill it field by field. Short input mostly
 * yields defaults, because ArrayToUint reads a missing word as 0, and several readers report bad
 * lengths or text through a ref err code; only PayloadToNetworkStatus reads shared state, the
 * static WMCoreClient.Imsi.
 */
namespace Calvalin.Mbm.Converter
{
    using System;
    using Calvalin.MBM;
    using Calvalin.Mbm.Internal;
    using Calvalin.Mbm.Device;
    using Calvalin.MBM.Debug;
    using System.Collections.Generic;
    using System.Collections;
    using System.Text;
    using System.Net;

    //Handles all conversions to and from payload data
    internal static class ConverterXP
    {
        /// <summary>
        /// Rounds pointer up to the next multiple of 4 and leaves an aligned value as it is, so
        /// readers and writers meet on the same word boundary after variable-length strings.
        /// Example: 13 gives mod 1 and howMuch 3, so pointer becomes 16; a pointer of 16 stays 16.
        /// </summary>
        internal static void Padd(ref uint pointer)
        {
            int mod = (int)(pointer % 4);
            int howMuch = mod == 0 ? 0 : (4 - mod);
            pointer += (uint)howMuch;
        }

        //------------------------------------------------
        //Error conversion
        internal static Errors WMCoreErrorToAPIError(WMCoreErrors p_wmError)
        {
            // Starts as UNKNOWN, so any core code without a case below comes back as UNKNOWN
            // through the default branch.
            Errors error = Errors.UNKNOWN;

            // The mapping is many-to-one in places: WM_NOT_IMPLEMENTED and WM_NOT_SUPPORTED both
            // give FUNCTION_NOT_SUPPORTED, and both connect-failure codes give FAILED_TO_CONNECT,
            // so callers cannot tell those pairs apart after conversion.
            switch (p_wmError)
            {
                case WMCoreErrors.WM_NO_ERRORS:
                    error = Errors.NO_ERROR;
                    break;
                case WMCoreErrors.WM_INTERNAL_ERROR:
                    error = Errors.INTERNAL_ERROR;
                    break;
                case WMCoreErrors.WM_INVALID_PARAMETER:
                    error = Errors.INVALID_PARAMETER;
                    break;
                case WMCoreErrors.WM_NOT_IMPLEMENTED:
                    error = Errors.FUNCTION_NOT_SUPPORTED;
                    break;
                case WMCoreErrors.WM_TYPE_CONVERSION_ERROR:
                    error = Errors.TYPE_CONVERSION_ERROR;
                    break;
                case WMCoreErrors.WM_AT_ERROR:
                    error = Errors.INTERNAL_AT_ERROR;
                    break;
                case WMCoreErrors.WM_DEVICE_NOT_OPEN:
                    error = Errors.DEVICE_NOT_OPEN;
                    break;
                case WMCoreErrors.WM_DEVICE_ALREADY_OPEN:
                    error = Errors.DEVICE_ALREADY_OPEN;
                    break;
                case WMCoreErrors.WM_IMPLICITY_DETATCHED:
                    error = Errors.IMPLICITY_DETACHED;
                    break;
                case WMCoreErrors.WM_UNKNOWN_DETATCH_CAUSE:
                    error = Errors.UNKNOWN_DETACH_CAUSE;
                    break;
                case WMCoreErrors.WM_FAILED_TO_CONNECT:
                    error = Errors.FAILED_TO_CONNECT;
                    break;
                case WMCoreErrors.WM_FAILED_TO_CONNECT_DUE_TO_169_254:
                    error = Errors.FAILED_TO_CONNECT;
                    break;
                case WMCoreErrors.WM_TIMEOUT:
                    error = Errors.TIMEOUT;
                    break;
                case WMCoreErrors.WM_NO_VALID_DATA:
                    error = Errors.NO_VALID_DATA;
                    break;
                case WMCoreErrors.WM_MODULE_NOT_AVAILABLE:
                    error = Errors.NO_DEVICE_ACCESS;
                    break;
                case WMCoreErrors.WM_NO_PROFILE_SET:
                    error = Errors.NO_ACTIVE_PROFILE;
                    break;
                case WMCoreErrors.WM_NO_SUCH_CUSTOM_PROFILE:
                    error = Errors.NO_PROFILE_MATCHING_ID;
                    break;
                case WMCoreErrors.WM_ALREADY_CONNECTED_OR_CONNECTING:
                    error = Errors.ALREADY_CONNECTED;
                    break;
                case WMCoreErrors.WM_MODULE_INITIALIZING:
                    error = Errors.DEVICE_INITIALIZING;
                    break;

                case WMCoreErrors.WM_NOT_SUPPORTED:
                    error = Errors.FUNCTION_NOT_SUPPORTED;
                    break;

                // From here the WM_SM codes and then the WM_CME codes each map onto their own API
                // error. A core code added without a case here falls to the default branch.
                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM8_OP_DETERMINED_BARRING:
                    error = Errors.OPERATOR_DETERMINED_BARRING;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM24_INSUFFICIENT_CAPABILITIES:
                    error = Errors.MBMS_BEARER_CAPABILITIES_INSUFFICIENT_FOR_THE_SERVICE;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM25_LLC_OR_SNDCP_FAILURE:
                    error = Errors.LLC_OR_SNDCP_FAILURE;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM26_INSUFFICIENT_RESOURCES:
                    error = Errors.INSUFFICIENT_RESOURCES;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM27_MISSING_OR_UNKNOWN_APN:
                    error = Errors.MISSING_OR_UNKNOWN_APN;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM28_UNKNOWN_PDP:
                    error = Errors.UNKNOWN_PDP_ADDRESS_OR_PDP_TYPE;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM29_USER_AUTHENTICATION_FAILED:
                    error = Errors.USER_AUTHENTICATION_FAILED;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM30_ACTIVATION_REJECTED_GGSN:
                    error = Errors.ACTIVATION_REJECTED_BY_GGSN;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM31_ACTIVATION_REJECTED:
                    error = Errors.ACTIVATION_REJECTED_UNSPECIFIED;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM32_SERVICE_NOT_SUPPORTED:
                    error = Errors.SERVICE_OPTION_NOT_SUPPORTED;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM33_SERVICE_NOT_SUBSCRIBED:
                    error = Errors.REQUESTED_SERVICE_OPTION_NOT_SUBSCRIBED;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM34_SERVICE_OUT_OF_ORDER:
                    error = Errors.SERVICE_OPTION_TEMPORARILY_OUT_OF_ORDER;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM35_NSAPI_ALREADY_USED:
                    error = Errors.NSAPI_ALREADY_USED;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM37_QOS_NOT_ACCEPTED:
                    error = Errors.QOS_NOT_ACCEPTED;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM38_NETWORK_FAILURE:
                    error = Errors.NETWORK_FAILURE;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM39_REACTIVATION_REQUIRED:
                    error = Errors.REACTIVATION_REQUIRED;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM40_FEATURE_NOT_SUPPORTED:
                    error = Errors.FEATURE_NOT_SUPPORTED;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM41_SEMANTIC_ERROR:
                    error = Errors.SEMANTIC_ERROR_IN_THE_TFT_OPERATION;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM42_SYNTACTICAL_ERROR:
                    error = Errors.SYNTACTICAL_ERROR_IN_THE_TFT_OPERATION;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM43_UNKNOWN_PDP_CONTEXT:
                    error = Errors.UNKNOWN_PDP_CONTEXT;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM44_SEMANTIC_ERRORS:
                    error = Errors.SEMANTIC_ERRORS_IN_PACKET_FILTER;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM45_SYNTACTICAL_ERRORS:
                    error = Errors.SYNTACTICAL_ERRORS_IN_PACKET_FILTER;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM46_PDP_WITHOUT_TFT:
                    error = Errors.PDP_CONTEXT_WITHOUT_TFT_ALREADY_ACTIVATED;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM47_MULTICAST_TIMEOUOT:
                    error = Errors.MULTICAST_GROUP_MEMBERSHIP_TIMEOUT;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM48_BCM_VIOLATION:
                    error = Errors.ACTIVATION_REJECTED_BCM_VIOLATION;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM81_INVALID_TRANSACTION_ID:
                    error = Errors.INVALID_TRANSACTION_IDENTIFIER_VALUE;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM95_SEMANTICALLY_INCORRECT:
                    error = Errors.SEMANTICALLY_INCORRECT_MESSAGE;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM96_INVALID_INFORMATION:
                    error = Errors.INVALID_MANDATORY_INFORMATION;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM97_MSG_TYPE_NON_EXISTENT:
                    error = Errors.MESSAGE_TYPE_NONEXISTENT_OR_NOT_IMPLEMENTED;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM98_INCOMPATIBLE_MSG_TYPE:
                    error = Errors.MESSAGE_TYPE_NOT_COMPATIBLE_WITH_THE_PROTOCOL_STATE;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM99_INFOELEMENT_NON_EXISTANT:
                    error = Errors.INFORMATION_ELEMENT_NONEXISTENT_OR_NOT_IMPLEMENTED;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM100_CONDITIONAL_IE_ERROR:
                    error = Errors.CONDITIONAL_IE_ERROR;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM101_UNCOMPATIBLE_MSG:
                    error = Errors.MESSAGE_NOT_COMPATIBLE_WITH_THE_PROTOCOL_STATE;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM111_UNSPECIFIED_PROTOCOL_ERROR:
                    error = Errors.PROTOCOL_ERROR_UNSPECIFIED;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_SM112_APN_INCOMPATIBLE:
                    error = Errors.APN_RESTRICTION_VALUE_INCOMPATIBLE_WITH_ACTIVE_PDP_CONTEXT;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_CME3_OPERATION_NOT_ALLOWED:
                    error = Errors.OPERATION_NOT_ALLOWED_IN_CURRENT_STATE;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_CME10_SIM_NOT_INSERTED:
                    error = Errors.SIM_NOT_INSERTED;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_CME11_SIM_PIN_REQUIRED:
                    error = Errors.SIM_PIN_REQUIRED;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_CME12_SIM_PUK_REQUIRED:
                    error = Errors.SIM_PUK_REQUIRED;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_CME16_INCORRECT_PASSWORD:
                    error = Errors.INCORRECT_PASSWORD;
                    break;

                case Calvalin.Mbm.Internal.WMCoreErrors.WM_CME30_NO_NETWORK_SERVICE:
                    error = Errors.NO_NETWORK_SERVICE;
                    break;


                default:
                    // Unmapped codes are logged as a warning with the core code's name, and the
                    // method still returns UNKNOWN rather than throwing.
                    MbmDbg.Logg(Severity.Warning, Block.API, "Converter.WMCoreErrorToAPIError", "The WMCore error: {0}, mapped to ERRORS.UNKNOWN", p_wmError.ToString());
                    break;
            }
            return error;
        }
        //------------------------------------------------

        //------------------------------------------------
        //Help methods for data conversions

        //Convert from a byte array to a long
        public static long ArrayToLong(this byte[] data, uint start)
        {
            // Reads eight bytes at start as a little-endian 64-bit value: the word at start is the
            // low half and the word at start + 4 is the high half. Example: bytes 01 00 00 00 02
            // 00 00 00 give (2 << 32) | 1 = 8589934593. A null array, or fewer than eight bytes
            // left, gives 0.
            if (data == null)
                return 0;
            // data.Length is an int and start is a uint, so C# does the subtraction in long. When
            // start lies past the end the result goes negative instead of wrapping, and the check
            // still rejects it.
            if (data.Length - start < 8)
                return 0;

            return (long)((ulong)ArrayToUint(data, start) |
                   ((ulong)ArrayToUint(data, start + 4) << 32));
        }

        //Convert from a byte array to a uint
        internal static uint ArrayToUint(this byte[] data, uint start)
        {
            // Returns 0 for a null array or when fewer than four bytes remain at start. Every
            // reader in this class relies on this, so a truncated payload yields zeros in its
            // trailing fields instead of an exception.
            if (data == null)
                return 0;
            if (data.Length - start < 4)
                return 0;

            // Assembles the four bytes little-endian, lowest address first. Example: bytes 04 03
            // 02 01 at start give 0x01020304. The top byte shifted by 24 can reach the int sign
            // bit, but the final cast to uint keeps the bit pattern.
            return (uint)((data[start + 0] << 0) +
                    (data[start + 1] << 8) +
                    (data[start + 2] << 16) +
                    (data[start + 3] << 24));
        }

        /// <summary>
        /// Allocating overload: returns a new 4-byte little-endian array holding value. It is used
        /// where a payload is a single word, as in RadioModeToPayload and SetPlmnModeToPayload.
        /// </summary>
        internal static byte[] UintToArray(uint value)
        {
            byte[] data = new byte[4];
            UintToArray(ref data, 0, value);
            return data;
        }

        /// <summary>
        /// Writes value little-endian into the four bytes at start. No bounds check is made, so the
        /// caller must size data for start + 4, or the array indexer throws. Example: 0x01020304 at
        /// start 0 gives 04 03 02 01. data is never reassigned, so the ref only passes the same
        /// array through.
        /// </summary>
        internal static void UintToArray(ref byte[] data, uint start, uint value)
        {
            //Convert from a uint to a byte array
            data[start + 0] = (byte)(value >> 0);
            data[start + 1] = (byte)(value >> 8);
            data[start + 2] = (byte)(value >> 16);
            data[start + 3] = (byte)(value >> 24);
        }

        //Convert from a byte array to a double
        public static double ArrayToDouble(byte[] data, uint start)
        {
            // Returns 0 for null or for fewer than eight bytes at start, matching ArrayToLong.
            // Otherwise BitConverter reads the eight bytes in the machine's byte order.
            if (data == null)
                return 0;
            if (data.Length - start < 8)
                return 0;
            
            return BitConverter.ToDouble(data,(int)start);
        }

        /// <summary>
        /// Reads one byte as the char with that code, so 0x4E gives 'N'. A null array, or a start
        /// at or past the end, gives '?' instead.
        /// </summary>
        public static char ArrayToChar(byte[] data, uint start)
        {
            if (data == null)
                return '?';
            if (data.Length - start < 1)
                return '?';

            return Convert.ToChar(data[start]);
        }
        
        //Convert from a string to a byte array
        private static void UnicodeStringToArray(ref byte[] data, ref uint pointer, string value)
        {
            // A null string is written as an empty one, so only the two-byte terminator is stored;
            // getUnicodeByteCount returns 2 for null to match.
            if (value == null)
                value = string.Empty;
            // UnicodeEncoding with no arguments encodes little-endian without a byte order mark,
            // two bytes per UTF-16 code unit, low byte first. The caller must have reserved
            // GetByteCount(value) + 2 bytes from pointer, which is the figure getUnicodeByteCount
            // returns.
            UnicodeEncoding Unicode = new UnicodeEncoding();
            System.Array.Copy(Unicode.GetBytes(value), 0, data, pointer, Unicode.GetByteCount(value));
            // Advances past the text and then past the two zero bytes, leaving pointer on the next
            // field. Example: "AB" at pointer 8 writes 41 00 42 00 00 00 and leaves pointer at 14.
            pointer += (uint)Unicode.GetByteCount(value);
            data[pointer] = 0;
            data[pointer + 1] = 0;
            pointer += 2;
        }

        //Convert from a byte array to a string
        internal static string ArrayToUnicodeString(this byte[] data, ref uint pointer)
        {
            // Fewer than two bytes from pointer returns "" without moving pointer, so the next
            // read starts at the same place.
            int pointer_ = (int)pointer;
            if (data.Length < pointer_ + 2)
                return "";

            UnicodeEncoding Unicode = new UnicodeEncoding();

            // Scans two bytes at a time from pointer for a 00 00 pair, so a terminator is only
            // found at an even offset from pointer; len counts the bytes before it. Text with no
            // terminator runs to the last complete pair in the array.
            int len = 0;
            string temp = string.Empty;
            for (uint x = pointer; x + 1 < data.Length; x += 2)
            {
                if (data[x] == 0 && data[x + 1] == 0)
                {
                    break;
                }
                temp += (char)(data[x] * 256 + data[x + 1]);
                len += 2;
            }

            // Decodes the len bytes as little-endian UTF-16, then moves pointer past them and the
            // terminator. Example: 41 00 42 00 00 00 at pointer 0 gives "AB" and pointer 6. When
            // no terminator was found, pointer still gains 2 and ends past the array, so later
            // reads from there return defaults.
            string result = Unicode.GetString(data, (int)pointer, len);
            pointer += (uint)len + 2;

            return result;
        }

        /// <summary>
        /// Number of bytes a UTF-16 field takes in a payload: two per UTF-16 code unit plus the
        /// two-byte terminator, or just the terminator for null. Example: "AB" gives 4 + 2 = 6.
        /// </summary>
        private static int getUnicodeByteCount(string value)
        {
            if (value == null)
                return 2;

            UnicodeEncoding Unicode = new UnicodeEncoding();
            return Unicode.GetByteCount(value) + 2;
        }

        //Convert a byte array to a ASCII-string
        internal static string ArrayToASCIIString(this byte[] data)
        {
            // Reads the zero-terminated ASCII string at the start of data, for payloads that hold
            // a single string; the advanced pointer is thrown away.
            uint pointer = 0;
            return ArrayToASCIIString(data, ref pointer);
        }

        internal static string ArrayToASCIIString(this byte[] data, ref uint pointer)
        {
            // A pointer at or past the end returns "" and leaves pointer where it was.
            int pointer_ = (int)pointer;
            if (data.Length < pointer_ + 1)
                return "";

            ASCIIEncoding Ascii = new ASCIIEncoding();

            // Counts bytes up to the first zero or to the end of the array, so a missing
            // terminator takes all remaining bytes.
            int len = 0;
            for (uint x = pointer; x < data.Length; x++)
            {
                if (data[x] == 0)
                    break;

                len++;
            }
            string temp = string.Empty;
            // ASCIIEncoding decodes bytes above 0x7F as '?'. pointer then moves past the text and
            // one terminator byte, even when the text ran to the end of the array. Example: 4F 4B
            // 00 at pointer 0 gives "OK" and pointer 3.
            temp = Ascii.GetString(data, (int)pointer, len);
            pointer += (uint)len + 1;

            return temp;
        }

        /// <summary>
        /// Builds a standalone zero-terminated ASCII array, sized by getAsciiByteCount so the
        /// terminator fits. Example: "OK" gives 4F 4B 00.
        /// </summary>
        internal static byte[] AsciiStringToArray(string value)
        {
            int size = getAsciiByteCount(value);
            byte[] data = new byte[size];
            uint pointer = 0;
            AsciiStringToArray(ref data, ref pointer, value);

            return data;
        }

        /// <summary>
        /// The string as UTF-16 followed by the 2-byte terminator, the form ArrayToUnicodeString
        /// reads. Example: "AB" gives 41 00 42 00 00 00.
        /// </summary>
        internal static byte[] StringToUnicodePayload(string value)
        {
            // Sized exactly by getUnicodeByteCount, so UnicodeStringToArray fills the array with
            // no bytes left over.
            byte[] data = new byte[getUnicodeByteCount(value)];
            uint pointer = 0;
            UnicodeStringToArray(ref data, ref pointer, value);

            return data;
        }

        //Convert a ASCII-string to a byte array
        private static void AsciiStringToArray(ref byte[] data, ref uint pointer, string value)
        {
            // A null string is written as an empty one, leaving only the zero byte;
            // getAsciiByteCount returns 1 for null to match.
            if (value == null)
                value = string.Empty;
            ASCIIEncoding Ascii = new ASCIIEncoding();
            // ASCIIEncoding encodes characters outside ASCII as '?' (0x3F), one byte each, so the
            // byte count equals the string length. The caller must have room at pointer for that
            // count plus one.
            System.Array.Copy(Ascii.GetBytes(value), 0, data, (int)pointer, Ascii.GetByteCount(value));
            pointer += (uint)Ascii.GetByteCount(value);
            // Writes the terminator and leaves pointer on the byte after it, ready for the next
            // field.
            data[pointer] = 0;
            pointer += 1;
        }

        /// <summary>
        /// Number of bytes an ASCII field takes: one per char plus the terminator, or 1 for null.
        /// Example: "OK" gives 3.
        /// </summary>
        private static int getAsciiByteCount(string value)
        {
            if (value == null)
                return 1;

            ASCIIEncoding Unicode = new ASCIIEncoding();
            return Unicode.GetByteCount(value) + 1;
        }


        //------------------------------------------------
        //Conversion from SMSList payload to a List<SMSContent>
        internal static List<SMSContent> PayloadToSmsList(byte[] data)
        {
            // The payload is a count word followed by that many SMS records, laid out as
            // ArrayToSms reads them. An empty payload gives an empty list.
            List<SMSContent> smsList = new List<SMSContent>();

            if (data.Length == 0)
                return smsList;
            
            uint count = 0;
            uint maxCount = ArrayToUint(data, count);
            count = 4;
            // Stops at the stated count or when the pointer reaches the end, whichever comes
            // first. A count larger than the records present therefore yields fewer entries, and a
            // record cut short at the end is still added, with defaults in its missing fields.
            for (int i = 0; i < maxCount && count < data.Length; i++)
            {
                SMSContent sms = ArrayToSms(data, ref count);
                smsList.Add(sms);
            }
            return smsList;
        }

        //Conversion from SMS payload to SMSContent
        internal static SMSContent PayloadToSms(this byte[] data)
        {
            // Reads a single SMS record from offset 0: the same layout as one entry of the list
            // payload, without the count word.
            uint pointer = 0;
            return ArrayToSms(data, ref pointer);
        }

        //Conversion from a SMS send and save payload to a SMSContent
        internal static byte[] SmsToSendSavePayload(SMSContent sms)
        {
            // Layout is the phone number as zero-terminated ASCII followed by the text as
            // zero-terminated UTF-16, with no index or status words and no padding. Example:
            // number "12" and text "A" give 3 + 4 = 7 bytes.
            int size = getAsciiByteCount(sms.phoneNumber) + getUnicodeByteCount(sms.text);
            byte[] data = new byte[size];
            uint pointer = 0;

            AsciiStringToArray(ref data, ref pointer, sms.phoneNumber);
            UnicodeStringToArray(ref data, ref pointer, sms.text);

            return data;
        }

        //Conversion from an index to Key payload
        internal static byte[] SmsToKeyPayload(int index)
        {
            // The key payload is the index as one little-endian word; a negative index is written
            // as its two's-complement bit pattern through the uint cast.
            int size = 4;
            byte[] data = new byte[size];

            UintToArray(ref data, 0, (uint)index);

            return data;
        }

        /// <summary>
        /// Eight bytes: the SMSDeleteParameter value in the first word and the index in the second,
        /// both through uint casts.
        /// </summary>
        internal static byte[] SmsDeleteToPayload(SMSDeleteParameter param, int index)
        {
            byte[] data = new byte[8];
            UintToArray(ref data, 0, (uint)param);
            UintToArray(ref data, 4, (uint)index);

            return data;
        }

        //Conversion from an array with SMS data to a SMSContent
        private static SMSContent ArrayToSms(byte[] data, ref uint pointer)
        {
            // Reads one SMS record at pointer and leaves pointer on the next record. The record is
            // six words (index, 3GPP status, reply request, class, on-SIM flag, attachment), one
            // more word stepped over, then the number as ASCII and the text as UTF-16. Example:
            // number "12" and text "A" make a 28 + 3 + 4 = 35-byte record, and no padding follows
            // it.
            SMSContent sms = new SMSContent();

            sms.index = (int)ArrayToUint(data, pointer);
            pointer += 4;
            sms.smsStatus = ThreeGPPToSMSStatus(ArrayToUint(data, pointer));
            pointer += 4;
            // Flag words count as true for any nonzero value.
            sms.replyRequest = (ArrayToUint(data, pointer) != 0 ? true : false);
            pointer += 4;
            // SMSClass and SMSAttachment are raw casts, so a value with no enum member is kept as
            // its number rather than rejected.
            sms.smsClass = (SMSClass)ArrayToUint(data, pointer);
            pointer += 4;
            sms.isOnSIM = (ArrayToUint(data, pointer) != 0 ? true : false);
            pointer += 4;
            sms.smsAttachment = (SMSAttachment)ArrayToUint(data, pointer);
            pointer += 4;
            // The seventh word is not decoded: dateTime takes the local time of parsing, and
            // pointer still advances by 4 so the two strings are read at their offsets.
            sms.dateTime = DateTime.Now;
            pointer += 4;
            sms.phoneNumber = ArrayToASCIIString(data, ref pointer);
            sms.text = ArrayToUnicodeString(data, ref pointer);

            return sms;
        }

        /// <summary>
        /// Maps status words 0 to 3 onto New, Old, Draft and Sent; any other value is read as
        /// Draft.
        /// </summary>
        private static SMSStatus ThreeGPPToSMSStatus(uint p)
        {
            switch (p)
            {
                case 0: return SMSStatus.New;
                case 1: return SMSStatus.Old;
                case 2: return SMSStatus.Draft;
                case 3: return SMSStatus.Sent;
                default: return SMSStatus.Draft;
            }
        }
        //------------------------------------------------

        //Converts a paylod to a SMSConfig
        internal static SMSConfig PayloadToSMSConfig(byte[] payload)
        {
            // Layout is four words (validity period, delivery report, request reply, connection
            // type) followed by the service centre as zero-terminated ASCII. SMSConfigToPayload
            // writes the same order.
            SMSConfig config = new SMSConfig();

            uint pointer = 0;
            config.validityPeriod = (SMSValidityPeriod)ArrayToUint(payload, pointer);
            pointer = pointer + 4;
            // Here a flag is true only for exactly 1, unlike ArrayToSms, where any nonzero word
            // counts; a word of 2 gives false.
            config.deliveryReport = (ArrayToUint(payload, pointer) == 1);
            pointer = pointer + 4;
            config.requestReply = (ArrayToUint(payload, pointer) == 1);
            pointer = pointer + 4;
            config.connectionType = (SMSConnectionType)ArrayToUint(payload, pointer);
            pointer = pointer + 4;
            config.serviceCenter = ArrayToASCIIString(payload, ref pointer);

            return config;
        }

        /// <summary>
        /// Size is four 4-byte words plus the service centre string and its terminator. Example:
        /// serviceCenter "+1" gives 16 + 3 = 19 bytes, with no padding.
        /// </summary>
        internal static byte[] SMSConfigToPayload(SMSConfig smsConfig)
        {
            int size = 16 + getAsciiByteCount(smsConfig.serviceCenter);

            byte[] data = new byte[size];
            uint pointer = 0;
            UintToArray(ref data, pointer, (uint)smsConfig.validityPeriod);
            pointer += 4;
            // Flags are written as 1 or 0, the values PayloadToSMSConfig reads back as true and
            // false.
            UintToArray(ref data, pointer, smsConfig.deliveryReport == true ? 1u : 0u);
            pointer += 4;
            UintToArray(ref data, pointer, smsConfig.requestReply == true ? 1u : 0u);
            pointer += 4;
            UintToArray(ref data, pointer, (uint)smsConfig.connectionType);
            pointer += 4;
            AsciiStringToArray(ref data, ref pointer, smsConfig.serviceCenter);

            return data;
        }

        internal static SMSStorageStatus PayloadToSMSStorageStatus(this byte[] payload)
        {
            SMSStorageStatus storage = new SMSStorageStatus();

            uint pointer = 0;

            // Only a payload of exactly six words is decoded. Any other length returns a default
            // SMSStorageStatus and sets no error.
            if (payload.Length != 24)
                return storage;


            // Field order is the device-full flag, the SIM-full flag, then count and space for the
            // device, then count and space for the SIM. Flags are true for any nonzero word.
            storage.deviceFull = (ArrayToUint(payload, pointer) != 0 ? true : false);
            pointer = pointer + 4;
            storage.simFull = (ArrayToUint(payload, pointer) != 0 ? true : false);
            pointer = pointer + 4;
            storage.nbrOfSMSOnDevice = (int)ArrayToUint(payload, pointer);
            pointer = pointer + 4;
            storage.spaceOnDevice = (int)ArrayToUint(payload, pointer);
            pointer = pointer + 4;
            storage.nbrOfSMSOnSIM = (int)ArrayToUint(payload, pointer);
            pointer = pointer + 4;
            storage.spaceOnSIM = (int)ArrayToUint(payload, pointer);
            pointer = pointer + 4;

            return storage;
        }

        internal static SMSUnreadMsg PayloadToSMSUnreadMsg(byte[] payload)
        {
            SMSUnreadMsg unread = new SMSUnreadMsg();

            uint pointer = 0;

            // Exactly two words are expected: the number of new messages, then a message index.
            // Any other length returns a default SMSUnreadMsg.
            if (payload.Length != 8)
                return unread;

            unread.nbrOfNewSMS = (int)ArrayToUint(payload, pointer);
            pointer = pointer + 4;
            unread.messageIndex = (int)ArrayToUint(payload, pointer);

            return unread;
        }

        //Conversions form Sms Pdu

        internal static List<SMSPdu> PayloadToSmsPduList(byte[] payload)
        {
            // Same framing as PayloadToSmsList: a count word, then PDU records as ArrayToSMSPdu
            // reads them, stopping at the count or at the end of the payload.
            List<SMSPdu> smsPduList = new List<SMSPdu>();

            if (payload.Length == 0)
                return smsPduList;

            uint pointer = 0;
            uint numberOfSms = ArrayToUint(payload, pointer);
            pointer = 4;

            for (int i = 0; i < numberOfSms && pointer < payload.Length; i++)
            {
                SMSPdu sms = ArrayToSMSPdu(payload, ref pointer);
                smsPduList.Add(sms);
            }
            return smsPduList;
        }

        internal static SMSPdu PayloadToSMSPdu(this byte[] data)
        {
            // Reads a single PDU record from offset 0.
            uint pointer = 0;
            return ArrayToSMSPdu(data, ref pointer);
        }

        private static SMSPdu ArrayToSMSPdu(byte[] data, ref uint pointer)
        {
            // Record layout is the index, 3GPP status and size words, then the PDU text as
            // zero-terminated ASCII. pointer ends on the byte after the terminator, with no
            // padding. Example: PDU text "0A" makes a 12 + 3 = 15-byte record.
            SMSPdu sms = new SMSPdu();

            sms.index = (int)ArrayToUint(data, pointer);
            pointer += 4;
            // Status uses the same mapping as SMS records, so unknown values come back as Draft.
            sms.status = ThreeGPPToSMSStatus(ArrayToUint(data, pointer));
            pointer += 4;
            sms.size = (int)ArrayToUint(data, pointer);
            pointer += 4;
            sms.pdu = ArrayToASCIIString(data, ref pointer);

            return sms;
        }

        internal static byte[] PduToSendSavePayload(SMSPdu pdu)
        {
            // A null PDU string is replaced by an empty one on pdu before sizing, so the payload
            // still carries the size word and a lone terminator.
            if (pdu.pdu == null)
                pdu.pdu = string.Empty;

            // Layout is the size word followed by the PDU text as zero-terminated ASCII; index and
            // status are not sent.
            int size = 4 + getAsciiByteCount(pdu.pdu);
            byte[] data = new byte[size];
            uint pointer = 0;

            UintToArray(ref data, pointer, (uint)pdu.size);
            pointer += 4;
            AsciiStringToArray(ref data, ref pointer, pdu.pdu);

            return data;
        }


        //----------------------------------------------------------
        //Profiles

        internal static CurrentProfile PayloadToCurrentProfile(byte[] data, ref int err)
        {
            //Empty payload
            if (data.Length == 0)
            {
                // An empty payload sets err to INTERNAL_ERROR and returns a default profile.
                err = (int)Errors.INTERNAL_ERROR;
                return new CurrentProfile();
            }

            // Record layout is the id word followed by seven UTF-16 strings in the order below.
            // Unlike the profile list records, there is no ask-for-password word, no ASCII field
            // and no padding.
            CurrentProfile currentProfile = new CurrentProfile();

            uint pointer = 0;

            // A truncated payload leaves the later strings empty, because each string read returns
            // "" once pointer passes the end; err is not changed in that case.
            currentProfile.id = (int)ArrayToUint(data, pointer);
            pointer += 4;
            currentProfile.profileName = ArrayToUnicodeString(data, ref pointer);
            currentProfile.name = ArrayToUnicodeString(data, ref pointer);
            currentProfile.password = ArrayToUnicodeString(data, ref pointer);
            currentProfile.apn = ArrayToUnicodeString(data, ref pointer);
            currentProfile.dns1 = ArrayToUnicodeString(data, ref pointer);
            currentProfile.dns2 = ArrayToUnicodeString(data, ref pointer);
            currentProfile.staticIP = ArrayToUnicodeString(data, ref pointer);

            return currentProfile;
        }

        //Converts a paylod to a ArrayList of Profiles
        /// <summary>
        /// Reads the reply to WM_CMD_PROFILE_GET_EXTENDED_LIST when isExtendedProfile is set, else
        /// the WM_CMD_PROFILE_GET_LIST reply. An extended record is the basic record with two
        /// fields appended after staticIP: apn2 as zero-terminated ASCII, like apn, and country as
        /// zero-terminated UTF-16, like the names. Both records are padded to a 4-byte boundary.
        /// </summary>
        internal static ArrayList PayloadToProfileList(byte[] data, ref int err, bool isExtendedProfile)
        {
            //Empty payload
            if (data.Length < 1)
            {
                // An empty payload sets err to INTERNAL_ERROR and returns an empty list. Otherwise
                // err is left untouched, including when records are cut short.
                err = (int)Errors.INTERNAL_ERROR;
                return new ArrayList();
            }

            //Create profileList
            ArrayList profiles = new ArrayList();

            uint pointer = 0;

            // The first word is the number of records. The loop also stops when pointer reaches
            // the end, so a count above the records present does not read past the payload.
            int noOfProfiles = (int)ArrayToUint(data, pointer);
            pointer += 4;

            //Add all profiles
            for (int i = 0; i < noOfProfiles && pointer < data.Length; i++)
            {
                Profile tempProfile = new Profile();

                // Field order within a record: id, ask-for-password flag (nonzero is true), five
                // UTF-16 strings, apn and authenticationProtocols as ASCII, then staticIP as
                // UTF-16.
                tempProfile.id = (int)ArrayToUint(data, pointer);
                pointer += 4;
                tempProfile.askForPwd = (ArrayToUint(data, pointer) == 0) ? false : true;
                pointer += 4;
                tempProfile.profileName = ArrayToUnicodeString(data, ref pointer);
                tempProfile.name = ArrayToUnicodeString(data, ref pointer);
                tempProfile.password = ArrayToUnicodeString(data, ref pointer);
                tempProfile.dns1 = ArrayToUnicodeString(data, ref pointer);
                tempProfile.dns2 = ArrayToUnicodeString(data, ref pointer);
                tempProfile.apn = ArrayToASCIIString(data, ref pointer);
                tempProfile.authenticationProtocols = ArrayToASCIIString(data, ref pointer);
                tempProfile.staticIP = ArrayToUnicodeString(data, ref pointer);
                if (isExtendedProfile)
                {
                    tempProfile.apn2 = ArrayToASCIIString(data, ref pointer);
                    tempProfile.country = ArrayToUnicodeString(data, ref pointer);
                }

                // Each record is padded to the next multiple of 4 bytes before the next one
                // starts. Example: a record whose fields end at offset 45 is followed by one at
                // 48; a record ending at 48 is followed by one at 48.
                Padd(ref pointer);

                profiles.Add(tempProfile);
            }

            return profiles;
        }

        //convert from profile to payload
        internal static byte[] ProfileToPayload(Profile profile)
        {
            // Size is the id and ask-for-password words plus each string and its terminator, in
            // the order PayloadToProfileList reads a basic record. No trailing padding is added,
            // and apn2 and country are not written. Example: with every string empty, 8 + six
            // UTF-16 terminators of 2 bytes + two ASCII terminators of 1 byte gives 22 bytes.
            int size = 8
                + getUnicodeByteCount(profile.profileName)
                + getUnicodeByteCount(profile.name)
                + getUnicodeByteCount(profile.password)
                + getUnicodeByteCount(profile.dns1)
                + getUnicodeByteCount(profile.dns2)
                + getAsciiByteCount(profile.apn)
                + getAsciiByteCount(profile.authenticationProtocols)
                + getUnicodeByteCount(profile.staticIP);

            byte[] data
                = new byte[size];

            uint pointer = 0;

            // Write order must match the read order in PayloadToProfileList. The strings carry no
            // length prefix and are found only by their terminators, so a reordered field would
            // shift every later one.
            UintToArray(ref data, pointer, (uint)profile.id);
            pointer += 4;
            UintToArray(ref data, pointer, (uint)(profile.askForPwd ? 1 : 0));
            pointer += 4;
            UnicodeStringToArray(ref data, ref pointer, profile.profileName);
            UnicodeStringToArray(ref data, ref pointer, profile.name);
            UnicodeStringToArray(ref data, ref pointer, profile.password);
            UnicodeStringToArray(ref data, ref pointer, profile.dns1);
            UnicodeStringToArray(ref data, ref pointer, profile.dns2);
            AsciiStringToArray(ref data, ref pointer, profile.apn);
            AsciiStringToArray(ref data, ref pointer, profile.authenticationProtocols);
            UnicodeStringToArray(ref data, ref pointer, profile.staticIP);

            return data;
        }

        //converts the payload from corelib profilechanged to a list of profiles
        internal static List<Profile> ProfileChangedPayloadToProfileList(this byte[] payload)
        {
            List<Profile> profiles = new List<Profile>();
            // At least eight bytes are needed for the two header words; a shorter payload gives an
            // empty list and reports no error.
            if (8 <= payload.Length)
            {
                // The word at offset 0 is not read. The record count is the word at offset 4, and
                // records start at offset 8.
                uint p_pointer = 4;

                int noOfProfiles = (int)ConverterXP.ArrayToUint(payload, p_pointer);
                p_pointer += 4;

                //Add all profiles
                for (int i = 0; i < noOfProfiles && p_pointer < payload.Length; i++)
                {
                    Profile tempProfile = new Profile();

                    // Records have the basic profile layout, the same as in PayloadToProfileList
                    // without the extended fields, and are padded to 4 bytes the same way.
                    tempProfile.id = (int)ConverterXP.ArrayToUint(payload, p_pointer);
                    p_pointer += 4;
                    tempProfile.askForPwd = (ConverterXP.ArrayToUint(payload, p_pointer) == 0) ? false : true;
                    p_pointer += 4;
                    tempProfile.profileName = ConverterXP.ArrayToUnicodeString(payload, ref p_pointer);
                    tempProfile.name = ConverterXP.ArrayToUnicodeString(payload, ref p_pointer);
                    tempProfile.password = ArrayToUnicodeString(payload, ref p_pointer);
                    tempProfile.dns1 = ArrayToUnicodeString(payload, ref p_pointer);
                    tempProfile.dns2 = ArrayToUnicodeString(payload, ref p_pointer);
                    tempProfile.apn = ArrayToASCIIString(payload, ref p_pointer);
                    tempProfile.authenticationProtocols = ArrayToASCIIString(payload, ref p_pointer);
                    tempProfile.staticIP = ConverterXP.ArrayToUnicodeString(payload, ref p_pointer);

                    ConverterXP.Padd(ref p_pointer);

                    profiles.Add(tempProfile);
                }
            }
            return profiles;
        }
        //End profiles
        //----------------------------------------------------------

        //----------------------------------------------------------
        //GPS

        //Gps state
        internal static GpsState PayloadToGpsState(byte[] data, ref int err)
        {
            GpsState state = new GpsState();

            // Exactly five 4-byte words are expected; any other length sets err to INTERNAL_ERROR.
            if (data.Length != 20)
            {
                err = (int)Errors.INTERNAL_ERROR;
                return state;
            }

            // Words in order: mode, fix interval, status, temperature status and A-GPS status.
            // Each is a raw enum cast, so a value with no member is kept as its number.
            state.gpsMode = (GPSMode)ArrayToUint(data, 0);
            state.fixInterval = (int)ArrayToUint(data, 4);
            state.gpsStatus = (GPSStatus)ArrayToUint(data, 8);
            state.gpsTemperature = (GpsTemperatureStatus)ArrayToUint(data, 12);
            state.gpsAgpsStatus = (GPSAgpsStatus)ArrayToUint(data, 16);

            return state;
        }

        //SetGPS
        internal static byte[] EnableGpsToArray(GPSMode mode, int fixInterval, ref int err)
        {
            // The payload is the mode word and the fix interval word; in LTO mode the proxy
            // address follows as zero-terminated ASCII, so the buffer is sized for it before
            // anything is written.
            int size;
            string proxyAddress = String.Empty;
            if (mode == GPSMode.LTO)
            {
                // The proxy lookup happens only for LTO and before the interval is checked, so it
                // runs even when the call then fails on the interval.
                proxyAddress = GetProxy();
                if (proxyAddress == null) //Just to be sure
                {
                    proxyAddress = String.Empty;
                }
                size = (8 + getAsciiByteCount(proxyAddress));
            }
            else
            {
                size = 8;
            }
            byte[] data = new byte[size];


            // Mode codes are 0 for Disabled, 1 for Standalone, 2 for LTO and 3 for Supl. Any other
            // GPSMode leaves the first word at 0, the same bytes as Disabled.
            switch (mode)
            {
                case GPSMode.Disabled:
                    UintToArray(ref data, 0, 0);
                    break;
                case GPSMode.Standalone:
                    UintToArray(ref data, 0, 1);
                    break;
                case GPSMode.LTO:
                    UintToArray(ref data, 0, 2);
                    break;
                case GPSMode.Supl:
                    UintToArray(ref data, 0, 3);
                    break;
            }

            //Valid fix allocation in corelib 0 - 60
            if (fixInterval < 0 || fixInterval > 60)
            {
                // An interval outside 0 to 60 sets err to 1010 and returns the buffer with the
                // mode written and the interval word still 0.
                err = 1010;
                return data;
            }
            UintToArray(ref data, 4, (uint)fixInterval);

            if (mode == GPSMode.LTO)
            {
                // The proxy string starts right after the two words, at offset 8, and fills the
                // rest of the buffer exactly.
                uint pointer = 8;
                AsciiStringToArray(ref data, ref pointer, proxyAddress);
            }

            return data;
        }

        /// <summary>
        /// Asks the default web proxy which proxy it would use for a fixed probe address. If the
        /// answer equals the probe address itself, no proxy is in use and "" is returned; otherwise
        /// the proxy's absolute URI is returned.
        /// </summary>
        private static string GetProxy()
        {
            //Get proxyaddress
            Uri proxyUri = WebRequest.DefaultWebProxy.GetProxy(new Uri("http://www.microsoft.com"));
            if (proxyUri.Equals("http://www.microsoft.com"))
            {
                return "";
            }
            else
            {
                return proxyUri.AbsoluteUri;
            }

        }

        //SupplConfig
        internal static byte[] GpsSuplConfigToArray(GpsSuplConfig config)
        {
            // Layout is two flag words, five zero-terminated ASCII strings, padding to a 4-byte
            // boundary, then the automatic-configuration flag word. The size is built the same
            // way: the header plus the strings, rounded up by Padd, plus 4.
            int size
                = (8
                + getAsciiByteCount(config.slpAddress)
                + getAsciiByteCount(config.userName)
                + getAsciiByteCount(config.password)
                + getAsciiByteCount(config.apn)
                + getAsciiByteCount(config.authenticationProtocols));

            //Ensure padding
            uint temp = (uint)size;
            // Example: slpAddress "ab" with the other four strings empty gives 8 + 3 + 1 + 1 + 1 +
            // 1 = 15, rounded to 16, plus 4 = 20 bytes. The writes below end the strings at 15,
            // pad to 16 and put the last flag in bytes 16 to 19.
            Padd(ref temp);
            size = (int)temp;
            size = size + 4;
            //
            uint pointer = 0;
            byte[] data = new byte[size];

            UintToArray(ref data, pointer, config.enableSupl ? (uint)1 : (uint)0);
            pointer += 4;
            UintToArray(ref data, pointer, config.allowNetworkInitiatedSupl ? (uint)1 : (uint)0);
            pointer += 4;

            AsciiStringToArray(ref data, ref pointer, config.slpAddress);
            AsciiStringToArray(ref data, ref pointer, config.userName);
            AsciiStringToArray(ref data, ref pointer, config.password);
            AsciiStringToArray(ref data, ref pointer, config.apn);
            AsciiStringToArray(ref data, ref pointer, config.authenticationProtocols);

            // This padding must match the padding applied to size above; otherwise the last flag
            // would be written at the wrong offset or outside the buffer. The pad bytes stay 0.
            Padd(ref pointer);
			
            UintToArray(ref data, pointer, config.isAutomaticSuplConfigUsed ? (uint)1 : (uint)0);
            pointer += 4;

            return data;
        }

        internal static GpsSuplConfig PayloadToGpsSuplConfig(this byte[] data)
        {
            // Reads the SUPL configuration from the start of the payload.
            return PayloadToGpsSuplConfig(data, 0);
        }

        internal static GpsSuplConfig PayloadToGpsSuplConfig(this byte[] data, uint pointer)
        {
            // Mirror of GpsSuplConfigToArray, starting at pointer: two flag words (nonzero is
            // true), five ASCII strings, padding to 4 bytes, then the automatic-configuration
            // flag. pointer is a value parameter, so the caller's offset does not move.
            GpsSuplConfig config = new GpsSuplConfig();

            config.enableSupl = (ArrayToUint(data, pointer) != 0 ? true : false);
            pointer += 4;
            config.allowNetworkInitiatedSupl = (ArrayToUint(data, pointer) != 0 ? true : false);
            pointer += 4;

            config.slpAddress = ArrayToASCIIString(data, ref pointer);
            config.userName = ArrayToASCIIString(data, ref pointer);
            config.password = ArrayToASCIIString(data, ref pointer);
            config.apn = ArrayToASCIIString(data, ref pointer);
            config.authenticationProtocols = ArrayToASCIIString(data, ref pointer);

            // Without this Padd, the last flag would be read from the pad bytes instead of from
            // its aligned word.
            ConverterXP.Padd(ref pointer);

            config.isAutomaticSuplConfigUsed 
                = (ArrayToUint(data, pointer) != 0 ? true : false);            

            return config;
        }

        internal static GpsSupport PayloadToGpsSupport(byte[] data)
        {
            // Four flag words: standalone, LTO, SUPL and single-shot, with nonzero meaning
            // supported. A missing word reads as 0, that is, unsupported.
            GpsSupport gpsSupport = new GpsSupport();

            gpsSupport.standAlone = ArrayToUint(data, 0) == 0 ? false : true;
            gpsSupport.lto = ArrayToUint(data, 4) == 0 ? false : true;
            gpsSupport.supl = ArrayToUint(data, 8) == 0 ? false : true;
            gpsSupport.singleShot = ArrayToUint(data, 12) == 0 ? false : true;
            //because some loaders does not update with this information we must ensure that the value is
            // still correct!!!
            if (data.Length == 12)
            {
                // With exactly three words, ArrayToUint read the single-shot word as 0, and it is
                // overridden to true here. Other short lengths keep false.
                gpsSupport.singleShot = true;
            }

            return gpsSupport;
        }

        internal static byte[] GpsSuplNotifyAnswereToPayload(int p_messageID, bool p_allow)
        {
            // Eight bytes: the message ID word, then 1 to allow or 0 to refuse.
            // CertificateUnknownAnswerToPayload builds the same layout.
            byte[] data = new byte[8];
            ConverterXP.UintToArray(ref data, 0, (uint)p_messageID);
            ConverterXP.UintToArray(ref data, 4, p_allow == true ? (uint)1 : (uint)0);
            return data;
        }

        internal static GpsAutoSensingConfig PayloadToGpsAutoSensingConfig(byte[] data)
        {
            // Three words: the auto-sensing flag (nonzero is true), the GPS mode as a raw cast,
            // and the fix interval, the order GpsAutoSensingConfigToPayload writes.
            uint pointer = 0;

            GpsAutoSensingConfig gpsAutoSensingConfig
                = new GpsAutoSensingConfig();

            gpsAutoSensingConfig.isAutoSensingEnabled
                = (ArrayToUint(data, pointer) == 0 ? false : true);
            pointer += 4;

            gpsAutoSensingConfig.gpsMode = (GPSMode)ArrayToUint(data, pointer);
            pointer += 4;

            gpsAutoSensingConfig.fixInterrval
                = (int)ArrayToUint(data, pointer);

            return gpsAutoSensingConfig;
        }

        internal static byte[] GpsAutoSensingConfigToPayload(GpsAutoSensingConfig config)
        {
            //isAutoSensingEnabled, gpsMode, fixInterrval = 4 bytes each
            byte[] data = new byte[4 + 4 + 4];

            // The enabled flag is written as 1 or 0. Mode and interval are written as their uint
            // bit patterns, so a negative interval comes out as a large unsigned value.
            UintToArray(ref data, 0, config.isAutoSensingEnabled ? (uint)1 : (uint)0);
            UintToArray(ref data, 4, (uint)config.gpsMode);
            UintToArray(ref data, 4 + 4, (uint)config.fixInterrval);

            return data;
        }
        //End GPS
        //----------------------------------------------------------

        //----------------------------------------------------------
        // Device Control

        internal static byte[] ChangeSimPasswordToPayload(
            string oldPin,
            string newPin)
        {
            // Old PIN then new PIN, each as zero-terminated ASCII, with no length words. Example:
            // "1234" and "5678" give 5 + 5 = 10 bytes.
            byte[] data = new byte[getAsciiByteCount(oldPin) + getAsciiByteCount(newPin)];

            uint pointer = 0;

            AsciiStringToArray(ref data, ref pointer, oldPin);
            AsciiStringToArray(ref data, ref pointer, newPin);

            return data;
        }

        internal static byte[] VerifyPinToPayload(SimUnlockType mode, string pin, string puk)
        {
            byte[] data;

            // Both forms start with the unlock type word. For Puk, the PUK comes first and the PIN
            // second; for any other type, only the PIN follows and puk is ignored.
            if (mode == SimUnlockType.Puk)
            {
                // Example: PUK "12345678" and PIN "1234" give 4 + 9 + 5 = 18 bytes, with the PUK
                // at offset 4 and the PIN at offset 13.
                int size = 4 + getAsciiByteCount(pin) + getAsciiByteCount(puk);

                uint pointer = 0;
                data = new byte[size];
                UintToArray(ref data, 0, (uint)mode);
                pointer += 4;

                AsciiStringToArray(ref data, ref pointer, puk);
                AsciiStringToArray(ref data, ref pointer, pin);
            }
            else
            {
                int size = 4 + getAsciiByteCount(pin);
                uint pointer = 0;
                data = new byte[size];
                UintToArray(ref data, 0, (uint)mode);
                pointer += 4;


                AsciiStringToArray(ref data, ref pointer, pin);

            }

            return data;
        }

        internal static UnlockResult PayloadToUnlockResult(byte[] payload)
        {
            // Any length other than exactly two words gives an UnlockResult with error 1011 and
            // both counts 0. A valid reply fills pin from the first word and puk from the second,
            // with error 0.
            if (payload.Length != 8)
            {
                UnlockResult unlockRes = new UnlockResult();
                unlockRes.error = 1011;
                unlockRes.pin = 0;
                unlockRes.puk = 0;
                return unlockRes;
            }

            UnlockResult unlockResult = new UnlockResult();
            unlockResult.pin = (int)ArrayToUint(payload, 0);
            unlockResult.puk = (int)ArrayToUint(payload, 4);
            unlockResult.error = 0;

            return unlockResult;
        }

        internal static LockType PayloadToLockType(this byte[] data, ref int err)
        {
            // Exactly one word is expected; any other length sets err to INTERNAL_ERROR and
            // returns Unknown.
            if (data.Length != 4)
            {
                err = (int)Errors.INTERNAL_ERROR;
                return LockType.Unknown;
            }


            SIMLOCK_STATE lockState = (SIMLOCK_STATE)ArrayToUint(data, 0);

            // The busy, failure, wrong-SIM and unknown states all map to Unknown, while a value
            // with no SIMLOCK_STATE case gives Other, so Unknown and Other come from different
            // inputs.
            switch (lockState)
            {
                case SIMLOCK_STATE.SIM_NOT_INSERTED:
                    return LockType.NoSim;
                case SIMLOCK_STATE.SIM_READY:
                    return LockType.Ready;
                case SIMLOCK_STATE.SIM_PIN_LOCKED:
                    return LockType.Pin;
                case SIMLOCK_STATE.SIM_PUK_LOCKED:
                    return LockType.Puk;
                case SIMLOCK_STATE.SIM_PIN2_LOCKED:
                    return LockType.PinTwo;
                case SIMLOCK_STATE.SIM_PUK2_LOCKED:
                    return LockType.PukTwo;
                case SIMLOCK_STATE.PH_SIM_PIN_LOCKED:
                    return LockType.Phone;
                case SIMLOCK_STATE.PH_NET_PIN_LOCKED:
                    return LockType.Network;
                case SIMLOCK_STATE.PH_NETSUB_PIN_LOCKED:
                    return LockType.NetworkSubset;
                case SIMLOCK_STATE.PH_SP_PIN_LOCKED:
                    return LockType.ServiceProvider;
                case SIMLOCK_STATE.PH_CORP_PIN_LOCKED:
                    return LockType.Corporate;
                case SIMLOCK_STATE.PH_ESL_PIN_LOCKED:
                    return LockType.Extended;
                case SIMLOCK_STATE.SIM_BUSY:
                    return LockType.Unknown;
                case SIMLOCK_STATE.SIM_FAILURE:
                    return LockType.Unknown;
                case SIMLOCK_STATE.SIM_WRONG:
                    return LockType.Unknown;
                case SIMLOCK_STATE.SIM_BLOCKED:
                    return LockType.Blocked;
                case SIMLOCK_STATE.SIM_UNKNOWN_STATE:
                    return LockType.Unknown;
                default:
                    return LockType.Other;
            }
        }

        /// <summary>
        /// Reads one SIM_HOTSWAP_STATE word at offset and moves offset past it. Only
        /// SIM_HOTSWAP_NEW_INSERTED counts as inserted; a missing word reads as 0, removed.
        /// </summary>
        internal static bool PayloadToSIMInserted(this byte[] data, ref int offset)
        {
            SIM_HOTSWAP_STATE state = (SIM_HOTSWAP_STATE)ArrayToUint(data, (uint)offset);
            // offset moves by 4 even when the word was missing, since the field has a fixed size.
            offset += 4;

            return state == SIM_HOTSWAP_STATE.SIM_HOTSWAP_NEW_INSERTED;
        }

        internal static byte[] LockTypeAndPinToPayload(SimUnlockType locktype, string pin)
        {
            //locktype is uint (4 bytes) Pin string is over 1 byte

            int size = 4 + getAsciiByteCount(pin);

            byte[] data = new byte[size];
            uint pointer = 0;

            // The lock type word is followed by the PIN as zero-terminated ASCII at offset 4, the
            // same layout VerifyPinToPayload uses for a non-PUK type.
            UintToArray(ref data, 0, (uint)locktype);
            pointer += 4;

            AsciiStringToArray(ref data, ref pointer, pin);

            return data;
        }

        internal static SimlockFacilityState QuerySimlockPayloadToSimlockFacilityState(byte[] payload)
        {
            // Any value without a case maps to LockNotAvailable, the same as an explicit
            // not-available reply.
            switch ((SIMLOCK_FACILITY_STATE)ArrayToUint(payload, 0))
            {
                case SIMLOCK_FACILITY_STATE.LOCK_FACILITY_NOT_ACTIVE:
                    return SimlockFacilityState.LockNotActive;
                case SIMLOCK_FACILITY_STATE.LOCK_FACILITY_ACTIVE:
                    return SimlockFacilityState.LockActive;
                case SIMLOCK_FACILITY_STATE.LOCK_FACILITY_NOT_AVAILABLE:
                    return SimlockFacilityState.LockNotAvailable;
                default:
                    return SimlockFacilityState.LockNotAvailable;
            }
        }

        internal static int PayloadToMobileCountryCode(byte[] data, ref int err)
        {
            // The payload is the IMSI as ASCII text, and its first three characters are parsed as
            // the country code. Example: "123456789" gives 123.
            string imsi = ArrayToASCIIString(data);

            int value = 0;
            try
            {
                // A string shorter than three characters makes Substring throw, and non-digits
                // make int.Parse throw; either sets err to TYPE_CONVERSION_ERROR and returns 0.
                value = int.Parse(imsi.Substring(0, 3));
            }
            catch (Exception)
            {
                err = (int)Errors.TYPE_CONVERSION_ERROR;
            }
            return value;
        }

        internal static int PayloadToMobileNetworkCode(byte[] payLoadImsi, byte[] payLoadMncLength, ref int err)
        {
            string imsi = ArrayToASCIIString(payLoadImsi);
            // The network code length comes from a separate one-word payload and must be 2 or 3.
            // It sets how many IMSI characters after the first three are parsed. Example: IMSI
            // "123456789" with length 2 takes "45" and gives 45; with length 3 it gives 456.
            int mncLength = (int)ArrayToUint(payLoadMncLength, 0);

            // -1 is returned for any failure, with err set to TYPE_CONVERSION_ERROR.
            int value = -1;
            if (mncLength == 2 || mncLength == 3)
            {
                try
                {
                    value = int.Parse(imsi.Substring(3, mncLength));
                }
                catch (SystemException)
                {
                    err = (int)Errors.TYPE_CONVERSION_ERROR;
                }
            }
            else
            {
                err = (int)Errors.TYPE_CONVERSION_ERROR;
            }
            return value;
        }

        internal static int PayloadToRssi(byte[] data, ref int err)
        {
            // The reply is comma-separated ASCII text, and the second field is taken as the signal
            // value. Example: "5,17" gives 17; text without a comma sets err and returns 0.
            string rssi = ArrayToASCIIString(data);
            string[] parts = rssi.Split(new Char[] { ',' });
            if (parts.Length < 2)
            {
                err = (int)Errors.TYPE_CONVERSION_ERROR;
                return 0;
            }

            int rssiIntVal = 0;
            try
            {
                // int.Parse accepts surrounding spaces but fails on other text, which sets err to
                // TYPE_CONVERSION_ERROR and returns 0.
                rssiIntVal = int.Parse(parts[1]);
            }
            catch
            {
                err = (int)Errors.TYPE_CONVERSION_ERROR;
            }

            return rssiIntVal;
        }

        /// <summary>
        /// Interval word, then level word: the layout the WM_CMD_GET_RSSI_REPORTING reply is read
        /// with.
        /// </summary>
        internal static byte[] SignalStrengthReportingToPayload(int interval, int level)
        {
            // Both values pass through uint casts, so negative inputs are written as their
            // two's-complement bit patterns.
            byte[] data = new byte[8];
            UintToArray(ref data, 0, (uint)interval);
            UintToArray(ref data, 4, (uint)level);

            return data;
        }

        internal static string PayloadToFirmwareBuildDate(byte[] payload, ref int err)
        {
            string buildDate = String.Empty;

            // The reply is ASCII text split on ';', and the build date is the second field.
            // Example: "A;B;C" gives "B". Text without ';' has no second field, so the index
            // throws, err is set to TYPE_CONVERSION_ERROR and "" is returned.
            try
            {
                string[] version = ArrayToASCIIString(payload).Split(';');
                buildDate = version[1];
            }
            catch
            {
                err = (int)Errors.TYPE_CONVERSION_ERROR;
            }

            return buildDate;
        }

        internal static string PayloadToFirmwareVersion(byte[] payload, ref int err)
        {
            string firmwareVersion = string.Empty;

            // The version is the first ';'-separated field. Split always returns at least one
            // element, so text without ';' gives the whole string.
            try
            {
                string[] version = ArrayToASCIIString(payload).Split(';');
                firmwareVersion = version[0];
            }
            catch
            {
                err = (int)Errors.TYPE_CONVERSION_ERROR;
            }

            return firmwareVersion;
        }

        internal static DataCount PayloadToDataCount(byte[] data, ref int err)
        {
            // Accepts 24- or 40-byte replies; any other length sets err to INTERNAL_ERROR and
            // returns a default DataCount.
            if (data.Length != 24 && data.Length != 40)
            {
                err = (int)Errors.INTERNAL_ERROR;
                return new DataCount();
            }
            else
            {
                DataCount dataCount = new DataCount();
                // Tx, Rx and time each sit in an 8-byte slot, at offsets 0, 8 and 16, and only the
                // lower four bytes of each slot are read. The extra 16 bytes of the 40-byte form
                // are not read.
                dataCount.TxBytes = ConverterXP.ArrayToUint(data, 0);
                dataCount.RxBytes = ConverterXP.ArrayToUint(data, 8);
                dataCount.Milliseconds = ConverterXP.ArrayToUint(data, 16);
                return dataCount;
            }
        }

        internal static AccumulativeStatistics PayloadToAccumulativeStatistics(byte[] data, ref int err)
        {
            // Only a 24-byte payload is accepted; otherwise err is INTERNAL_ERROR and a default
            // object is returned.
            if (data.Length != 24)
            {
                err = (int)Errors.INTERNAL_ERROR;
                return new AccumulativeStatistics();
            }
            else
            {
                AccumulativeStatistics accumulativeStatistics = new AccumulativeStatistics();                
                // Same slot layout as PayloadToDataCount: the low words of three 8-byte slots, at
                // offsets 0, 8 and 16.
                accumulativeStatistics.TxBytes = ConverterXP.ArrayToUint(data, 0);
                accumulativeStatistics.RxBytes = ConverterXP.ArrayToUint(data, 8);
                accumulativeStatistics.Milliseconds = ConverterXP.ArrayToUint(data, 16);
                return accumulativeStatistics;
            }
        }

        internal static byte[] RadioModeToPayload(RadioMode radioMode, bool turnOn)
        {
            // Starts empty, so when turnOn is true a RadioMode with no case below yields a
            // zero-length payload.
            byte[] data = new byte[0];

            if (turnOn)
            {
                // Radio codes are 1 for ThreeGPreferred, 5 for TwoG and 6 for ThreeG;
                // PayloadToRadioMode maps the same three values back.
                switch (radioMode)
                {
                    case RadioMode.ThreeGPreferred:
                        data = ConverterXP.UintToArray(0x00000001);
                        break;
                    case RadioMode.TwoG:
                        data = ConverterXP.UintToArray(0x00000005);
                        break;
                    case RadioMode.ThreeG:
                        data = ConverterXP.UintToArray(0x00000006);
                        break;
                }
            }
            else
            {
                // Turning the radio off sends code 4, whatever radioMode is.
                data = ConverterXP.UintToArray(0x00000004);
            }

            return data;
        }

        internal static RadioMode PayloadToRadioMode(byte[] data, ref int err)
        {
            // A length other than one word sets err to INTERNAL_ERROR. Both error paths still
            // return ThreeGPreferred, so callers must check err to tell them apart from a real
            // reply.
            if (data.Length != 4)
            {
                err = (int)Errors.INTERNAL_ERROR;
                return RadioMode.ThreeGPreferred;
            }

            int radioMode = (int)ConverterXP.ArrayToUint(data, 0);
            switch (radioMode)
            {
                case 1:
                    return RadioMode.ThreeGPreferred;
                case 5:
                    return RadioMode.TwoG;
                case 6:
                    return RadioMode.ThreeG;
                // Any other code, including the 4 that RadioModeToPayload sends for off, sets err
                // to RADIOMODE_UNKNOWN.
                default:
                    err = (int)Errors.RADIOMODE_UNKNOWN;
                    return RadioMode.ThreeGPreferred;
            }
        }

        internal static byte[] SetPlmnModeToPayload(int automatic, PLMNData data, ref int err)
        {
            byte[] payload;
            // automatic equal to 0 sends a single zero word. Any other value sends three words: 1,
            // the network code parsed as a number, and an access technology word.
            if (automatic == 0)
            {
                payload = ConverterXP.UintToArray(0);
            }
            else
            {
                payload = new byte[12];

                ConverterXP.UintToArray(ref payload, 0, 1);
                try
                {
                    // Example: networkCode "12345" is written as the number 12345, not as text.
                    ConverterXP.UintToArray(ref payload, 4, (uint)int.Parse(data.networkCode));
                }
                catch
                {
                    // A network code that cannot be parsed sets err to INTERNAL_ERROR and returns
                    // the payload with only the first word filled.
                    err = (int)Errors.INTERNAL_ERROR;
                    return payload;
                }
                // rat 1 is sent as 2 and every other rat value as 0; PayloadToPlmnList reads "1"
                // or "2" back as rat 1.
                ConverterXP.UintToArray(ref payload, 8, (uint)(data.rat == 1 ? 2 : 0));

            }

            return payload;
        }

        internal static ArrayList PayloadToPlmnList(this byte[] data)
        {

            // Parses the network list text: parenthesised entries separated by "),(", each holding
            // availability, short name, long name, network code and access technology, separated
            // by commas.
            string[] split = new[] { "),(" };
            char[] charsTrimedResult = new char[] { ',', ' ', '(', ')', '\0' };
            char[] charsToSplitBy = new char[] { ',' };
            string s1 = ConverterXP.ArrayToASCIIString(data);

            // Trimming strips the outer '(' and ')', plus commas, spaces and zero bytes at both
            // ends, so only the inner separators remain for the split.
            string s2 = s1.Trim(charsTrimedResult);

            // Example: (2,"AB","Long AB","12345",2),(1,"","CD","67890",0) splits into two entries.
            // The first gives availability 2, name AB, code 12345 and rat 1; the second gives name
            // CD, taken from the long name because the short one is empty, and rat 0.
            string[] s3 = s2.Split(split, StringSplitOptions.RemoveEmptyEntries);

            ArrayList al = new ArrayList();

            foreach (string plmn in s3)
            {
                NetworkData np = new NetworkData();
                string[] values = plmn.Split(charsToSplitBy);

                // Only entries with exactly five fields are kept, so an entry whose names contain
                // a comma, or one with extra fields, is dropped.
                if (values.Length == 5)
                {
                    // A non-numeric availability makes int.Parse throw, and that entry is skipped
                    // through continue; later entries are still read.
                    try
                    {
                        np.availability = (Availability)int.Parse(values[0]);
                        string shortName = values[1].Trim(charsTrimedResult).Replace("\"", "");
                        string longName = values[2].Trim(charsTrimedResult).Replace("\"", "");
                        np.name = shortName.Equals(String.Empty) ? longName : shortName;
                        np.networkCode = values[3].Trim(charsTrimedResult).Replace("\"", "");
                        // The access technology field is compared untrimmed: "0" gives 0, "1" or
                        // "2" give 1, and anything else gives -1.
                        if (values[4].Equals("0"))
                        {
                            np.rat = 0;
                        }
                        else if (values[4].Equals("2") || values[4].Equals("1"))
                        {
                            np.rat = 1;
                        }
                        else
                            np.rat = -1;
                    }
                    catch
                    {
                        continue;
                    }

                    al.Add(np);
                }
            }
            return al;
        }

        internal static byte GetByteFromBool(bool val)
        {
            // Returns 1 for true and 0 for false.
            return Convert.ToByte(val);
        }

        internal static byte[] FrequencyBandsToPayload(List<FrequencyBand> frequencyBands)
        {
            //Get byte length
            int size = 4 + (frequencyBands.Count * 8);

            //create variable
            uint pointer = 0;
            // Layout is the band count word, then for each band its type word and an enabled word
            // of 1 or 0. Example: two bands give 4 + 2 * 8 = 20 bytes.
            byte[] data = new byte[size];

            //Done creating vatiable to fill

            //Add size
            ConverterXP.UintToArray(ref data, pointer, (uint)frequencyBands.Count);
            pointer += 4;

            //Add the bands
            for (int i = 0; i < frequencyBands.Count ; i++)
            {
                //Add band type
                ConverterXP.UintToArray(ref data, pointer, (uint)frequencyBands[i].type);
                pointer += 4;

                //Add is enabled
                ConverterXP.UintToArray(ref data, pointer, (uint)(frequencyBands[i].isEnabled ? 1 : 0));
                pointer += 4;
            }
            return data;
        }

        internal static List<FrequencyBand> PayloadToFrequencyBands(byte[] data)
        {

            // A payload too short for the count word gives an empty list. Otherwise each band
            // takes two words, and reading stops at the stated count or at the end of the payload;
            // a band whose enabled word is missing reads as disabled.
            List<FrequencyBand> frequencyBands = new List<FrequencyBand>();

            if (data.Length < 4)
            {
                return frequencyBands;
            }

            //Create a pointer and init it
            uint pointer = 0;
            uint noOfBands = ArrayToUint(data, pointer);
            //Increment
            pointer += 4;

            //Fetch bands
            for (int i = 0; i < noOfBands && pointer < data.Length; i++)
            {
                FrequencyBand freqBand = new FrequencyBand();

                freqBand.type = (FrequencyBands)ConverterXP.ArrayToUint(data, pointer);
                pointer += 4;

                freqBand.isEnabled = (ConverterXP.ArrayToUint(data, pointer) == 0) ? false : true;
                pointer += 4;

                //Add to band structure to list                
                frequencyBands.Add(freqBand);
            }

            //Return list of bands
            return frequencyBands;
        }

        //Connect 
        internal static ConnectionState ArrayToConnectionState(this byte[] payload)
        {
            // A payload shorter than one word gives Unkonown; only the first word is read.
            if (payload.Length < 4)
                return ConnectionState.Unkonown;

            CONNECTION_STATE state = (CONNECTION_STATE)(int)ArrayToUint(payload, 0);
            // CONNECTING maps to ConnectingStart and ACQUIRING_IP to ConnectingAuthenticating; any
            // state without a case gives Unkonown.
            switch (state)
            {
                case CONNECTION_STATE.NOT_CONNECTED:
                    return ConnectionState.Disconnected;
                case CONNECTION_STATE.CONNECTED:
                    return ConnectionState.Connected;
                case CONNECTION_STATE.CONNECTING:
                    return ConnectionState.ConnectingStart;
                case CONNECTION_STATE.ACQUIRING_IP:
                    return ConnectionState.ConnectingAuthenticating;
                default:
                    return ConnectionState.Unkonown;
            }
        }

        internal static NetworkStatus PayloadToNetworkStatus(this byte[] payload)
        {
            // Layout is a registration word, a service word, then the operator name and the
            // network code as zero-terminated ASCII, starting at offset 8.
            NetworkStatus status = new NetworkStatus();
            REG_STATE registration = (REG_STATE)ArrayToUint(payload, 0);
            SERVICE_TYPE service = (SERVICE_TYPE)ArrayToUint(payload, 4);
            uint pointer = 8;
            status.OperatorName = ArrayToASCIIString(payload, ref pointer);
            status.networkCode = ArrayToASCIIString(payload, ref pointer);

            // hasService is true only for home and roaming registration; every other state,
            // including values with no case, gives false.
            switch (registration)
            {
                case REG_STATE.REG_DENIED:
                    status.registration = RegistrationType.Denied;
                    status.hasService = false;        //(Assumption)
                    break;
                case REG_STATE.REG_NOT_REGISTERED:
                    status.registration = RegistrationType.None;
                    status.hasService = false;
                    break;
                case REG_STATE.REG_REGISTERED_HOME:
                    status.registration = RegistrationType.Home;
                    status.hasService = true;
                    break;
                case REG_STATE.REG_ROAMING:
                    status.registration = RegistrationType.Roaming;
                    status.hasService = true;
                    break;
                case REG_STATE.REG_SEARCHING:
                    status.registration = RegistrationType.Searching;
                    status.hasService = false;        //(Assumption)
                    break;
                default:
                    status.registration = RegistrationType.Unknown;
                    status.hasService = false;
                    break;
            }

            // Service values without a case fall through to Unknown, the same as SERVICE_UNKNOWN.
            switch (service)
            {
                case SERVICE_TYPE.SERVICE_GPRS:
                    status.service = ServiceType.Gprs;
                    break;
                case SERVICE_TYPE.SERVICE_EGPRS:
                    status.service = ServiceType.Edge;
                    break;
                case SERVICE_TYPE.SERVICE_UMTS:
                    status.service = ServiceType.Umts;
                    break;
                case SERVICE_TYPE.SERVICE_HSDPA:
                    status.service = ServiceType.Hsdpa;
                    break;
                case SERVICE_TYPE.SERVICE_UNKNOWN:
                default:
                    status.service = ServiceType.Unknown;
                    break;
            }


            // Reads the IMSI from the shared static WMCoreClient.Imsi and treats null as empty, so
            // the StartsWith calls below always have a string. The result therefore depends on
            // that value being set before this call.
            string imsi = WMCoreClient.Imsi == null ? "" : WMCoreClient.Imsi;
            // For one fixed network code, a roaming result becomes Home with a fixed operator name
            // when the IMSI starts with either of two fixed prefixes. The two checks differ only
            // in the prefix and the name they set, and hasService, already true for roaming, stays
            // true.
            if(status.networkCode == "24004" && status.registration == RegistrationType.Roaming && imsi.StartsWith("24002"))
            {
                status.registration = RegistrationType.Home;
                status.OperatorName = "3";
            }
            if (status.networkCode == "24004" && status.registration == RegistrationType.Roaming && imsi.StartsWith("24008"))
            {
                status.registration = RegistrationType.Home;
                status.OperatorName = "Telenor SE";
            }

            return status;
        }

        /// <summary>
        /// Maps a REG_STATE word as PayloadToNetworkStatus does. Values outside REG_STATE give
        /// Unknown.
        /// </summary>
        internal static RegistrationType UintToRegistrationType(this uint value)
        {
            switch ((REG_STATE)value)
            {
                case REG_STATE.REG_NOT_REGISTERED:
                    return RegistrationType.None;
                case REG_STATE.REG_REGISTERED_HOME:
                    return RegistrationType.Home;
                case REG_STATE.REG_SEARCHING:
                    return RegistrationType.Searching;
                case REG_STATE.REG_DENIED:
                    return RegistrationType.Denied;
                case REG_STATE.REG_ROAMING:
                    return RegistrationType.Roaming;
                default:
                    return RegistrationType.Unknown;
            }
        }

        /// <summary>
        /// The WM_CMD_GET_REGISTRATION_STATE reply holds two REG_STATE words: PS at offset 0, CS
        /// at offset 4 (the order of the PS and CS registration events).
        /// </summary>
        internal static RegistrationType PayloadToPSRegistrationType(byte[] payload)
        {
            return ArrayToUint(payload, 0).UintToRegistrationType();
        }

        internal static RegistrationType PayloadToCSRegistrationType(byte[] payload)
        {
            // Reads the CS word at offset 4; a payload shorter than eight bytes gives 0, which is
            // mapped like any other REG_STATE value.
            return ArrayToUint(payload, 4).UintToRegistrationType();
        }

        internal static Diagnosis PayloadToDiagnosis(byte[] payload)
        {
            // The first word is the device state as a raw enum cast; the second word means sleep
            // only when it is exactly 1.
            Diagnosis diag = new Diagnosis();

            diag.deviceState = (DeviceState)(int)ArrayToUint(payload, 0);
            diag.isSystemInSleep = (ArrayToUint(payload, 4) == 1);

            return diag;
        }

        //Handle phoneBook

        internal static List<PhoneBookPost> PayloadToPhoneBook(byte[] payload)
        {
            // The payload is a count word, then records of an index word followed by the number
            // and the name, both zero-terminated UTF-16, with no padding between records.
            List<PhoneBookPost> phoneBook = new List<PhoneBookPost>();

            uint pointer = 0;
            int count = (int)ArrayToUint(payload, pointer);
            pointer += 4;
            // Stops at the count or at the end of the payload. ArrayToUint returns 0 for a null or
            // empty payload, so i < count fails first and an empty list comes back without
            // payload.Length being read.
            for (int i = 0; i < count && pointer < payload.Length; i++)
            {
                PhoneBookPost post = new PhoneBookPost();
                post.index = (int)ArrayToUint(payload, pointer);
                pointer += 4;
                post.number = ArrayToUnicodeString(payload, ref pointer);
                post.name = ArrayToUnicodeString(payload, ref pointer);
                phoneBook.Add(post);
            }


            return phoneBook;
        }

        internal static byte[] PhoneBookToSavePayload(PhoneBookPost post)
        {
            // Index word followed by the number and the name as zero-terminated UTF-16: the record
            // layout PayloadToPhoneBook reads, without the leading count word. Example: number "1"
            // and name "A" give 4 + 4 + 4 = 12 bytes.
            int size = 4 + getUnicodeByteCount(post.number) + getUnicodeByteCount(post.name);

            byte[] data = new byte[size];

            uint pointer = 0;
            UintToArray(ref data, pointer, (uint)post.index);
            pointer += 4;
            UnicodeStringToArray(ref data, ref pointer, post.number);
            UnicodeStringToArray(ref data, ref pointer, post.name);

            return data;
        }

        internal static PhoneBookStorageStatus PayloadToPhoneBookStorageStatus(byte[] payload)
        {
            PhoneBookStorageStatus storage = new PhoneBookStorageStatus();
            // spaceOnSIM is the first word and nbrOfPostsOnSIM the second; missing words read as
            // 0.
            storage.spaceOnSIM = (int)ArrayToUint(payload, 0);
            storage.nbrOfPostsOnSIM = (int)ArrayToUint(payload, 4);


            return storage;
        }

        internal static byte[] CertificateUnknownAnswerToPayload(int p_messageID, bool p_allow)
        {
            // Same eight-byte layout as GpsSuplNotifyAnswereToPayload: the message ID, then 1 to
            // allow or 0 to refuse.
            byte[] data = new byte[8];
            ConverterXP.UintToArray(ref data, 0 , (uint)p_messageID);
            ConverterXP.UintToArray(ref data, 4, p_allow == true ? (uint)1 : (uint)0);

            return data;
        }

        internal static void PayloadToPinPukLeft(byte[] payload, out int pin, out int puk)
        {
            // Both counts default to -1, which is kept for a null payload or one that is not
            // exactly two words long; otherwise the first word fills pin and the second puk.
            pin = -1;
            puk = -1;

            if (payload == null)
                return;
            if (payload.Length != 8)
                return;

            pin = (int)ArrayToUint(payload, 0);
            puk = (int)ArrayToUint(payload, 4);
        }

        internal static byte[] VerifyProvisioningDocumentToPayload(int p_messageID, bool p_allow, string pin)
        {
            //set size
            int size = 4 + 4 + getAsciiByteCount(pin);
            // Message ID word, allow word of 1 or 0, then the PIN as zero-terminated ASCII at
            // offset 8. Example: PIN "1234" gives 8 + 5 = 13 bytes.
            uint pointer = 0;
            byte[] data = new byte[size];

            //set the values
            ConverterXP.UintToArray(ref data, pointer, (uint)p_messageID);
            pointer += 4;
            ConverterXP.UintToArray(ref data, pointer,p_allow == true ? (uint)1 : (uint)0);
            pointer += 4;
            AsciiStringToArray(ref data, ref pointer, pin);

            return data;
        }

        internal static byte[] ChangeDnsAddressesToPayload(string dns1, string dns2)
        {
            // Both DNS addresses as zero-terminated ASCII text, back to back, with no length or
            // count words; a null address is written as a lone zero byte.
            byte[] data = new byte[getAsciiByteCount(dns1) + getAsciiByteCount(dns2)];

            uint pointer = 0;

            AsciiStringToArray(ref data, ref pointer, dns1);
            AsciiStringToArray(ref data, ref pointer, dns2);

            return data;
        }

        internal static byte[] SendAtCommandToPayload(int milleseconds, string atCommand)
        {
            // Timeout word, then the AT command as zero-terminated ASCII at offset 4. Example:
            // "AT" with 1000 ms gives 4 + 3 = 7 bytes.
            int size = 4 + getAsciiByteCount(atCommand);

            byte[] data = new byte[size];
            uint pointer = 0;

            UintToArray(ref data, 0, (uint)milleseconds);
            pointer += 4;
            AsciiStringToArray(ref data, ref pointer, atCommand);

            return data;
        }

        internal static Position PayloadToPosition(byte[] p)
        {
            // Fields are packed without alignment: the latitude double at 0, a hemisphere byte at
            // 8, the longitude double at 9, a hemisphere byte at 17, then the altitude, horizontal
            // and vertical uncertainty words at 18, 22 and 26, for 30 bytes in all.
            Position position = new Position();

            uint pointer = 0;

            // A field that does not fit in the payload reads as 0, or as '?' for a hemisphere,
            // instead of throwing. The doubles are read in the machine byte order through
            // BitConverter.
            position.Latitude = ArrayToDouble(p, pointer);
            pointer += 8;
            position.LatitudeHemisphere = ArrayToChar(p, pointer);
            pointer += 1;
            position.Longitude = ArrayToDouble(p, pointer);
            pointer += 8;
            position.LongitudeHemisphere = ArrayToChar(p, pointer);
            pointer += 1;
            position.Altitude = ArrayToUint(p, pointer);
            pointer += 4;
            position.HorizontalUncertainty = ArrayToUint(p, pointer);
            pointer += 4;
            position.VerticalUncertainty = ArrayToUint(p, pointer);
            pointer += 4;

            return position;
        }

        internal static byte[] SetPreferredSmsStorageToPayload(SmsStorage mem1, SmsStorage mem2, SmsStorage mem3)
        {
            // Three storage words, for mem1, mem2 and mem3 in that order, 12 bytes in all.
            int size = 12;

            byte[] data = new byte[size];
            uint pointer = 0;

            ConverterXP.UintToArray(ref data, pointer, (uint)mem1);
            pointer += 4;
            ConverterXP.UintToArray(ref data, pointer, (uint)mem2);
            pointer += 4;
            ConverterXP.UintToArray(ref data, pointer, (uint)mem3);
            pointer += 4;

            return data;
        }

        internal static SmsStorageStatusPdu PayloadToSMSStorageStatusPdu(byte[] p)
        {
            // Three groups of three words, one group per memory: storage type, message count, then
            // space. That is 36 bytes in all, and missing words read as 0.
            SmsStorageStatusPdu smsStorageStatus = new SmsStorageStatusPdu();

            uint pointer = 0;

            smsStorageStatus.Mem1 = (SmsStorage)ConverterXP.ArrayToUint(p, pointer);
            pointer += 4;
            smsStorageStatus.NbrOfSmsInMem1 = (int)ConverterXP.ArrayToUint(p, pointer);
            pointer += 4;
            smsStorageStatus.SpaceOnMem1 = (int)ConverterXP.ArrayToUint(p, pointer);
            pointer += 4;

            smsStorageStatus.Mem2 = (SmsStorage)ConverterXP.ArrayToUint(p, pointer);
            pointer += 4;
            smsStorageStatus.NbrOfSmsInMem2 = (int)ConverterXP.ArrayToUint(p, pointer);
            pointer += 4;
            smsStorageStatus.SpaceOnMem2 = (int)ConverterXP.ArrayToUint(p, pointer);
            pointer += 4;

            smsStorageStatus.Mem3 = (SmsStorage)ConverterXP.ArrayToUint(p, pointer);
            pointer += 4;
            smsStorageStatus.NbrOfSmsInMem3 = (int)ConverterXP.ArrayToUint(p, pointer);
            pointer += 4;
            smsStorageStatus.SpaceOnMem3 = (int)ConverterXP.ArrayToUint(p, pointer);
            pointer += 4;

            return smsStorageStatus;
        }

        //----------------------------------------------------------
        //Module upgrade
        //Each record starts with its type word(s), followed by zero-terminated ASCII strings in
        //the order of the struct's fields, like PayloadToNetworkStatus. Missing fields read as 0
        //or "".

        /// <summary>
        /// Reply to WM_CMD_UPGRADE_GET_INFO: MODULE_UPGRADE_TYPE word, MODULE_UPDATE_STATE_TYPE
        /// word, then Model, CurrentConfig and TargetConfig.
        /// </summary>
        internal static UpgradeInfo PayloadToUpgradeInfo(byte[] payload)
        {
            UpgradeInfo info = new UpgradeInfo();

            // Both words are raw enum casts, so a value with no member is kept as its number
            // rather than rejected.
            info.Type = (ModuleUpgradeType)ArrayToUint(payload, 0);
            info.UpgradeState = (ModuleUpgradeStateType)ArrayToUint(payload, 4);
            uint pointer = 8;
            info.Model = ArrayToASCIIString(payload, ref pointer);
            info.CurrentConfig = ArrayToASCIIString(payload, ref pointer);
            info.TargetConfig = ArrayToASCIIString(payload, ref pointer);

            return info;
        }

        /// <summary>
        /// WM_EVENT_UPGRADE_RESULT: MODULE_UPGRADE_RESULT_TYPE word, then Model.
        /// </summary>
        internal static UpgradeResultInfo PayloadToUpgradeResultInfo(this byte[] payload)
        {
            UpgradeResultInfo info = new UpgradeResultInfo();

            info.Type = (ModuleUpgradeResultType)ArrayToUint(payload, 0);
            uint pointer = 4;
            info.Model = ArrayToASCIIString(payload, ref pointer);

            return info;
        }

        /// <summary>
        /// WM_EVENT_NDFU_ACTIVATION: MODULE_NDFU_ACTIVATION_TYPE word, then Model, OperatorDomain
        /// and HPLMN.
        /// </summary>
        internal static NDFUInfo PayloadToNDFUInfo(this byte[] payload)
        {
            NDFUInfo info = new NDFUInfo();

            info.Type = (ModuleUpgradeNDFUType)ArrayToUint(payload, 0);
            uint pointer = 4;
            // The three strings follow one another with only their zero terminators between them,
            // so each read starts where the previous one stopped.
            info.Model = ArrayToASCIIString(payload, ref pointer);
            info.OperatorDomain = ArrayToASCIIString(payload, ref pointer);
            info.HPLMN = ArrayToASCIIString(payload, ref pointer);

            return info;
        }

        /// <summary>
        /// WM_EVENT_UPGRADE_NOTIF: MODULE_UPGRADE_TYPE word, then Model, CurrentConfig and
        /// TargetConfig.
        /// </summary>
        internal static UpgradeEventInfo PayloadToUpgradeEventInfo(this byte[] payload)
        {
            UpgradeEventInfo info = new UpgradeEventInfo();

            info.Type = (ModuleUpgradeType)ArrayToUint(payload, 0);
            // Same string fields as PayloadToUpgradeInfo but with only one leading word, so Model
            // starts at offset 4 rather than 8.
            uint pointer = 4;
            info.Model = ArrayToASCIIString(payload, ref pointer);
            info.CurrentConfig = ArrayToASCIIString(payload, ref pointer);
            info.TargetConfig = ArrayToASCIIString(payload, ref pointer);

            return info;
        }
    }
}
