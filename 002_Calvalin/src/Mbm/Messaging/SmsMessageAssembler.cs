using System;
using System.Collections.Generic;
using System.Linq;
using Calvalin.Mbm.MbnComApi;
using Calvalin.Mbm.Converter;
using MbmFramework;

namespace Calvalin.Mbm.Messaging
{
    /// <summary>
    /// Assembles text messages from concatenated PDUs received from a SIM.
    /// It will timeout on unassembled messages after ValidTime seconds.
    /// </summary>
    class SmsMessageAssembler
    {
        /// <summary>
        /// Delegate for handling complete TextMessages.
        /// </summary>
        /// <param name="message">The complete TextMessage</param>
        public delegate void OnTextMessageDelegate(TextMessage message);

        /// <summary>
        /// Multi-part messages still waiting for parts; access happens under lock(this).
        /// </summary>
        private List<TextMessage> Pending = new List<TextMessage>();
        /// <summary>
        /// Static, so all assembler instances share it. It maps the SIM index of a message's first
        /// PDU to the SIM indices of all its parts, and DeleteSMS depends on it.
        /// </summary>
        private static Dictionary<int, List<int>> SimLookup = new Dictionary<int,List<int>>();

        /// <summary>
        /// Called when a message has been assembled successfully.
        /// </summary>
        public OnTextMessageDelegate OnTextMessage;

        /// <summary>
        /// Add a new MbnSmsPdu to the assembler
        /// </summary>
        /// <param name="pdu">The pdu to be added</param>
        public void Add(MbnSmsPdu pdu)
        {
            var pduMessage = new PduMessage(pdu.Pdu, (int)pdu.Index, pdu.Status.MbnSMSStatusToMessageType());
            Add(pduMessage);
        }

