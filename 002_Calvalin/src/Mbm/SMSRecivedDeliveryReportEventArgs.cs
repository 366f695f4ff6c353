using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event OnSMSRecievedDeliveryReport.
    /// </summary>
    public class SMSRecivedDeliveryReportEventArgs : EventArgs
    {
        private int m_messageReference;
        private SMSDeliveryStatus m_status;
        private DateTime m_timeStamp;
        private int m_errorCode;

        /// <summary>
        /// The time stamp is a DateTime value, so it is copied, and later changes by the caller do
        /// not affect it.
        /// </summary>
        internal SMSRecivedDeliveryReportEventArgs(int p_messageReference, SMSDeliveryStatus p_status, DateTime p_timeStamp, int p_error)
        {
            m_messageReference = p_messageReference;
            m_status = p_status;
            m_timeStamp = p_timeStamp;
            // A non-zero code means the status and time stamp should not be relied upon.
            m_errorCode = p_error;
        }

        /// <summary>
        /// The reference number of the message with the delivery report.
        /// </summary>
        public int MessageReference
        {
            get { return m_messageReference; }
        }

        /// <summary>
        /// The delivery status of the SMS.
        /// </summary>
        public SMSDeliveryStatus Status
        {
            get { return m_status; }
        }

        /// <summary>
        /// The time stamp of the delivery report.
        /// </summary>
        public DateTime TimeStamp
        {
            get { return m_timeStamp; }
        }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        public int ErrorCode
        {
            get { return m_errorCode; }
        }
    }
}
