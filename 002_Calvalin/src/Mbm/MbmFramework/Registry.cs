using System;
using System.IO;
using Calvalin.Mbm.MbmSystem;

namespace Calvalin.Mbm.MbmFramework
{
    /// <summary>
    /// The settings of the WMCore installation, read from HKLM\SOFTWARE\WMCore (or its 32-bit view).
    /// </summary>
    internal static class Registry
    {
        private static object GetValue(string name)
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WMCore\")
                ?? Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\WMCore\"))
            {
                return key == null ? null : key.GetValue(name);
            }
        }

        /// <summary>
        /// The capability level of the installed core; Undefined when it is not set.
        /// </summary>
        public static WMCoreCaps WMCoreCapability
        {
            get { return (WMCoreCaps)Convert.ToInt32(GetValue("WMCoreCapability") ?? 0); }
        }

        /// <summary>
        /// True when the library runs on the Windows 7 Mobile Broadband API, the same choice as
        /// Device.GetDeviceInterface makes.
        /// </summary>
        public static bool IsWinSevenApi
        {
            get { return Environment.OSVersion.Version.Build >= 7000 && WMCoreCapability != WMCoreCaps.Disable; }
        }

        /// <summary>
        /// The driver version string, for example "8.9.723.2 M1-M4-A-G24 R2C100 R2G08 Ssss: NBT 0".
        /// </summary>
        public static string DriverVersion
        {
            get { return (string)GetValue("DriverVersion") ?? ""; }
        }

        /// <summary>
        /// True when automatic connection is switched off by the installation.
        /// </summary>
        public static bool DisableAutoConnect
        {
            get { return Convert.ToInt32(GetValue("DisableAutoConnect") ?? 0) != 0; }
        }

        /// <summary>
        /// The WMCore installation folder, ending with a separator; empty when it is not set.
        /// </summary>
        public static string WMCorePath
        {
            get
            {
                string path = ((string)GetValue("WMCorePath") ?? "").Trim();
                return path.Length == 0 || path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
            }
        }
    }
}
