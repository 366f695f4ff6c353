/*
 * Builds the vendor-command manager around one MbnVendorSpecificOperation and decides once, in the
 * constructor, whether the installed driver supports these commands. To decide, it takes the last
 * space-separated token of RegistryManager.DriverVersion as an R-state and checks through
 * ParseRState and CompareRStates that it is at least SUPPORTED_IN_R_STATE. Any parse failure
 * counts as unsupported. HardwareVersion, OperatorNameDisplayString and EnterNetworkUnlockCode
 * check IsSupported before calling the AT helpers, while AttachToNetwork sends its command without
 * that check.
 */
using System;
using System.Linq;
using System.Text;
using Calvalin.SOLDAFEN.Win7Client.MbnApiWrapper;
using Calvalin.SOLDAFEN.Debug;
using Calvalin.SOLDAFEN.Win7Client.RegistryManagement;
using Calvalin.SOLDAFEN.Win7Client.Convert.PduParser;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Timers;

namespace Calvalin.SOLDAFEN.Win7Client.VendorSpecific
{
    internal partial class VendorManager
    {
        /// <summary>
        /// Subscribes to the operation's events before the version check, so the handler is
        /// attached even when the driver turns out to be unsupported.
        /// </summary>
        internal VendorManager(MbnVendorSpecificOperation p_vso)
        {
            m_vso = p_vso;
            m_vso.MbnEvent += new MbnEventHandler(OnMbnEvent);

            enc = new System.Text.ASCIIEncoding();
            try
            {
                // Example: a version string ending in " R2M02" gives rState "R2M02". An empty
                // version string splits into one empty token, which is thrown to the catch block
                // and treated as unsupported.
                string[] driverParts = RegistryManager.DriverVersion.Split(' ');
                if (driverParts.Length == 0 ||
                    (driverParts.Length == 1 && driverParts[0] == string.Empty))
                {
                    throw new Exception();
                }

                string rState = driverParts[driverParts.Length - 1];

                // CompareRStates returns false rather than throwing when a string fails to parse,
                // so a malformed last token reaches the warning branch, not the catch.
                m_IsSupported = CompareRStates(rState, SUPPORTED_IN_R_STATE);

                if (IsSupported == true)
                {
                    SoldafenDbg.Logg(Severity.Info, Block.API, "MbnVendorSpecificOperation.VendorManager", "Vendor Specific Operations are supported by the installed WWAN driver (driver package {0})", rState);
                }
                else
                {
                    SoldafenDbg.Logg(Severity.Warning, Block.API, "MbnVendorSpecificOperation.VendorManager", "Vendor Specific Operations are NOT supported by the installed WWAN driver (driver package is {0}, need {1} or later)", rState, SUPPORTED_IN_R_STATE);
                }
                
            }
            catch
            {
                SoldafenDbg.Logg(Severity.Warning, Block.API, "MbnVendorSpecificOperation.ParseRState", "R-state could not be parsed from Driver Version string '{0}'.", RegistryManager.DriverVersion);
                SoldafenDbg.Logg(Severity.Warning, Block.API, "MbnVendorSpecificOperation.ParseRState", "Unable to determine WWAN driver version to see whether Vendor Specific Operations are supported or not. Assuming 'NOT' due to this.");
                m_IsSupported = false;
            }

        }

        /// <summary>
        /// Returns true when rState1 is equal to or later than rState2, deciding at the first
        /// difference: major number, then letter-part length (longer counts as later), then letter
        /// order, then minor number. Against R2M01: R3A00 is true by major, R2AA01 is true by
        /// length, R2K05 is false by letter order, R2M00 is false by minor, and R2M01 is true. If
        /// either string fails to parse, the result is false.
        /// </summary>
        private bool CompareRStates(string rState1, string rState2)
        {
            int rstate1MinorVersion, rstate2MinorVersion;
            string rstate1AlphaVersion, rstate2AlphaVersion;
            int rstate1MajorVersion, rstate2MajorVersion;

            if (ParseRState(rState1, out rstate1MajorVersion, out rstate1AlphaVersion, out rstate1MinorVersion) == false)
                return false;
            
            if (ParseRState(rState2, out rstate2MajorVersion, out rstate2AlphaVersion, out rstate2MinorVersion) == false)
            return false;
            

            if (rstate1MajorVersion < rstate2MajorVersion)
                return false;
            if (rstate1MajorVersion > rstate2MajorVersion)
                return true;

            if (rstate1AlphaVersion.Length < rstate2AlphaVersion.Length)
                return false;
            if (rstate1AlphaVersion.Length > rstate2AlphaVersion.Length)
                return true;

            // at this point we know that rstate1AlphaVersion.Length == rstate2AlphaVersion.Length

            if (rstate1AlphaVersion.CompareTo(rstate2AlphaVersion) < 0)
                return false;
            if (rstate1AlphaVersion.CompareTo(rstate2AlphaVersion) > 0)
                return true;

            // With equal majors and letters, only a lower minor number makes rState1 the earlier
            // one.
            if (rstate1MinorVersion < rstate2MinorVersion)
                return false;

            return true;
        }

