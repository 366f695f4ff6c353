using System;

namespace Calvalin.MBM {

    /// <summary>
    /// This class is returned in the event PLMNSelectionModeEvent.
    /// </summary>
    public class PLMNSelectionModeEventArgs : EventArgs {
        private int m_errorCode;
        private int m_selectionMode;

        /// <summary>
        /// The mode is a raw int, not an enumeration, so any value passed through is kept
        /// unchanged.
        /// </summary>
        internal PLMNSelectionModeEventArgs( int error, int mode ) {
            m_errorCode     = error;
            m_selectionMode = mode;
        }

        /// <summary>
        /// ErrorCode is set to 0 if request succeeded.
        /// </summary>
        public int ErrorCode {
            get { return m_errorCode; }
        }

        /// <summary>
        /// The manual selection mode. 1=manual, 0=automatic.
        /// </summary>
        public int SelectionMode {
            // Values other than 0 and 1 are not rejected here.
            get { return m_selectionMode; }
        }
    }
}
