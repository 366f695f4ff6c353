/*
 * Reports whether the device is communicating, with an error code. The code arrives unsigned and
 * is stored as a signed int.
 */
using System;

namespace Calvalin.MBM
{
    public class DeviceCommunicatingEventArgs : EventArgs
    {
        bool myIsCommunicating;
        int myErrorCode;

        internal DeviceCommunicatingEventArgs(uint error, bool modState)
        {
            myIsCommunicating = modState;
            // In the default unchecked context, an error above int.MaxValue wraps around, so
            // 2147483648 becomes -2147483648.
            myErrorCode = (int)error;
        }

        public bool IsCommunicating
        {
            get { return myIsCommunicating; }
        }

        public int ErrorCode
        {
            get { return myErrorCode; }
        }
    }
}
