using System;
using System.Collections.Generic;
using ErrorInfo=Calvalin.MBM.Win7Client.Error.ErrorInfo;
using System.Timers;
using System.Threading;
using System.Linq;
using Calvalin.MBM.Win7Client.Convert;
using Calvalin.MBM.Win7Client.Convert.PduParser;
using Calvalin.MBM.Win7Client.MbnApiWrapper;
using Calvalin.MBM.Win7Client.Error;
using System.Globalization;
using Calvalin.MBM.Debug;

namespace Calvalin.MBM.Win7Client.Messages
{
    /// <summary>
    /// Hanlde all sms related comands form MBM API
    /// </summary>
    internal class SmsManager
    {
        private MbnSms m_sms;
        private SMSMode m_smsMode;
        private List<Dictionary<int, bool>> m_outgoingSMS;
        private int m_outMessageCounter;
        private List<TextMessage> m_incomingMessages;

        //Maps an index from the MBM API to the SIM-index on the SIM-card.
        //Exists of multiple SIM indexes due to concatenated sms.
        private Dictionary<int, List<int>> m_apiIndexToSIMIndexLookup;

        private SmsSettings m_settings;
        private System.Object SMSArrivedLock = new object();

        private System.Timers.Timer removePduTimer;
        private AutoResetEvent m_waitForEventHandling = new AutoResetEvent(false);

        //Used to lock m_incomingMessages in ConvertPduListToTextMessageList
        //and CompleteSmsReceived.
        private System.Object incomingMessagesLock = new object();

        private System.Object deletePduLock = new object();

        //invoker
        internal event CoreEventhandler CoreEvent;
        private void OnCoreEvent(EventType p_eventType, EventArgs p_eventArgs)
        {
            // The delegate is copied to a local so that a subscriber removed on another thread
            // between the null check and the call cannot cause a NullReferenceException.
            CoreEventhandler handler = this.CoreEvent;
            if (handler != null)
            {
                handler(this, new CoreEventArgs(p_eventType, p_eventArgs));
            }
        }

        private bool SMSActive
        {
            get { return m_smsMode == SMSMode.MSG;}
        }

        /// <summary>
        /// SmsManager class handles all sms related functionality
        /// </summary>
        /// <param name="p_sms"></param>
        public SmsManager(MbnSms p_sms)
        {
            m_sms = p_sms;
            m_sms.MbnSmsEvent += new MbnSmsEventHandler(OnSmsEvent);

            m_incomingMessages = new List<TextMessage>();
            m_outgoingSMS = new List<Dictionary<int, bool>>();
            m_outMessageCounter = 1;

            m_apiIndexToSIMIndexLookup = new Dictionary<int, List<int>>();

            m_smsMode = SMSMode.Off;

            m_settings = new SmsSettings();

            // The timer fires every 30 seconds and repeats, so stale partial messages are checked
            // for continuously from construction on, even before SMS mode is switched on.
            removePduTimer = new System.Timers.Timer(30000); //interval in milliseconds
            removePduTimer.Elapsed += new ElapsedEventHandler(RemovePduTimerElapsed);
            removePduTimer.AutoReset = true;

            // Starting here means RemovePdus can run on a thread-pool thread while any public
            // method runs, which is why m_incomingMessages is only touched under
            // incomingMessagesLock.
            SetTimerRemovePduTimer(true);
        }

        /// <summary>
        /// TimerElapsed-method. Gets run when the removePduTimer interval is passed.
        /// </summary>
        private void RemovePduTimerElapsed(object sender, ElapsedEventArgs e)
        {
            //Timer and remove stuff
            SetTimerRemovePduTimer(false);
            MbmDbg.Logg(Severity.Info, Block.API, "RemovePduTimerElapsed", "RemovePduTimerElapsed");
            RemovePdus();
            SetTimerRemovePduTimer(true);
        }

