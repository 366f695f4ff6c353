using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event SMSSent.
    /// </summary>
    public class SMSSentEventArgs : EventArgs
    {
        private int m_deliveryReference;
        private int m_messageReference;
        private bool m_wasSentSuccessfull;
        private int m_errorCode;

        /// <summary>
        /// The delivery reference comes before the message reference in the parameters, but the
        /// properties are listed the other way round.
        /// </summary>
        internal SMSSentEventArgs(int p_deliveryReference, int p_messageReference, bool p_wasSentSuccessfull, int p_error)
        {
            m_deliveryReference = p_deliveryReference;
            m_messageReference = p_messageReference;
            // The success flag is stored separately from the error code, so the two can disagree.
            m_wasSentSuccessfull = p_wasSentSuccessfull;
            m_errorCode = p_error;
        }

        /// <summary>
        /// The number of the message in the MNI memory buffer. 
        /// This reference number can be used to get the state 
        /// of the delivery.
        /// </summary>
        public int MessageReference
        {
            get { return m_messageReference; }
        }

        /// <summary>
        /// Reference number of the non-finished delivery state report.
        /// </summary>
        public int DeliveryReference
        {
            get { return m_deliveryReference; }
        }

        /// <summary>
        /// True if message was sent.
        /// </summary>
        public bool WasSentSuccessfull
        {
            get { return m_wasSentSuccessfull; }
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
