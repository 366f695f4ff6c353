using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event SignalStrengthChanged.
    /// </summary>
    /// <remarks>
    /// The relevant values are read from the event. The values can
    /// be accessed by the properties.
    /// </remarks>
    public class SignalStrengthEventArgs : EventArgs
    {
        private int m_bars;
        private int m_errorCode;

        /// <summary>
        /// The bar count is stored unchanged, with no range check.
        /// </summary>
        internal SignalStrengthEventArgs(int bars, int error)
        {
            m_bars = bars;
            m_errorCode = error;
        }

        /// <summary>
        /// properties
        /// </summary>
        public int Bars
        {
            get { return m_bars; }
        }

        /// <summary>
        /// properties
        /// </summary>
        public int ErrorCode
        {
            get { return m_errorCode; }
        }
    }
}
