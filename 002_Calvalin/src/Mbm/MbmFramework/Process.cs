using System.Security.Principal;

namespace Calvalin.Mbm.MbmFramework
{
    /// <summary>
    /// Facts about the running process.
    /// </summary>
    internal static class Process
    {
        /// <summary>
        /// True when the process runs with administrator rights.
        /// </summary>
        public static bool AdminMode
        {
            get { return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator); }
        }
    }
}
