using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event GPSStateChanged.
    /// </summary>
    /// <remarks>
    /// The relevant values are read from the event. The values can
    /// be accessed by the properties.
    /// </remarks>
    public class GPSStateChangedEventArgs : EventArgs
    {
        private GpsState m_state;
        private int m_errorCode;

        /// <summary>
        /// The state is stored whatever the error code; read ErrorCode before relying on State.
        /// </summary>
        internal GPSStateChangedEventArgs(GpsState state, int error)
        {
            m_state = state;
            m_errorCode = error;
        }

        /// <summary>
        /// Returns the state of the GPS.
        /// </summary>
        public GpsState State
        {
            get { return m_state; }
        }

        /// <summary>
        /// Returns the ErrorCode, value 0 if the state has been 
        /// correctly changed.
        /// </summary>
        public int ErrorCode
        {
            get { return m_errorCode; }
        }
    }
}
