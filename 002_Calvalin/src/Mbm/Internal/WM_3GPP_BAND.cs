namespace Calvalin.Mbm.Internal
{
    /// <summary>
    /// Numbering starts at 1, so each band's value equals its Roman numeral. NO_CELL is 0 and means
    /// no cell.
    /// </summary>
    internal enum WM_3GPP_BAND
    {
        WM_3GPP_BAND_NO_CELL = 0,
        WM_3GPP_BAND_I = 1,   //WCDMA
        WM_3GPP_BAND_II,
        WM_3GPP_BAND_III,
        WM_3GPP_BAND_IV,
        WM_3GPP_BAND_V,
        WM_3GPP_BAND_VI,
        WM_3GPP_BAND_VII,
        WM_3GPP_BAND_VIII,
        WM_3GPP_BAND_IX,
        WM_3GPP_BAND_X
    }
}
