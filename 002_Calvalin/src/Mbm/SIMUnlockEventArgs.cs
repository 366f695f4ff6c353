using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event SIMLockUpdatedEvent.
    /// </summary>
    /// <remarks>
    /// The relevant values are read from the event. The values can
    /// be accessed by the properties.
    /// </remarks>
    public class SIMUnlockEventArgs : EventArgs
    {
		private bool mySuccess;
        private int myErrorCode;

        internal SIMUnlockEventArgs(int nErrorCode)
        {
            // Success is derived only from the error code: zero gives true, any other value,
            // negative included, gives false.
            if (nErrorCode==0) 
            { 
                mySuccess = true;
            }
            else
            {
                mySuccess = false;
            }
            myErrorCode = nErrorCode;
        }
        
        /// <summary>
        /// Property Success
        /// </summary>
        public bool Success
        {
            get { return mySuccess; }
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
