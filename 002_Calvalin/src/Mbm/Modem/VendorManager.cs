using System;
using System.IO.Ports;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;
using Calvalin.MBM;
using Calvalin.Mbm.Debug;
using Calvalin.Mbm.MbnComApi;
using MBM = Calvalin.MBM;
using MbmFramework = Calvalin.Mbm.Framework;
using Calvalin.Mbm.Locales;
using Calvalin.Mbm.Messaging;

namespace Calvalin.Mbm.Modem
{
    /// <summary>
    /// Sends AT commands to the modem through the driver's vendor-specific operation channel when
    /// the installed driver package is new enough.
    /// </summary>
    class VendorManager
    {
        #region AT Commands
        const string AT_RESPONSE_OK = "OK";
        const string AT_RESPONSE_ERROR = "ERROR\r\n";
        #endregion

        #region Driver Support Definitions
        /// <summary>
        /// Driver version string may suggest a later version, but not fully qualified in the existing OS driver version.
        /// Therefore, the Vendor Specific Operation AT commands must return a positive ERROR string when using this R-state
        /// </summary>
        private const string SUPPORTED_IN_R_STATE = "R2M01";
        #endregion

        #region Data Members
        private MbnVendorSpecificOperation m_vso;
        private ASCIIEncoding enc;
        private bool m_IsSupported;
        private bool ONDSReturnCachedValue = false;
        private string ONDSCachedValue = "";
        #endregion


        #region Constructor
        internal VendorManager(MbnVendorSpecificOperation p_vso)
        {
            // With a null operation object the constructor returns early: m_vso stays null and
            // IsSupported stays false, so the public operations return before using it.
            if (p_vso == null)
            {
                MbmFramework.Debug.Log(Severity.Critical, "Cannot construct VendorManager. MbnVendorSpecificOperation class not set: {0}",
                                   new object[] { p_vso });
                return;
            }

            m_vso = p_vso;
            m_vso.MbnEvent += new MbnEventHandler(OnMbnEvent);
            enc = new ASCIIEncoding();

            // Determine whether Vendor Specific Operation is supported by the driver
            try
            {
                // Parse the driver version string: "8.9.723.2 M1-M4-A-G24 R2C100 R2G08 Ssss: NBT 0"  becomes
                // driverVersionParts[3]    ^^^^^    this is the Package Version string
                string[] driverVersionParts = MbmFramework.Registry.DriverVersion.Split(' ');

                // Check strings for errors, throwing exception if not OK
                if (driverVersionParts.Length == 0 ||
                    driverVersionParts.Length == 1 && driverVersionParts[0] == string.Empty ||
                    driverVersionParts.Length < 4)
                {
                    // Fewer than four space-separated parts means there is no package version
                    // field, and the catch below treats support as absent.
                    throw new Exception();
                }

                // Is the supplied R-state supported by the driver?
                string installedPackageVersion = driverVersionParts[3];
                // Supported when the installed package is R2M01 or later by CompareRStates
                // ordering.
                m_IsSupported = this.CompareRStates(installedPackageVersion, SUPPORTED_IN_R_STATE);

                if (IsSupported == true)
                {
                    MbmFramework.Debug.Log(Severity.Debug3, "Vendor Specific Operations are supported by the installed WWAN driver (driver package {0})",
                                       new object[] { installedPackageVersion });
                }
                else
                {
                    MbmFramework.Debug.Log(Severity.Warning, "Vendor Specific Operations are NOT supported by the installed WWAN driver (driver package is {0}, need {1} or later)",
                                       new object[] { installedPackageVersion, SUPPORTED_IN_R_STATE });
                }
            }
            catch
            {
                MbmFramework.Debug.Log(Severity.Warning, "R-state could not be parsed from Driver Version string '{0}'.",
                                   new object[] { MbmFramework.Registry.DriverVersion });
                MbmFramework.Debug.Log(Severity.Warning, "Unable to determine WWAN driver version to see whether Vendor Specific Operations are supported or not. Assuming 'NOT' due to this.");

                m_IsSupported = false;
            }
        }
        #endregion