        private void SetTimerRemovePduTimer(bool status)
        {
            lock (removePduTimer)
            {
                if (status)
                {
                    // This only starts a stopped timer. Calling Start on a running one would not
                    // change the interval phase, so the check keeps repeated enable calls
                    // harmless.
                    if (removePduTimer.Enabled == false)
                    {
                        removePduTimer.Start();
                    }
                }
                else
                {
                    removePduTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Goes through the m_incomingMessages-list and removes the TextMessages
        /// whos PDU-package has timed out (it took to long to receive the rest of the
        /// PDU-packages>). 
        /// </summary>
        private void RemovePdus()
        {
            DateTime now = DateTime.Now;
            TimeSpan t;
            int incTime = 0;

            // Expired messages are collected first and handled after the loop. CompleteSmsReceived
            // removes them from m_incomingMessages, and removing inside the foreach would
            // invalidate the enumerator.
            List<TextMessage> toBeRemoved = new List<TextMessage>();

            lock (incomingMessagesLock)
            {
                foreach (TextMessage tm in m_incomingMessages)
                {
                    MbmDbg.Logg(Severity.Info, Block.API, "RemovePdus", "Win7. m_incomingMessages: {4}, Timer elapsed. TimeStamp: {3}, RefNo: {0}, SimIndex: {2}, Text: {1}", tm.ReferenceNumber, tm.Text, tm.SimIndex, tm.TimeStamp.ToLongTimeString(), m_incomingMessages.Count);
                    t = now - tm.TimeStamp;
                    incTime = (int)t.TotalSeconds;
                    // Age is in whole seconds and compared with TextMessage.ValidTime. With the 30
                    // s tick, a message can outlive ValidTime by up to one interval before it is
                    // swept.
                    if (incTime > TextMessage.ValidTime)
                    {
                        MbmDbg.Logg(Severity.Info, Block.API, "RemovePdus", "Win7. All PDUs has not been received before removePduTimer elapsed. RefNo: {0}, Text: {1}, SimIndex: {2}", tm.ReferenceNumber, tm.Text, tm.SimIndex);
                        toBeRemoved.Add(tm);
                    }
                }
            }

            foreach (TextMessage tm in toBeRemoved)
            {
                // A timed-out multi-part message is still reported as received, with whatever
                // parts arrived, rather than being dropped silently.
                CompleteSmsReceived(tm);
            }
        }

        /// <summary>
        /// Gets a message from SIM-store by index where the index is in the range 0(?) to (Number of messages - 1), depending 
        /// on the Mono implementation 1(?) to (number of messages). The index is the position in the SIM-card phones book.
        /// </summary>
        /// <param name="index">Index in the SIM-stores order</param>
        /// <returns>An sms or null if it could not be found</returns>
        public SMSContent GetSMS(int index, ref int err)
        {
            if (!SMSActive)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.Messages.SmsManager.GetSMS", "SMS functionality not activated");
                err = ErrorCode.MBM_E_NO_DEVICE_SUPPORT;
                return new SMSContent();
            }

            MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.Messages.SmsManager.GetSMS", "Index: " + index);

            SMSContent sms = new SMSContent();

            MbnApi.MBN_SMS_FILTER f = new MbnApi.MBN_SMS_FILTER();
            f.flag = MbnApi.MBN_SMS_FLAG.MBN_SMS_FLAG_ALL;
            f.messageIndex = (uint)index;

            List<MbnSmsPdu> pduOut = new List<MbnSmsPdu>();

            err = m_sms.Read(f, ref pduOut);
            if (err != ErrorCode.MBM_ERROR_SUCCESS)
            {
                err = ConvertError.FromMbnToMbm(err);
                return sms;
            }

            List<SMSContent> lSms = ConvertToSMSContent(pduOut);
            lSms = lSms.FindAll(s => s.index == index);
            // A read by one index must yield exactly one assembled message. Anything else is
            // reported as corrupt data.
            if (lSms.Count != 1)
            {
                err = ErrorCode.MBM_E_CORRUPT_DATA_IO;
                return sms;
            }

            sms = lSms[0];

            return sms;
        }

        /// <summary>
        /// Reeds all sms from SIM
        /// </summary>
        /// <param name="err"></param>
        /// <returns></returns>
        public List<SMSContent> GetSMSList(ref int err)
        {
            if (!SMSActive)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.Messages.SmsManager.GetSMSList", "SMS functionality not activated");
                err = ErrorCode.MBM_E_NO_DEVICE_SUPPORT;
                return new List<SMSContent>();
            }

            MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.Messages.SmsManager.GetSMSList", string.Empty);
            List<SMSContent> lSmsEmpty = new List<SMSContent>();

            MbnApi.MBN_SMS_FILTER f = new MbnApi.MBN_SMS_FILTER();
            f.flag = MbnApi.MBN_SMS_FLAG.MBN_SMS_FLAG_ALL;

            List<MbnSmsPdu> pduOut = new List<MbnSmsPdu>();

            err = m_sms.Read(f, ref pduOut);
            if (err != ErrorCode.MBM_ERROR_SUCCESS)
            {
                err = ConvertError.FromMbnToMbm(err);
                return lSmsEmpty;
            }

            List<SMSContent> lSms = ConvertToSMSContent(pduOut);

            return lSms;
        }

        /// <summary>
        /// Sends an sms based on the inparameters
        /// </summary>
        /// <param name="sms"></param>
        /// <returns></returns>
        public int SendSMS(SMSContent sms, ref int err)
        {
            if (!SMSActive)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.Messages.SmsManager.SendSMS", "SMS functionality not activated");
                err = ErrorCode.MBM_E_NO_DEVICE_SUPPORT;
                return 0;
            }

            TextMessage tm = new TextMessage(sms.phoneNumber, sms.text);

            tm.StatusReport = m_settings.DeliveryReport;
            tm.ValidityPeriod = ConvertEnum.SMSValidityPeriodToMessageValidityPeriod(m_settings.ValidityPeriod);
            tm.ServiceCenter = m_settings.ServiceCenterNumber;
            tm.RequestReply = m_settings.RequestReply;
            tm.CreatePdus();

            MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.Messages.SmsManager.SendSMS", "Message length: {0}, service center: {1} ", tm.Text.Length, tm.ServiceCenter);

            int locMessageCounter;
            Dictionary<int, bool> outMessage;
            uint requestID = 0;
            int pduLength;

            // Each call gets the next local message number, starting at 1. This number is returned
            // to the caller and later reported in SMSSentEvent.
            locMessageCounter = m_outMessageCounter++;

            outMessage = new Dictionary<int, bool>();
            // The local number is stored negated, as the only negative key in the dictionary.
            // HandleSMSSent finds it again by looking for the key below zero. Every other key is a
            // modem request id mapped to "completed" (false until its send-complete event).
            outMessage.Add(-1 * locMessageCounter, true);

            foreach (PduMessage pm in tm.PduList)
            {
                // Reset per PDU so a failed send does not carry over the previous part's id.
                requestID = 0;

                //Get the PDU-length in octects. We must only count the text-part/UD and we get this by 
                //removing the length of SMSC-information (length of SMSC and SMSC so the rest). A PDU is a 
                //hex-string so we must divide by two to get the length of the text in Octets.
                pduLength = int.Parse(pm.Pdu.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);

                err = m_sms.SendPdu(pm.Pdu, (byte)((pm.Pdu.Length - 2 - pduLength * 2) / 2), ref requestID);

                // The request id is recorded before the error check, but on failure the dictionary
                // is never added to m_outgoingSMS, so no sent event is matched for this message.
                outMessage.Add((int)requestID, false);

                MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.Messages.SmsManager.SendSMS", "PDU sent: {0}, requestID: {1}", pm.Pdu, requestID);

                if (err != ErrorCode.MBM_ERROR_SUCCESS)
                {
                    err = ConvertError.FromMbnToMbm(err);
                    MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.Messages.SmsManager.SendSMS", "Error code: {0}, when sending sms. requestID: {1}", err, requestID);
                    // On a failed part the remaining parts are not sent. The caller still gets the
                    // local number and the converted error.
                    return locMessageCounter;
                }
            }

            // The message is tracked only once every part has been handed to the modem. A
            // send-complete event arriving before this line would not find its request id.
            m_outgoingSMS.Add(outMessage);

            err = ConvertError.FromMbnToMbm(err);

            return locMessageCounter;
        }

