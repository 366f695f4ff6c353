/*
 * Reports a device insertion state, with an error code. The modState argument becomes IsInserted,
 * and the unsigned error is stored as an int.
 */
using System;

namespace Calvalin.MBM
{
    public class DeviceInsertedEventArgs : EventArgs
    {
        bool myIsInserted;
        int myErrorCode;

        internal DeviceInsertedEventArgs(uint error, bool modState)
        {
            myIsInserted = modState;
            // With the default unchecked conversion, values above int.MaxValue come out negative.
            myErrorCode = (int)error;
        }

        public bool IsInserted
        {
            get { return myIsInserted; }
        }

        public int ErrorCode
        {
            get { return myErrorCode; }
        }

    }
}
