using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event SMSReceivedInClass0.
    /// </summary>
    public class SMSRecivedClassZeroEventArgs : EventArgs
    {
        private string m_phoneNumber;
        private string m_message;
        private int m_errorCode;

        /// <summary>
        /// The number and message are stored as passed and may be null or empty.
        /// </summary>
        internal SMSRecivedClassZeroEventArgs(string p_phoneNumber, string p_message, int p_error)
        {
            m_phoneNumber = p_phoneNumber;
            m_message = p_message;
            m_errorCode = p_error;
        }

        /// <summary>
        ///  The phone number of the sender of the SMS.
        /// </summary>
        public string PhoneNumber
        {
            get { return m_phoneNumber; }
        }

        /// <summary>
        /// Message in the SMS.
        /// </summary>
        public string Message
        {
            get { return m_message; }
        }

        /// <summary>
        /// ErrorCode, value 0 if success.
        /// </summary>
        public int ErrorCode
        {
            get { return m_errorCode; }
        }
    }
}
