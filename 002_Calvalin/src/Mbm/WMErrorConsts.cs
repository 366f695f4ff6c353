/*
 * Base offsets added to CME and CMS error numbers in WMCoreErrors.
 */
namespace Calvalin.MBM
{
    internal enum WMErrorConsts
    {
        CME_ERROR_FLAG = 0xF000,
        CMS_ERROR_FLAG = 0xE000
    }
}
