using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event DeviceFound.
    /// </summary>
    /// <remarks>
    /// The relevant values are read from the event. The values can
    /// be accessed by the properties.
    /// </remarks>
    public class GPSDeviceFoundEventArgs : EventArgs
    {
        private bool       myIsFound;
        private int        myPortNumber;
        private int        myErrorCode;

        /// <summary>
        /// The constructor takes no arguments, so every field is set here rather than by the
        /// caller.
        /// </summary>
        internal GPSDeviceFoundEventArgs()
        {
            myIsFound = true;
            if(myIsFound)
            {
                myPortNumber=1;
            }
            else
            {
                myPortNumber=-1;
            }

            // A zero error code means the request succeeded, as with the other event argument
            // classes.
            myErrorCode = 0;
        }

        /// <summary>
        /// True if a GPS device was found.
        /// </summary>
        public bool IsFound
        {
            get { return myIsFound; }
        }

        /// <summary>
        /// Specifies the port where the GPS device was found.
        /// Only valid if IsFound is true.
        /// </summary>
        public int Port
        {
            get { return myPortNumber; }
        }

        /// <summary>
        /// ErrorCode is set to 0 if the service request ig successfully completed.
        /// </summary>
        public int ErrorCode
        {
            get { return myErrorCode; }
        }
    }
}
