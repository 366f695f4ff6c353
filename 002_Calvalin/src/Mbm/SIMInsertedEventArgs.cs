using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// Event args for SIM Added/Removed event. Has the same functionalty as <see cref="SIMLockStatusEventArgs"/> 
    /// </summary>
    public class SIMInsertedEventArgs : EventArgs
    {
        private int        m_errorCode;
        private bool       m_isInserted;

        /// <summary>
        /// Gets errorCode for this event
        /// </summary>
        public int ErrorCode         { get { return m_errorCode; } }

        /// <summary>
        /// Set to true if current SIM is inserted. <br />
        ///         false if no SIM is present
        /// </summary>
        public bool IsInserted       { get { return m_isInserted; } }

        /// <summary>
        /// The error code comes first here, and the inserted flag is stored whatever its value.
        /// </summary>
        internal SIMInsertedEventArgs(int error, bool isInserted)
        {
            m_errorCode     = error;
            m_isInserted    = isInserted;
        }
    }
}
