/*
 * Bridges an MBN SMS interface to the MBM core API. It reads, sends and deletes text messages,
 * holds the SMS settings, and turns module notifications into core events. Incoming messages are
 * announced as status changes in OnSmsEvent, which collects their indices; a one-shot timer later
 * reads them in a batch, drops duplicate PDUs and feeds the rest to a long-lived
 * SmsMessageAssembler, whose completed messages become SMSRecivedEvent. GetSMS and GetSMSList use
 * a fresh assembler on each call, while DeleteSMS relies on the static SIM-index lookup that any
 * assembler fills, so a message must have been assembled before it can be deleted. All public SMS
 * methods except SetSMSMode and GetSMSConfig first require MSG mode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Calvalin.Mbm.MbnComApi;
using Calvalin.Mbm.Converter;
using MbmFramework;
using MbnApi;

namespace Calvalin.Mbm.Messaging
{
    internal class SmsManager
    {
        /// <summary>
        /// True only in MSG mode; selecting PDU through SetSMSMode leaves every guarded method
        /// reporting SMS_NOT_ACTIVE and makes OnSmsEvent discard notifications.
        /// </summary>
        private bool SMSActive
        {
            get
            {
                return this.m_smsMode == MBM.SMSMode.MSG;
            }
        }

        /// <summary>
        /// Raised through OnCoreEvent for received, class-zero, sent and memory-full notifications;
        /// handlers run on whichever thread completes the read or send that produced the event.
        /// </summary>
        internal event Calvalin.MBM.CoreEventhandler CoreEvent;

        /// <summary>
        /// Contains all messages
        /// </summary>
        private SmsMessageAssembler MessageAssembler = new SmsMessageAssembler();

        /// <summary>
        /// Contains all message indices received but not processed
        /// </summary>
        private HashSet<uint> m_indices = new HashSet<uint>();

        /// <summary>
        /// Guards m_indices between OnSmsEvent and the timer callback; a separate lock object is
        /// needed because the timer replaces the set instance itself.
        /// </summary>
        private object m_indicesLock = new object();

        private MbnSms m_sms;
        private MBM.SMSMode m_smsMode;
        /// <summary>
        /// One-shot read timer, created disabled; OnSmsEvent arms it for 3000 ms, and every further
        /// status change restarts that delay, so a burst of notifications is read together.
        /// </summary>
        private Timer m_readTimer;
        private SmsSettings m_settings = new SmsSettings();
        /// <summary>
        /// Reference number returned by SendSMS and carried by SMSSentEvent; it starts at 1 and
        /// grows by one per active send attempt, whether or not the send succeeds.
        /// </summary>
        private int m_outMessageCounter = 1;

        /// <summary>
        /// Subscribes to module events and builds the receive pipeline: status changes fill
        /// m_indices, the timer reads them, and the long-lived assembler's completed messages are
        /// forwarded as core events.
        /// </summary>
        public SmsManager(MbnSms p_sms)
        {
            this.m_sms = p_sms;
            m_sms.MbnSmsEvent += OnSmsEvent;

            // Holds every PDU string read in this manager's lifetime, so a PDU returned by both
            // the index read and the new-message read is assembled only once; the set is never
            // cleared.
            HashSet<string> seenPdus = new HashSet<string>();

            // Shared sink for both kinds of timer read; the set is locked because the index reads
            // and the new-message read complete independently.
            MbnSms.OnSmsRead callback = delegate(IEnumerable<MbnSmsPdu> messages)
            {
                foreach (var pdu in messages)
                {
                    lock (seenPdus)
                    {
                        if (seenPdus.Contains(pdu.Pdu))
                        {
                            MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Detected duplicate pdu, ignoreing pdu at index {0}", pdu.Index);
                            continue;
                        }

                        seenPdus.Add(pdu.Pdu);
                    }

                    this.MessageAssembler.Add(pdu);
                }
            };

            this.m_readTimer = new Timer(delegate(object state)
            {
                lock (this.m_indicesLock)
                {
                    MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Read timer elapsed");
                    // First, each remembered index is read individually.
                    foreach (uint index in this.m_indices)
                    {
                        var filter = new MBN_SMS_FILTER { flag = MBN_SMS_FLAG.MBN_SMS_FLAG_INDEX, messageIndex = index };
                        MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Requesting read for {0}", filter.messageIndex);
                        var err = this.m_sms.ReadAsync(filter, callback);
                        if (err != 0) MbmFramework.Debug.Log(Debug.Severity.ERROR, "Request for message returned {0}", err);
                    }

                    // Captures the set being processed, so the asynchronous callback below still
                    // filters against it after m_indices is replaced at the end.
                    var indices = this.m_indices;

                    {
                        // Then every message flagged new is read as well, which also covers a
                        // status change with flag 0; indices already requested are removed before
                        // callback, e.g. requested {4,5} and NEW returns 4, 5 and 7, so only 7 is
                        // passed on.
                        var filter = new MBN_SMS_FILTER { flag = MBN_SMS_FLAG.MBN_SMS_FLAG_NEW };
                        MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Requesting all new messages");
                        var err = this.m_sms.ReadAsync(filter, delegate(IEnumerable<MbnSmsPdu> messages)
                        {
                            // This loop only logs; the actual filtering is the Where on the
                            // callback call below.
                            foreach (var message in messages)
                            {
                                if (indices.Contains(message.Index))
                                {
                                    MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Message with index {0} already requested, ignoring", message.Index);
                                    continue;
                                }

                                MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Message with index {0} not requested", message.Index);
                            }

                            callback(messages.Where(message => !indices.Contains(message.Index)));
                        });
                        if (err != 0) MbmFramework.Debug.Log(Debug.Severity.ERROR, "Request for new messages returned {0}", err);
                    }

                    // Empties the pending indices under the lock; later status changes add to the
                    // fresh set and re-arm the timer.
                    this.m_indices = new HashSet<uint>();
                }
            }, null, Timeout.Infinite, Timeout.Infinite);

            // Messages completed by the long-lived assembler, including incomplete ones flushed
            // after ValidTime, become SMSRecivedEvent with error 0 and isOnSIM false, unlike
            // listed messages.
            MessageAssembler.OnTextMessage += delegate(TextMessage message)
            {
                MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Core event for a new text message ({0})", message.SimIndex);
                var fullMessage = new Calvalin.MBM.SMSContent
                {
                    isOnSIM = false,
                    index = message.SimIndex,
                    text = message.Text,
                    replyRequest = message.RequestReply,
                    phoneNumber = message.Address,
                    dateTime = message.DateTime
                };
                OnCoreEvent(Calvalin.MBM.EventType.SMSRecivedEvent, new Calvalin.MBM.SMSRecivedEventArgs(fullMessage, 0));
            };
        }

        #region SMS methods

        /// <summary>
        /// Returns the message listed under a SIM index. A failed read yields an empty list, so it
        /// ends as SIM_DATA_ERROR too rather than as the converted read error.
        /// </summary>
        public MBM.SMSContent GetSMS(int index, ref int err)
        {
            if (!this.SMSActive)
            {
                MbmFramework.Debug.Log(Debug.Severity.ERROR, "SMS functionality not activated");
                err = (int)Calvalin.MBM.ErrorCode.SMS_NOT_ACTIVE;
                return new MBM.SMSContent();
            }

            MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Index: " + index);
            var filter = new MBN_SMS_FILTER
            {
                flag = MBN_SMS_FLAG.MBN_SMS_FLAG_ALL,
                messageIndex = (uint)index
            };

            // All messages are read, so a multi-part message is assembled from all its parts and
            // keeps all its SIM indices for DeleteSMS; the one listed under this index is taken.
            // Anything other than exactly one is reported as SIM_DATA_ERROR.
            var messages = GetSMSWithFilter(filter, ref err).FindAll(message => message.index == index);
            if (messages.Count != 1)
            {
                err = (int)Calvalin.MBM.ErrorCode.SIM_DATA_ERROR;
                return new MBM.SMSContent();
            }

            return messages[0];
        }

        /// <summary>
        /// Returns every stored message with multi-part ones merged, or an empty list with err set.
        /// </summary>
        public List<MBM.SMSContent> GetSMSList(ref int err)
        {
            if (!this.SMSActive)
            {
                MbmFramework.Debug.Log(Debug.Severity.ERROR, "SMS functionality not activated");
                err = (int)Calvalin.MBM.ErrorCode.SMS_NOT_ACTIVE;
                return new List<MBM.SMSContent>();
            }

            MbmFramework.Debug.Log(Debug.Severity.DEBUG, "GetSMSList");
            var filter = new MBN_SMS_FILTER { flag = MBN_SMS_FLAG.MBN_SMS_FLAG_ALL };

            return this.GetSMSWithFilter(filter, ref err);
        }

        /// <summary>
        /// Reads synchronously and assembles the PDUs with a fresh assembler, so pending parts from
        /// other reads cannot merge with these; on success err stays 0 as returned by Read.
        /// </summary>
        private List<MBM.SMSContent> GetSMSWithFilter(MBN_SMS_FILTER filter, ref int err)
        {
            List<MbnSmsPdu> smses = null;
            err = this.m_sms.Read(filter, ref smses);
            if (err != 0)
            {
                err = ConvertError.FromMbnToMbm(err);

                return new List<MBM.SMSContent>();
            }

            var smsc = new List<MBM.SMSContent>();
            var assembler = new SmsMessageAssembler();

            // Runs synchronously inside Add, so smsc is complete when the loop ends; ReceivedRead
            // maps to Old and every other type to New. A multi-part message missing parts stays
            // pending in the local assembler and is left out unless a later Add in the same loop
            // finds it older than ValidTime.
            assembler.OnTextMessage += delegate(TextMessage message)
            {
                smsc.Add(new MBM.SMSContent
                {
                    smsStatus = message.Type == MessageType.ReceivedRead ? MBM.SMSStatus.Old : MBM.SMSStatus.New,
                    isOnSIM = true,
                    index = message.SimIndex,
                    text = message.Text,
                    phoneNumber = message.Address,
                    dateTime = message.DateTime
                });
            };

            foreach (var pdu in smses) assembler.Add(pdu);
            return smsc;
        }

        /// <summary>
        /// Splits the text into PDUs using the current settings, queues each asynchronously and
        /// returns the reference at once; completion is reported later by one SMSSentEvent.
        /// </summary>
        public int SendSMS(MBM.SMSContent sms, ref int err)
        {
            if (!this.SMSActive)
            {
                MbmFramework.Debug.Log(Debug.Severity.ERROR, "SMS functionality not activated");
                err = (int)Calvalin.MBM.ErrorCode.SMS_NOT_ACTIVE;
                return 0;
            }

            var msg = new TextMessage(sms.phoneNumber, sms.text);
            msg.StatusReport = this.m_settings.DeliveryReport;
            msg.ValidityPeriod = this.m_settings.ValidityPeriod.SMSValidityPeriodToMessageValidityPeriod();
            msg.ServiceCenter = this.m_settings.ServiceCenterNumber;
            msg.RequestReply = this.m_settings.RequestReply;

            msg.CreatePdus();
            MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Message length: {0}, service center: {1} ", msg.Text.Length, msg.ServiceCenter);

            // count is the number of send confirmations still expected, shared by every callback
            // of this call.
            int reference, count = msg.PduList.Count;
            reference = this.m_outMessageCounter++;
            int handle = 0;

            // Only successful confirmations count down: with three PDUs the event fires on the
            // third success, and after any failed confirmation count never reaches zero, so no
            // SMSSentEvent is raised. handle stays 0.
            MbnSms.OnSmsSent handler = delegate(int err_)
            {
                if (err_ != 0) return;                      // Error: just return 

                --count;
                if (count != 0) return;                     // More responses pending 

                this.OnCoreEvent(MBM.EventType.SMSSentEvent, new MBM.SMSSentEventArgs(reference, handle, true, err_.FromMbnToMbm()));
            };
            
            foreach (var pdu in msg.PduList)
            {
                // Calculate length of SMSC data
                var length = int.Parse(pdu.Pdu.Substring(0, 2), NumberStyles.HexNumber);
                // The first octet is the SMSC field length in octets, and the size passed is the
                // rest of the PDU in bytes: for 60 hex characters starting with 07, (60 - 2 - 14)
                // / 2 = 22.
                err = this.m_sms.SendPduAsync(pdu.Pdu, (byte)((pdu.Pdu.Length - 2 - 2 * length) / 2), handler);
                MbmFramework.Debug.Log(Debug.Severity.DEBUG, "PDU sent: {0}", pdu.Pdu);
                // A failed submit stops the loop; PDUs queued before it may still be sent, but
                // their confirmations cannot bring count to zero.
                if (err != 0)
                {
                    err = ConvertError.FromMbnToMbm(err);
                    MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Error code: {0}, when sending sms.", err);

                    return reference;                       // Error: the whole chain failed
                }
            }

            err = err.FromMbnToMbm();
            return reference;
        }

        /// <summary>
        /// Deletes every SIM index recorded for the message at index, so all parts of a
        /// concatenated message go. The lookup is filled when an assembler sees the message, so it
        /// must have been listed or received first, since the dictionary indexer throws
        /// KeyNotFoundException for an unknown key; err keeps only the last delete's result.
        /// </summary>
        public int DeleteSMS(int index, ref int err)
        {
            if (!this.SMSActive)
            {
                MbmFramework.Debug.Log(Debug.Severity.ERROR, "SMS functionality not activated");
                err = (int)Calvalin.MBM.ErrorCode.SMS_NOT_ACTIVE;
                return 0;
            }
            
            MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Index: " + index);
            var filter = new MBN_SMS_FILTER { flag = MBN_SMS_FLAG.MBN_SMS_FLAG_INDEX };
            foreach (int i in MessageAssembler.MessageParts(index))
            {
                MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Win7. Deletes pdu with SimId: {0}", i);
                filter.messageIndex = (uint)i;
                err = this.m_sms.Delete(filter);
            }
            return err.FromMbnToMbm();
        }

        //Don't remove, Win7 specific function
        public int SetSMSMode(MBM.SMSMode mode)
        {
            // Both MSG and PDU are accepted, but only MSG turns on the SMS methods.
            if(mode == MBM.SMSMode.MSG || mode == MBM.SMSMode.PDU)
            {
                m_smsMode = mode;
                MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Mode: " + mode);

                return 0;
            }

            MbmFramework.Debug.Log(Debug.Severity.ERROR, "Requested mode is not supported: " + mode);
            return (int)Calvalin.MBM.ErrorCode.INVALID_SMS_FORMAT;
        }

        public MBM.SMSStorageStatus GetSMSStorageStatus(ref int err)
        {
            // While active it also returns an empty status with INVALID_SMS_FORMAT.
            if(!this.SMSActive)
            {
                MbmFramework.Debug.Log(Debug.Severity.ERROR, "SMS functionality not activated");
                err = (int)Calvalin.MBM.ErrorCode.SMS_NOT_ACTIVE;
                return new MBM.SMSStorageStatus();
            }

            //Function does NOT exist in MS SMS Api.
            MbmFramework.Debug.Log(Debug.Severity.WARNING, "Function not implemented");
            err = (int)Calvalin.MBM.ErrorCode.INVALID_SMS_FORMAT;
            return new MBM.SMSStorageStatus();
        }

        /// <summary>
        /// Not guarded by SMSActive. The text "init" in ServiceCenterNumber marks settings not yet
        /// loaded from the module; the returned serviceCenter is then replaced by the module's
        /// address regardless of the stored number.
        /// </summary>
        public MBM.SMSConfig GetSMSConfig(ref int err)
        {
            if(m_settings.ServiceCenterNumber.Equals("init"))
            {
                m_settings.ServiceCenterNumber = m_sms.ServiceCenterAddress;
            }

            MBM.SMSConfig smsConfig = new MBM.SMSConfig
            {
                serviceCenter = m_settings.ServiceCenterNumber,
                connectionType = this.m_settings.ConnectionType,
                deliveryReport = this.m_settings.DeliveryReport,
                requestReply = this.m_settings.RequestReply,
                validityPeriod = this.m_settings.ValidityPeriod
            };
            smsConfig.serviceCenter = m_sms.ServiceCenterAddress;
            MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Function partly implemented");
            err = 0;

            return smsConfig;
        }

        /// <summary>
        /// Only stores the values; SendSMS later reads the service center, delivery report, request
        /// reply and validity period from these settings.
        /// </summary>
        public int SetSMSConfig(MBM.SMSConfig smsConfig)
        {
            if(!this.SMSActive)
            {
                MbmFramework.Debug.Log(Debug.Severity.ERROR, "SMS functionality not activated");
                return (int)Calvalin.MBM.ErrorCode.SMS_NOT_ACTIVE;
            }

            this.m_settings.ServiceCenterNumber = smsConfig.serviceCenter;
            this.m_settings.ConnectionType = smsConfig.connectionType;
            this.m_settings.DeliveryReport = smsConfig.deliveryReport;
            this.m_settings.RequestReply = smsConfig.requestReply;
            this.m_settings.ValidityPeriod = smsConfig.validityPeriod;

            return 0;
        }

        /// <summary>
        /// Resets the settings, then takes the service center from the module rather than the
        /// defaults.
        /// </summary>
        public MBM.SMSConfig SetSMSDefaultConfig(ref int err)
        {
            if(!this.SMSActive)
            {
                MbmFramework.Debug.Log(Debug.Severity.ERROR, "SMS functionality not activated");
                err = (int)Calvalin.MBM.ErrorCode.SMS_NOT_ACTIVE;

                return new Calvalin.MBM.SMSConfig { serviceCenter = "" };
            }

            this.m_settings.ResetToDefaultSettings();
            this.m_settings.ServiceCenterNumber = m_sms.ServiceCenterAddress;

            MBM.SMSConfig smsConfig = new MBM.SMSConfig
            {
                serviceCenter = m_settings.ServiceCenterNumber,
                connectionType = this.m_settings.ConnectionType,
                deliveryReport = this.m_settings.DeliveryReport,
                requestReply = this.m_settings.RequestReply,
                validityPeriod = this.m_settings.ValidityPeriod
            };

            return smsConfig;
        }

        /// <summary>
        /// Wraps type and args in CoreEventArgs; with no subscribers the event is dropped.
        /// </summary>
        private void OnCoreEvent(Calvalin.MBM.EventType p_eventType, EventArgs p_eventArgs)
        {
            if (CoreEvent != null)
                CoreEvent(this, new Calvalin.MBM.CoreEventArgs(p_eventType, p_eventArgs));
        }

        private void OnSmsEvent(MbnEvents e, object[] param)
        {
            if (!this.SMSActive)
            {
                MbmFramework.Debug.Log(Debug.Severity.ERROR, "SMS functionality not activated");
                return;
            }

            switch (e)
            {
                // Class 0 PDUs arrive in the event arguments and go through a throwaway assembler;
                // single-PDU messages raise SMSRecivedClassZeroEvent at once, while incomplete
                // multi-part ones stay in that assembler.
                case MbnEvents.OnSmsNewClass0Message:
                    var messages = param[0] as List<MbnSmsPdu>;

                    var assembler = new SmsMessageAssembler();
                    assembler.OnTextMessage += delegate(TextMessage message)
                    {
                        OnCoreEvent(Calvalin.MBM.EventType.SMSRecivedClassZeroEvent, new Calvalin.MBM.SMSRecivedClassZeroEventArgs(
                            message.Address,
                            message.Text,
                            0)); // ERROR is always 0 when monitoring
                    };

                    foreach (var message in messages) assembler.Add(message);
                    break;

                case MbnEvents.OnSmsStatusChange:
                    var info = (MBN_SMS_STATUS_INFO)param[0];

                    // A zero flag carries no usable index, so only the timer's new-message read
                    // can find the message.
                    if (info.flag == 0)
                    {
                        MbmFramework.Debug.Log(Debug.Severity.ERROR, "Received incorrect status from the module, checking for new messages anyway");
                        this.m_readTimer.Change(3000, Timeout.Infinite);
                        return;
                    }
                    
                    // GetSMSStorageStatus sets err to INVALID_SMS_FORMAT while active, so this
                    // event carries an empty status and that code.
                    if ((info.flag & (uint)MBN_SMS_STATUS_FLAG.MBN_SMS_FLAG_MESSAGE_STORE_FULL) != 0)
                    {
                        int err = 0;
                        OnCoreEvent(Calvalin.MBM.EventType.SMSMemoryFullEvent,
                            new Calvalin.MBM.SMSMemoryFullEventArgs(this.GetSMSStorageStatus(ref err), err));
                    }

                    if ((info.flag & (uint)MBN_SMS_STATUS_FLAG.MBN_SMS_FLAG_NEW_MESSAGE) != 0)
                    {
                        // We received a new message, remember its index for the read timer
                        MbmFramework.Debug.Log(Debug.Severity.DEBUG, "New message received, starting the read timer");

                        // m_indices is a set, so repeated notifications for one index lead to a
                        // single index read.
                        lock (this.m_indicesLock)
                        {
                            var indice = (MBN_SMS_STATUS_INFO)param[0];
                            MbmFramework.Debug.Log(Debug.Severity.DEBUG, "Status change for {0}", indice.messageIndex);
                            this.m_indices.Add(indice.messageIndex);
                        }
                    }

                    // Re-arms the one-shot timer; another status change within 3 s pushes the read
                    // back again.
                    this.m_readTimer.Change(3000, Timeout.Infinite);
                    break;

                default:
                    MbmFramework.Debug.Log(Debug.Severity.WARNING, "Unexpected event: {0}", e);
                    break;
            }
        }

        /// <summary>
        /// These stubs go through NotImplemented: when inactive they return 0 with SMS_NOT_ACTIVE,
        /// when active they throw NotImplementedException.
        /// </summary>
        public int SendStoredSMS(int index, ref int err)
        {
            return NotImplemented(ref err);
        }

        public int SaveSMS(MBM.SMSContent sms, ref int err)
        {
            return NotImplemented(ref err);
        }

        /// <summary>
        /// When active, callers get NotImplementedException rather than an error code.
        /// </summary>
        public Calvalin.MBM.SMSPdu GetSMS_PDU(int index, ref int err)
        {
            if (!this.SMSActive)
            {
                MbmFramework.Debug.Log(Debug.Severity.ERROR, "SMS functionality not activated");
                err = (int)Calvalin.MBM.ErrorCode.SMS_NOT_ACTIVE;
                return new MBM.SMSPdu();
            }
            MbmFramework.Debug.Log(Debug.Severity.WARNING, "Function not implemented");

            throw new NotImplementedException();
        }

        public List<MBM.SMSPdu> GetSMSList_PDU(MBM.SMSReadParameter readParam, ref int err)
        {
            if (!this.SMSActive)
            {
                MbmFramework.Debug.Log(Debug.Severity.ERROR, "SMS functionality not activated");
                err = (int)Calvalin.MBM.ErrorCode.SMS_NOT_ACTIVE;
                return new List<MBM.SMSPdu>();
            }

            MbmFramework.Debug.Log(Debug.Severity.WARNING, "Function not implemented");
            throw new NotImplementedException();
        }

        public int SendSMS_PDU(MBM.SMSPdu sms, ref int err)
        {
            return NotImplemented(ref err);
        }

        public int SendStoredSMS_PDU(int index, ref int err)
        {
            return NotImplemented(ref err);
        }

        public int SaveSMS_PDU(MBM.SMSPdu sms, ref int err)
        {
            return NotImplemented(ref err);
        }

        public int DeleteSMS_PDU(int index, ref int err)
        {
            return NotImplemented(ref err);
        }

        public int DeleteSMS_PDU(MBM.SMSDeleteParameter deleteParam, ref int err)
        {
            return NotImplemented(ref err);
        }

        /// <summary>
        /// The SMSActive check runs before the throw, so an inactive caller gets an error code
        /// instead of an exception.
        /// </summary>
        private int NotImplemented(ref int err)
        {
            if (!this.SMSActive)
            {
                MbmFramework.Debug.Log(Debug.Severity.ERROR, "SMS functionality not activated");
                err = (int)Calvalin.MBM.ErrorCode.SMS_NOT_ACTIVE;
                return 0;
            }
            MbmFramework.Debug.Log(Debug.Severity.WARNING, "Function not implemented");
            throw new NotImplementedException();
        }

        #endregion
    }
}
