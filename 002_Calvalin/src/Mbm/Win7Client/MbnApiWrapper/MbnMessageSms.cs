/*
 * Wraps the mobile broadband SMS interface so callers can change the service center, delete stored
 * messages and read stored messages as blocking calls that return a status code. Each blocking
 * call resets its own AutoResetEvent, sends the asynchronous request, keeps the returned request
 * ID in a field and waits with a timeout. The matching completion callback arrives through the
 * connection point registered in the constructor, stores the status (and, for reads, the messages)
 * and sets the event. Sends, class 0 messages, configuration changes and status changes are not
 * waited on but passed to subscribers of MbnSmsEvent. Every callback also replaces the held
 * IMbnSms with the one it receives.
 */
using System;
using MbnApi;
using System.Runtime.InteropServices;
using Calvalin.MBM.Debug;

using Calvalin.MBM;
using System.Collections.Generic;
using System.Threading;

namespace Calvalin.MBM.Win7Client.MbnApiWrapper
{
    /// <summary>
    /// What receivers find in param depends on the event: null for configuration and status
    /// changes, a one-element array holding a List&lt;MbnSmsPdu&gt; for class 0 messages, and
    /// requestID then status for a send completion.
    /// </summary>
    internal delegate void MbnSmsEventHandler(MbnEvents e, object[] param);

    /// <summary>
    /// Must be disposed to detach from the connection point; until UpdateInterface supplies an
    /// IMbnSms, every request returns Int32.MaxValue without contacting the device.
    /// </summary>
    internal class MbnSms : IDisposable, IMbnSmsEvents
    {
        /// <summary>
        /// UpdateInterface and every callback replace this, so requests use the interface from the
        /// latest notification.
        /// </summary>
        private IMbnSms m_sms;
        private IConnectionPoint m_connectionPoint;
        /// <summary>
        /// Cookie returned by Advise; Dispose needs it to unregister this sink.
        /// </summary>
        private uint m_sinkNbr;
        private AutoResetEvent m_waitForSetConfig;
        private Int32 m_setConfigError;
        /// <summary>
        /// Each request ID field is compared with the ID in the completion callback, so completions
        /// for other requests do not release the waiting call.
        /// </summary>
        private uint m_setConfigRequestID;
        private AutoResetEvent m_waitForDelete;
        private Int32 m_deleteError;
        private uint m_deleteRequestID;
        private AutoResetEvent m_waitForRead;
        private Int32 m_readError;
        private uint m_readRequestID;
        /// <summary>
        /// Holds the list from the last matching read completion; Read hands it to the caller after
        /// the wait.
        /// </summary>
        private List<MbnSmsPdu> m_readMsgs;
        /// <summary>
        /// Delete and Read each hold their own lock for the whole request and wait, so a second
        /// caller cannot overwrite the request ID or result fields before the first has read them.
        /// </summary>
        private readonly object DeleteLock = new object();
        private readonly object ReadLock = new object();

        /// <summary>
        /// The property getters set this to 0 on success, to the COM HRESULT on failure, and to
        /// Int32.MaxValue when no interface is held.
        /// </summary>
        public Int32 LastError { get; set; }

        public MbnSms()
        {
            Guid IID_IMbnSmsEvents = typeof(IMbnSmsEvents).GUID;

            // Registers this object as the sink for IMbnSmsEvents, so the device's SMS callbacks
            // arrive at the methods below.
            MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref IID_IMbnSmsEvents, out m_connectionPoint);
            m_connectionPoint.Advise(this, out m_sinkNbr);

            m_waitForDelete = new AutoResetEvent(false);
            m_waitForRead = new AutoResetEvent(false);
            m_waitForSetConfig = new AutoResetEvent(false);
        }

        public void UpdateInterface(IMbnSms p_sms)
        {
            // The address is read through the interface held before the assignment below; on the
            // first call m_sms is still null, so an empty string is logged and LastError becomes
            // Int32.MaxValue.
            MbmDbg.Logg(Severity.Info, Block.API, "MbnSms.UpdateInterface", "Sms service center = {0}", ServiceCenterAddress);
            m_sms = p_sms;
        }