        /// <summary>
        /// The Last Error returned from the latest operation executed.
        /// </summary>
        public int LastError
        {
            get;
            set;
        }

        /// <summary>
        /// This property will return whether Vendor Specific Operation is
        /// supported by the installed driver or not.
        /// </summary>
        public bool IsSupported
        {
            get { return m_IsSupported; }
        }

        /// <summary>
        /// Get the Hardware Version of the currently attached device by issuing an AT Command.
        /// </summary>
        public string HardwareVersion
        {
            get
            {
                if (!IsSupported)
                {
                    MbmFramework.Debug.Log(Severity.Error, "Vendor Specific Operations are NOT supported by the installed WWAN driver! Unable to perform this operation!");
                    return "";
                }

                string hwVersion = GetHardwareVersion();

                MbmFramework.Debug.Log(Severity.Debug3, "GetHardwareVersion returned '{0}'", new object[] { hwVersion });

                return hwVersion;
            }
        }

        /// <summary>
        /// Get the current operator Name Display String by issuing an AT Command.
        /// </summary>
        public string OperatorNameDisplayString
        {
            get
            {
                if (!IsSupported)
                {
                    MbmFramework.Debug.Log(Severity.Error, "Vendor Specific Operations are NOT supported by the installed WWAN driver! Unable to perform this operation!");
                    return "";
                }

                string relVersion = GetOperatorNameDisplayString();

                MbmFramework.Debug.Log(Severity.Debug3, "GetOperatorNameDisplayString returned '{0}'", new object[] { relVersion });

                return relVersion;
            }
        }

        /// <summary>
        /// The unlock code is the provided long unlock code, 15 digits long.
        /// The modem needs to be attached to the network.
        /// Eg. AT+CPIN=001122334455667
        /// </summary>
        /// <param name="UnlockCode">Unlock code to use</param>
        /// <returns>The result of the unlock operation, with the remaining attempts if known</returns>
        public UnlockResult EnterLongUnlockCode(string UnlockCode)
        {
            if (IsSupported == false)
            {
                MbmFramework.Debug.Log(Severity.Error, "Vendor Specific Operations are NOT supported by the installed WWAN driver! Unable to perform this operation!");
                return new UnlockResult() { error = 1009 };
            }

            MbmFramework.Debug.Log(Severity.Debug3, "Starting operation");

            int beforeAttempts = 0;
            int afterAttempts = 0;
            Errors err = Errors.NO_ERROR;

            //Check number of attempts before VSO
            string epinResp = SendATCommand(VSCommandType.EnterPIN, "AT*EPIN?");

            // AT_OK matches "OK" anywhere in the response, not only a final result line.
            if (AT_OK(epinResp))
            {
                beforeAttempts = ParseAttemptsFromEpinResult(epinResp);
            }
            else
            {
                // -1 marks the count as unknown; the timer branch then skips its comparison.
                beforeAttempts = -1;
                MbmFramework.Debug.Log(Severity.Debug3, "Error receiving response from EPIN (before): {0}", new object[] { epinResp });
            }

            // The command carries the unlock code, so it is sent as EnterPIN and its text is
            // hidden in the log.
            string cpinResp = SendATCommand(VSCommandType.EnterPIN, "AT+CPIN=\"" + UnlockCode + "\"");

            if (AT_OK(cpinResp))
            {
                // Success returns NO_ERROR without any attempts counts.
                UnlockResult noResult = new UnlockResult();
                noResult.error = (int)err;
                return noResult;
            }

            //Check for incorrect PIN
            if (cpinResp.Contains("+CME ERROR: 16"))
            {
                err = Errors.SIM_PIN_REQUIRED;

                epinResp = SendATCommand(VSCommandType.EnterPIN, "AT*EPIN?");
                if (AT_OK(epinResp))
                {
                    afterAttempts = ParseAttemptsFromEpinResult(epinResp);
                }
                else
                {
                    afterAttempts = -1;
                    err = Errors.SIM_NETWORK_UNLOCK_ERROR;
                    MbmFramework.Debug.Log(Severity.Debug3, "Error receiving response from EPIN (Incorrect pin): {0}", new object[] { epinResp });
                }
            }
            //Check for active timer
            else if (cpinResp.Contains("+CME ERROR: 100"))
            {
                err = Errors.SIM_NETWORK_LOCK_TIMER;

                epinResp = SendATCommand(VSCommandType.EnterPIN, "AT*EPIN?");
                if (AT_OK(epinResp))
                {
                    afterAttempts = ParseAttemptsFromEpinResult(epinResp);

                    // A changed remaining-attempts count during the timer error is reported as an
                    // unlock error instead of a timer error.
                    if (beforeAttempts != -1 && afterAttempts != beforeAttempts)
                    {
                        err = Errors.SIM_NETWORK_UNLOCK_ERROR;
                    }
                }
                else
                {
                    afterAttempts = -1;
                    err = Errors.SIM_NETWORK_UNLOCK_ERROR;
                    MbmFramework.Debug.Log(Severity.Debug3, "Error receiving response from EPIN (Timer): {0}", new object[] { epinResp });
                }
            }
            else
            {
                err = Errors.SIM_NETWORK_UNLOCK_ERROR;
            }

            UnlockResult ur = new UnlockResult();
            // Only PIN attempts are filled; PUK stays at its default.
            ur.pin = afterAttempts;
            ur.error = (int)err;
            return ur;
        }

