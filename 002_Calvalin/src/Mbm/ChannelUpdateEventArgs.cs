using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned when the current channel is updated.
    /// </summary>
    public class ChannelUpdateEventArgs : EventArgs
    {
        private FrequencyBands mFrequencyBand;
        private uint mCenterFrequency;
        private int mErrorCode;

        /// <summary>
        /// Initializes a new instance of the ChannelUpdateEventArgs class.
        /// </summary>
        /// <param name="band">The frequency band.</param>
        /// <param name="centerFreq">The center frequency.</param>
        /// <param name="err">The error code.</param>
        public ChannelUpdateEventArgs(FrequencyBands band, uint centerFreq, int err)
        {
            mFrequencyBand = band;
            // The frequency is unsigned, so negative values cannot be stored.
            mCenterFrequency = centerFreq;
            mErrorCode = err;
        }

        /// <summary>
        /// The frequency band of the channel.
        /// </summary>
        public FrequencyBands FrequenceBand
        {
            get { return mFrequencyBand; }
        }

        /// <summary>
        /// The center frequency of the channel.
        /// </summary>
        public uint CenterFrequency
        {
            get { return mCenterFrequency; }
        }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        public int ErrorCode
        {
            get { return mErrorCode; }
        }
    }
}