        /// <summary>
        /// Delets the message with the specified index 
        /// </summary>
        /// <param name="index"></param>
        public int DeleteSMS(int index, ref int err)
        {
            if (!SMSActive)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.Messages.SmsManager.DeleteSMS", "SMS functionality not activated");
                err = ErrorCode.MBM_E_NO_DEVICE_SUPPORT;
                return 0;
            }

            MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.Messages.SmsManager.DeleteSMS", "Index: " + index);

            // The index must be a key in m_apiIndexToSIMIndexLookup (the SIM index of the
            // message's first part). Otherwise the dictionary indexer throws KeyNotFoundException.
            DeleteSmsFromLoockupTable(index, ref err);

            // Releases OnSMSArrived, which waits on this event after announcing new messages, so
            // the next arrival can be processed.
            m_waitForEventHandling.Set();
            return ConvertError.FromMbnToMbm(err);
        }

        /// <summary>
        /// Deletes the sim-index which the MBM API-index has references to from the film-card and
        /// deletes the entry in the lookup-table.
        /// </summary>
        /// <param name="index">The MBM API-index</param>
        /// <param name="err"></param>
        /// <returns></returns>
        private int DeleteSmsFromLoockupTable(int index, ref int err)
        {
            lock (deletePduLock)
            {
                // One API index can stand for several SIM slots, one per part of a concatenated
                // message. All of them are deleted, and err ends up holding the result of the last
                // delete only.
                foreach (int i in m_apiIndexToSIMIndexLookup[index])
                {
                    MbmDbg.Logg(Severity.Info, Block.API, "DeleteSmsFromLoockupTable", "Win7. Deletes pdu with SimId: {0}", i);
                    MbnApi.MBN_SMS_FILTER f = new MbnApi.MBN_SMS_FILTER();
                    f.flag = MbnApi.MBN_SMS_FLAG.MBN_SMS_FLAG_INDEX;
                    f.messageIndex = (uint) i;
                    err = m_sms.Delete(f);
                }
            }
            return err;
        }

