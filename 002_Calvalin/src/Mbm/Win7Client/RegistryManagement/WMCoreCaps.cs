/*
 * Declares five capability levels, with Undefined as the zero default.
 */
using Microsoft.Win32;

namespace Calvalin.Mbm.MbmSystem
{
    internal enum WMCoreCaps
    {
        Undefined,
        FullCore,
        MiniCore,
        Disable,
        Uhip
    }
}
