using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event GPSStatusChanged.
    /// </summary>
    /// <remarks>
    /// The relevant values are read from the event. The values
    /// can be accessed by the properties.
    /// <para>
    /// If the GPS module is turned on or off a GPSStatusEventArgs event
    /// is raised. The event contains an object of this class.
    /// </para>
    /// </remarks>
    public class GPSStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Status is an enumeration value, not a bool, even though the property summary speaks of
        /// True.
        /// </summary>
        private GPSStatus m_Status;
        private int m_ErrorCode;

        /// <summary>
        /// The state is stored even when error is non-zero, so check ErrorCode before acting on
        /// Status.
        /// </summary>
        internal GPSStatusEventArgs(GPSStatus status, int error)
        {
            m_Status = status;
            m_ErrorCode = error;
        }

        /// <summary>
        /// The status of the GPS module. If the status is
        /// True the GPS module is turned on, otherwise it
        /// is off. Read the <see cref="ErrorCode"/> property
        /// on status change.
        /// </summary>
        public GPSStatus Status
        {
            get { return m_Status; }
        }

        /// <summary>
        /// The error code returned, value 0 if everything is OK.
        /// </summary>
        public int ErrorCode
        {
            get { return m_ErrorCode; }
        }
    }
}
