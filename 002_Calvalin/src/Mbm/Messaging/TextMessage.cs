/*
 * Holds one SMS text message, either composed locally for sending or rebuilt from received PDU
 * fragments. A received message starts from one PDU; AddPdu sends the first through Initialize and
 * checks each later one with ValidateReceivedPdu before storing it. The stored PDUs are kept
 * sorted by sequence number, and ConcatenateText rebuilds the text from them, filling gaps with
 * "(...)". For sending, CreatePdus encodes and fragments the text and feeds every resulting PDU
 * through the same AddPdu path, so both directions share the fragment list and the bookkeeping
 * sets.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Calvalin.Mbm.Profile;
using Calvalin.Mbm.Messaging;

namespace Calvalin.Mbm.Messaging
{
    [Serializable]
    internal sealed class TextMessage
    {
        private string myText;
        private string myAddress;
        private DateTime myDateTime;
        private bool myOpened;
        private MessageType myType;
        private bool myStatusReport;
        private int mySimIndex;
        private bool mySendFailed;
        private MessageFormat encoding;
        private int numberOfPackets;
        private DateTime timeStamp;
        private bool isConcatenated;
        private int referenceNumber;
        private bool replyRequest;
        /// <summary>
        /// Sequence numbers seen so far; ValidateReceivedPdu uses it to reject duplicate fragments.
        /// </summary>
        private HashSet<int> receivedSeqNo = new HashSet<int>();
        /// <summary>
        /// SIM storage indexes of the fragments taken in, queried by SimIdAdded.
        /// </summary>
        private HashSet<int> receivedSimPositions = new HashSet<int>();
        /// <summary>
        /// Not serialized; field initializers do not run on deserialization, so this is null
        /// afterwards, which Complete and ConcatenateText treat like an empty list.
        /// </summary>
        [NonSerialized] private List<PduMessage> myPduList = new List<PduMessage>();

        internal DateTime TimeStamp
        {
            get
            {
                return this.timeStamp;
            }
            set
            {
                this.timeStamp = value;
            }
        }

        internal bool IsConcatenated
        {
            get
            {
                return this.isConcatenated;
            }
        }

        internal int ReferenceNumber
        {
            get
            {
                return this.referenceNumber;
            }
        }

        public MessageType Type
        {
            get
            {
                return myType;
            }
            set
            {
                myType = value;
            }
        }

        public List<PduMessage> PduList
        {
            get
            {
                return myPduList;
            }
        }

        public DateTime DateTime
        {
            get
            {
                return myDateTime;
            }
            set
            {
                myDateTime = value;
            }
        }

        public bool StatusReport
        {
            get
            {
                return myStatusReport;
            }
            set
            {
                myStatusReport = value;
            }
        }

        public string ServiceCenter
        {
            get;
            set;
        }

        public bool RequestReply
        {
            get
            {
                return this.replyRequest;
            }
            set
            {
                this.replyRequest = value;
            }
        }

        public MessageValidityPeriod ValidityPeriod
        {
            get;
            set;
        }

        public string Text
        {
            get
            {
                return myText;
            }
        }

        public string Address
        {
            get
            {
                return myAddress;
            }
        }

        public bool SendFailed
        {
            get
            {
                return mySendFailed;
            }
            set
            {
                mySendFailed = value;
            }
        }

        public bool Opened
        {
            get
            {
                return myOpened;
            }
            set
            {
                myOpened = value;
            }
        }

        public int SimIndex
        {
            get
            {
                return mySimIndex;
            }
            set
            {
                mySimIndex = value;
            }
        }

        /// <summary>
        /// True when there is nothing left to wait for: no PDUs, a single-part message, or as many
        /// stored PDUs as the first one announces. For example, with 3 announced and 2 stored it is
        /// false.
        /// </summary>
        public bool Complete
        {
            get
            {
                return myPduList == null || myPduList.Count == 0 || myPduList[0].IsConcatenated == false || myPduList[0].NumberOfPackets == myPduList.Count;
            }
        }

        public MessageFormat Encoding
        {
            get
            {
                return this.encoding;
            }
            set
            {
                this.encoding = value;
            }
        }

        public static int ValidTime = 4 * 60;

        public TextMessage()
            : this(string.Empty, string.Empty)
        {
        }

        public TextMessage(string address, string text)
        {
            myAddress = address;
            myText = text;

            if (myText == null)
                myText = string.Empty;
        }

        internal TextMessage(string address, string text, MessageFormat encoding)
        {
            myAddress = address;
            myText = text;
            this.encoding = encoding;
        }

        internal TextMessage(PduMessage pdu)
        {
            AddPdu(pdu);
        }

        /// <summary>
        /// The first PDU is always accepted; a later one returns false if validation rejects it. A
        /// concatenated first PDU still goes through ConcatenateText, so with sequence 2 of 3 the
        /// text is "(...)" + its text + "(...)".
        /// </summary>
        internal bool AddPdu(PduMessage pdu)
        {
            if (myPduList.Count == 0) //first pdu
            {
                Initialize(pdu);

                if (pdu.IsConcatenated)
                    ConcatenateText();
                else
                    myText = pdu.Text;

                return true;
            }

            // Validation records the sequence number before its later checks run.
            if (!ValidateReceivedPdu(pdu))
                return false;

            myPduList.Add(pdu);
            // ConcatenateText walks the list in order and matches it against sequences 1..N, so
            // the list must stay sorted.
            myPduList.Sort(SortPdus);
            ConcatenateText();

            // The message date keeps the latest fragment date.
            if (myDateTime < pdu.DateTime)
                myDateTime = pdu.DateTime;

            // Local time of the last fragment taken in.
            this.timeStamp = DateTime.Now;

            if (!this.receivedSimPositions.Contains(pdu.SimIndex))
                this.receivedSimPositions.Add(pdu.SimIndex);

            return true;
        }

        private void Initialize(PduMessage pdu)
        {
            myPduList.Add(pdu);

            myAddress = pdu.Address;
            myType = pdu.Type;
            myDateTime = pdu.DateTime;
            myOpened = pdu.Opened;
            mySimIndex = pdu.SimIndex;

            this.referenceNumber = pdu.ReferenceNumber;
            this.isConcatenated = pdu.IsConcatenated;
            this.numberOfPackets = pdu.NumberOfPackets;
            this.replyRequest = pdu.ReplyRequest;

            this.timeStamp = DateTime.Now;

            this.receivedSeqNo.Add(pdu.SequenceNumber);
            this.receivedSimPositions.Add(pdu.SimIndex);
        }

        /// <summary>
        /// Checks run in a fixed order. The sequence number is stored right after the duplicate
        /// test, so a PDU that then fails on the concatenation, count or address check still blocks
        /// that sequence number from being accepted later.
        /// </summary>
        private bool ValidateReceivedPdu(PduMessage pdu)
        {
            if (this.referenceNumber != pdu.ReferenceNumber)
                return false;

            if (this.receivedSeqNo.Contains(pdu.SequenceNumber))//pdu is a duplicate
                return false;

            this.receivedSeqNo.Add(pdu.SequenceNumber);

            if (!this.isConcatenated)
                return false;

            // Once the announced number of parts is stored, any further PDU is rejected.
            if (this.numberOfPackets == myPduList.Count)
                return false;

            if (this.myAddress != pdu.Address)
                return false;

            return true;
        }

        /// <summary>
        /// Tests only the reference number and the address. It skips the duplicate, concatenation
        /// and count checks that AddPdu applies.
        /// </summary>
        public bool CorrectReferenceNumber(PduMessage pdu)
        {
            if (this.referenceNumber == pdu.ReferenceNumber &&
                this.myAddress == pdu.Address)
            {
                return true;
            }
            else
                return false;
        }

        public bool SimIdAdded(PduMessage pdu)
        {
            if (this.receivedSimPositions.Contains(pdu.SimIndex))
                return true;
            else
                return false;
        }

        /// <summary>
        /// The reference is taken from the current millisecond: 0x01 + ms % 0xFE gives 1 to 254.
        /// For example, ms 300 gives 300 % 254 = 46, so the reference is 47. myDateTime is also set
        /// to the send time.
        /// </summary>
        internal void CreatePdus()
        {
            MessageValidityPeriod period = this.ValidityPeriod;

            myDateTime = DateTime.Now;
            byte reference = (byte)(0x01 + (myDateTime.Millisecond % 0xFE));

            EncodedBytes encoded = new EncodedBytes(myText, this.encoding);
            List<EncodedBytes> fragments = encoded.Fragment();
            bool concatenated = fragments.Count > 1;
            int number = 0x01;

            // When Fragment returns no pieces, one non-concatenated PDU is built from the whole
            // encoding, with a packet count of 1.
            if (fragments.Count == 0)
            {
                PduMessage pdu = new PduMessage(this.ServiceCenter, myAddress, encoded, (int)reference, 0x01, number,
                                                period, myStatusReport, this.RequestReply);

                pdu.IsConcatenated = concatenated;
                AddPdu(pdu);
                return;
            }

            // All fragments share the reference and the total count and are numbered from 1. The
            // first one goes through Initialize and the rest pass validation, because concatenated
            // is set whenever there is more than one fragment and the address is the same.
            foreach (EncodedBytes eb in fragments)
            {
                PduMessage pdu = new PduMessage(this.ServiceCenter, myAddress, eb, (int)reference, fragments.Count, number,
                                                period, myStatusReport, this.RequestReply);
                pdu.IsConcatenated = concatenated;
                pdu.NumberOfPackets = fragments.Count;
                pdu.SequenceNumber = number++;

                AddPdu(pdu);
            }
        }

        /// <summary>
        /// Ascending by sequence number.
        /// </summary>
        private int SortPdus(PduMessage pdu1, PduMessage pdu2)
        {
            return pdu1.SequenceNumber - pdu2.SequenceNumber;
        }

        /// <summary>
        /// The expected total comes from the first PDU's NumberOfPackets. pduIndex moves forward
        /// only on a match, so stored sequences 1 and 3 of 3 give text1 + "(...)" + text3.
        /// </summary>
        private void ConcatenateText()
        {
            myText = string.Empty;

            if (myPduList == null || myPduList.Count == 0)
                return;

            int pduIndex = 0;

            for (int sequence = 1; sequence <= myPduList[0].NumberOfPackets; sequence++)
            {
                if (pduIndex < myPduList.Count && myPduList[pduIndex].SequenceNumber == sequence)
                {
                    myText += myPduList[pduIndex].Text;
                    pduIndex++;
                }
                else
                {
                    myText += "(...)";
                }
            }
        }
    }
}
