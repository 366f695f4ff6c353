/*
 * Maps Mobile Broadband API error codes onto the application's Errors values and returns the
 * result as an int. The int overload reinterprets its argument through uint and then uses the enum
 * overload. That overload switches over the known codes, treats S_FALSE and every unlisted code as
 * UNKNOWN, and logs each mapping that is not NO_ERROR at Verbose severity.
 */
using System;
using Calvalin.MBM.Debug;
using Calvalin.MBM.Common.Helpers;
using Calvalin.MBM.Win7Client.MbnApiWrapper;

namespace Calvalin.MBM.Win7Client.Convert
{
    static class ConvertError
    {
        /// <summary>
        /// The unchecked int-to-uint cast keeps the bit pattern, so a negative int with a code's
        /// bits matches that MbnErrors member.
        /// </summary>
        internal static int FromMbnToMbm(int mbnErrorCode)
        {
            return FromMbnToMbm((MbnErrors)(uint)mbnErrorCode);
        }

        internal static int FromMbnToMbm(MbnErrors mbnErrorCode)
        {
            // Anything that falls to the default case, or is S_FALSE, keeps this UNKNOWN.
            Errors mbmErrorCode = Errors.UNKNOWN;

            switch (mbnErrorCode)
            {
                case MbnErrors.S_OK:
                    mbmErrorCode = Errors.NO_ERROR;
                    break;
                case MbnErrors.S_FALSE:
                    mbmErrorCode = Errors.UNKNOWN;
                    break;
                case MbnErrors.ERROR_INCORRECT_PASSWORD:
                    mbmErrorCode = Errors.INCORRECT_PASSWORD;
                    break;
                case MbnErrors.ERROR_NETWORK_TIMEOUT:
                    mbmErrorCode = Errors.TIMEOUT;
                    break;
                case MbnErrors.ERROR_DATA_NOT_YET_AVAILABLE:
                    mbmErrorCode = Errors.NO_VALID_DATA;
                    break;
                case MbnErrors.ERROR_CONTEXT_NOT_ACTIVATED:
                    mbmErrorCode = Errors.INTERNAL_AT_ERROR;
                    break;
                case MbnErrors.ERROR_BAD_SIM:
                    mbmErrorCode = Errors.NO_SIM_CARD_ACCESS;
                    break;
                case MbnErrors.ERROR_INVALID_ACCESS_STRING:
                    mbmErrorCode = Errors.MISSING_OR_UNKNOWN_APN;
                    break;
                case MbnErrors.ERROR_MAX_ACTIVATED_CONTEXTS_REACHED:
                    mbmErrorCode = Errors.ALREADY_CONNECTED;
                    break;
                case MbnErrors.ERROR_RADIO_OFF:
                    mbmErrorCode = Errors.RADIO_OFF;
                    break;
                case MbnErrors.ERROR_SIM_NOT_INSERTED:
                    mbmErrorCode = Errors.SIM_NOT_INSERTED;
                    break;
                case MbnErrors.ERROR_NOT_REGISTERED:
                    mbmErrorCode = Errors.NO_NETWORK_SERVICE;
                    break;
                case MbnErrors.ERROR_PIN_REQUIRED:
                    mbmErrorCode = Errors.SIM_PIN_REQUIRED;
                    break;
                case MbnErrors.ERROR_PIN_DISABLED:
                    mbmErrorCode = Errors.SIM_LOCK_ALREADY_DISABLED;
                    break;
                case MbnErrors.ERROR_INVALID_PROFILE:
                    mbmErrorCode = Errors.NOT_VALID_PROFILE;
                    break;
                case MbnErrors.ERROR_DEFAULT_PROFILE_EXIST:
                    mbmErrorCode = Errors.PROFILE_NOT_SAVED;
                    break;
                default:
                    break;
            }
            // Only successful calls skip the log, so every failure, including an unmapped one,
            // records both the original code and its mapped value.
            if (mbmErrorCode != Errors.NO_ERROR)
            {
                MbmDbg.Logg(Severity.Verbose, Block.API, "Win7Client.Convert.ConvertError",
                            "Mbn error {0} mapped to {1}", mbnErrorCode, mbmErrorCode);
            }
            return (int)mbmErrorCode;
        }
    }
}
