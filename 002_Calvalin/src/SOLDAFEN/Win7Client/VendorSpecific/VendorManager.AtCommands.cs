/*
 * Wraps text AT commands in a binary frame, passes them to the modem through m_vso.Set and decodes
 * the framed reply read back from m_vso.Data. Each helper here builds on SendATCommand, which
 * returns an empty string on failure, so AT_OK and the tag searches turn a failed send into an
 * empty result. GetOperatorNameDisplayString runs three commands in order and stores its answer in
 * ONDSCachedValue. It serves that value until a 20-second timer clears ONDSReturnCachedValue.
 * SendVendorCommand instead sends a bare command type with no text.
 */
using System;
using System.Linq;
using System.Text;
using Calvalin.SOLDAFEN.Win7Client.MbnApiWrapper;
using Calvalin.SOLDAFEN.Debug;
using Calvalin.SOLDAFEN.Win7Client.RegistryManagement;
using Calvalin.SOLDAFEN.Win7Client.Convert.PduParser;
using System.Windows.Forms;
using System.Timers;

namespace Calvalin.SOLDAFEN.Win7Client.VendorSpecific
{
    internal partial class VendorManager
    {
        /// <summary>
        /// Sends with VSCommandType.Default and discards the error code, so callers see only the
        /// empty-string failure signal.
        /// </summary>
        internal string SendATCommand(string vsCmd)
        {
            MbnErrors err;
            return SendATCommand(VSCommandType.Default, vsCmd, out err);
        }
        internal string SendATCommand(VSCommandType vsCmdType, string vsCmd)
        {
            MbnErrors err;
            return SendATCommand(vsCmdType, vsCmd, out err);
        }

        /// <summary>
        /// The frame is the same in both directions: a 4-byte command type, a 4-byte text length,
        /// then ASCII text, with the integers in machine byte order from BitConverter. Example:
        /// "AT" plus CR, LF and NUL is 5 bytes, so the buffer is 13 bytes and its length field is
        /// 5.
        /// </summary>
        internal string SendATCommand(VSCommandType vsCmdType, string vsCmd, out MbnErrors err)
        {
            SoldafenDbg.Logg(Severity.At, Block.API, "VendorManager.SendATCommand", "Sending command: {0} of type {1}", vsCmd, vsCmdType);

            // ASCIIEncoding turns any non-ASCII character into '?', and the trailing NUL is
            // counted in the length field.
            byte[] at = enc.GetBytes(vsCmd + "\r\n\0");

            byte[] cmdType = BitConverter.GetBytes((int)vsCmdType);
            byte[] length = BitConverter.GetBytes(at.Length);

            byte[] stuff = new byte[at.Length + 8];
            Array.Copy(cmdType, stuff, 4);
            Array.Copy(length, 0, stuff, 4, 4);
            Array.Copy(at, 0, stuff, 8, at.Length);

            // The reply is read only when Set reports S_OK; any other code is logged and leaves
            // result empty.
            err = (MbnErrors)m_vso.Set(stuff);

            string result = "";
            
            if (err == MbnErrors.S_OK)
            {
                try
                {
                    // A reply that is not a byte array, or is shorter than its header plus the
                    // declared length, throws before result is assigned. It is then reported as
                    // INTERNAL_AT_ERROR with an empty string.
                    byte[] receivedData = (byte[])m_vso.Data;
                    int TypeReceived = BitConverter.ToInt32(receivedData, 0);
                    int lenReceived = BitConverter.ToInt32(receivedData, 4);
                    // The length field counts the bytes after the 8-byte header; the reply type is
                    // only logged.
                    result = enc.GetString(receivedData, 8, lenReceived);

                    // Remove any trailing null chars
                    result = result.TrimEnd(new char[] { '\0' });

                    string stringForDebugPrint = result.Replace("\r", "<CR>");
                    stringForDebugPrint = stringForDebugPrint.Replace("\n", "<LF>");
                    SoldafenDbg.Logg(Severity.At, Block.API, "VendorManager.SendATCommand", "Response: {0} bytes received, cmdType {1}: {2}",
                        result.Length, TypeReceived, stringForDebugPrint);
                }
                catch
                {
                    SoldafenDbg.Logg(Severity.Error, Block.API, "VendorManager.SendATCommand", "Unable to decode received data");
                    err = MbnErrors.INTERNAL_AT_ERROR;
                }
            }
            else
            {
                SoldafenDbg.Logg(Severity.Error, Block.API, "VendorManager.SendATCommand", "Send failed, err {0}", err);
            }

            // this will be empty if the call failed
            return result;
        }