        /// <summary>
        /// Add a new PduMessage to the assembler, completed messages are delivered using the OnTextMessage event
        /// </summary>
        /// <param name="pduMessage">The pdu to be added</param>
        public void Add(PduMessage pduMessage)
        {
            // Message-waiting indications marked for discard are dropped here and never reach
            // OnTextMessage.
            if (pduMessage.DataCodingSchema == PduMessage.DataCodingSchemaType.MessageWaitingDiscard)
            {
                MbmFramework.Debug.Log(Debug.Severity.DEBUG, "DataCodingSchema = MessageWaitingDiscard, Don't include the message");
                return;
            }

            MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Adding pdu {0}", pduMessage.SimIndex);

            if (pduMessage.NumberOfPackets > 1)
            {
                AddConcatenatedMessage(pduMessage);
            }
            else
            {
                //Update SimId lookup
                //Add key (SimId)
                lock (SimLookup)
                {
                    // A single-part message resets its entry, so a slot reused by a new message
                    // does not keep the part list of an older one.
                    if (SimLookup.ContainsKey(pduMessage.SimIndex))
                    {
                        SimLookup.Remove(pduMessage.SimIndex);
                    }
                    SimLookup.Add(pduMessage.SimIndex, new List<int>());
                    //Add value (SimId)
                    SimLookup[pduMessage.SimIndex].Add(pduMessage.SimIndex);
                }

                //Complete message with only one pdu, ready to be delivered
                this.OnTextMessage(new TextMessage(pduMessage));
            }

            // Runs after every add, so stale partial messages are flushed only when another PDU
            // arrives.
            CheckValidTime();
        }
        private void AddConcatenatedMessage(PduMessage pduMessage)
        {
            MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Win7. Read PDU. RefNo: {0}, SeqNo: {1}, SimID: {3}, Text: {2}", pduMessage.ReferenceNumber, pduMessage.SequenceNumber, pduMessage.Text, pduMessage.SimIndex);
            lock (this)
            {
                foreach (TextMessage message in Pending)
                {
                    // A PDU that matches a pending reference number is consumed by that message
                    // even when AddPdu rejects it, so it never opens a new message.
                    if (message.CorrectReferenceNumber(pduMessage))
                    {
                        if (message.AddPdu(pduMessage))
                        {
                            MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Win7. New seqNo received. RefNo: {0}, SeqNo: {1}, SimID: {3}, Text: {2}", pduMessage.ReferenceNumber, pduMessage.SequenceNumber, pduMessage.Text, pduMessage.SimIndex);

                            //Update SimId lookup
                            //Add value to already existing key (SimId)
                            lock (SimLookup)
                            {
                                // The key is the first part's slot; a later part's slot is
                                // appended to that key.
                                SimLookup[message.SimIndex].Add(pduMessage.SimIndex);
                            }

                            if (message.Complete)
                            {
                                Pending.Remove(message);
                                this.OnTextMessage(message);
                            }
                        }
                        else
                        {
                            MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Win7. Failed to add valid PDU. RefNo: {0}, SeqNo: {1}, SimID: {3}, Text: {2}", pduMessage.ReferenceNumber, pduMessage.SequenceNumber, pduMessage.Text, pduMessage.SimIndex);
                        }

                        // Returns before CheckValidTime's lock, but the caller still runs
                        // CheckValidTime afterwards.
                        return;
                    }
                }

                MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Win7. New Textmessage created. RefNo: {0}, SeqNo: {1}, SimID: {3}, Text: {2}, m_incomingMessages: {4}", pduMessage.ReferenceNumber, pduMessage.SequenceNumber, pduMessage.Text, pduMessage.SimIndex, Pending.Count);

                //Update SimId lookup
                //Add new key (SimId)
                lock (SimLookup)
                {
                    // The first part of a new multi-part message takes over the entry for its
                    // slot.
                    if (SimLookup.ContainsKey(pduMessage.SimIndex))
                    {
                        SimLookup.Remove(pduMessage.SimIndex);
                    }
                    SimLookup.Add(pduMessage.SimIndex, new List<int>());
                    //Add value (SimId)
                    SimLookup[pduMessage.SimIndex].Add(pduMessage.SimIndex);
                }

                //Failed to add PDU to any text message, create a new one and add this PDU
                var newMessage = new TextMessage(pduMessage);

                Pending.Add(newMessage);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException when the index has never been seen by any assembler. The
        /// list returned is the live, shared list.
        /// </summary>
        public List<int> MessageParts(int index)
        {
            List<int> tempIndex;
            lock (SimLookup)
            {
                tempIndex = SimLookup[index];
            }

            return tempIndex;
        }

        /// <summary>
        /// Check and remove old incomplete messages
        /// </summary>
        private void CheckValidTime()
        {
            MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Checking for old messages that can be removed");

            var messagesToRemove = new List<TextMessage>();

            lock (this)
            {
                var currentTime = DateTime.Now;
                var oldMessages = Pending.Where(
                    message =>
                    {
                        MbmFramework.Debug.Log(
                            Debug.Severity.DEBUG,
                            "SimIndex = {0}, Valid time = {1}, Active time = {2}",
                            message.SimIndex,
                            TextMessage.ValidTime,
                            (currentTime - message.TimeStamp).TotalSeconds);

                        // Partial messages older than ValidTime seconds are pulled out so they can
                        // be delivered without their missing parts.
                        return (currentTime - message.TimeStamp).TotalSeconds > TextMessage.ValidTime;
                    }
                );

                foreach (var message in oldMessages)
                {
                    MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Removing old message with index {0}", message.SimIndex);
                    messagesToRemove.Add(message);
                }

                foreach (var message in messagesToRemove) Pending.Remove(message);
            }

            // Delivered outside the lock, so handlers can take as long as they need without
            // holding up other adds.
            messagesToRemove.ForEach(message =>
            {
                MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Completing message #{0} despite not having all pdus", message.SimIndex);
                OnTextMessage(message);
            });
        }
    }
}