        /// <summary>
        /// Send the request for 'AttachInProgress' as a vendor specific command
        /// </summary>
        public void AttachToNetwork()
        {
            SendVendorCommand(VSCommandType.Attach);
        }

        /// <summary>
        /// Vendor specific event handler
        /// </summary>
        private void OnMbnEvent(MbnEvents e)
        {
        }

        /// <summary>
        /// Send the AT Command in parameter <c>vsCmd</c> and return a well formatted
        /// string of the response.
        /// 
        /// Note that this methods is a blocking method, therefore;
        /// It could block for a few seconds, preferably this method
        /// should not be used from the GUI thread.
        /// </summary>
        /// <param name="vsCmd">The command to send</param>
        /// <returns>A string of the response with trimmed CR CR LF</returns>
        internal string SendATCommand(string vsCmd)
        {
            MbnErrors err;
            return SendATCommand(VSCommandType.Default, vsCmd, out err);
        }

        /// <summary>
        /// Send the AT Command in parameter <c>vsCmd</c> and return a well formatted
        /// string of the response.
        /// 
        /// Note that this methods is a blocking method, therefore;
        /// It could block for a few seconds, preferably this method
        /// should not be used from the GUI thread.
        /// </summary>
        /// <param name="vsCmdType">A <c>VSCommandType</c> of AT Command is used</param>
        /// <param name="vsCmd">The command to send</param>
        /// <returns>A string of the response with trimmed CR CR LF</returns>
        internal string SendATCommand(VSCommandType vsCmdType, string vsCmd)
        {
            MbnErrors err;
            return SendATCommand(vsCmdType, vsCmd, out err);
        }

