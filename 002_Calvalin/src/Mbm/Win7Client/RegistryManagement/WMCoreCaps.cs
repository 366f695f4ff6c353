using Microsoft.Win32;

namespace Calvalin.MBM.Win7Client.RegistryManagement
{
    /// <summary>
    /// Undefined is zero, so an unset field reads as Undefined rather than as either core variant.
    /// </summary>
    internal enum WMCoreCaps
    {
        Undefined,
        FullCore,
        MiniCore
    }
}
