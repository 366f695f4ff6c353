// Stand-in for the SMS part of Windows' Mobile Broadband API (IMbnSms, IMbnSmsConfiguration,
// IMbnSmsReadMsgPdu) in PDU format: the simulated modem's message store (indices 1..MaxMessageIndex),
// sending (each PDU sent is kept in SentPdus), reading by filter (a message read while NEW becomes
// OLD), deleting, the store status and the new-message notifications. Tests deliver incoming
// messages with DeliverSms / DeliverClass0Sms.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MbnApi
{
    public sealed partial class SimulatedModem : IMbnSms
    {
        #region What the network delivers (called by tests)

        /// <summary>
        /// Stores an incoming PDU (hex, SMSC part included) as NEW in the lowest free index and
        /// notifies a status change. Returns the index, or 0 when the store is full (the message is
        /// then lost and the status says the store is full).
        /// </summary>
        public uint DeliverSms(string pdu)
        {
            uint index;
            lock (m_sync)
            {
                index = FreeIndex();
                if (index != 0)
                {
                    SmsStore.Add(new SimulatedSms(index, MBN_MSG_STATUS.MBN_MSG_STATUS_NEW, pdu));
                    m_lastNewSmsIndex = index;
                }
            }
            Post(() => Raise<IMbnSmsEvents>(s => s.OnSmsStatusChange(this)));
            return index;
        }

        /// <summary>Hands a class 0 (flash) PDU to the client without storing it.</summary>
        public void DeliverClass0Sms(string pdu)
        {
            object[] messages = { new ReadMessage(0, MBN_MSG_STATUS.MBN_MSG_STATUS_NEW, pdu) };
            Post(() => Raise<IMbnSmsEvents>(s => s.OnSmsNewClass0Message(this, MBN_SMS_FORMAT.MBN_SMS_FORMAT_PDU, messages)));
        }

        #endregion

        private uint FreeIndex()
        {
            for (uint i = 1; i <= MaxMessageIndex; i++)
                if (!SmsStore.Any(m => m.Index == i)) return i;
            return 0;
        }

        private List<SimulatedSms> Select(MBN_SMS_FILTER filter)
        {
            IEnumerable<SimulatedSms> selected;
            switch (filter.flag)
            {
                case MBN_SMS_FLAG.MBN_SMS_FLAG_ALL: selected = SmsStore; break;
                case MBN_SMS_FLAG.MBN_SMS_FLAG_INDEX: selected = SmsStore.Where(m => m.Index == filter.messageIndex); break;
                case MBN_SMS_FLAG.MBN_SMS_FLAG_NEW: selected = SmsStore.Where(m => m.Status == MBN_MSG_STATUS.MBN_MSG_STATUS_NEW); break;
                case MBN_SMS_FLAG.MBN_SMS_FLAG_OLD: selected = SmsStore.Where(m => m.Status == MBN_MSG_STATUS.MBN_MSG_STATUS_OLD); break;
                case MBN_SMS_FLAG.MBN_SMS_FLAG_SENT: selected = SmsStore.Where(m => m.Status == MBN_MSG_STATUS.MBN_MSG_STATUS_SENT); break;
                default: selected = SmsStore.Where(m => m.Status == MBN_MSG_STATUS.MBN_MSG_STATUS_DRAFT); break;
            }
            return selected.OrderBy(m => m.Index).ToList();
        }

        IMbnSmsConfiguration IMbnSms.GetSmsConfiguration()
        {
            lock (m_sync)
            {
                int status = SimStatus();
                if (status != S_OK) throw Error(status);
                return new SmsConfiguration { ServiceCenterAddress = ServiceCenterAddress, MaxMessageIndex = MaxMessageIndex };
            }
        }

        void IMbnSms.SetSmsConfiguration(IMbnSmsConfiguration smsConfiguration, out uint requestID)
        {
            string address = smsConfiguration.ServiceCenterAddress;
            Request(out requestID, id =>
            {
                int status;
                lock (m_sync)
                {
                    status = SimStatus();
                    if (status == S_OK) ServiceCenterAddress = address;
                }
                Raise<IMbnSmsEvents>(s => s.OnSetSmsConfigurationComplete(this, id, status));
                if (status == S_OK) Raise<IMbnSmsEvents>(s => s.OnSmsConfigurationChange(this));
            });
        }

        /// <summary>size is the TPDU length in bytes (the PDU without its SMSC part).</summary>
        void IMbnSms.SmsSendPdu(string pduData, byte size, out uint requestID)
        {
            Request(out requestID, id =>
            {
                int status;
                lock (m_sync)
                {
                    if (SimStatus() != S_OK) status = SimStatus();
                    else if (!Registered) status = E_MBN_NOT_REGISTERED;
                    else if (!PduMatchesSize(pduData, size)) status = E_INVALIDARG;
                    else
                    {
                        SentPdus.Add(pduData);
                        status = S_OK;
                    }
                }
                Raise<IMbnSmsEvents>(s => s.OnSmsSendComplete(this, id, status));
            });
        }

        private static bool PduMatchesSize(string pdu, byte size)
        {
            if (string.IsNullOrEmpty(pdu) || pdu.Length % 2 != 0) return false;
            byte[] bytes = new byte[pdu.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                if (!byte.TryParse(pdu.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bytes[i]))
                    return false;
            return bytes.Length == 1 + bytes[0] + size;
        }

        void IMbnSms.SmsRead(ref MBN_SMS_FILTER smsFilter, MBN_SMS_FORMAT smsFormat, out uint requestID)
        {
            MBN_SMS_FILTER filter = smsFilter;
            Request(out requestID, id =>
            {
                int status;
                object[] messages = new object[0];
                lock (m_sync)
                {
                    // Only PDU format is accepted here; the Windows API also reads messages in
                    // text format on CDMA devices, where this stub fails with
                    // E_MBN_SMS_FORMAT_NOT_SUPPORTED.
                    if (SimStatus() != S_OK) status = SimStatus();
                    else if (smsFormat != MBN_SMS_FORMAT.MBN_SMS_FORMAT_PDU) status = E_MBN_SMS_FORMAT_NOT_SUPPORTED;
                    else
                    {
                        List<SimulatedSms> selected = Select(filter);
                        status = filter.flag == MBN_SMS_FLAG.MBN_SMS_FLAG_INDEX && selected.Count == 0 ? E_MBN_SMS_INVALID_MEMORY_INDEX : S_OK;
                        messages = selected.Select(m => (object)new ReadMessage(m.Index, m.Status, m.Pdu)).ToArray();
                        foreach (SimulatedSms m in selected)
                            if (m.Status == MBN_MSG_STATUS.MBN_MSG_STATUS_NEW) m.Status = MBN_MSG_STATUS.MBN_MSG_STATUS_OLD;
                    }
                }
                // Every matching message goes out in this one callback with moreMsgs false; the
                // Windows API may split a large read over several callbacks, setting moreMsgs to
                // true on all but the last.
                Raise<IMbnSmsEvents>(s => s.OnSmsReadComplete(this, smsFormat, messages, false, id, status));
            });
        }

        void IMbnSms.SmsDelete(ref MBN_SMS_FILTER smsFilter, out uint requestID)
        {
            MBN_SMS_FILTER filter = smsFilter;
            Request(out requestID, id =>
            {
                int status;
                lock (m_sync)
                {
                    if (SimStatus() != S_OK) status = SimStatus();
                    else
                    {
                        List<SimulatedSms> selected = Select(filter);
                        status = filter.flag == MBN_SMS_FLAG.MBN_SMS_FLAG_INDEX && selected.Count == 0 ? E_MBN_SMS_INVALID_MEMORY_INDEX : S_OK;
                        SmsStore.RemoveAll(selected.Contains);
                    }
                }
                Raise<IMbnSmsEvents>(s => s.OnSmsDeleteComplete(this, id, status));
            });
        }

        void IMbnSms.GetSmsStatus(out MBN_SMS_STATUS_INFO smsStatusInfo)
        {
            lock (m_sync)
            {
                int status = SimStatus();
                if (status != S_OK) throw Error(status);
                bool full = FreeIndex() == 0;
                bool newMessage = SmsStore.Any(m => m.Index == m_lastNewSmsIndex && m.Status == MBN_MSG_STATUS.MBN_MSG_STATUS_NEW);
                smsStatusInfo = new MBN_SMS_STATUS_INFO
                {
                    flag = (full ? (uint)MBN_SMS_STATUS_FLAG.MBN_SMS_FLAG_MESSAGE_STORE_FULL : 0) |
                           (newMessage ? (uint)MBN_SMS_STATUS_FLAG.MBN_SMS_FLAG_NEW_MESSAGE : 0),
                    messageIndex = newMessage ? m_lastNewSmsIndex : 0,
                };
            }
        }

        private sealed class SmsConfiguration : IMbnSmsConfiguration
        {
            public string ServiceCenterAddress { get; set; }
            public uint MaxMessageIndex { get; internal set; }
        }

        /// <summary>A message as read: a copy, so later changes to the store do not show through.</summary>
        private sealed class ReadMessage : IMbnSmsReadMsgPdu
        {
            internal ReadMessage(uint index, MBN_MSG_STATUS status, string pdu)
            {
                this.index = index;
                this.status = status;
                PduData = pdu;
            }

            public uint index { get; private set; }
            public MBN_MSG_STATUS status { get; private set; }
            public string PduData { get; private set; }
        }
    }

    /// <summary>A message in the modem's store; Pdu is hex with the SMSC part.</summary>
    public sealed class SimulatedSms
    {
        public SimulatedSms(uint index, MBN_MSG_STATUS status, string pdu)
        {
            Index = index;
            Status = status;
            Pdu = pdu;
        }

        public uint Index { get; set; }
        public MBN_MSG_STATUS Status { get; set; }
        public string Pdu { get; set; }
    }
}
