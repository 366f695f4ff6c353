using System;
using Calvalin.Mbm.Diag;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event RegistrationTypeChanged.
    /// </summary>
    /// <remarks>
    /// The relevant values are read from the event. The values can
    /// be accessed by the properties.
    /// </remarks>
    public class RegistrationTypeChangedEventArgs : EventArgs
    {
        private RegistrationType m_registrationType;
        private int m_errorCode;

        /// <summary>
        /// The registration type is stored even when the error code is non-zero.
        /// </summary>
        internal RegistrationTypeChangedEventArgs(RegistrationType p_registrationType, int p_error)
        {
            m_registrationType = p_registrationType;
            m_errorCode = p_error;
        }

        /// <summary>
        /// properties
        /// </summary>
        public RegistrationType RegistrationType
        {
            get { return m_registrationType; }
        }
        
        /// <summary>
        /// properties
        /// </summary>
        public int ErrorCode
        {
            get { return m_errorCode; }
        }
    }
}
