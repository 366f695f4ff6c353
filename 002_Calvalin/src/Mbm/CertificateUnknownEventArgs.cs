/*
 * Reports a certificate the device did not recognise, with a message ID, an application ID type
 * and an error code. All three values are fixed by an internal constructor and exposed through
 * read-only properties.
 */
using System;

namespace Calvalin.MBM
{
    public class CertificateUnknownEventArgs : EventArgs
    {
        private int m_messageID;
        private CertificateUnknownAppIdType m_appId;
        private int m_errorCode;

        /// <summary>
        /// Each argument is stored unchanged, and nothing is checked.
        /// </summary>
        internal CertificateUnknownEventArgs(int p_messageID, CertificateUnknownAppIdType p_appId, int p_errorCode )
        {
            m_messageID = p_messageID;
            m_appId = p_appId;
            m_errorCode = p_errorCode;
        }

        public int MessageID
        {
            get { return m_messageID;  }
        }

        public CertificateUnknownAppIdType AppId
        {
            get { return m_appId;  }
        }

        public int ErrorCode
        {
            get { return m_errorCode; }
        }

    }
}