        /// <summary>
        /// Send the AT Command in parameter <c>vsCmd</c> and return a well formatted
        /// string of the response.
        /// If an error occurred while trying to send the AT Command, the parameter
        /// <c>err</c> would contain the MbnErrors status code.
        /// 
        /// Note that this methods is a blocking method, therefore;
        /// It could block for a few seconds, preferably this method
        /// should not be used from the GUI thread.
        /// </summary>
        /// <param name="vsCmdType">A <c>VSCommandType</c> of AT Command is used</param>
        /// <param name="vsCmd">The command to send</param>
        /// <param name="err">If an error occurred during the send operation,
        /// this parameter contain the error returned from the operation.
        /// </param>
        /// <returns>A string of the response with trimmed CR CR LF</returns>
        internal string SendATCommand(VSCommandType vsCmdType, string vsCmd, out MbnErrors err)
        {
            // PIN and unlock commands are never logged in clear.
            string loggedCmd = (vsCmdType == VSCommandType.EnterPIN) ? "<hidden>" : vsCmd;
            MbmFramework.Debug.Log(Severity.Debug1, "Sending command: {0} of type {1}", new object[] { loggedCmd, vsCmdType });

            // vsCommandType is now more or less redundant, added for extra possibility to make a distinction
            // Headerformat is as follows;
            // VSCommandType = 32 bit (sent as part of data)
            // Datalength = 32 bit int
            byte[] commandAsString = enc.GetBytes(vsCmd + "\r\n\0");
            byte[] headTypeBytes = BitConverter.GetBytes((int)vsCmdType);
            byte[] headLengthBytes = BitConverter.GetBytes(commandAsString.Length);
            byte[] dataSent = new byte[commandAsString.Length + 8];
            Array.Copy(headTypeBytes, dataSent, 4);
            Array.Copy(headLengthBytes, 0, dataSent, 4, 4);
            Array.Copy(commandAsString, 0, dataSent, 8, commandAsString.Length);

            err = (MbnErrors)m_vso.Set(dataSent);
            string result = "";

            if (err == MbnErrors.S_OK)
            {
                try
                {
                    // The reply uses the same 8-byte header; a short or malformed buffer throws
                    // and is reported as INTERNAL_AT_ERROR.
                    byte[] sec = (byte[])m_vso.Data;
                    int cmdType = BitConverter.ToInt32(sec, 0);
                    int cmdLen = BitConverter.ToInt32(sec, 4);

                    //If length is zero, consider command completed successfully
                    if (cmdLen == 0)
                    {
                        MbmFramework.Debug.Log(Severity.Debug1, "CmdType = {0}, CmdLength = {1}: Zero CmdLength indicates success",
                            new object[] { ((VSCommandType)cmdType).ToString(), cmdLen });
                        result = AT_RESPONSE_OK;
                    }
                    else
                    {
                        result = enc.GetString(sec, 8, cmdLen);
                        MbmFramework.Debug.Log(Severity.Debug3, result);
                        // The length can include the NUL terminator, which is stripped so callers
                        // get plain text.
                        result = result.TrimEnd('\0');
                        string s = result.Replace("\r", "<CR>");
                        s = s.Replace("\n", "<LF>");
                        MbmFramework.Debug.Log(Severity.Debug1, "Response: {0} bytes received, cmdType {1}: {2}",
                            new object[] { result.Length, ((VSCommandType)cmdType).ToString(), s });
                    }
                }
                catch
                {
                    MbmFramework.Debug.Log(Severity.Error, "Unable to decode received data");
                    err = MbnErrors.INTERNAL_AT_ERROR;
                }
            }

            else
            {
                MbmFramework.Debug.Log(Severity.Error, "Send failed, err {0}", err);
            }

            return result;
        }

        /// <summary>
        /// Sends vendor command to the modem. The command is not supposed to return anything.
        /// </summary>
        /// <param name="vsCmdType">Vendor type of command to send</param>
        private void SendVendorCommand(VSCommandType vsCmdType)
        {
            MbmFramework.Debug.Log(Severity.Debug1, "Sending type {0}", vsCmdType);

            // this is a state-based command, no need for data => allocate memory for the command and no more
            byte[] dataToSend = new byte[2] { (byte)vsCmdType, 0 /* 0 terminated */ };

            MbnErrors err = (MbnErrors)m_vso.Set(dataToSend);

            MbmFramework.Debug.Log(Severity.Debug1, "Command Sent Error {0}", err);
        }

