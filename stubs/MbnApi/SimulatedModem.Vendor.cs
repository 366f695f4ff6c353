// Stand-in for the vendor-specific channel of Windows' Mobile Broadband API
// (IMbnVendorSpecificOperation) as the modem's driver uses it: AT commands in a small envelope.
// Request: [int32 command type][int32 n][n bytes ASCII "AT...\r\n\0"] (little-endian), or a 2-byte
// state command {type, 0} (type 2 = attach). Reply, in OnSetVendorSpecificComplete:
// [int32 command type][int32 length][length bytes ASCII, NUL-terminated], length 0 meaning OK.
// The AT replies echo the command line ("<cmd>\r\r\n<answer>\r\n\r\nOK\r\n"), as the modem's
// serial port does; the answers come from the modem's state:
//   AT*EPIN?                  *EPIN: <PIN1 attempts>,<PUK1 attempts>,<facility lock attempts>
//   AT+CPIN="<code>"          enters the code the device waits for: OK, +CME ERROR: 16 (wrong),
//                             +CME ERROR: 100 (no attempts left), +CME ERROR: 3 (none awaited)
//   AT*EVERS                  *EVERS: Product Number....<model> / *EVERS: Revision....<firmware>
//   AT+COPS=3,0               OK (long alphanumeric operator names)
//   AT+COPS?                  +COPS: <mode>,0,"<registered network>",<act>
//   AT+CRSM=176,28486,0,0,17  +CRSM: 144,0,"<service provider name file>" (length byte, name, FF)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MbnApi
{
    public sealed partial class SimulatedModem : IMbnVendorSpecificOperation
    {
        private const int EfSpnLength = 17;

        void IMbnVendorSpecificOperation.SetVendorSpecific(Array vendorSpecificData, out uint requestID)
        {
            byte[] request = vendorSpecificData as byte[];
            if (request == null || request.Length < 2) throw Error(E_INVALIDARG);
            Request(out requestID, id =>
            {
                byte[] reply;
                if (request.Length < 8)
                {
                    // A state command (e.g. attach): packet attach follows registration here, so
                    // there is nothing left to do but acknowledge.
                    reply = Envelope(request[0], string.Empty);
                }
                else
                {
                    int type = BitConverter.ToInt32(request, 0);
                    int length = Math.Min(BitConverter.ToInt32(request, 4), request.Length - 8);
                    string command = Encoding.ASCII.GetString(request, 8, Math.Max(length, 0)).TrimEnd('\0').Trim();
                    reply = Envelope(type, AtCommand(command) + "\0");
                }
                Raise<IMbnVendorSpecificEvents>(s => s.OnSetVendorSpecificComplete(this, reply, id));
            });
        }

        private static byte[] Envelope(int type, string text)
        {
            byte[] body = Encoding.ASCII.GetBytes(text);
            return BitConverter.GetBytes(type).Concat(BitConverter.GetBytes(body.Length)).Concat(body).ToArray();
        }

        private string AtCommand(string command)
        {
            string echo = command + "\r\r\n";
            string answer = null;
            string error = null;
            List<Action> notifications = null;

            lock (m_sync)
            {
                string upper = command.ToUpperInvariant();
                if (upper == "AT*EPIN?")
                {
                    SimulatedPin pin1;
                    Pins.TryGetValue(MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1, out pin1);
                    SimulatedPin facility = Pins.Values.Where(p => p.Type != MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1)
                        .OrderBy(p => p.Pending ? 0 : 1).ThenBy(p => p.Type).FirstOrDefault();
                    answer = string.Format("*EPIN: {0},{1},{2}",
                        pin1 == null ? 0 : pin1.AttemptsLeft, pin1 == null ? 0 : pin1.PukAttemptsLeft,
                        facility == null ? 0 : facility.AttemptsLeft);
                }
                else if (upper.StartsWith("AT+CPIN="))
                {
                    string code = command.Substring("AT+CPIN=".Length).Trim().Trim('"');
                    SimulatedPin pending = PendingPin();
                    if (!SimInserted) error = "+CME ERROR: 10";
                    else if (pending == null) error = "+CME ERROR: 3";
                    else if (pending.Blocked) error = "+CME ERROR: 100";
                    else
                    {
                        int status = S_OK;
                        notifications = Apply(() => status = Check(pending, code));
                        if (status != S_OK) error = "+CME ERROR: 16";
                    }
                }
                else if (upper == "AT*EVERS")
                {
                    answer = "*EVERS: Product Number........................." + Model + "\r\n" +
                             "*EVERS: Revision..............................." + FirmwareInfo;
                }
                else if (upper == "AT+COPS=3,0")
                {
                }
                else if (upper == "AT+COPS?")
                {
                    int mode = m_registerMode == MBN_REGISTER_MODE.MBN_REGISTER_MODE_MANUAL ? 1 : 0;
                    uint threeG = (uint)(MBN_DATA_CLASS.MBN_DATA_CLASS_UMTS | MBN_DATA_CLASS.MBN_DATA_CLASS_HSDPA | MBN_DATA_CLASS.MBN_DATA_CLASS_HSUPA);
                    answer = m_registeredNetwork == null
                        ? "+COPS: " + mode
                        : string.Format("+COPS: {0},0,\"{1}\",{2}", mode, m_registeredNetwork.Name,
                                        (((IMbnRegistration)this).GetCurrentDataClass() & threeG) != 0 ? 2 : 0);
                }
                else if (upper == "AT+CRSM=176,28486,0,0,17")
                {
                    if (SimStatus() != S_OK) error = "+CME ERROR: 11";
                    else
                    {
                        byte[] name = Encoding.ASCII.GetBytes(HomeProviderName);
                        int used = Math.Min(name.Length, EfSpnLength - 1);
                        byte[] file = Enumerable.Repeat((byte)0xFF, EfSpnLength).ToArray();
                        file[0] = (byte)used;
                        Array.Copy(name, 0, file, 1, used);
                        answer = "+CRSM: 144,0,\"" + BitConverter.ToString(file).Replace("-", "") + "\"";
                    }
                }
                else
                {
                    error = "ERROR";
                }
            }

            if (notifications != null) Post(() => Notify(notifications));
            if (error != null) return echo + error + "\r\n";
            return echo + (answer == null ? string.Empty : answer + "\r\n\r\n") + "OK\r\n";
        }
    }
}
