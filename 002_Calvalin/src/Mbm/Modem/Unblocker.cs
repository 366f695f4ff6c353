using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Timers;
using System.ComponentModel;
using System.Security.Principal;
using System.Text.RegularExpressions;
using Calvalin.MBM;
using Calvalin.Mbm.Debug;
using Calvalin.Mbm.Device;
using MbmFramework = Calvalin.Mbm.Framework;

namespace Calvalin.Mbm.Modem
{
    /// <summary>
    /// Runs the PIN/PUK unblock in an elevated helper and passes its result back packed into the
    /// process exit code.
    /// </summary>
    abstract class Unblocker
    {
        /// <summary>
        /// ERROR_CANCELLED, the native Win32 error when the user declines the elevation prompt.
        /// </summary>
        const int ERROR_CANCELLED = 1223;

        /// <summary>
        /// Unpacks the exit code: bits 0..15 error, 16..23 PUK attempts, 24..31 PIN attempts.
        /// </summary>
        static UnlockResult IntToUnlockResult(int i)
        {
            UnlockResult result = new UnlockResult();

            result.error = i & 0xFFFF;
            result.puk = (i >> 16) & 0xFF;
            result.pin = (i >> 24) & 0xFF;

            MbmFramework.Debug.Log(Severity.Debug3, "Converted int ({0:X8}) to UnblockResult (PIN {1}, PUK {2}, Err {3})",
                                               new object[] { i, result.pin, result.puk, result.error});

            return result;
        }

        /// <summary>
        /// Inverse of IntToUnlockResult. Out-of-range fields are replaced so each fits its bit
        /// width; e.g. error 1211, PUK 10, PIN 3 gives 0x030A04BB.
        /// </summary>
        static int UnlockResultToInt(UnlockResult ur)
        {
            if (ur.error > 65535 || ur.error < 0)
            {
                MbmFramework.Debug.Log(Severity.Warning, "Exchanging error code {0} with UNKNOWN, to fit in compressed int value", new object[]{ur.error});
                ur.error = 1011; //MBM_ERR_MODEM_ERROR
            }

            if (ur.puk > 255 || ur.puk < 0)
            {
                MbmFramework.Debug.Log(Severity.Warning, "Exchanging PUK attempts value {0} with 0xFF, to fit in compressed int value", new object[] { ur.puk });
                ur.puk = 0xFF;
            }

            if (ur.pin > 255 || ur.pin < 0)
            {
                MbmFramework.Debug.Log(Severity.Warning, "Exchanging PIN attempts value {0} with 0xFF, to fit in compressed int value", new object[] { ur.pin });
                ur.pin = 0xFF;
            }

            int result = (int)ur.error;
            result += ((int)ur.puk << 16);
            // A PIN count of 128 or more sets the sign bit, so the packed value becomes negative;
            // the shift back with a 0xFF mask still restores it.
            result += ((int)ur.pin << 24);

            MbmFramework.Debug.Log(Severity.Debug3, "Converted UnblockResult (PIN {0}, PUK {1}, Err {2}) to int ({3:X8})",
                                               new object[] { ur.pin, ur.puk, ur.error, result });

            return result;
        }

