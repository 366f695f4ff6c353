using System;
using System.Collections.Generic;
using System.Linq;
using Calvalin.Mbm.Messaging;
using Xunit;

namespace Calvalin.MBM.Tests
{
    /// <summary>
    /// The SMS PDU codec (3GPP TS 23.040, alphabets of TS 23.038): texts encoded to SMS-SUBMIT
    /// PDUs and read back, and a received SMS-DELIVER.
    /// </summary>
    public class PduMessageTests
    {
        private static List<string> Encode(string address, string text)
        {
            TextMessage message = new TextMessage(address, text);
            message.CreatePdus();
            return message.PduList.Select(pdu => pdu.Pdu).ToList();
        }

        #region SMS-SUBMIT, encoded and decoded back

        [Fact]
        public void EscapeTableCharactersTravelAsSevenBit()
        {
            List<string> pdus = Encode("+46701234567", "5€ [ok]");

            // No SMSC (00); SMS-SUBMIT, relative validity (11); TP-MR 00; to +46701234567 (0B 91 ...);
            // TP-PID 00; TP-DCS 00 (default alphabet); TP-VP 0B (one hour); 10 septets, of which
            // 1B 65 (€), 1B 3C ([), 1B 3E (]).
            Assert.Equal(new[] { "00" + "11" + "00" + "0B916407214365F7" + "00" + "00" + "0B" + "0A" + "B54D19B4E1BDD71B1F" }, pdus);

            PduMessage decoded = new PduMessage(pdus[0], 3, MessageType.SentStored);
            Assert.Equal("5€ [ok]", decoded.Text);
            Assert.Equal("+46701234567", decoded.Address);
        }

        [Fact]
        public void TextOutsideTheGsmAlphabetTravelsAsUcs2()
        {
            List<string> pdus = Encode("0701234567", "Привет");

            // As above, but to 0701234567, type unknown (0A 81 ...); TP-DCS 08 (UCS-2); 12 octets.
            Assert.Equal(new[] { "00" + "11" + "00" + "0A817010325476" + "00" + "08" + "0B" + "0C" + "041F04400438043204350442" }, pdus);

            PduMessage decoded = new PduMessage(pdus[0], 4, MessageType.SentStored);
            Assert.Equal("Привет", decoded.Text);
            Assert.Equal("0701234567", decoded.Address);
        }

        [Fact]
        public void ReceivedDeliverGivesSenderTimeStampAndText()
        {
            string hex =
                "07916407058099F9" +        // SMSC: 7 octets, international, +46705008999
                "04" +                      // SMS-DELIVER, no more messages waiting
                "0C91447700091032" +        // TP-OA: 12 digits, international, +447700900123
                "00" +                      // TP-PID
                "00" +                      // TP-DCS: default alphabet
                "4230504154030A" +          // TP-SCTS: 24-03-05 14:45:30, zone -20 quarters (-05:00)
                "0B" +                      // TP-UDL: 11 septets
                "C87408B429D7406FB319";     // "Hi! €5 off", € as 1B 65

            PduMessage pdu = new PduMessage(hex, 7, MessageType.ReceivedUnread);

            Assert.Equal("+447700900123", pdu.Address);
            Assert.Equal(new DateTime(2024, 3, 5, 19, 45, 30), pdu.DateTime.ToUniversalTime());
            Assert.Equal("Hi! €5 off", pdu.Text);
            Assert.False(pdu.IsConcatenated);
        }

        #endregion
    }
}
