namespace Calvalin.Mbm.Internal
{
    internal enum WM_FREQUENCY_BAND
    {
        WM_FREQUENCY_BAND_NO_BAND = 0,
        WM_FREQUENCY_BAND_WCDMA_I = 1,
        WM_FREQUENCY_BAND_WCDMA_II,
        WM_FREQUENCY_BAND_WCDMA_III,
        WM_FREQUENCY_BAND_WCDMA_IV,
        WM_FREQUENCY_BAND_WCDMA_V,
        WM_FREQUENCY_BAND_WCDMA_VI,
        WM_FREQUENCY_BAND_WCDMA_VII,
        WM_FREQUENCY_BAND_WCDMA_VIII,
        WM_FREQUENCY_BAND_WCDMA_IX,
        WM_FREQUENCY_BAND_WCDMA_X,
        WM_FREQUENCY_BAND_GSM_GSM850 = 32, // 0x00000020
        WM_FREQUENCY_BAND_GSM_PGSM900 = 33, // 0x00000021
        WM_FREQUENCY_BAND_GSM_EGSM900 = 34, // 0x00000022
        WM_FREQUENCY_BAND_GSM_DCS1800 = 35, // 0x00000023
        WM_FREQUENCY_BAND_GSM_PCS1900 = 36, // 0x00000024
        /// <summary>
        /// LAST sits one past PCS1900, and no member uses the values 11 to 31.
        /// </summary>
        WM_FREQUENCY_BAND_LAST = 37, // 0x00000025
    }
}
