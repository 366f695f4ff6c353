using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event FlightModeStateChanged.
    /// </summary>
    public class WirelessDisableStateChangedEventArgs : EventArgs
    {
        private WirelessDisableState  m_wirelessDisableState;
        private int m_errorCode;

        internal WirelessDisableStateChangedEventArgs(WirelessDisableState p_wirelessDisableState, int p_error)
        {
            // The state is stored even when the error code is non-zero.
            m_wirelessDisableState = p_wirelessDisableState;
            m_errorCode = p_error;
        }

        /// <summary>
        /// The state received from API.
        /// </summary>
        public WirelessDisableState WirelessDisableState
        {
            get { return m_wirelessDisableState; }
        }

        /// <summary>
        /// ErrorCode.
        /// </summary>
        public int ErrorCode
        {
            get { return m_errorCode; }
        }
    }
}
