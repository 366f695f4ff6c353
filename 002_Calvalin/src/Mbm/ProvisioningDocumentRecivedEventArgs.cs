using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event ProvisioningDocumentReceived.
    /// </summary>
    public class ProvisioningDocumentRecivedEventArgs : EventArgs
    {
        private int m_messageID;
        private bool m_pinRequested;
        private int m_ErrorCode;

        /// <summary>
        /// The message id is stored unchanged; a non-zero error code means the other values should
        /// not be relied upon.
        /// </summary>
        internal ProvisioningDocumentRecivedEventArgs(int messageID, bool pinRequested, int errorCode)
        {
            m_messageID = messageID;
            m_pinRequested = pinRequested;
            m_ErrorCode = errorCode;
        }

        /// <summary>
        /// The message id.
        /// </summary>
        public int MessageID
        {
            get { return m_messageID; }
        }

        /// <summary>
        /// True if pin is requested, false otherwise.
        /// </summary>
        public bool IsPinRequested
        {
            get { return m_pinRequested; }
        }

        /// <summary>
        /// ErrorCode is set to 0 if everything succeeded.
        /// </summary>
        public int ErrorCode
        {
            get { return m_ErrorCode; }
        }
    }
}
