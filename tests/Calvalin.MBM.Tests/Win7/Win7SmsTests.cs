/*
 * Tests SMS through the Windows 7 client against the simulated modem, which keeps the PDUs the
 * client sends and the messages stored on the SIM. Sending is checked by decoding the captured
 * SMS-SUBMIT PDUs with SubmittedText. Receiving is checked by building SMS-DELIVER PDUs with
 * Deliver and handing them to Modem.DeliverSms, which returns the storage index. OpenForSms runs
 * first in each test, and SMS calls fail with SMS_NOT_ACTIVE until SetSMSMode sets MSG mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;

namespace Calvalin.MBM.Tests.Win7
{
    /// <summary>
    /// The Windows 7 client: text messages sent, received, listed, read and deleted,
    /// with the SMS settings; a message that travels in several PDUs, both ways. The messages
    /// here are UCS-2, so the test reads the PDUs octet by octet.
    /// </summary>
    [Collection("WMCore port")]
    public class Win7SmsTests : Win7Device
    {
        private const string Sender = "+46701234567";

        /// <summary>
        /// Shared collectors for the sent and received events, filled once OpenForSms has
        /// registered them.
        /// </summary>
        private readonly Events<SMSSentEventArgs> sent = new Events<SMSSentEventArgs>();
        private readonly Events<SMSRecivedEventArgs> received = new Events<SMSRecivedEventArgs>();

        private void OpenForSms()
        {
            Open();
            Device.RegisterCallback(EventType.SMSSentEvent, sent.Add);
            Device.RegisterCallback(EventType.SMSRecivedEvent, received.Add);
            Device.StartNotify(EventType.SMSSentEvent);
            Device.StartNotify(EventType.SMSRecivedEvent);
        }

        /// <summary>
        /// Two uppercase hex digits per byte, the form the PDU strings use.
        /// </summary>
        private static string Hex(IEnumerable<byte> bytes)
        {
            return string.Concat(bytes.Select(b => b.ToString("X2")));
        }

        /// <summary>An SMS-DELIVER from Sender, UCS-2, with a concatenation header when parts > 1.</summary>
        private static string Deliver(string text, int reference = 0, int parts = 1, int part = 1)
        {
            // The user data is the 6-octet concatenation header 05 00 03 with reference, part
            // count and part number, followed by the big-endian UTF-16 text.
            List<byte> ud = new List<byte>();
            if (parts > 1)
            {
                ud.AddRange(new byte[] { 5, 0, 3, (byte)reference, (byte)parts, (byte)part });
            }
            ud.AddRange(Encoding.BigEndianUnicode.GetBytes(text));
            // A first octet of 44 instead of 04 sets the 0x40 bit that announces a user-data
            // header, and 08 is the UCS-2 coding. The length counts octets. "Hej då" gives 12
            // (0C), and "second half" as a part gives 22 + 6 = 28 (1C).
            return "00" + (parts > 1 ? "44" : "04") + "0B916407214365F7" + "00" + "08" + "42305041540300" + ud.Count.ToString("X2") + Hex(ud);
        }

        /// <summary>The text of an SMS-SUBMIT sent as UCS-2, without its concatenation header.</summary>
        private static string SubmittedText(string pdu)
        {
            // Each hex pair becomes one byte. b[0] is the length of the service-centre field, so
            // the TPDU starts at 1 + b[0].
            byte[] b = Enumerable.Range(0, pdu.Length / 2).Select(i => Convert.ToByte(pdu.Substring(2 * i, 2), 16)).ToArray();
            int i0 = 1 + b[0];
            byte first = b[i0];
            int i1 = i0 + 2;                        // first octet, TP-MR
            // The address length counts digits, so 11 digits take (11 + 1) / 2 = 6 octets. With
            // the length and type octets that makes 8 in all.
            i1 += 2 + (b[i1] + 1) / 2;              // TP-DA
            Assert.Equal(0x08, b[i1 + 1]);          // TP-DCS: UCS-2
            // Skips TP-PID and TP-DCS, plus one more octet when the validity-period bits (0x18)
            // give the relative form 0x10. That is the case for the first octet 0x31 sent here.
            i1 += 2 + ((first & 0x18) == 0x10 ? 1 : 0);
            int end = i1 + 1 + b[i1];
            // With the 0x40 header bit, the text starts after the header length octet and the
            // header it counts. end is fixed by TP-UDL, which for UCS-2 counts octets.
            int start = i1 + 1 + ((first & 0x40) != 0 ? 1 + b[i1 + 1] : 0);
            return Encoding.BigEndianUnicode.GetString(b, start, end - start);
        }

        [Fact]
        public void TextMessagesAreSentReceivedListedAndDeleted()
        {
            Modem.ServiceCenterAddress = "+46709990000";
            OpenForSms();
            int err = -1;
            Device.GetSMSList(ref err);
            Assert.Equal((int)ErrorCode.SMS_NOT_ACTIVE, err);
            Assert.Equal((int)Errors.NO_ERROR, Device.SetSMSMode(SMSMode.MSG));

            SMSConfig config = Device.GetSMSConfig(ref err);
            Assert.Equal("+46709990000", config.serviceCenter);
            Assert.Equal("+46709990000", Device.GetSmsServiceCenterNumber(ref err));
            config.validityPeriod = SMSValidityPeriod.OneDay;
            config.deliveryReport = true;
            Assert.Equal((int)Errors.NO_ERROR, Device.SetSMSConfig(config));
            Assert.Equal(SMSValidityPeriod.OneDay, Device.GetSMSConfig(ref err).validityPeriod);

            int reference = Device.SendSMS(new SMSContent { phoneNumber = Sender, text = "Привет, seven" }, ref err);
            Assert.Equal((int)Errors.NO_ERROR, err);
            Assert.Equal(reference, sent.Next().DeliveryReference);
            string pdu = Modem.SentPdus.Single();
            Assert.StartsWith("07916407990900F0" + "31", pdu); // the service centre; a status report asked for
            Assert.Contains("0B916407214365F7", pdu);          // the recipient
            Assert.Equal("Привет, seven", SubmittedText(pdu));

            uint index = Modem.DeliverSms(Deliver("Hej då"));
            SMSContent arrived = received.Next().SMS;
            Assert.Equal("Hej då", arrived.text);
            Assert.Equal(Sender, arrived.phoneNumber);
            Assert.Equal((int)index, arrived.index);

            SMSContent listed = Device.GetSMSList(ref err).Single();
            Assert.Equal("Hej då", listed.text);
            Assert.Equal(SMSStatus.Old, listed.smsStatus); // read once on arrival
            Assert.Equal("Hej då", Device.GetSMS((int)index, ref err).text);
            Assert.Equal((int)Errors.NO_ERROR, Device.DeleteSMS((int)index, ref err));
            Assert.Empty(Modem.SmsStore);
        }

        [Fact]
        public void MessageInSeveralPdusTravelsWhole()
        {
            OpenForSms();
            Assert.Equal((int)Errors.NO_ERROR, Device.SetSMSMode(SMSMode.MSG));
            int err = -1;

            string text = string.Concat(Enumerable.Repeat("Ж", 100));
            int reference = Device.SendSMS(new SMSContent { phoneNumber = Sender, text = text }, ref err);
            Assert.Equal(reference, sent.Next().DeliveryReference);
            // 100 characters of UCS-2 are 200 octets, more than the 140 one PDU holds, so the
            // client splits them into two.
            Assert.Equal(2, Modem.SentPdus.Count);
            Assert.Equal(text, string.Concat(Modem.SentPdus.Select(SubmittedText)));

            // The parts are stored in reverse order; the list gives the message once, whole.
            uint second = Modem.DeliverSms(Deliver("second half", 7, 2, 2));
            uint first = Modem.DeliverSms(Deliver("First half, ", 7, 2, 1));
            // The first received event already carries the joined text, and GetSMS with the index
            // of either part returns it whole.
            Assert.Equal("First half, second half", received.Next().SMS.text);
            Assert.Equal(new[] { "First half, second half" }, Device.GetSMSList(ref err).Select(m => m.text));
            Assert.Equal("First half, second half", Device.GetSMS((int)second, ref err).text);

            // Deleting by the second part's index clears both stored parts.
            Assert.Equal((int)Errors.NO_ERROR, Device.DeleteSMS((int)second, ref err));
            Assert.Empty(Modem.SmsStore);
        }
    }
}