        /// <summary>
        /// Sends only the command type, cut to its low byte, followed by one zero byte, with no
        /// header or text. The status is logged and not returned.
        /// </summary>
        private void SendVendorCommand(VSCommandType vsCmdType)
        {
            SoldafenDbg.Logg(Severity.At, Block.API, "VendorManager.SendVendorCommand", "Sending type {0}", vsCmdType);

            byte[] command = new byte[2] { (byte)vsCmdType, 0 };

            MbnErrors err = (MbnErrors)m_vso.Set(command);

            SoldafenDbg.Logg(Severity.At, Block.API, "VendorManager.SendVendorCommand", "Command Sent Error {0}", err);       
        }

        /// <summary>
        /// Queries AT*EVERS and returns the product and revision values joined by one space. It
        /// returns an empty string if the send failed or either tag is absent.
        /// </summary>
        private string GetHardwareVersion()
        {
            string result = SendATCommand("AT*EVERS");

            // GE865 response looks like this
            /*
            Product Number.............
            GE865-QUAD_V2
            Revision...................
            13.00.005
            *EVERS: 13.00.005,34.602,"27.01.02","1451"
            */
            string tag = "Product Number";
            // If a tag or the CR LF after it is missing, an empty string is returned.
            if (result.IndexOf(tag) < 0 || result.IndexOf("Revision") < 0) return "";
            // Each value is the text between its tag and the next CR LF, with leading dots and
            // spaces removed. Example: "Revision...... 13.00.005" followed by CR LF gives
            // "13.00.005".
            int start = result.IndexOf(tag) + tag.Length;
            int end = result.IndexOf("\r\n", start);
            if (end < 0) return "";
            string part1 = result.Substring(start, end - start).TrimStart('.', ' ');

            tag = "Revision";
            start = result.IndexOf(tag) + tag.Length;
            end = result.IndexOf("\r\n", start);
            if (end < 0) return "";
            string part2 = result.Substring(start, end - start).TrimStart('.', ' ');

            return part1 + " " + part2;
        }

        private string GetOperatorNameDisplayString()
        {
            // While the flag is set, no AT commands are sent. The failure paths below return
            // before setting it, so the next call tries again.
            if (ONDSReturnCachedValue == true)
            {
                return ONDSCachedValue;
            }

            // Both COPS commands must answer OK before the name is taken from the query reply.
            string result = SendATCommand("AT+COPS=3,0");
            if (!AT_OK(result)) 
            {
                return "";
            }

            result = SendATCommand("AT+COPS?");
            if (!AT_OK(result)) 
            {
                return "";
            }

            string[] parts = result.Split(new char[] { ',', '\r' });
            // Assumes the name is the fourth comma/CR-separated part; a reply with fewer parts
            // gives an empty string.
            if (parts.Length < 5) return "";
            string copsStr = parts[4].Trim('\"');

            // This reply is split on the same delimiters, and field 8, stripped of quotes, goes to
            // DecodeCRSM.
            result = SendATCommand("AT+CRSM=176,28486,0,0,17");
            if (!AT_OK(result)) 
            {
                return "";
            }

            parts = result.Split(new char[] {',','\r'});
            string crsmStr = DecodeCRSM(parts[8].Trim('\"'));

            // Each successful query starts its own 20-second timer, whose Elapsed handler clears
            // the cache flag.
            System.Timers.Timer timer = new System.Timers.Timer(20000);
            timer.Elapsed += new ElapsedEventHandler(ONDSCacheTimer_Elapsed);
            timer.Start();

            // The two names go on separate lines, so "Op" and "Name" give "Op", a newline, then
            // "Name".
            ONDSCachedValue = copsStr + Environment.NewLine + crsmStr;

            ONDSReturnCachedValue = true;

            return ONDSCachedValue;
        }

        /// <summary>
        /// Runs on a thread-pool thread, because the timer has no SynchronizingObject. Stopping the
        /// timer makes it fire once, and the next GetOperatorNameDisplayString call then queries
        /// the modem again.
        /// </summary>
        private void ONDSCacheTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            System.Timers.Timer timer = sender as System.Timers.Timer;
            timer.Stop();
            ONDSReturnCachedValue = false;
        }

        /// <summary>
        /// The first byte is a display-condition flag; the characters that follow are taken one
        /// byte each up to the first 0xFF padding byte. Example: "03414243" gives "ABC".
        /// </summary>
        private string DecodeCRSM(string str)
        {
            // Empty input, or input holding only the flag byte, yields an empty string.
            byte[] bytes = PduParser.Utilities.StringToHexBytes(str);
            StringBuilder retval = new StringBuilder();

            // skip the flag byte at start, 
            for (int i=1; i<bytes.Length && bytes[i] != 0xFF; i++) {
                retval.Append((char)bytes[i]);
            }

            return retval.ToString();
        }

        // in some cases we need to check some output, which depends on whether
        // the response is depending on the at command use.
        private bool AT_OK(string response)
        {
            // Tests for "OK" followed by CR LF anywhere in the reply, so the empty string from a
            // failed send gives false.
            return response.Contains(AT_RESPONSE_OK);
        }
    }
}