        /// <summary>
        /// Queries the device on every read and returns an empty string both when no interface is
        /// held and when the query throws; LastError tells these cases apart from a real empty
        /// address.
        /// </summary>
        public string ServiceCenterAddress
        {
            get
            {
                String returnValue = String.Empty;
                if (m_sms == null)
                {
                    LastError = Int32.MaxValue;
                    return returnValue;
                }
                try
                {
                    returnValue = m_sms.GetSmsConfiguration().ServiceCenterAddress;
                    LastError = 0;
                }
                catch (COMException e)
                {
                    LastError = e.ErrorCode;
                    return returnValue;
                }
                return returnValue;
            }
        }

        public Int32 MaxMessageIndex
        {
            get 
            {
                // -1 is returned when no interface is held or the query fails; the unsigned value
                // from the configuration is cast to Int32.
                Int32 returnValue = -1;
                if (m_sms == null)
                {
                    LastError = Int32.MaxValue;
                    return returnValue;
                }
                try
                {
                    returnValue = (Int32)m_sms.GetSmsConfiguration().MaxMessageIndex;
                    LastError = 0;
                }
                catch (COMException e)
                {
                    LastError = e.ErrorCode;
                    return returnValue;
                }
                return returnValue;
            }
        }

        public MBN_SMS_STATUS_INFO Status
        {
            get
            {
                // A default-initialised struct is returned when no interface is held or
                // GetSmsStatus throws; on a COM failure LastError holds its HRESULT.
                MBN_SMS_STATUS_INFO returnValue = new MBN_SMS_STATUS_INFO();

                if (m_sms == null)
                {
                    LastError = Int32.MaxValue;
                    return returnValue;
                }
                try
                {
                    m_sms.GetSmsStatus(out returnValue);
                }
                catch (COMException e)
                {
                    LastError = e.ErrorCode;
                    return returnValue;
                }
                catch (AccessViolationException)
                {
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Reads the current configuration, changes only its service center and writes it back,
        /// then blocks up to 2 seconds for OnSetSmsConfigurationComplete; returns the completion
        /// status, a COM error code or TIMEOUT_INTERFACE.
        /// </summary>
        public Int32 SetConfiguration(string serviceCenter)
        {
            MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.MbnApiWrapper.MbnSms.SetConfiguration", "ServiceCenter: " + serviceCenter);
            if (m_sms == null) return Int32.MaxValue; // E_FAIL

            m_waitForSetConfig.Reset();
            try
            {
                IMbnSmsConfiguration config = m_sms.GetSmsConfiguration();
                config.ServiceCenterAddress = serviceCenter;
                m_sms.SetSmsConfiguration(config, out m_setConfigRequestID);
            }
            catch (COMException e)
            {
                // A failure raised by the call itself returns at once, without waiting for any
                // completion.
                return e.ErrorCode;
            }
            // A reply that comes after the 2 second timeout still sets the event, so the event
            // is cleared before each request is sent.
            bool wait = m_waitForSetConfig.WaitOne(2000);
            if (!wait)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.MbnApiWrapper.MbnSms.SetConfiguration", "Timeout waiting for response");
                return (Int32)MbnErrors.TIMEOUT_INTERFACE;
            }
            // Status copied by the completion callback before it set the event.
            return m_setConfigError;
        }

        internal event MbnSmsEventHandler MbnSmsEvent;

        /// <summary>
        /// Handlers run on the calling thread, which is the COM callback thread except for status
        /// changes.
        /// </summary>
        private void OnMbnSmsEvent(MbnEvents e, object[] param)
        {
            if (MbnSmsEvent != null)
            {
                MbnSmsEvent(e, param);
            }
        }
        /// <summary>
        /// Waits up to 10 seconds for OnSmsDeleteComplete; the filter's flag and message index
        /// choose which stored messages are removed.
        /// </summary>
        public Int32 Delete(MBN_SMS_FILTER filter)
        {
            lock (DeleteLock)
            {
                MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.MbnApiWrapper.MbnSms.Delete",
                            "Filter flag: " + filter.flag + ", Msg index: " + filter.messageIndex);
                if (m_sms == null) return Int32.MaxValue; // E_FAIL

                try
                {
                    // The event is reset inside the lock and before the request, so a completion
                    // set after an earlier timeout cannot release this wait.
                    m_waitForDelete.Reset();
                    m_sms.SmsDelete(ref filter, out m_deleteRequestID);
                }
                catch (COMException e)
                {
                    return e.ErrorCode;
                }
                bool wait = m_waitForDelete.WaitOne(10000);
                if (!wait)
                {
                    MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.MbnApiWrapper.MbnSms.Delete", "Timeout waiting for response");
                    return (Int32)MbnErrors.TIMEOUT_INTERFACE;
                }
                return m_deleteError;
            }
        }
        /// <summary>
        /// Only submits the PDU: NO_ERROR means the request was accepted, and requestID receives
        /// the ID that OnSmsSendComplete later reports, with the final status, through MbnSmsEvent.
        /// </summary>
        public Int32 SendPdu(String pdu, Byte size, ref UInt32 requestID)
        {
            MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.MbnApiWrapper.MbnSms.SendPdu",
                        "PDU size: " + (uint)size);
            if (m_sms == null) return Int32.MaxValue; // E_FAIL

            try
            {
                m_sms.SmsSendPdu(pdu, size, out requestID);
            }
            catch (COMException e)
            {
                return e.ErrorCode;
            }
            return (int)MbnErrors.NO_ERROR;
        }

