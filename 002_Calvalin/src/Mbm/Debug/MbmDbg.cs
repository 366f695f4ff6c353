using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Reflection;
using RegistryManager = Calvalin.Mbm.MbmFramework.Registry;

namespace Calvalin.MBM.Debug
{
    /// <summary>
    /// A class to log outputs through MDbg on a Win7 system.
    /// It is called MbmDbg so it fits the other C# classes from MBM naming-wise.
    /// </summary>
    static internal class MbmDbg
    {

        private const string ExceptionTextSeparator = "*********************************************";
        private const string MBMDBG_DLL_NAME = "MBMDebug.dll";

        #region Private members
        /// <summary>
        /// Caches the path on first use; it is built from RegistryManager.WMCorePath, which is
        /// assumed to end with a path separator.
        /// </summary>
        private static string chachedMbmDbgDllPathTwo = null;
        private static string MbmDbgDllPathTwo
        {
            get
            {
                if (chachedMbmDbgDllPathTwo == null)
                {
                    chachedMbmDbgDllPathTwo = RegistryManager.WMCorePath + MBMDBG_DLL_NAME;
                }
                return chachedMbmDbgDllPathTwo;
            }
        }

        private static string chachedMbmDbgDllPathOne = null;
        private static string MbmDbgDllPathOne
        {
            get
            {
                if (chachedMbmDbgDllPathOne == null)
                {
                    // CodeBase is a file URI, and stripping "file:\\" after GetDirectoryName turns
                    // it into a local directory path; this gives the library path next to this
                    // assembly.
                    chachedMbmDbgDllPathOne = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase).Replace("file:\\", "") + "\\" + MBMDBG_DLL_NAME;
                }
                return chachedMbmDbgDllPathOne;
            }
        }
        #endregion

        #region Imports of methods residing in kernel32.dll

        // Import of the LoadLibrary function in kernel32.dll.
        [DllImport("kernel32.dll")]
        internal static extern IntPtr LoadLibrary(string dllname);

        // Import of the GetProcAddress function in kernel32.dll.
        [DllImport("kernel32.dll")]
        internal static extern IntPtr GetProcAddress(IntPtr hModule, string procname);

        // A delegate to the DbgPrintf function in the debug library.
        internal delegate int DbgPrintf(int severity, int block, string funcName, string format);
        #endregion

        /// <summary>
        /// Bound once on first log call and reused; the native library is never unloaded.
        /// </summary>
        private static DbgPrintf cashedMethodPointer = null;

        #region Public methods

        /// <summary>
        /// Logg the specified text.
        /// </summary>
        /// <param name="severity">Severity of the message.</param>
        /// <param name="block">Source block of the message.</param>
        /// <param name="function">Source function of the message.</param>
        /// <param name="text">Text to log.</param>
        public static void Logg(Severity severity, Block block, string function, string text)
        {
            // Both files are probed on every call, so logging is a silent no-op when the library
            // is absent from both locations.
            if (!File.Exists(MbmDbgDllPathOne) && !File.Exists(MbmDbgDllPathTwo))
                return;

            try
            {
                // Any failure, including a failed load or bind inside DbgPrintF, is swallowed so
                // logging can never break the caller.
                DbgPrintF((int)severity, (int)block, function, text);
            }
            catch{}
        }

        /// <summary>
        /// Reserved for debug-only logging; currently logs nothing.
        /// </summary>
        internal static void LoggOnlyDbg(Severity severity, Block block, string function, string text)
        {
        }

        /// <summary>
        /// Log the specified text using text formatting.
        /// </summary>
        /// <param name="severity">Severity of the message.</param>
        /// <param name="block">Source block of the message.</param>
        /// <param name="function">Source function of the message.</param>
        /// <param name="messageFormat">String.Format compatible formatting string.</param>
        /// <param name="messageParameters">Parameters for text formatting.</param>
        public static void Logg(Severity severity, Block block, string function, string messageFormat, params object[] messageParameters)
        {
            // String.Format runs before the Logg call, so a bad format string throws to the caller
            // even when the debug library is absent.
            Logg(severity, block, function, String.Format(messageFormat, messageParameters));
        }

        /// <summary>
        /// Log the specified text using text formatting. Also writes to Trace log (VisualStudio Output Window).
        /// </summary>
        /// <param name="severity">Severity of the message.</param>
        /// <param name="block">Source block of the message.</param>
        /// <param name="function">Source function of the message.</param>
        /// <param name="messageFormat">String.Format compatible formatting string.</param>
        /// <param name="messageParameters">Parameters for text formatting.</param>
        public static void LoggTrace(Severity severity, Block block, string function, string messageFormat, params object[] messageParameters)
        {
            Logg(severity, block, function, String.Format(messageFormat, messageParameters));
            // Formats the message a second time for the trace listener.
            System.Diagnostics.Trace.WriteLine(DateTime.Now + " " + severity + " " + block + " " + function + " " + String.Format(messageFormat, messageParameters));
        }

        /// <summary>
        /// Logs only text to the Visual Studio Output Window.
        /// </summary>
        /// <param name="messageFormat">String.Format compatible formatting string.</param>
        /// <param name="messageParameters">Parameters for text formatting.</param>
        public static void Trace(string messageFormat, params object[] messageParameters)
        {
            string output = DateTime.Now + " " + String.Format(messageFormat, messageParameters);
            System.Diagnostics.Trace.WriteLine(output);
        }

