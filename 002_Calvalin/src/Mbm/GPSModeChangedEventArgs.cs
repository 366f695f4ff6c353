using System;
using Calvalin.Mbm.Diag;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event GPSModeChanged.
    /// </summary>
    /// <remarks>
    /// The relevant values are read from the event. The values can
    /// be accessed by the properties.
    /// </remarks>
    public class GPSModeChangedEventArgs : EventArgs
    {
        private GPSMode myMode;
        private int myFixInterval;
        private int myErrorCode;

        /// <summary>
        /// Mode, interval and error code are stored unchanged; no check links the interval to the
        /// mode.
        /// </summary>
        internal GPSModeChangedEventArgs(GPSMode p_gpsMode, int fixinterval, int errorcode)
        {
            myMode = p_gpsMode;
            myFixInterval = fixinterval;
            // Zero here means the mode change succeeded.
            myErrorCode = errorcode;
        }

        /// <summary>
        /// Property for the changed GPS Mode.
        /// </summary>
        public GPSMode Mode
        {
            get { return myMode; }
        }

        /// <summary>
        /// Property for the changed fix interval.
        /// </summary>
        public int FixInterval
        {
            get { return myFixInterval; }
        }

        /// <summary>
        /// Property for the error code.
        /// </summary>
        public int ErrorCode
        {
            get { return myErrorCode; }
        }
    }
}
