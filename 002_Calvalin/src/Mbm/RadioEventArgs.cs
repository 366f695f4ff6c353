using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event RadioEvent.
    /// </summary>
    /// <remarks>
    /// The relevant values are read from the event. The values can
    /// be accessed by the properties.
    /// </remarks>
    public class RadioEventArgs : EventArgs
    {
        private bool myIsOn;
        private bool myIsTurningOn;
        private bool myIsTurningOff;
        private RadioMode myRAT;
        private int myErrorCode;

        /// <summary>
        /// Only the on state and the radio mode come from the caller; the two transition flags are
        /// set inside the constructor.
        /// </summary>
        internal RadioEventArgs(int error, bool isOn, RadioMode radioMode)
        {
            myIsOn = isOn;
            myIsTurningOn = false;
            myIsTurningOff = false;
            myRAT = radioMode;
            // Zero here means success, as in the other event argument classes.
            myErrorCode = error;
        }

        /// <summary>
        /// properties
        /// </summary>
        public bool IsOn
        {
            get { return myIsOn; }
        }

        /// <summary>
        /// am i turning on but haven't completed yet
        /// </summary>
        public bool IsTurningOn
        {
            get { return myIsTurningOn; }
        }

        /// <summary>
        /// am i turning off but haven't completed yet
        /// </summary>
        public bool IsTurningOff
        {
            get { return myIsTurningOff; }
        }

        /// <summary>
        /// property
        /// </summary>
        public RadioMode RAT
        {
            get { return myRAT; }
        }

        /// <summary>
        /// property
        /// </summary>
        public int ErrorCode
        {
            get { return myErrorCode; }
        }
    }
}