        /// <summary>
        /// Query both the manufacturer/product name, as well as hardware version,
        /// and build the string to be displayed, and finally return it as a string.
        /// </summary>
        /// <returns>A string with the hardware version information</returns>
        private string GetHardwareVersion()
        {
            string response = SendATCommand("AT*EVERS");

            MbmFramework.Debug.Log(Severity.Debug3, "AT*EVERS: {0}", response);

            // For reference: the AT command response could look like this:
            //AT*EVERS
            //*EVERS: Manufacturer - Calvalin Modems
            //*EVERS: Product Number.........................HE0036494
            //*EVERS: Revision...............................R2C101
            //*EVERS: Name/Version...........................Base Band Release/2.9
            //*EVERS: Colour.................................Start
            //
            //OK

            string tagProductNumber = "Product Number";
            string tagRevision = "Revision";
            string mainToken;

            int p, m;

            // NOTE: Response on some modems does NOT contain an assumed ".", followed by an immediate space

            // Locate the product number line in the response
            p = response.IndexOf(tagProductNumber);
            if (p < 0) { return ""; }
            p += tagProductNumber.Length;
            m = response.IndexOf("\r\n", p);
            if (m < 0) { return ""; }

            // Remove empty space, and return product number
            mainToken = response.Substring(p, m - p).TrimStart('.', ' ');
            string productNumber = mainToken;

            // Locate the revision line in the response
            p = response.IndexOf(tagRevision);
            if (p < 0) { return ""; }
            p += tagRevision.Length;
            m = response.IndexOf("\r\n", p);
            if (m < 0) { return ""; }

            // Remove empty space, and return revision
            mainToken = response.Substring(p, m - p).TrimStart('.', ' ');
            string revision = mainToken;

            MbmFramework.Debug.Log(Severity.Debug3, "Product Number: {0}, Revision {1}", productNumber, revision);
            return productNumber + " " + revision;
        }

        /// <summary>
        /// Use an AT command to get the Enhanced Operator Name String from the SIM card.
        /// This EONS is cached for 20 seconds, during which the cached value is returned.
        /// </summary>
        /// <returns>A string of the EONS record</returns>
        private string GetOperatorNameDisplayString()
        {
            //Cache ONDS value
            //The cache time should be at least long enough for the connection manager to update
            if (ONDSReturnCachedValue)
            {
                return ONDSCachedValue;
            }

            //First we need to update the COPS value
            string response = SendATCommand("AT+COPS=3,0");
                if (!this.AT_OK(response)) return "";

            //Get the PLMN value from the COPS reponse
            response = SendATCommand("AT+COPS?");
                if (!this.AT_OK(response)) return "";

            string plmn, timeStamp;
            string[] parts = response.Split(new char[]{',','\r'});
            // Field 4 assumes the response splits as echo/prefix, mode, format, then the quoted
            // operator name; a reply without the name, when not registered, gives an empty string.
            if (parts.Length < 5) return "";
            plmn = parts[4].Trim(new char[]{'"'});

            //Get the Enhanced Network Name from the SIM
            response = SendATCommand("AT+CRSM=176,28486,0,0,17");
                if (!this.AT_OK(response)) return "";

            parts = response.Split(new char[] { ',', '\r' });
            timeStamp = DecodeCRSM(parts[8].Trim(new char[] { '"' }));

            //Start timer 
            System.Timers.Timer ONDSCacheTimer;
            // Each successful read creates a new timer, which is stopped when it fires.
            ONDSCacheTimer = new System.Timers.Timer(20000);
            ONDSCacheTimer.Elapsed += ONDSCacheTimer_Elapsed;
            ONDSCacheTimer.Start();
            
            ONDSCachedValue = plmn + Environment.NewLine + timeStamp;
            ONDSReturnCachedValue = true;
            return ONDSCachedValue;
        }

