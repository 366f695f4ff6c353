/*
 * Maps error codes from the Mobile Broadband COM layer into the program's MBM error numbers,
 * logging each mapping whose result is non-zero. Callers holding a raw int use the extension
 * overload, which reinterprets the value and forwards it to the enum overload that holds the
 * mapping table.
 */
using System;

namespace Calvalin.Mbm.Converter
{
    internal static class ConvertError
    {
        /// <summary>
        /// In the default unchecked context, the cast through uint keeps the int's bit pattern, so
        /// a negative code still matches the enum member with the same bits.
        /// </summary>
        internal static int FromMbnToMbm(this int mbnErrorCode)
        {
            return FromMbnToMbm((Calvalin.Mbm.MbnComApi.MbnErrors)(uint)mbnErrorCode);
        }
        /// <summary>
        /// Matching is by exact value only, and the result starts as UNKNOWN. FAILED and every code
        /// without a case therefore return UNKNOWN, and each listed code maps to exactly one MBM
        /// error.
        /// </summary>
        internal static int FromMbnToMbm(Calvalin.Mbm.MbnComApi.MbnErrors mbnErrorCode)
        {
            // Can be extended by case with more error codes.
            MBM.Errors ret = MBM.Errors.UNKNOWN;
            switch (mbnErrorCode)
            {
                case Calvalin.Mbm.MbnComApi.MbnErrors.SUCCESS:
                    {
                        ret = MBM.Errors.NO_ERROR;
                        break;
                    }
                case Calvalin.Mbm.MbnComApi.MbnErrors.FAILED:
                    {
                        ret = MBM.Errors.UNKNOWN;
                        break;
                    }
                case Calvalin.Mbm.MbnComApi.MbnErrors.ERROR_DATA_NOT_YET_AVAILABLE:
                    {
                        ret = MBM.Errors.NO_VALID_DATA;
                        break;
                    }
                case Calvalin.Mbm.MbnComApi.MbnErrors.OPERATION_TIMEOUT:
                    {
                        ret = MBM.Errors.TIMEOUT;
                        break;
                    }
                case Calvalin.Mbm.MbnComApi.MbnErrors.ERROR_FDN_RESTRICTION:
                    {
                        ret = MBM.Errors.INCORRECT_PASSWORD;
                        break;
                    }
                case Calvalin.Mbm.MbnComApi.MbnErrors.ERROR_INSUFFICIENT_RESOURCES:
                    {
                        ret = MBM.Errors.ALREADY_CONNECTED;
                        break;
                    }

                case Calvalin.Mbm.MbnComApi.MbnErrors.SIM_NOT_ACCESSIBLE:
                    {
                        ret = MBM.Errors.NO_SIM_CARD_ACCESS;
                        break;
                    }
                case Calvalin.Mbm.MbnComApi.MbnErrors.SIM_PUK_REQUIRED:
                    {
                        ret = MBM.Errors.SIM_LOCK_ALREADY_DISABLED;
                        break;
                    }
                case Calvalin.Mbm.MbnComApi.MbnErrors.SIM_NOT_INSERTED:
                    {
                        ret = MBM.Errors.SIM_NOT_INSERTED;
                        break;
                    }
                case Calvalin.Mbm.MbnComApi.MbnErrors.SIM_PIN_REQUIRED:
                    {
                        ret = MBM.Errors.SIM_PIN_REQUIRED;
                        break;
                    }
                case Calvalin.Mbm.MbnComApi.MbnErrors.ERROR_INVALID_CONTEXT_INFORMATION:
                    {
                        ret = MBM.Errors.NOT_VALID_PROFILE;
                        break;
                    }
                case Calvalin.Mbm.MbnComApi.MbnErrors.ERROR_PACKET_SVC_DETACHED:
                    {
                        ret = MBM.Errors.PROFILE_NOT_SAVED;
                        break;
                    }
                case Calvalin.Mbm.MbnComApi.MbnErrors.ERROR_CDMA_NOT_UP:
                    {
                        ret = MBM.Errors.NO_NETWORK_SERVICE;
                        break;
                    }
                case Calvalin.Mbm.MbnComApi.MbnErrors.ERROR_CARRIER_NOT_PROVISIONED:
                    {
                        ret = MBM.Errors.MISSING_OR_UNKNOWN_APN;
                        break;
                    }
                case Calvalin.Mbm.MbnComApi.MbnErrors.ERROR_SIM_RADIO_POWER_OFF:
                    {
                        ret = MBM.Errors.RADIO_OFF;
                        break;
                    }
                case Calvalin.Mbm.MbnComApi.MbnErrors.ERROR_GENERIC_FAILURE:
                    {
                        ret = MBM.Errors.INTERNAL_AT_ERROR;
                        break;
                    }
            }

            // Only a non-zero mapped value is logged, so a result equal to 0 passes silently. For
            // codes without a case, the log shows the original code next to UNKNOWN.
            if ((int)ret != 0)
            {
                MbmFramework.Debug.Log(Mbm.Debug.Severity.NON_CRITICAL, "Mbn error {0} mapped to {1}", mbnErrorCode, ret);
            }

            return (int)ret;
        }
    }
}
