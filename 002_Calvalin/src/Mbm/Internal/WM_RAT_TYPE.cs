/*
 * Names two RAT types, and no member takes the value 1.
 */
namespace Calvalin.Mbm.Internal
{
    internal enum WM_RAT_TYPE
    {
        WM_RAT_TYPE_2G = 0,
        WM_RAT_TYPE_3G = 2
    }
}