        /// <summary>
        /// Reads in PDU format and waits up to 30 seconds for OnSmsReadComplete; readMesages is
        /// left unchanged on a COM error or a timeout.
        /// </summary>
        public Int32 Read(MBN_SMS_FILTER filter, ref List<MbnSmsPdu> readMesages)
        {
            lock (ReadLock)
            {
                MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.MbnApiWrapper.MbnSms.Read",
                            "Filter flag: " + filter.flag + ", Msg index: " + filter.messageIndex);
                if (m_sms == null) return Int32.MaxValue; // E_FAIL

                try
                {
                    m_waitForRead.Reset();
                    m_sms.SmsRead(ref filter, MBN_SMS_FORMAT.MBN_SMS_FORMAT_PDU, out m_readRequestID);
                }
                catch (COMException e)
                {
                    return e.ErrorCode;
                }
                catch (Exception e)
                {
                    MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.MbnApiWrapper.MbnSms.Read", "Read failed (" + e.Message + ")");
                    // Any other exception hands back the list stored by the last completed read,
                    // which is null if no read has completed.
                    readMesages = m_readMsgs;
                    return (Int32)MbnErrors.FAILURE;
                }

                bool wait = m_waitForRead.WaitOne(30000);
                if (!wait)
                {
                    MbmDbg.Logg(Severity.Warning, Block.API, "Win7Client.MbnApiWrapper.MbnSms.Read", "Timeout waiting for response");
                    return (Int32)MbnErrors.TIMEOUT_INTERFACE;
                }
                readMesages = m_readMsgs;
                return m_readError;
            }
        }

        #region IDisposable Members
        
        /// <summary>
        /// After unregistering with the cookie from Advise, no further callbacks reach this
        /// instance.
        /// </summary>
        public void Dispose()
        {
            m_connectionPoint.Unadvise(m_sinkNbr);
        }
        #endregion

        #region IMbnSmsEvents Members

        public void OnSetSmsConfigurationComplete(IMbnSms sms, uint requestID, int status)
        {
            UpdateInterface(sms);
            // Completions with another request ID only refresh the interface and are otherwise
            // dropped.
            if (requestID == m_setConfigRequestID)
            {
                MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.MbnApiWrapper.MbnSms.OnSetSmsConfigurationComplete",
                            Win7Client.MbnEventStatusLogText(status));
                m_setConfigError = status;
                m_waitForSetConfig.Set();
            }
        }
        public void OnSmsConfigurationChange(IMbnSms sms)
        {
            UpdateInterface(sms);
            MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.MbnApiWrapper.MbnSms.OnSmsConfigurationChange", "");
            OnMbnSmsEvent(MbnEvents.OnSmsConfigurationChange, null);
        }

        public void OnSmsDeleteComplete(IMbnSms sms, uint requestID, int status)
        {
            UpdateInterface(sms);
            if (requestID == m_deleteRequestID)
            {
                MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.MbnApiWrapper.MbnSms.OnSmsDeleteComplete",
                            Win7Client.MbnEventStatusLogText(status));
                m_deleteError = status;
                m_waitForDelete.Set();
            }
        }

        public void OnSmsNewClass0Message(IMbnSms sms, MBN_SMS_FORMAT format, Array readMsgs)
        {
            UpdateInterface(sms);
            // Each array element is wrapped as an MbnSmsPdu, and the list goes to subscribers as
            // param[0].
            List<MbnSmsPdu> msgs = new List<MbnSmsPdu>();
            foreach (object msg in readMsgs)
            {
                msgs.Add(new MbnSmsPdu(msg));
            }
            MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.MbnApiWrapper.MbnSms.OnSmsNewClass0Message", msgs.Count + " messages read.");
            object[] param = new object[1];
            param[0] = msgs;
            OnMbnSmsEvent(MbnEvents.OnSmsNewClass0Message, param);
        }

        public void OnSmsReadComplete(IMbnSms sms, MBN_SMS_FORMAT format, Array readMsgs, bool moreMsgs, uint requestID, int status)
        {
            UpdateInterface(sms);
            // Messages are converted before the request check, and a null array yields an empty
            // list, so a matching completion never stores a null list.
            List<MbnSmsPdu> msgs = new List<MbnSmsPdu>();
            if (readMsgs != null)
            {
                foreach (object msg in readMsgs)
                {
                    msgs.Add(new MbnSmsPdu(msg));
                }
            }
            if (requestID == m_readRequestID)
            {
                // This single status value only changes the log text; it is still stored as the
                // result below.
                if ((uint)status == 0x800CCCE2)
                {
                    MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.MbnApiWrapper.MbnSms.OnSmsReadComplete", msgs.Count + " messages read. Message already handled.");
                }
                else
                {
                    MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.MbnApiWrapper.MbnSms.OnSmsReadComplete", msgs.Count + " messages read. " + Win7Client.MbnEventStatusLogText(status));
                }
                // The list and status are stored before Set, so the released Read sees both.
                m_readMsgs = msgs;
                m_readError = status;
                m_waitForRead.Set();
            }
        }

        public void OnSmsSendComplete(IMbnSms sms, uint requestID, int status)
        {
            UpdateInterface(sms);
            MbmDbg.Logg(Severity.Info, Block.API, "Win7Client.MbnApiWrapper.MbnSms.OnSmsSendComplete",
                        Win7Client.MbnEventStatusLogText(status));
            // Example: a send with request ID 5 that finished with status 0 gives param = { 5u, 0
            // }, the uint first and the int second.
            object[] param = new object[2];
            param[0] = requestID;
            param[1] = status;
            OnMbnSmsEvent(MbnEvents.OnSmsSendComplete, param);
        }

        public void OnSmsStatusChange(IMbnSms sms)
        {
            UpdateInterface(sms);
            // Status is read twice here, and each read calls GetSmsStatus on the device again.
            MbmDbg.Logg(Severity.Info, Block.API,"Win7Client.MbnApiWrapper.MbnSms.OnSmsStatusChange", 
                                                 "Status.Flag = {0}, Status.MessageIndex={1},", 
                                                 Status.flag, Status.messageIndex);
            // Subscribers run on a new thread, so this callback returns without waiting for them.
            var thread = new Thread(() => OnMbnSmsEvent(MbnEvents.OnSmsStatusChange, null)); 
            thread.Start();
        }
        #endregion
    }

    /// <summary>
    /// Wraps one message from a read or class 0 array; when the cast fails, IsValid is false and
    /// the properties return an empty PDU, MBN_MSG_STATUS_OLD and an index of UInt32.MaxValue.
    /// </summary>
    internal class MbnSmsPdu
    {
        private IMbnSmsReadMsgPdu m_sms;
        public MbnSmsPdu(object iUnknown)
        {
            try
            {
                m_sms = (IMbnSmsReadMsgPdu)iUnknown;
            }
            catch (COMException)
            {
            }
        }

        public bool IsValid
        {
            get
            {
                return m_sms != null;
            }
        }

        public String Pdu
        {
            get
            {
                return m_sms != null ? m_sms.PduData : String.Empty;
            }
        }

        public MBN_MSG_STATUS Status
        {
            get
            {
                return m_sms != null ? m_sms.status : MBN_MSG_STATUS.MBN_MSG_STATUS_OLD;
            }
        }

        public UInt32 Index
        {
            get
            {
                return m_sms != null ? m_sms.index : UInt32.MaxValue;
            }
        }
    }
}
