using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event SIMLockStatusEvent.
    /// </summary>
    /// <remarks>
    /// The relevant values are read from the event. The values can
    /// be accessed by the properties.
    /// </remarks>
    public class SIMLockStatusEventArgs : EventArgs
    {
		private LockType myLock;
        private int myErrorCode;

        /// <summary>
        /// The lock type is stored even when the request failed, so check ErrorCode first.
        /// </summary>
        internal SIMLockStatusEventArgs(int error, LockType simLock)
        {
            myLock = simLock;
            myErrorCode = error;
        }

        /// <summary>
        /// properties
        /// </summary>
        public LockType Lock
        {
            get { return myLock; }
        }

        /// <summary>
        /// ErrorCode is set to 0 if request succeeded.
        /// </summary>
        public int ErrorCode
        {
            get { return myErrorCode; }
        }
    }
}
