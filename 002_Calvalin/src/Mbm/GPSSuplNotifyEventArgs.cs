using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event GPSSuplNotify.
    /// </summary>
    /// <remarks>
    /// The relevant values are read from the event. The values can
    /// be accessed by the properties.
    /// </remarks>
    public class GPSSuplNotifyEventArgs : EventArgs
    {
        private int m_messageID;
        private GPSSuplNIMessageType m_messageType;
        private GPSSuplNITextType m_requestorIdType;
        private GPSSuplNITextType m_clientNameType;
        private string m_requestorIdText;
        private string m_clientNameText;
        private int m_errorCode;

        /// <summary>
        /// All values are stored as passed; the two text strings may be null if the caller passes
        /// null.
        /// </summary>
        internal GPSSuplNotifyEventArgs(int p_messageID, GPSSuplNIMessageType p_messageType, GPSSuplNITextType p_requestorIdType, GPSSuplNITextType p_clientNameType, string p_requestorIdText, string p_clientNameText, int p_errorCode)
        {
            m_messageID = p_messageID;
            m_messageType = p_messageType;
            m_requestorIdType = p_requestorIdType;
            m_clientNameType = p_clientNameType;
            m_requestorIdText = p_requestorIdText;
            m_clientNameText = p_clientNameText;
            m_errorCode = p_errorCode;
        }

        /// <summary>
        /// Gets the MessageID.
        /// </summary>
        public int MessageID { get { return m_messageID; } }
        /// <summary>
        /// Gets the MessageType.
        /// </summary>
        public GPSSuplNIMessageType MessageType { get { return m_messageType; } }
        /// <summary>
        /// Gets the RequestorIdType.
        /// </summary>
        public GPSSuplNITextType RequestorIdType { get { return m_requestorIdType; } }
        /// <summary>
        /// Gets the RequestorIdType.
        /// </summary>
        public string RequestorIdTypeString { get { return GPSSuplNITextTypeToString(m_requestorIdType); } }
        /// <summary>
        /// Gets the ClientNameType.
        /// </summary>
        public GPSSuplNITextType ClientNameType { get { return m_clientNameType; } }
        /// <summary>
        /// Gets the ClientNameType.
        /// </summary>
        public string ClientNameTypeString { get { return GPSSuplNITextTypeToString(m_clientNameType); } }
        /// <summary>
        /// Gets the RequestorIdText.
        /// </summary>
        public string RequestorIdText { get { return m_requestorIdText; } }
        /// <summary>
        /// Gets the ClientNameText.
        /// </summary>
        public string ClientNameText { get { return m_clientNameText; } }
        /// <summary>
        /// Gets the ErrorCode.
        /// </summary>
        public int ErrorCode { get { return m_errorCode; } }

        /// <summary>
        /// This maps each text type to a readable label for display.
        /// </summary>
        private string GPSSuplNITextTypeToString(GPSSuplNITextType textType)
        {
            // Any value not listed, including values added to the enumeration later, falls to the
            // default branch and gives an empty string, not an exception.
            switch (textType)
            {
                case GPSSuplNITextType.LogicalName:
                    return "Logical Name";
                case GPSSuplNITextType.MSISDN:
                    return "Mobile Station International ISDN Number";
                case GPSSuplNITextType.EmailAddress:
                    return "Email address";
                case GPSSuplNITextType.URL:
                    return "Uniform Resource Locator";
                case GPSSuplNITextType.SIPURL:
                    return "Session Initiation Protocol URL";
                case GPSSuplNITextType.IMSPublicID:
                    return "IP Multimedia Subsystem public identity";
                case GPSSuplNITextType.MIN:
                    return "Mobile Identification Number";
                case GPSSuplNITextType.MDN:
                    return "Mobile Directory Number";
                // An empty string, rather than null, lets callers concatenate or display the
                // result without a null check.
                default:
                    return "";
            }
        }
    }
}
