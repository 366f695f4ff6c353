using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event FacilityLockUpdated.
    /// </summary>
    /// <remarks>
    /// The relevant values are read from the event. The values can
    /// be accessed by the properties.
    /// </remarks>
    public class FacilityLockEventArgs : EventArgs
    {
        private int m_ErrorCode;
        private int m_pinAttemptsLeft;
        private bool m_simLockState;

        /// <summary>
        /// The arguments arrive in the order error, lock state, attempts, while the fields are
        /// declared in a different order; callers must follow the parameter order.
        /// </summary>
        internal FacilityLockEventArgs(int error, bool simLockState, int pinAttemptsLeft)
        {
            m_ErrorCode = error;
            m_simLockState = simLockState;
            // The count is stored exactly as passed; no range check is made, so a negative or zero
            // value reaches the subscriber unchanged.
            m_pinAttemptsLeft = pinAttemptsLeft;
        }

        /// <summary>
        /// ErrorCode is set to 0 if the service request is successfully completed.
        /// </summary>
        public int ErrorCode
        {
            get { return m_ErrorCode; }
        }

        /// <summary>
        /// If true the SIM is currently locked with a PIN, if false it is unlocked.
        /// </summary>
        public bool SIMLockEnabled
        {
            get { return m_simLockState; }
        }

        /// <summary>
        /// The number of PIN attempts left.
        /// </summary>
        public int PinAttemptsLeft
        {
            get { return m_pinAttemptsLeft; }
        }
    }
}