        /// <summary>
        /// Splits the string into runs of upper-case letters and runs of digits, and expects at
        /// least four runs: "R" or "P", major digits, letters, then minor digits. Example: "R2M01"
        /// gives major 2, alpha "M" and minor 1, because int.Parse drops the leading zero. Fewer
        /// runs, a different first run or an oversized number throws, and the exception is caught
        /// and logged.
        /// </summary>
        private bool ParseRState(string rState, out int majorNumber, out string alphaPart, out int minorNumber)
        {
            try
            {
                MatchCollection rStateParts = Regex.Matches(rState, "[A-Z]+|[0-9]+");

                if (rStateParts[0].Value != "R" && rStateParts[0].Value != "P")
                    throw new Exception("Invalid first character, should be 'R' or 'P'");

                majorNumber = int.Parse(rStateParts[1].Value);
                alphaPart = rStateParts[2].Value;
                minorNumber = int.Parse(rStateParts[3].Value);
            }
            catch (Exception e)
            {
                SoldafenDbg.Logg(Severity.Warning, Block.API, "MbnVendorSpecificOperation.ParseRState", "R-state string '{0}' is not valid. Exception: {1}", rState, e.Message);
                // The out parameters must be assigned on every path. These placeholders come back
                // with false, which CompareRStates checks before it uses them.
                majorNumber = 1;
                alphaPart = "A";
                minorNumber = 1;
                return false;
            }

            return true;

        }

        /// <summary>
        /// The cache flag is set after a successful operator-name query and cleared by
        /// ONDSCacheTimer_Elapsed. While the flag is set, the getter returns the stored text.
        /// </summary>
        private string ONDSCachedValue = "";
        private bool ONDSReturnCachedValue = false;

        #region public properties

        public int LastError { get; set; }

        public bool IsSupported
        {
            get
            {
                return m_IsSupported;
            }
        }

        /// <summary>
        /// When supported, each read sends AT*EVERS again. An unsupported driver gives an empty
        /// string without any command being sent.
        /// </summary>
        public string HardwareVersion
        {
            get
            {
                if (IsSupported == false)
                {
                    SoldafenDbg.Logg(Severity.Error, Block.API, "MbnVendorSpecificOperation.HardwareVersion", "Vendor Specific Operations are NOT supported by the installed WWAN driver! Unable to perform this operation!");
                    return "";
                }
                else
                {
                    string result = GetHardwareVersion();
                    SoldafenDbg.Logg(Severity.Info, Block.API, "MbnVendorSpecificOperation.HardwareVersion", "GetHardwareVersion returned '{0}'", result);
                    return result;
                }
            }
        }

