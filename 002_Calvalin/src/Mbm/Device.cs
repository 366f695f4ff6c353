using System;
using System.Linq;
using System.Reflection;
using Calvalin.Mbm;
using Calvalin.Mbm.Device;
using Calvalin.Mbm.MbmFramework;
using Calvalin.Mbm.MbmSystem;
using Microsoft.Win32;
using System.IO;

namespace Calvalin.MBM
{
    /// <summary>
    /// A static class containing function for creating the WMCore Device.
    /// </summary>
    public static class Device
    {

        /// <summary>
        /// Used for specifying where the API dlls are installed.
        /// </summary>
        private static string mApiInstallPath;

        /// <summary>
        /// Interface to the WMCore device object.
        /// </summary>
        private static IDevice mDevice;

        #region Constructor

        /// <summary>
        /// Constructor which Takes Care of Handling the Assembly Resolution
        /// </summary>
        static Device()
        {
            // Add handler for resolving Interop.MbnApi.dll and Calvalin.Mbm.Framework.dll
            AddHandlerFirstInAssemblyResolve(new ResolveEventHandler(OnCurrentDomainAssemblyResolve));
        }
        #endregion Constructor

        #region Properties

        /// <summary>
        /// Property that returns the path to the Calvalin API dlls for WMCore API.
        /// </summary>
        private static string ApiInstallPath
        {
            get
            {
                // The path is read from the registry once and cached, so registry changes made
                // after the first read are not picked up in this process.
                if (mApiInstallPath == null)
                {
                    // Look for the WMCore key, also in the 32-bit registry view
                    RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WMCore\");

                    // A 32-bit install on 64-bit Windows stores its key under Wow6432Node, so that
                    // view is tried second.
                    if (registryKey == null)
                    {
                        registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\WMCore\");
                    }

                    // Without the key no helper assembly can be located, so resolution stops here
                    // with an exception instead of returning null.
                    if (registryKey == null)
                    {
                        throw new ArgumentException("The WMCore key does not exist in the registry");
                    }

                    // Read the value
                    string path = (string)registryKey.GetValue("WMCorePath");
                    // Surrounding whitespace is removed before the separator check so that a value
                    // such as "C:\WMCore\ " still gets a clean trailing separator.
                    path = path.Trim();

                    String lastChar = Path.DirectorySeparatorChar.ToString();

                    // The file names in the resolver are appended directly to this path, so it
                    // must end with a separator. For example, "C:\WMCore" becomes "C:\WMCore\".
                    if (!path.EndsWith(lastChar))
                    {
                        path += lastChar;
                    }

                    mApiInstallPath = path;
                }

                return mApiInstallPath;
            }
        }

        #endregion Properties

        #region Functions

        /// <summary>
        /// Function that resolves the underlying assemblies if not located in GAC.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private static System.Reflection.Assembly OnCurrentDomainAssemblyResolve(Object sender, ResolveEventArgs args)
        {
            // Matching uses Contains on the full display name, so version, culture and key token
            // in args.Name do not affect the match.
            if (args.Name.Contains("Calvalin.Mbm.Framework"))
            {
                return System.Reflection.Assembly.LoadFile(ApiInstallPath + "Calvalin.Mbm.Framework.dll");
            }
            else if (args.Name.Contains("Interop.MbnApi"))
            {
                return System.Reflection.Assembly.LoadFile(ApiInstallPath + "Interop.MbnApi.dll");
            }
            else
            {
                // Returning null lets the remaining resolve handlers in the chain try to load
                // assemblies this class does not own.
                return null;
            }
        }

        /// <summary>
        /// Handler that Calls the Registered Handlers before all the registered Event Handlers
        /// </summary>
        /// <param name="resolveEventHandler"></param>
        private static void AddHandlerFirstInAssemblyResolve(ResolveEventHandler resolveEventHandler)
        {
            // Yes! It's a hack. Feel free to throw.

            AppDomain domain = AppDomain.CurrentDomain;
            // The event's backing delegate is read through a non-public instance field named
            // AssemblyResolve or _AssemblyResolve. If neither field exists, the handler is simply
            // appended to the event.
            FieldInfo fieldInfo = domain.GetType().GetField("AssemblyResolve", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                ?? domain.GetType().GetField("_AssemblyResolve", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (fieldInfo == null)
            {
                domain.AssemblyResolve += resolveEventHandler;
                return;
            }

            Delegate eventDelegate = (Delegate)fieldInfo.GetValue(domain);
            // With no handlers registered, the field is null, and an empty list keeps the two
            // loops below harmless.
            Delegate[] delegates = eventDelegate != null ? eventDelegate.GetInvocationList() : new Delegate[0];

            // Every existing handler is removed, the new one is added, and the old ones are
            // re-added in their original order. This makes the new handler run first on every
            // resolve.
            foreach (Delegate handler in delegates)
            {
                domain.AssemblyResolve -= (ResolveEventHandler)handler;
            }

            domain.AssemblyResolve += resolveEventHandler;

            foreach (Delegate handler in delegates)
            {
                domain.AssemblyResolve += (ResolveEventHandler)handler;
            }
        }

        /// <summary>
        /// Creates an instance of the WMCore class. Without any extended features enabled.
        /// </summary>
        /// <returns>Reference to a new WMCore object.</returns>
        public static IDevice GetDeviceInterface()
        {
            return GetDeviceInterface(false);
        }

        /// <summary>
        /// Creates an instance of the WMCore class. If extended features is enabled
        /// a special Mbn connection will be used which itself manage accepting Operator profiles.
        /// </summary>
        /// <param name="useMbnAutoConnectAPI">Boolean indicating if extended feature Mbn connection should be used.</param>
        /// <returns>Reference to a new WMCore object.</returns>
        public static IDevice GetDeviceInterface(Boolean useMbnAutoConnectAPI)
        {
            // A device injected through SetDevice takes priority over OS detection. Without one,
            // each call creates a new client.
            if (mDevice != null)
            {
                return mDevice;
            }

            //create the correct device class dependent on OS
            OperatingSystem osVersion = Environment.OSVersion;

            // Build 7000 or higher selects the Win7 client unless the registry capability is set
            // to Disable. Older builds, or a disabled capability, fall back to the legacy client.
            if (osVersion.Version.Build >= 7000 && Calvalin.Mbm.MbmFramework.Registry.WMCoreCapability != WMCoreCaps.Disable)
            {
                return new Win7Client(useMbnAutoConnectAPI);
            }
            else
            {
                return new WMCoreClient();        //Winxp device
            }
        }

        /// <summary>
        /// Set the device instance.
        /// </summary>
        /// <param name="device">The device instance.</param>
        internal static void SetDevice(IDevice device)
        {
            mDevice = device;
        }

        #endregion Functions
    }
}