        void ONDSCacheTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            System.Timers.Timer t = sender as System.Timers.Timer;
            t.Stop();
            ONDSReturnCachedValue = false;
        }

        /// <summary>
        /// Decodes the SOLSA/ENHSN packet to a readable string
        /// </summary>
        /// <param name="str">The hex string from the SIM</param>
        /// <returns>A string containing the decoded string</returns>
        private string DecodeCRSM(string str)
        {
            byte[] data = Utilities.StringToHexBytes(str);
            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            // The first byte is the display condition; the next bytes are copied as single-byte
            // characters up to the first 0xFF padding byte.
            for (int i = 1; i < data.Length && data[i] != 0xFF; i++)
            {
                builder.Append((char)data[i]);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Checks if an AT Command response includes "OK".
        /// </summary>
        /// <param name="response">The response as returned by the device</param>
        /// <returns>true if the response contains "OK", else false.</returns>
        private bool AT_OK(string response)
        {
            return response.Contains(AT_RESPONSE_OK);
        }

        /// <summary>
        /// Compares R-states and returns true if rState1 is equal to or
        /// greater than the R-state rState2.
        /// </summary>
        private bool CompareRStates(string rState1, string rState2)
        {
            // A package version starting with a digit is treated as newer than any lettered
            // R-state.
            if (rState1.Length > 0 && char.IsNumber(rState1[0]))
            {
                //rState1 does not contain letter identifier
                return true;
            }

            int major1, major2, minor1, minor2;
            string alpha1, alpha2;

            if (!this.ParseRState(rState1, out major1, out alpha1, out minor1))
                {return false;}
            if (!this.ParseRState(rState2, out major2, out alpha2, out minor2))
                {return false;}

            if (major1 > major2) { return true; }
            else if (major1 < major2) { return false; }
            // A longer letter group ranks higher, then ordinal order; e.g. R2M01 beats R2C100
            // because M is after C with the same major 2.
            if (alpha1.Length > alpha2.Length) { return true; }
            else if (alpha1.Length < alpha2.Length) { return false; }
            if (alpha1.CompareTo(alpha2) > 0) { return true; }
            else if (alpha1.CompareTo(alpha2) < 0) { return false; }

            return (minor1 >= minor2 ? true : false);
        }

        /// <summary>
        /// Show the compare method their worth by decoding the R-state string into
        /// their appropriate parts.
        /// </summary>
        private bool ParseRState(string rState, out int majorNumber, out string alphaPart, out int minorNumber)
        {
            try
            {
                // Splits into letter and digit runs; "R2M01" gives R, 2, M, 01, so the minor
                // compares as 1.
                MatchCollection matches = Regex.Matches(rState, "[A-Z]+|[0-9]+");
                if (matches[0].Value != "R" &&
                    matches[0].Value != "P")       { throw new Exception("Invalid first character, should be \'R\' or \'P\'"); }
                majorNumber = int.Parse(matches[1].Value);
                alphaPart = matches[2].Value;
                minorNumber = int.Parse(matches[3].Value);
            }
            catch (Exception e)
            {
                MbmFramework.Debug.Log(Severity.Warning, "R-state string '{0}' is not valid. Exception: {1}", rState, e.Message);
                // The out values must be set even on failure; callers return false without using
                // them.
                majorNumber = 1;
                alphaPart = "A";
                minorNumber = 1;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Parse the *EPIN?
        /// </summary>
        private int ParseAttemptsFromEpinResult(string epinRes)
        {
            int result;
            try
            {
                string[] tokens = epinRes.Split(new char[] { ':', ',', '\r' });
                // Token 5 assumes the remaining-attempts field is the fifth value after splitting
                // on colon, comma and CR; any other layout yields -1.
                result = int.Parse(tokens[5]);
            }
            catch (Exception e)
            {
                result = -1;
                MbmFramework.Debug.Log(Severity.Error, "Could not parse. Error: "+e.Message);
            }
            return result;
        }
    }
}