        /// <summary>
        /// Quotes a single command line argument so that it is passed as exactly one argument.
        /// </summary>
        static string QuoteArgument(string value)
        {
            if (value == null)
                value = string.Empty;

            // Backslashes directly before a quote are doubled and the quote escaped, so the
            // argument stays as one value with Windows command line parsing rules.
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so they do not escape the closing quote added
            // below.
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Spawns admin process, used to run the unblock operation.
        /// </summary>
        /// <param name="PIN">User PIN</param>
        /// <param name="PUK">User PUK</param>
        /// <returns>UnlockResult struct with encoded result from the admin process.</returns>
        internal static UnlockResult SpawnAdminProcessToUnblock(string PIN, string PUK)
        {
            UnlockResult result = new UnlockResult();

            Process adminProc = null;
            ProcessStartInfo adminStartInfo = new ProcessStartInfo();

            // Location is a plain file path, whose directory is the base of the helper
            // path.
            adminStartInfo.FileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\WirelessManager.exe";
            // "runas" requests elevation, which may raise a UAC prompt.
            adminStartInfo.Verb = "runas";
            adminStartInfo.Arguments = "unblock " + QuoteArgument(PIN) + " " + QuoteArgument(PUK);

            try
            {
                adminProc = Process.Start(adminStartInfo);

                // If the helper is still running after 60 seconds, reading ExitCode below throws
                // and the general handler reports a WMAPI error.
                adminProc.WaitForExit(60 * 1000); // Wait a maximum of 60 secs for this process to return, then check ExitCode.

                result = IntToUnlockResult(adminProc.ExitCode); // Decode numeric exit code to UnlockResult with error/attempts etc.

                MbmFramework.Debug.Log(Severity.Debug3, "Process exited with code: {0}", new object[] { result.error });
            }
            catch (Win32Exception winException)
            {
                if (winException.NativeErrorCode == ERROR_CANCELLED)
                {
                    MbmFramework.Debug.Log(Severity.Debug3, "UAC admin access was denied by the user");
                    result.error = (int)Errors.ADMIN_ACCESS_DENIED_BY_USER;
                }
                else
                {
                    MbmFramework.Debug.Log(Severity.Error, "Exception raised when trying to start process: {0}", new object[] { winException.ToString() });
                    result.error = (int)Errors.INTERNAL_ERROR;
                }
            }
            catch (Exception e)
            {
                MbmFramework.Debug.Log(Severity.Error, "Exception raised when trying to start process: {0}", new object[] { e.ToString() });
                result.error = (int)Errors.INTERNAL_ERROR;
            }

            // The helper gives this when it ran without admin rights.
            if (result.error == (int)Errors.ADMIN_PRIVILEGES_REQUIRED)
            {
                MbmFramework.Debug.Log(Severity.Warning, "Process was not granted administrative privileges. Please check UAC settings!");
            }

            return result;
        }

        /// <summary>
        /// Called to send SIM unblock code and then the PUK returns error code.
        /// Before normal use, check and possibly ask for Admin rights using IsAdmin property!
        /// </summary>
        /// <param name="PIN">A string representing the PIN to set</param>
        /// <param name="PUK">The PUK needed to unblock/set the PIN</param>
        /// <returns>MBM_ERR_NO_ERROR if all o.k., else MBMERR-value with description of error to user</returns>
        internal static int Unblock(string PIN, string PUK)
        {
            // Intended to run in the elevated helper; the return value becomes its exit code
            // through UnlockResultToInt.
            UnlockResult result = new UnlockResult();

            MbmFramework.Debug.Log(Severity.Debug3, "Unblocking with PIN and PUK");

            // First, make sure that we have Administrative access before we continue...
            if (MbmFramework.Process.AdminMode == false)
            {
                MbmFramework.Debug.Log(Severity.Debug3, "Not running as an Administrator, exiting");
                return (int)Errors.ADMIN_PRIVILEGES_REQUIRED;
            }

            Win7Client device;

            // Then we create an instance of the device API and try to open it
            try
            {
                device = new Win7Client();
                int err = device.Open();
                if (err != 0)
                {
                    MbmFramework.Debug.Log(Severity.Debug3, "Could not open Device API, error code {0}", new object[] { err });
                    return (int)Errors.API_NOT_OPEN;
                }
            }
            catch (Exception e)
            {
                MbmFramework.Debug.Log(Severity.Warning, "Exception raised when opening Device API: {0}", new object[] { e.ToString() });
                return (int)Errors.INTERNAL_ERROR;
            }

            // Finally, we attempt the unblock operation.
            try
            {
                result = device.SIMVerifyEx(SimUnlockType.Puk, PIN, PUK);
                MbmFramework.Debug.Log(Severity.Debug3, "Unblock performed, result code {0}", new object[]{(Calvalin.MBM.Errors)result.error});
            }
            catch (Exception e)
            {
                // The device is closed on both the failure and success paths after it was opened.
                if (device != null)
                    device.Close();
                MbmFramework.Debug.Log(Severity.Warning, "Exception raised when performing unblock operation: {0}", new object[] { e.ToString() });
                return (int)Errors.INTERNAL_ERROR;
            }

            if (device != null)
                device.Close();

            return UnlockResultToInt(result);
        }
    }
}
