using System;
using Calvalin.Mbm.Diag;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event SIMLockRetriesEvent.
    /// </summary>
    /// <remarks>
    /// The relevant values are read from the event. The values can
    /// be accessed by the properties.
    /// </remarks>
    public class SIMUnlockRetryEventArgs : EventArgs
    {
		private int myPin1Attempts;
        private int myPin2Attempts;
        private int myPUK1Attempts;
        private int myPUK2Attempts;
        private int myErrorCode;

        /// <summary>
        /// Only one PIN count and one PUK count are passed in; they feed the first PIN and PUK
        /// properties.
        /// </summary>
        internal SIMUnlockRetryEventArgs(int error, int pins, int puks )
        {
            myPin1Attempts = pins;
            // The second PIN and PUK counts are set to zero here, not taken from the caller.
            myPin2Attempts = 0;
            myPUK1Attempts = puks;
            myPUK2Attempts = 0;
            myErrorCode = error;
        }

        /// <summary>
        /// properties
        /// </summary>
        public int Pin1Attempts
        {
            get { return myPin1Attempts; }
        }

        /// <summary>
        /// properties
        /// </summary>
        public int Pin2Attempts
        {
            get { return myPin2Attempts; }
        }

        /// <summary>
        /// properties
        /// </summary>
        public int PUK1Attempts
        {
            get { return myPUK1Attempts; }
        }

        /// <summary>
        /// properties
        /// </summary>
        public int PUK2Attempts
        {
            get { return myPUK2Attempts; }
        }

        /// <summary>
        /// properties
        /// </summary>
        public int ErrorCode
        {
            get { return myErrorCode; }
        }
    }
}
