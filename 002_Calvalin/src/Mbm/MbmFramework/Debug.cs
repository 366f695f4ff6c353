using System;
using System.Diagnostics;
using Calvalin.MBM.Debug;

namespace Calvalin.Mbm.Debug
{
    /// <summary>
    /// Log levels of the framework logger. The files spell the same levels in several ways, so each
    /// name carries the bit of the MbmDbg severity it is written with.
    /// </summary>
    internal enum Severity
    {
        Verbose = 0x0001, VERBOSE = 0x0001, Detailed = 0x0001, TRACE = 0x0001, FULLDEBUG = 0x0001, CALLSTACK = 0x0001,
        Debug = 0x0001, DEBUG = 0x0001, Debug1 = 0x0001, Debug3 = 0x0001,
        Info = 0x0008, INFORM = 0x0008, Information = 0x0008, Informational = 0x0008, API = 0x0008,
        Warning = 0x0010, WARNING = 0x0010, Alert = 0x0010, NON_CRITICAL = 0x0010,
        Error = 0x0020, ERROR = 0x0020, EXCEPTION = 0x0020,
        Critical = 0x0040
    }
}

namespace Calvalin.Mbm.MbmFramework
{
    /// <summary>
    /// The framework logger. Every line goes through MbmDbg.
    /// </summary>
    internal static class Debug
    {
        /// <summary>
        /// Logs a String.Format style message. Callers build formats from run-time text, so a
        /// format that does not parse is logged as it is instead of throwing.
        /// </summary>
        public static void Log(Calvalin.Mbm.Debug.Severity severity, string format, params object[] args)
        {
            string text = format;
            try
            {
                if (args != null && args.Length > 0)
                {
                    text = String.Format(format, args);
                }
            }
            catch (FormatException)
            {
            }
            MbmDbg.Logg((Calvalin.MBM.Debug.Severity)(int)severity, Block.API, CallerName(), text);
        }

        /// <summary>
        /// Logs a message followed by the details of the exception.
        /// </summary>
        public static void LogException(Exception e, string format, params object[] args)
        {
            MbmDbg.LogException(e, Block.API, CallerName(), format, args);
        }

        private static string CallerName()
        {
            System.Reflection.MethodBase method = new StackFrame(2, false).GetMethod();
            return method == null ? "" : method.DeclaringType.Name + "." + method.Name;
        }
    }
}
