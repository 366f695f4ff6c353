using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event OnSMSRecievedPDU.
    /// </summary>
    public class SMSRecivedPDUEventArgs : EventArgs
    {
        private SMSPdu m_pdu;
        private int m_errorCode;

        /// <summary>
        /// The PDU object is kept by reference; the bytes are not copied here.
        /// </summary>
        internal SMSRecivedPDUEventArgs(SMSPdu p_pdu, int p_error)
        {
            m_pdu = p_pdu;
            m_errorCode = p_error;
        }

        /// <summary>
        /// The PDU as a byte array besides the information
        /// of the message type.
        /// </summary>
        public SMSPdu PDU
        {
            get { return m_pdu; }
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