        /// <summary>
        /// Logs an exception with all its members and values, preceded by a formatted message.
        /// </summary>
        /// <param name="ex">The exception which should be printed.</param>
        public static void LogException(Exception ex, Block block, string function, string messageFormat, params object[] messageParameters)
        {
            // The exception details are inserted before formatting, so braces in exception text
            // can make String.Format fail, which the catch below covers.
            string errorMessage = GetExceptionInfo(ex);

            if (messageFormat != null)
                errorMessage = messageFormat + Environment.NewLine + errorMessage;

            string formattedErrorMessage;
            try
            {
                // A null messageParameters array makes String.Format throw; that case is handled
                // in the catch too.
                formattedErrorMessage = String.Format(errorMessage, messageParameters);
            }
            catch (Exception e)
            {
                formattedErrorMessage = "Failed to format message: '" + errorMessage + "' with messages parameters: ";
                // Build a string with all messages parameters separated by ", ".
                // We can not use string.Join(), string.Concat(), etc, because NULL
                // values are not handled by that support. (It throws exception.)
                // This is a very particular appilcation with only one usage. That's why
                // I have not created a more generally useful function for this.
                string parameters = "";
                if (messageParameters != null)
                {
                    foreach (object msgParameter in messageParameters)
                    {
                        if (parameters.Length > 0)
                        {
                            parameters += ", ";
                        }
                        parameters += (msgParameter != null ? msgParameter.ToString() : "[null]");
                    }
                }
                formattedErrorMessage += parameters + ". - Error: " + e.Message;
            }

            Logg(Severity.Error, block, function, formattedErrorMessage);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Creates a string with all exception members and values. To be used before calling DbgPrintf
        /// </summary>
        /// <param name="exception">The exception which should be printed.</param>
        public static string GetExceptionInfo(Exception exception)
        {
            StringBuilder logMessage = new StringBuilder();

            if (exception == null)
            {
                logMessage.AppendFormat("{0}{0}No Exception object has been provided.{0}", Environment.NewLine);
            }
            else
            {
                Exception ex = exception;
                int exCounter = 1;
                do
                {
                    // Each exception in the InnerException chain gets a numbered section, starting
                    // at 1 for the outermost.
                    logMessage.AppendFormat("{0}{0}{1}) Exception Information{0}{2}", Environment.NewLine, exCounter.ToString(), ExceptionTextSeparator);
                    logMessage.AppendFormat("{0}Exception Type: {1}", Environment.NewLine, ex.GetType().FullName);

                    PropertyInfo[] properties = ex.GetType().GetProperties();
                    foreach (PropertyInfo property in properties)
                    {
                        try
                        {
                            // Exclude StackTrace since it will be added again at the bottom of the log message
                            if (property.Name != "InnerException" && property.Name != "StackTrace")
                            {
                                if (property.GetValue(ex, null) == null)
                                {
                                    logMessage.AppendFormat("{0}{1}: NULL", Environment.NewLine, property.Name);
                                }
                                else if (property.Name == "AdditionalInformation")
                                {
                                    // Always true, because the null case was taken by the branch
                                    // above; the cast still throws if the property is not a
                                    // NameValueCollection, which the catch turns into a "Failed to
                                    // retrieve" line.
                                    if (property.GetValue(ex, null) != null)
                                    {
                                        System.Collections.Specialized.NameValueCollection additionalInfo = (System.Collections.Specialized.NameValueCollection)property.GetValue(ex, null);
                                        if (additionalInfo.Count > 0)
                                        {
                                            logMessage.AppendFormat("{0}AdditionalInformation:", Environment.NewLine);
                                            for (int i = 0; i < additionalInfo.Count; i++)
                                            {
                                                logMessage.AppendFormat("{0}{1}: {2}", Environment.NewLine, additionalInfo.GetKey(i), additionalInfo[i]);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    logMessage.AppendFormat("{0}{1}: {2}", Environment.NewLine, property.Name, property.GetValue(ex, null));
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            logMessage.AppendFormat("{0}{1}: Failed to retrieve information. ({2})", Environment.NewLine, property.Name, exc.Message);
                        }
                    }
                    if (ex.StackTrace != null)
                    {
                        logMessage.AppendFormat("{0}{0}StackTrace Information{0}{1}", Environment.NewLine, ExceptionTextSeparator);
                        logMessage.AppendFormat("{0}{1}{0}", Environment.NewLine, ex.StackTrace);
                    }
                    ex = ex.InnerException;
                    exCounter++;
                }
                while (ex != null);
            }

            return logMessage.ToString();
        }


        /// <summary>
        /// Private method that writes to the DebugLog, using the DbgPrintf method loaded from MBMDebug.dll.
        /// </summary>
        /// <param name="severity">Severity to assign log message</param>
        /// <param name="block">Block (code section) to assign log message</param>
        /// <param name="funcName">Name of the function/method the log message was written from </param>
        /// <param name="format">The message to log </param>
        private static void DbgPrintF(int severity, int block, string funcName, string format)
        {
            // First call loads the library and binds DbgPrintf; there is no lock, so two threads
            // may both bind it, which only repeats the same work.
            if (cashedMethodPointer == null)
            {
                // load the library
                string mbmDbgDllPath;
                // The copy next to this assembly is preferred over the one in the core directory.
                if (File.Exists(MbmDbgDllPathOne))
                {
                    mbmDbgDllPath = MbmDbgDllPathOne;
                }
                else
                {
                    mbmDbgDllPath = MbmDbgDllPathTwo;
                }
                IntPtr lib = LoadLibrary(mbmDbgDllPath);

                // get pointer to the method
                IntPtr funcaddr = GetProcAddress(lib, "DbgPrintf");

                // create a new delegate object for calling the func

                cashedMethodPointer = (DbgPrintf)
                    Marshal.GetDelegateForFunctionPointer(
                    funcaddr,
                    typeof(DbgPrintf));

            }

            // use the method
            cashedMethodPointer(severity, block, funcName, format != null ? format.Replace("%", "%%") : null);
        }
        #endregion
    }
}