        /// <summary>
        /// A read may be served from the 20-second cache. An empty result means the driver is
        /// unsupported or a command failed.
        /// </summary>
        public string OperatorNameDisplayString
        {
            get
            {
                if (IsSupported == false)
                {
                    SoldafenDbg.Logg(Severity.Error, Block.API, "MbnVendorSpecificOperation.OperatorNameDisplayString", "Vendor Specific Operations are NOT supported by the installed WWAN driver! Unable to perform this operation!");
                    return "";
                }
                else
                {
                    string result = GetOperatorNameDisplayString();
                    SoldafenDbg.Logg(Severity.Info, Block.API, "MbnVendorSpecificOperation.OperatorNameDisplayString", "GetOperatorNameDisplayString returned '{0}'", result);
                    return result;
                }
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// The returned error is an Errors value cast to int, and pin is filled only when the modem
        /// asks for a PIN. An unsupported driver gets error 1009, with the other fields left at
        /// their defaults and no command sent.
        /// </summary>
        public UnlockResult EnterNetworkUnlockCode(string UnlockCode)
        {
            if (IsSupported == false)
            {
                SoldafenDbg.Logg(Severity.Error, Block.API, "MbnVendorSpecificOperation.EnterNetworkUnlockCode", "Vendor Specific Operations are NOT supported by the installed WWAN driver! Unable to perform this operation!");
                UnlockResult ur = new UnlockResult();
                ur.error = 1009;
                return ur;
            }

            SoldafenDbg.Logg(Severity.Info, Block.API, "MbnVendorSpecificOperation.EnterNetworkUnlockCode", "Starting operation");


            Errors vs_result = Errors.NO_ERROR;
            UnlockResult result;

            // Characters that would end the quoted argument or the command line are dropped
            string safeUnlockCode = UnlockCode == null ? "" : new string(UnlockCode.Where(c => c != '"' && c != '\r' && c != '\n' && c != '\0').ToArray());

            // First pass. We should be here if unlock is not needed because
            // there is no SIM in place or because the module is unlocked.
            string rtn = SendATCommand(VSCommandType.EnterPIN, "AT+CPIN=\"" + safeUnlockCode + "\"");
            // Any reply other than OK is classified by its CME error text, and the empty reply
            // from a failed send falls to INTERNAL_AT_ERROR. A null code is sent as an empty
            // quoted argument.
            if (!AT_OK(rtn))
            {
                if (rtn.Contains("+CME ERROR: 16"))
                {
                    vs_result = Errors.SIM_PIN_REQUIRED;
                }
                else if (rtn.Contains("+CME ERROR: 100"))
                {
                    vs_result = Errors.OPERATION_NOT_ALLOWED_IN_CURRENT_STATE;
                }
                else
                {
                    // This should not be returned
                    // "+CME ERROR: 10" is returned if SIM not accessible
                    // "+CME ERROR: 12" is returned if MFLAG was not cleared
                    // normally causes by corrupt file system in the module
                    vs_result = Errors.INTERNAL_AT_ERROR;
                }
            }


            // if "+CME ERROR: 16" we should have to evaluate if it's
            // SIM PIN or SIM PUK that is required. "AT*EPIN?" tells us.
            int requiredPin = 0;
            // Only the PIN-required case runs the second query; on every other outcome requiredPin
            // stays 0.
            if (vs_result == Errors.SIM_PIN_REQUIRED)
            {
                rtn = SendATCommand("AT*EPIN?");
                if (!AT_OK(rtn))
                {
                    vs_result = Errors.INTERNAL_AT_ERROR;
                }
                else
                {
                    // rtn would look something like this:
                    // \r\n*EPIN: 2,0,20,3,3,10,10\r\n\r\nOK\r\n
                    // Use '*EPIN:', ',', and '\r' as delimiters
                    // parts[7] will be either "1" for PIN or "255" for PUK
                    string[] parts = rtn.Split(new char[] { ':', ',', '\r' });
                    // The selected field is parsed as an integer and returned unchanged in
                    // result.pin.
                    requiredPin = int.Parse(parts[7]);
                }
            }
            // This case only adds a warning log; its error code is still returned to the caller.
            if (vs_result == Errors.OPERATION_NOT_ALLOWED_IN_CURRENT_STATE)
            {
                SoldafenDbg.Logg(Severity.Warning, Block.API, "MbnVendorSpecificOperation.EnterNetworkUnlockCode", "AT+CPIN returned CME ERROR: 100 from module. Possibly the 30 minutes backoff timer does not allow unlock to proceed.");
            }


            result = new UnlockResult();
            result.pin = requiredPin;
            result.error = (int)vs_result;
            SoldafenDbg.Logg(Severity.Info, Block.API, "MbnVendorSpecificOperation.EnterNetworkUnlockCode", "Operation completed. Result: Pin={0}, Puk={1}, Err={2}", result.pin, result.puk, (Errors)result.error);

            return result;
        }

        /// <summary>
        /// Uses the two-byte form in SendVendorCommand, without checking IsSupported and without
        /// reporting the outcome.
        /// </summary>
        public void AttachToNetwork()
        {
            SendVendorCommand(VSCommandType.Attach);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Attached to m_vso.MbnEvent in the constructor; the body takes no action on the event.
        /// </summary>
        private void OnMbnEvent(MbnEvents p_mbnEvent)
        {
        }

        #endregion

    }
}
