using System;

namespace Calvalin.MBM {
    /// <summary>
    /// This class is returned in the event ManualPLMNSelectionEvent.
    /// </summary>
    public class ManuelPLMNSelectionAllowedChangedEventArgs : EventArgs {
        private bool    m_isAllowed;
        private int     m_errorCode;

        /// <summary>
        /// The flag is stored even when error is non-zero, so a failed request still reports a
        /// value.
        /// </summary>
        internal ManuelPLMNSelectionAllowedChangedEventArgs( bool p_isAllowed, int error ) {
            m_isAllowed     = p_isAllowed;
            m_errorCode     = error;
        }

        /// <summary>
        /// Gets a value indicating whether you are allowed to 
        /// select a network manually.
        /// </summary>
        public bool IsAllowed {
            get { return m_isAllowed; }
        }

        /// <summary>
        /// ErrorCode is set to 0 if request succeeded.
        /// </summary>
        public int ErrorCode {
            get { return m_errorCode; }
        }
    }
}