        /// <summary>
        /// Sets the sms mode that is used, either Pdu or Text mode.
        ///  
        /// Indentifier
        ///
        /// MODEM
        /// MSG [Default]
        ///
        /// Reset to Factory Defaults AT&F
        ///
        /// Select SMS Mode Index Suggested
        ///		0	Defined by manufacturer (according to GSM 07.05)
        ///		1	Text
        ///		16	Pdu
        ///		128	Vendor
        ///
        /// Mode Note: A SIM tool kit may also modify this setting.OK
        /// </summary>
        public int SetSMSMode(SMSMode mode)
        {
            // Only MSG and MODEM are accepted. SMSActive is true for MSG alone, so MODEM is stored
            // but leaves every SMS operation returning MBM_E_NO_DEVICE_SUPPORT.
            if (mode == SMSMode.MSG || mode == SMSMode.MODEM)
            {
                m_smsMode = mode;

                MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.Messages.SmsManager.SetSMSMode", "Mode: " + mode);
                return ErrorCode.MBM_ERROR_SUCCESS;
            }
            else
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.Messages.SmsManager.SetSMSMode", "Requested mode is not supported: " + mode);
                return ErrorCode.MBM_E_SMS_NOT_SUPPORTED_BY_DEVICE;
            }
        }

        /// <summary>
        /// Sends an sms stored on SIM
        /// </summary>
        /// <param name="index">Index at SIM sms store</param>
        /// <returns></returns>
        public int SendStoredSMS(int index, ref int err)
        {
            if (!SMSActive)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.Messages.SmsManager.SendStoredSMS", "SMS functionality not activated");
                err = ErrorCode.MBM_E_NO_DEVICE_SUPPORT;
                return 0;
            }

            MbmDbg.Logg(Severity.Error, Block.API, "Win7Client.SmsManager.SendStoredSMS", "Function not implemented");
            throw new NotImplementedException();
        }

        /// <summary>
        /// Save an sms to the SIM-store
        /// </summary>
        public int SaveSMS(SMSContent sms, ref int err)
        {
            if (!SMSActive)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.Messages.SmsManager.SaveSMS", "SMS functionality not activated");
                err = ErrorCode.MBM_E_NO_DEVICE_SUPPORT;
                return 0;
            }

            MbmDbg.Logg(Severity.Error, Block.API, "Win7Client.SmsManager.SaveSMS", "Function not implemented");
            err = ErrorCode.MBM_E_SMS_NOT_SUPPORTED_BY_DEVICE;
            return 0;
        }

        /// <summary>
        /// Gets the status of the sms store
        /// </summary>
        public SMSStorageStatus GetSMSStorageStatus(ref int err)
        {
            if (!SMSActive)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.Messages.SmsManager.GetSMSStorageStatus", "SMS functionality not activated");
                err = ErrorCode.MBM_E_NO_DEVICE_SUPPORT;
                return new SMSStorageStatus();
            }

            MbmDbg.Logg(Severity.Error, Block.API, "Win7Client.SmsManager.GetSMSStorageStatus", "Function not implemented");
            err = ErrorCode.MBM_E_SMS_NOT_SUPPORTED_BY_DEVICE;
            return new SMSStorageStatus();
        }

        /// <summary>
        /// Gets the configuration for the sms compiling and sending, like 
        /// Service Center connection type,
        /// delivery report,
        /// request reply,
        /// validity period.
        /// </summary>
        /// <param name="err"></param>
        /// <returns></returns>
        public SMSConfig GetSMSConfig(ref int err)
        {
            // "init" marks a service-center number that has never been set. It is then filled from
            // the modem once.
            if (m_settings.ServiceCenterNumber.Equals("init"))
            {
                m_settings.ServiceCenterNumber = m_sms.ServiceCenterAddress;
            }

            SMSConfig sms = new SMSConfig()
            {
                serviceCenter = m_settings.ServiceCenterNumber,
                connectionType = m_settings.ConnectionType,
                deliveryReport = m_settings.DeliveryReport,
                requestReply = m_settings.RequestReply,
                validityPeriod = m_settings.ValidityPeriod
            };

            // The returned service center always comes from the modem, whatever is stored in
            // m_settings.
            sms.serviceCenter = m_sms.ServiceCenterAddress;

            MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.Messages.SmsManager.GetSMSConfig", "Function partly implemented");
            return sms;
        }

        /// <summary>
        /// Sets the config for the sms compiling and sending, like 
        /// Service Center connection type,
        /// delivery report,
        /// request reply,
        /// validity period.
        /// </summary>
        /// <param name="smsConfig"></param>
        /// <returns></returns>
        public int SetSMSConfig(SMSConfig smsConfig)
        {
            if (!SMSActive)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.Messages.SmsManager.SetSMSConfig", "SMS functionality not activated");
                return ErrorCode.MBM_E_NO_DEVICE_SUPPORT;
            }

            m_settings.ServiceCenterNumber = smsConfig.serviceCenter;
            m_settings.ConnectionType = smsConfig.connectionType;
            m_settings.DeliveryReport = smsConfig.deliveryReport;
            m_settings.RequestReply = smsConfig.requestReply;
            m_settings.ValidityPeriod = smsConfig.validityPeriod;

            return ErrorCode.MBM_ERROR_SUCCESS;
        }

        /// <summary>
        /// Sets the default configuration for the sms. 
        /// Service Center connection type,
        /// delivery report,
        /// request reply,
        /// validity period.
        /// </summary>
        /// <param name="err"></param>
        /// <returns></returns>
        public SMSConfig SetSMSDefaultConfig(ref int err)
        {
            if (!SMSActive)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.Messages.SmsManager.SetSMSDefaultConfig", "SMS functionality not activated");
                err = ErrorCode.MBM_E_NO_DEVICE_SUPPORT;
                return new SMSConfig() { serviceCenter = string.Empty };
            }

            m_settings.ResetToDefaultSettings();
            // After the reset, the service center is taken from the modem rather than from the
            // defaults.
            m_settings.ServiceCenterNumber = m_sms.ServiceCenterAddress;

            SMSConfig sms = new SMSConfig()
            {
                serviceCenter = m_settings.ServiceCenterNumber,
                connectionType = m_settings.ConnectionType,
                deliveryReport = m_settings.DeliveryReport,
                requestReply = m_settings.RequestReply,
                validityPeriod = m_settings.ValidityPeriod
            };

            return sms;
        }

        /// <summary>
        /// Reads an SMS with the specified index and returns it.
        /// NOTE! No SMSReadParameter is considerated here, like  
        /// sms mode,
        /// read state 
        /// </summary>
        public SMSPdu GetSMS_PDU(int index, ref int err)
        {
            if (!SMSActive)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.Messages.SmsManager.GetSMS_PDU", "SMS functionality not activated");
                err = ErrorCode.MBM_E_NO_DEVICE_SUPPORT;
                return new SMSPdu();
            }

            MbmDbg.Logg(Severity.Error, Block.API, "Win7Client.SmsManager.GetSMS_PDU", "Function not implemented");
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reeds all sms from SIM-store
        /// NOTE! No SMSReadParameter is considerated here, like  
        /// sms mode,
        /// read state 
        /// </summary>
        public List<SMSPdu> GetSMSList_PDU(SMSReadParameter readParam, ref int err)
        {
            if (!SMSActive)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.Messages.SmsManager.GetSMSList_PDU", "SMS functionality not activated");
                err = ErrorCode.MBM_E_NO_DEVICE_SUPPORT;
                return new List<SMSPdu>();
            }

            MbmDbg.Logg(Severity.Error, Block.API, "Win7Client.SmsManager.GetSMSList_PDU", "Function not implemented");
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sends an sms compiled by MBM based on the inparameters and not
        /// its PDU-version
        /// NOTE! No SMSSendParameter is considerated here, like 
        /// State flag,
        /// Storage flag,
        /// </summary>
        public int SendSMS_PDU(SMSPdu sms, ref int err)
        {
            if (!SMSActive)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.Messages.SmsManager.SendSMS_PDU", "SMS functionality not activated");
                err = ErrorCode.MBM_E_NO_DEVICE_SUPPORT;
                return 0;
            }

            MbmDbg.Logg(Severity.Error, Block.API, "Win7Client.SmsManager.SendSMS_PDU", "Function not implemented");
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sends an sms stored on SIM
        /// NOTE! No SMSSendParameter is considerated here, like 
        /// State flag,
        /// Storage flag,
        /// </summary>
        public int SendStoredSMS_PDU(int index, ref int err)
        {
            if (!SMSActive)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.Messages.SmsManager.SendStoredSMS_PDU", "SMS functionality not activated");
                err = ErrorCode.MBM_E_NO_DEVICE_SUPPORT;
                return 0;
            }

            MbmDbg.Logg(Severity.Error, Block.API, "Win7Client.SmsManager.SendStoredSMS_PDU", "Function not implemented");
            throw new NotImplementedException();
        }

        /// <summary>
        /// Save an sms compiled by MBM based on the inparameters and not
        /// its PDU-version to the SIM-store
        /// NOTE! No SMSSendParameter is considerated here, like 
        /// State flag,
        /// Storage flag
        /// </summary>
        public int SaveSMS_PDU(SMSPdu sms, ref int err)
        {
            if (!SMSActive)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.Messages.SmsManager.SaveSMS_PDU", "SMS functionality not activated");
                err = ErrorCode.MBM_E_NO_DEVICE_SUPPORT;
                return 0;
            }

            MbmDbg.Logg(Severity.Error, Block.API, "Win7Client.SmsManager.SaveSMS_PDU", "Function not implemented");
            throw new NotImplementedException();
        }

        /// <summary>
        /// Deletes the message with the specified index 
        /// </summary>
        public int DeleteSMS_PDU(int index, ref int err)
        {
            if (!SMSActive)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.Messages.SmsManager.DeleteSMS_PDU", "SMS functionality not activated");
                err = ErrorCode.MBM_E_NO_DEVICE_SUPPORT;
                return 0;
            }

            MbmDbg.Logg(Severity.Error, Block.API, "Win7Client.SmsManager.DeleteSMS_PDU", "Function not implemented");
            throw new NotImplementedException();
        }

        /// <summary>
        /// Deletes filtered messages
        /// NOTE! No SMSDeletParameter is considerated here, like 
        /// State flag,
        /// Storage Location flag
        /// </summary>
        public int DeleteSMS_PDU(SMSDeleteParameter deleteParam, ref int err)
        {
            if (!SMSActive)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.Messages.SmsManager.DeleteSMS_PDU", "SMS functionality not activated");
                err = ErrorCode.MBM_E_NO_DEVICE_SUPPORT;
                return 0;
            }

            MbmDbg.Logg(Severity.Error, Block.API, "Win7Client.SmsManager.DeleteSMS_PDU", "Function not implemented");
            throw new NotImplementedException();
        }

        /// <summary>
        /// Handles the sms event recived form MBM API WMC.dll
        /// There are 3 interresting events:
        /// 	1. OnSmsStatusChange
        ///	    2. OnSmsNewClass0Message
        ///     3. OnSMsSendComplete
        /// </summary>
        /// <param name="Event"></param>
        /// <param name="param"></param>
        private void OnSmsEvent(MbnEvents e, object[] param)
        {
            // Events from the modem are ignored entirely unless SMS mode is MSG, including send
            // completions for messages sent earlier.
            if (!SMSActive)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.Messages.SmsManager.OnSmsEvent", "SMS functionality not activated");
                return;
            }

            if (e == MbnEvents.OnSmsStatusChange)
            {
                OnSMSArrived();
            }
            else if (e == MbnEvents.OnSmsNewClass0Message)
            {
                // For class-0 (flash) messages the PDUs come with the event and are not read from
                // the SIM.
                List<MbnSmsPdu> pduIn = param[0] as List<MbnSmsPdu>;
                List<SMSContent> smsFlash = ConvertToSMSContent(pduIn);

                foreach (SMSContent sms in smsFlash)
                {
                    OnCoreEvent(EventType.SMSRecivedClassZeroEvent, new SMSRecivedClassZeroEventArgs(sms.phoneNumber, sms.text, 0));
                }
            }
            else if (e == MbnEvents.OnSmsSendComplete)
            {
                uint requestID = (uint)param[0];
                int error = (int)param[1];

                int referenceNumber = HandleSMSSent((int)requestID, error);
                MbmDbg.Logg(Severity.Info, Block.API, "Win7.SmsManager.OnSmsEvent", "Sms reference: {0}, requestID: {1}", referenceNumber, requestID);

                // HandleSMSSent returns -1 while other parts of the same message are still pending
                // or when the request id is unknown. So one SMSSentEvent is raised per message,
                // not per PDU.
                if (referenceNumber > 0)
                {
                    OnCoreEvent(EventType.SMSSentEvent, new SMSSentEventArgs(referenceNumber, 0, error == ErrorCode.MBM_ERROR_SUCCESS, ConvertError.FromMbnToMbm(error)));
                }
            }
        }

        /// <summary>
        /// Loads all new messages, forms complete sms from all received pdu and 
        /// invokes an sms recived event with the sms
        /// </summary>
        public void OnSMSArrived()
        {
            if (!SMSActive)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.Messages.SmsManager.OnSMSArrived", "SMS functionality not activated");
                return;
            }

            // The lock serialises status-change events, so only one scan and wait runs at a time.
            lock (SMSArrivedLock)
            {
                ScanForNewMessages();
                m_waitForEventHandling.Reset();
                // The handler blocks for up to 5 seconds until DeleteSMS or ScanForNewMessages
                // signals the event. After the timeout it continues anyway.
                m_waitForEventHandling.WaitOne(5000);
            }
        }

        private void ScanForNewMessages()
        {
            MbnApi.MBN_SMS_STATUS_INFO status = m_sms.Status;

            // Memory-full is reported before the new message is handled. GetSMSStorageStatus sets
            // err here, so the event carries that error code.
            if ((status.flag & (uint)MbnApi.MBN_SMS_STATUS_FLAG.MBN_SMS_FLAG_MESSAGE_STORE_FULL) != 0)
            {
                int err = 0;
                OnCoreEvent(EventType.SMSMemoryFullEvent, new SMSMemoryFullEventArgs(GetSMSStorageStatus(ref err), err));
            }

            if ((status.flag & (uint)MbnApi.MBN_SMS_STATUS_FLAG.MBN_SMS_FLAG_NEW_MESSAGE) != 0)
            {
                HandleSMSReceived((int)status.messageIndex);

                // Only completed messages are raised. Incomplete ones stay in m_incomingMessages
                // until their remaining parts arrive or RemovePdus expires them.
                List<TextMessage> recivedSms = m_incomingMessages.FindAll(p => p.Complete == true && p.StatusReport == false);
                List<TextMessage> recivedStatusReports = m_incomingMessages.FindAll(p => p.Complete == true && p.StatusReport == true);

                MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.Messages.SmsManager.OnSMSArrived", recivedStatusReports.Count + " Status Messages recived");

                // With nothing to report there will be no DeleteSMS call to release the wait in
                // OnSMSArrived, so the event is set here.
                if (recivedSms.Count == 0)
                {
                    m_waitForEventHandling.Set();
                }

                foreach (TextMessage c_tm in recivedSms)
                    CompleteSmsReceived(c_tm);
            }
        }

        /// <summary>
        /// Removes the pdus for the received messages and 
        /// raises an event for the sms arrived
        /// </summary>
        /// <param name="tm"></param>
        private void CompleteSmsReceived(TextMessage tm)
        {
            lock (incomingMessagesLock)
            {
                // Removal comes first so the message cannot be raised twice, once here and once by
                // a later timer sweep.
                m_incomingMessages.Remove(tm);
            }

            //CODE_SMS_RECIVED_EVENT
            UInt16 eventType = (UInt16)EventType.SMSRecivedEvent;

            // isOnSIM is false for messages delivered through the event, and index is the SIM
            // index of the first part. That index is the key DeleteSMS expects.
            SMSContent sms = new SMSContent()
            {
                isOnSIM = false,
                index = tm.SimIndex,
                text = tm.Text,
                replyRequest = tm.RequestReply,
                phoneNumber = tm.Address,
                dateTime = tm.DateTime
            };

            OnCoreEvent((EventType)eventType, new SMSRecivedEventArgs(sms, 0));
        }

        /// <summary>
        /// Returns one SMSContent per assembled message, not per PDU. Multi-part messages read from
        /// the SIM are joined first.
        /// </summary>
        private List<SMSContent> ConvertToSMSContent(List<MbnSmsPdu> pdus)
        {
            List<TextMessage> tmList = new List<TextMessage>();

            ConvertPduListToTextMessageList(pdus, tmList);

            List<SMSContent> smsList = new List<SMSContent>();

            SMSContent ssms;
            SMSContent osms;
            foreach (TextMessage tm in tmList) //If SMS is read form SIM it no longer has ReferenceNumer
            {
                // Only NewSms maps to New. Every other SIM state is reported as Old.
                if (tm.Type == SimSmsStates.NewSms)
                {
                    ssms = new SMSContent
                    {
                        smsStatus = SMSStatus.New,
                        isOnSIM = true,
                        index = tm.SimIndex,
                        text = tm.Text,
                        phoneNumber = tm.Address,
                        dateTime = tm.DateTime
                    };

                    smsList.Add(ssms);
                }
                else
                {
                    osms = new SMSContent
                    {
                        smsStatus = SMSStatus.Old,
                        isOnSIM = true,
                        index = tm.SimIndex,
                        text = tm.Text,
                        phoneNumber = tm.Address,
                        dateTime = tm.DateTime
                    };

                    smsList.Add(osms);
                }
            }

            return smsList;
        }

        /// <summary>
        /// Gets the messages recived and adds it to the list of all the other
        /// recived messages that is not complete yet until all pdu-messages are 
        /// received and a complete sms can be created and returned to the user.
        /// </summary>
        /// <param name="index">Recived sms-index to the arrayernum (messages stored)</param>
        private void HandleSMSReceived(int index)
        {
            MbnApi.MBN_SMS_FILTER f = new MbnApi.MBN_SMS_FILTER();
            // The filter is set to ALL, so messageIndex has no effect and every stored PDU is
            // read. Duplicates of already known parts are filtered in
            // ConvertPduListToTextMessageList.
            f.flag = MbnApi.MBN_SMS_FLAG.MBN_SMS_FLAG_ALL;
            f.messageIndex = (uint)index;
            List<MbnSmsPdu> pduOut = new List<MbnSmsPdu>();

            int err = m_sms.Read(f, ref pduOut);

            int loopCounter = 0;
            // The store can report a new message before it is readable. Up to 3 retries, 500 ms
            // apart, add at most 1.5 s before giving up.
            while (pduOut.Count == 0 && loopCounter < 3)
            {
                loopCounter++;
                System.Threading.Thread.Sleep(500);
                err = m_sms.Read(f, ref pduOut);
            }

            // Only the last read's result is checked. An empty but successful read simply adds
            // nothing.
            if (err == ErrorCode.MBM_ERROR_SUCCESS)
            {
                ConvertPduListToTextMessageList(pduOut, m_incomingMessages);
            }
        }

        private void ConvertPduListToTextMessageList(List<MbnSmsPdu> pduList, List<TextMessage> tmList)
        {
            int simIndex = 0; //The index on the SIM.
            string pdu;
            bool isAdded = false;
            bool isAddedNewRefnr = false;
            bool sameRecNbrAddedToWWANList = false;
            // The same lock guards the timer sweep. tmList is often m_incomingMessages itself, and
            // the lookup table is also changed here.
            lock (incomingMessagesLock)
            {
                foreach (MbnSmsPdu pduInfo in pduList)
                {
                    simIndex = (int)pduInfo.Index;
                    PduMessage pm = new PduMessage(pduInfo.Pdu, simIndex, ConvertEnum.MbnSMSStatusToMessageType(pduInfo.Status));
                 
                    // Replace Percent Sign with '*' in SMS text to not blow up MbmDbg.dll (can be unhandled exception in MbmDbg).
                    pdu = pm.Text;
                    if (pdu != null)
                    {
                        if (pdu.Contains('%'))
                        {
                            pdu = pdu.Replace('%', '*');
                            MbmDbg.Logg(Severity.Info, Block.Logic, "ConvertPduListToTextMessageList", "Replacing Percent Sign with '*' in SMS text in MbmDbg.dll call. (Can be unhandled exception in MbmDbg otherwise.)");
                        }
                    }
                    MbmDbg.Logg(Severity.Info,
                                Block.API,
                                "ConvertPduListToTextMessageList",
                                "Win7. Read PDU. RefNo: {0}, SeqNo: {1}, SimID: {3}, Text: {2}",
                                pm.ReferenceNumber,
                                pm.SequenceNumber,
                                pdu,
                                pm.SimIndex);

                    // Message-waiting-discard PDUs are skipped entirely and get no lookup entry,
                    // so they cannot be deleted through DeleteSMS.
                    if (pm.DataCodingSchema == PduMessage.DataCodingSchemaType.MessageWaitingDiscard)
                    {
                        MbmDbg.Logg(Severity.Info, Block.API, "SmsManager.ConvertPduListToTextMessageList", "DataCodingSchema = MessageWaitingDiscard, Don't include the message");
                    }
                    else
                    {
                        isAdded = false;
                        isAddedNewRefnr = false;
                        //Check if we have a TextMessage whose ReferneceNumber and SimIndex
                        //matches this new PDU.
                        foreach (TextMessage tm in tmList)
                        {
                            // Only incomplete messages can take more parts. A completed message
                            // with the same reference number starts a new TextMessage.
                            if (!tm.Complete)
                            {
                                //Check if the message already exists in the TextMessage
                                //and if not add the TextMessage to the list.
                                isAdded = tm.CorrectReferenceNumber(pm);
                                MbmDbg.Logg(Severity.Info, Block.API, "ConvertPduListToTextMessageList", "Win7. tmList. isAdded: {4} RefNo: {0}, SeqNo: {1}, SimID: {3}, Text: {2}", pm.ReferenceNumber, pm.SequenceNumber, pdu, pm.SimIndex, isAdded);

                                if (isAdded)
                                {
                                    isAddedNewRefnr = tm.AddPdu(pm);
                                    if (isAddedNewRefnr)
                                    {
                                        MbmDbg.Logg(Severity.Info,
                                                    Block.API,
                                                    "ConvertPduListToTextMessageList",
                                                    "Win7. New seqNo received. RefNo: {0}, SeqNo: {1}, SimID: {3}, Text: {2}",
                                                    pm.ReferenceNumber,
                                                    pm.SequenceNumber,
                                                    pdu,
                                                    pm.SimIndex);
                                        // A new part is recorded under the first part's SIM index,
                                        // which is the index clients use for deletion.
                                        m_apiIndexToSIMIndexLookup[tm.SimIndex].Add(simIndex);
                                        break;
                                    }
                                    else
                                    {
                                        // A PDU whose SIM slot is already part of this message is
                                        // a re-read of a known part and is ignored.
                                        if (tm.SimIdAdded(pm)) //Check that the SimId already is added.
                                        {
                                            break;
                                        }

                                        MbmDbg.Logg(Severity.Info, Block.API, "ConvertPduListToTextMessageList", "Win7. SeqNo: {0} has already been added for message with RefNo: {1}. New SimId: {2}. We have two PDU with the same RefNo.", pm.SequenceNumber, pm.ReferenceNumber, pm.SimIndex);
                                        // Same sequence number but a different SIM slot means two
                                        // different messages share a reference number. The search
                                        // continues, and if nothing matches, a new message is
                                        // started.
                                        isAdded = false;
                                    }
                                }
                            }
                        }

                        if (!isAdded)
                        {
                            MbmDbg.Logg(Severity.Info,
                                                    Block.API,
                                                    "ConvertPduListToTextMessageList",
                                                    "Win7. New Textmessage created. RefNo: {0}, SeqNo: {1}, SimID: {3}, Text: {2}, m_incomingMessages: {4}",
                                                    pm.ReferenceNumber,
                                                    pm.SequenceNumber,
                                                    pdu,
                                                    pm.SimIndex,
                                                    m_incomingMessages.Count);

                            // Guards against adding the same PDU twice when the whole store is
                            // re-read on every arrival.
                            sameRecNbrAddedToWWANList = tmList.Any(tm => (tm.SimIndex == pm.SimIndex) && (tm.Text == pm.Text) && (tm.ReferenceNumber == pm.ReferenceNumber));


                            if(!sameRecNbrAddedToWWANList)
                            {
                                tmList.Add(new TextMessage(pm));
                            }
                            else
                            {
                                MbmDbg.Logg(Severity.Info, Block.API, "SmsManager.ConvertPduListToTextMessageList", "sameSimIndexFromWWAN");
                            }

                            //We need to delete the old entry
                            if (m_apiIndexToSIMIndexLookup.ContainsKey(simIndex))
                            {
                                m_apiIndexToSIMIndexLookup.Remove(simIndex);
                            }

                            // The entry is rebuilt even when the PDU was a duplicate, so it always
                            // holds just this slot until more parts join.
                            m_apiIndexToSIMIndexLookup.Add(pm.SimIndex, new List<int>());
                            m_apiIndexToSIMIndexLookup[pm.SimIndex].Add(simIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the list of messages to check if all messages has been sent on.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="error"></param>
        private int HandleSMSSent(int request, int error)
        {
            Dictionary<int, bool> m = null;
            foreach (Dictionary<int, bool> ma in m_outgoingSMS)
            {
                // Request ids are unique per outgoing message, so the first dictionary containing
                // the id is the one to update.
                if (ma.ContainsKey(request))
                {
                    m = ma;
                    m[request] = true;
                    break;
                }
            }

            if (m == null)
            {
                // The id is unknown when the send failed before tracking or the entry was already
                // removed after an error.
                return -1;
            }

            int referenceNumber = -1;

            foreach (int i in m.Keys)
            {
                if (i < 0)
                {
                    referenceNumber = (-1 * i);
                    break;
                }
            }

            // On any part's failure the message stops being tracked and is reported at once as
            // failed. Later completions for its other parts return -1.
            if (error != ErrorCode.MBM_ERROR_SUCCESS)
            {
                m_outgoingSMS.Remove(m);
                return referenceNumber;
            }

            // The negative marker key is stored as true, so only real request ids can keep this
            // false.
            bool allHandled = true;
            foreach (bool b in m.Values)
            {
                if (!b)
                {
                    allHandled = false;
                    break;
                }
            }

            if (!allHandled)
            {
                return -1;
            }

            // The entry stays in m_outgoingSMS after success. Further events with the same request
            // id would report the message again.
            return referenceNumber;
        }
    }
}
