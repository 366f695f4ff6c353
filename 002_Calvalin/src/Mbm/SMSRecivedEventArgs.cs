using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event SMSReceived.
    /// </summary>
    public class SMSRecivedEventArgs : EventArgs
    {
        private SMSContent m_sms;
        private int m_errorCode;

        /// <summary>
        /// The SMS content is kept by reference.
        /// </summary>
        internal SMSRecivedEventArgs(SMSContent p_sms, int p_error)
        {
            m_sms = p_sms;
            m_errorCode = p_error;
        }

        /// <summary>
        /// The SMS information. All information about an SMS.
        /// </summary>
        public SMSContent SMS
        {
            get { return m_sms; }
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
