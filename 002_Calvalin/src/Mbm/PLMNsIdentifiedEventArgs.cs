using System;
using System.Collections;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event PLMNsIdentifiedEvent.
    /// </summary>
    public class PLMNsIdentifiedEventArgs : EventArgs
    {
        private ArrayList myNetworks;
        private int myErrorCode;

        /// <summary>
        /// The list is kept by reference, so changes made to it by a subscriber are visible to
        /// every other holder of that list.
        /// </summary>
        internal PLMNsIdentifiedEventArgs(int error, ArrayList al)
        {
            myNetworks = al;
            myErrorCode = error;
        }

        /// <summary>
        /// Available networks.
        /// </summary>
        public ArrayList Networks
        {
            get { return myNetworks; }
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
