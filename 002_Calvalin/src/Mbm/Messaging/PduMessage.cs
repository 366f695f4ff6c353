using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Calvalin.Mbm.Messaging
{
    /// <summary>
    /// One SMS PDU as 3GPP TS 23.040 lays it out, in hex with the leading SMSC address: decodes an
    /// SMS-DELIVER or SMS-SUBMIT read from the SIM and encodes the SMS-SUBMIT of one part of a
    /// text. Parts of a long text are joined through the concatenation element of the user data
    /// header (TS 23.040 §9.2.3.24.1).
    /// </summary>
    internal class PduMessage
    {
        #region Data Fields

        /// <summary>
        /// The characters of the semi-octets 0 to 14 of an address (TS 23.040 §9.1.2.3).
        /// </summary>
        private const string SemiOctets = "0123456789*#abc";

        /// <summary>
        /// TP-VP in the relative format (TS 23.040 §9.2.3.12.1), indexed by MessageValidityPeriod:
        /// 1 hour, 12 hours, 1 day, 1 week, and 63 weeks, the longest it can carry.
        /// </summary>
        private static readonly byte[] ValidityPeriods = { 0x0B, 0x8F, 0xA7, 0xAD, 0xFF };

        #endregion

        #region Enums

        /// <summary>
        /// The coding group of TP-DCS (3GPP TS 23.038 §4), from its high nibble.
        /// </summary>
        internal enum DataCodingSchemaType
        {
            General,
            AutomaticDeletion,
            Reserved,
            MessageWaitingDiscard,
            MessageWaitingStore,
            MessageWaitingStoreUcs2,
            DataCodingMessageClass
        }

        #endregion

        #region Properties

        /// <summary>
        /// The PDU in hex, starting with the SMSC address (its first octet is the SMSC length).
        /// </summary>
        public string Pdu { get; private set; }

        public int SimIndex { get; private set; }

        public MessageType Type { get; private set; }

        /// <summary>
        /// False only for a received message not yet read.
        /// </summary>
        public bool Opened { get; private set; }

        /// <summary>
        /// The sender of an SMS-DELIVER, the recipient of an SMS-SUBMIT.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// The text of this part.
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// The service centre time stamp of a received message, in local time; the creation time
        /// of an encoded one.
        /// </summary>
        public DateTime DateTime { get; private set; }

        /// <summary>
        /// TP-RP: the reply path is requested.
        /// </summary>
        public bool ReplyRequest { get; private set; }

        public DataCodingSchemaType DataCodingSchema { get; private set; }

        /// <summary>
        /// True when the PDU carries a concatenation element.
        /// </summary>
        public bool IsConcatenated { get; set; }

        /// <summary>
        /// The reference shared by every part of one text; 0 when not concatenated.
        /// </summary>
        public int ReferenceNumber { get; private set; }

        /// <summary>
        /// The number of parts of the text; 1 when not concatenated.
        /// </summary>
        public int NumberOfPackets { get; set; }

        /// <summary>
        /// The place of this part in the text, from 1; 1 when not concatenated.
        /// </summary>
        public int SequenceNumber { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Decodes a PDU read from the SIM. An SMS-STATUS-REPORT or SMS-COMMAND is not decoded:
        /// its text and address are empty.
        /// </summary>
        /// <param name="pduHex">The PDU in hex, starting with the SMSC address.</param>
        /// <param name="simIndex">The storage index of the PDU.</param>
        /// <param name="type">The storage status of the PDU.</param>
        internal PduMessage(string pduHex, int simIndex, MessageType type)
        {
            Pdu = pduHex;
            SimIndex = simIndex;
            Type = type;
            Opened = type != MessageType.ReceivedUnread;
            Address = Text = string.Empty;
            NumberOfPackets = SequenceNumber = 1;

            byte[] pdu = Utilities.StringToHexBytes(pduHex);
            int pos = pdu[0] + 1;
            byte first = pdu[pos++];
            // TP-MTI: 0 SMS-DELIVER, 1 SMS-SUBMIT.
            if ((first & 0x03) > 1)
                return;
            bool submit = (first & 0x03) == 1;

            ReplyRequest = (first & 0x80) != 0;
            if (submit)
                pos++;                                      // TP-MR
            Address = DecodeAddress(pdu, ref pos);
            pos++;                                          // TP-PID
            MessageFormat format = DecodeDataCodingScheme(pdu[pos++]);
            if (!submit)
            {
                DateTime = DecodeTimeStamp(pdu, pos);
                pos += 7;
            }
            else
            {
                // TP-VPF: none, enhanced (7 octets), relative (1 octet), absolute (7 octets).
                pos += new[] { 0, 7, 1, 7 }[(first >> 3) & 0x03];
            }

            int length = pdu[pos++];
            int headerOctets = 0;
            NationalLanguageIdentifier nli = NationalLanguageIdentifier.None;
            if ((first & 0x40) != 0)
            {
                headerOctets = pdu[pos] + 1;
                DecodeHeader(pdu, pos, ref nli);
            }

            byte[] data;
            if (format == MessageFormat.SevenBit)
            {
                // TP-UDL counts septets, the header's included with its fill bits.
                int headerSeptets = (headerOctets * 8 + 6) / 7;
                data = Unpack(pdu, pos * 8 + headerSeptets * 7, length - headerSeptets);
            }
            else
            {
                data = new byte[length - headerOctets];
                Array.Copy(pdu, pos + headerOctets, data, 0, data.Length);
            }
            Text = new EncodedBytes(data, format, nli).Text;
        }

        /// <summary>
        /// Encodes one SMS-SUBMIT. A concatenation element is added when the text has more than
        /// one part, a national language single shift element when the part uses one.
        /// </summary>
        /// <param name="serviceCenter">The SMSC number; without digits the modem's own is used.</param>
        /// <param name="address">The recipient, international when it starts with '+'.</param>
        /// <param name="userData">The encoded text of this part.</param>
        /// <param name="reference">The reference shared by every part of the text.</param>
        /// <param name="numberOfPackets">The number of parts of the text.</param>
        /// <param name="sequenceNumber">The place of this part, from 1.</param>
        /// <param name="period">The validity period.</param>
        /// <param name="statusReport">TP-SRR: a status report is requested.</param>
        /// <param name="replyRequest">TP-RP: the reply path is requested.</param>
        internal PduMessage(string serviceCenter, string address, EncodedBytes userData, int reference, int numberOfPackets, int sequenceNumber,
                            MessageValidityPeriod period, bool statusReport, bool replyRequest)
        {
            Address = address;
            Text = userData.Text;
            Type = MessageType.SentNotStored;
            Opened = true;
            DateTime = DateTime.Now;
            ReplyRequest = replyRequest;
            ReferenceNumber = reference;
            NumberOfPackets = numberOfPackets;
            SequenceNumber = sequenceNumber;
            IsConcatenated = numberOfPackets > 1;

            List<byte> header = new List<byte>();
            if (IsConcatenated)
                header.AddRange(new byte[] { 0x00, 0x03, (byte)reference, (byte)numberOfPackets, (byte)sequenceNumber });
            if (userData.NLI != NationalLanguageIdentifier.None)
                header.AddRange(new byte[] { 0x24, 0x01, (byte)userData.NLI });
            if (header.Count > 0)
                header.Insert(0, (byte)header.Count);

            List<byte> pdu = new List<byte>();
            // The SMSC address counts octets, not semi-octets; without digits only its zero length.
            byte[] center = EncodeAddress(serviceCenter);
            center[0] = (byte)(center[0] == 0 ? 0 : center.Length - 1);
            pdu.AddRange(center.Take(center[0] + 1));
            // TP-MTI SMS-SUBMIT, TP-VPF relative, TP-SRR, TP-UDHI, TP-RP; then TP-MR, set by the modem.
            pdu.Add((byte)(0x11 | (statusReport ? 0x20 : 0) | (header.Count > 0 ? 0x40 : 0) | (replyRequest ? 0x80 : 0)));
            pdu.Add(0x00);
            pdu.AddRange(EncodeAddress(address));
            pdu.Add(0x00);                                  // TP-PID
            pdu.Add((byte)(userData.Format == MessageFormat.SixteenBit ? 0x08 : userData.Format == MessageFormat.EightBit ? 0x04 : 0x00));
            pdu.Add(ValidityPeriods[(int)period]);
            if (userData.Format == MessageFormat.SevenBit)
            {
                int headerSeptets = (header.Count * 8 + 6) / 7;
                pdu.Add((byte)(headerSeptets + userData.Bytes.Length));
                pdu.AddRange(Pack(header.ToArray(), userData.Bytes, headerSeptets));
            }
            else
            {
                pdu.Add((byte)(header.Count + userData.Bytes.Length));
                pdu.AddRange(header.Concat(userData.Bytes));
            }
            Pdu = Utilities.HexBytesToString(pdu.ToArray());
        }

        #endregion

        #region Decoding

        /// <summary>
        /// Reads an address field whose length counts semi-octets (TS 23.040 §9.1.2.5) and moves
        /// pos past it. An alphanumeric address is GSM 7 bit packed.
        /// </summary>
        private static string DecodeAddress(byte[] pdu, ref int pos)
        {
            int digits = pdu[pos];
            NumberType type = (NumberType)((pdu[pos + 1] >> 4) & 0x07);
            int start = pos + 2;
            pos = start + (digits + 1) / 2;

            if (type == NumberType.AlphaNumeric)
                return new EncodedBytes(Unpack(pdu, start * 8, digits * 4 / 7), MessageFormat.SevenBit).Text;

            StringBuilder number = new StringBuilder(type == NumberType.International ? "+" : "");
            for (int i = 0; i < digits; i++)
                number.Append(SemiOctets[(pdu[start + i / 2] >> (i % 2 * 4)) & 0x0F]);
            return number.ToString();
        }

        /// <summary>
        /// Sets DataCodingSchema from TP-DCS (TS 23.038 §4) and returns the alphabet. Reserved
        /// groups are read as the default alphabet, as §4 asks.
        /// </summary>
        private MessageFormat DecodeDataCodingScheme(byte dcs)
        {
            switch (dcs >> 4)
            {
                case 0x08: case 0x09: case 0x0A: case 0x0B:
                    DataCodingSchema = DataCodingSchemaType.Reserved;
                    return MessageFormat.SevenBit;
                case 0x0C:
                    DataCodingSchema = DataCodingSchemaType.MessageWaitingDiscard;
                    return MessageFormat.SevenBit;
                case 0x0D:
                    DataCodingSchema = DataCodingSchemaType.MessageWaitingStore;
                    return MessageFormat.SevenBit;
                case 0x0E:
                    DataCodingSchema = DataCodingSchemaType.MessageWaitingStoreUcs2;
                    return MessageFormat.SixteenBit;
                case 0x0F:
                    DataCodingSchema = DataCodingSchemaType.DataCodingMessageClass;
                    return (dcs & 0x04) != 0 ? MessageFormat.EightBit : MessageFormat.SevenBit;
                default:
                    DataCodingSchema = (dcs & 0x40) != 0 ? DataCodingSchemaType.AutomaticDeletion : DataCodingSchemaType.General;
                    int alphabet = (dcs >> 2) & 0x03;
                    return alphabet == 1 ? MessageFormat.EightBit : alphabet == 2 ? MessageFormat.SixteenBit : MessageFormat.SevenBit;
            }
        }

        /// <summary>
        /// Reads TP-SCTS (TS 23.040 §9.2.3.11): year to second as swapped semi-octets, then the
        /// zone in quarters of an hour with its sign in bit 3.
        /// </summary>
        private static DateTime DecodeTimeStamp(byte[] pdu, int pos)
        {
            int[] field = new int[7];
            for (int i = 0; i < 7; i++)
                field[i] = (pdu[pos + i] & (i == 6 ? 0x07 : 0x0F)) * 10 + (pdu[pos + i] >> 4);
            int zone = (pdu[pos + 6] & 0x08) != 0 ? -field[6] : field[6];

            return new DateTimeOffset(2000 + field[0], field[1], field[2], field[3], field[4], field[5],
                                      TimeSpan.FromMinutes(zone * 15)).LocalDateTime;
        }

        /// <summary>
        /// Reads the elements of the user data header at pos: concatenation with an 8 or 16 bit
        /// reference, and the national language single shift.
        /// </summary>
        private void DecodeHeader(byte[] pdu, int pos, ref NationalLanguageIdentifier nli)
        {
            for (int i = pos + 1; i < pos + 1 + pdu[pos]; i += 2 + pdu[i + 1])
            {
                switch (pdu[i])
                {
                    case 0x00:
                        IsConcatenated = true;
                        ReferenceNumber = pdu[i + 2];
                        NumberOfPackets = pdu[i + 3];
                        SequenceNumber = pdu[i + 4];
                        break;
                    case 0x08:
                        IsConcatenated = true;
                        ReferenceNumber = pdu[i + 2] << 8 | pdu[i + 3];
                        NumberOfPackets = pdu[i + 4];
                        SequenceNumber = pdu[i + 5];
                        break;
                    case 0x24:
                        nli = (NationalLanguageIdentifier)pdu[i + 2];
                        break;
                }
            }
        }

        /// <summary>
        /// Unpacks count septets, the first starting at bit firstBit; each is read from the least
        /// significant bits upwards (TS 23.038 §6.1.2.1).
        /// </summary>
        private static byte[] Unpack(byte[] packed, int firstBit, int count)
        {
            byte[] septets = new byte[count];
            for (int i = 0; i < septets.Length; i++)
            {
                int bit = firstBit + i * 7;
                int value = packed[bit / 8] >> (bit % 8);
                if (bit % 8 > 1)
                    value |= packed[bit / 8 + 1] << (8 - bit % 8);
                septets[i] = (byte)(value & 0x7F);
            }
            return septets;
        }

        #endregion

        #region Encoding

        /// <summary>
        /// An address field whose length counts semi-octets (TS 23.040 §9.1.2.5), from the digits,
        /// '*' and '#' of the number; international when it starts with '+'.
        /// </summary>
        private static byte[] EncodeAddress(string number)
        {
            number = number ?? string.Empty;
            string digits = new string(number.Where(c => (c >= '0' && c <= '9') || c == '*' || c == '#').ToArray());
            byte[] field = new byte[2 + (digits.Length + 1) / 2];
            NumberType type = number.StartsWith("+") ? NumberType.International : NumberType.Unknown;

            field[0] = (byte)digits.Length;
            field[1] = (byte)(0x80 | (int)type << 4 | (int)NumberingPlan.Isdn);
            for (int i = 0; i < digits.Length; i++)
                field[2 + i / 2] |= (byte)(SemiOctets.IndexOf(digits[i]) << (i % 2 * 4));
            if (digits.Length % 2 == 1)
                field[field.Length - 1] |= 0xF0;
            return field;
        }

        /// <summary>
        /// The user data of a 7 bit text: the header octets, fill bits up to the septet
        /// headerSeptets, then the septets packed as Unpack reads them.
        /// </summary>
        private static byte[] Pack(byte[] header, byte[] septets, int headerSeptets)
        {
            byte[] packed = new byte[((headerSeptets + septets.Length) * 7 + 7) / 8];
            Array.Copy(header, packed, header.Length);
            for (int i = 0; i < septets.Length; i++)
            {
                int bit = (headerSeptets + i) * 7;
                packed[bit / 8] |= (byte)(septets[i] << (bit % 8));
                if (bit % 8 > 1)
                    packed[bit / 8 + 1] |= (byte)(septets[i] >> (8 - bit % 8));
            }
            return packed;
        }

        #endregion
    }
}
