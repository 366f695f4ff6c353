/*
 * Holds one interval of connection statistics: elapsed milliseconds and received and transmitted
 * bytes. Alongside them it keeps running totals of bytes and time, plus a flag that marks the
 * first update. ResetArgs zeroes only the interval values, so the totals and FirstUpdate carry
 * over from one interval to the next. Subclasses extend the reset through the virtual override and
 * call this one.
 */
using Calvalin.SOLDAFEN.Common.Helpers;

namespace Calvalin.SOLDAFEN.Events.Statistics
{
    internal class StatisticsTimeArgs : StatisticsArgs
    {
        #region Attributes

        private ulong milliseconds = 0;
        private ulong rxBytes = 0;
        private ulong txBytes = 0;

        // Indicates if this is the first update on one specific connection.
        // This can be used as a simple mark to indicate that one Connection has started.
        private bool firstUpdate = false;
        #endregion

        #region Properties

        public ulong Milliseconds
        {
            get { return this.milliseconds; }
            set { this.milliseconds = value; }
        }

        public ulong RxBytes
        {
            get { return this.rxBytes; }
            set { this.rxBytes = value; }
        }

        public ulong TxBytes
        {
            get { return this.txBytes; }
            set { this.txBytes = value; }
        }

        public bool FirstUpdate
        {
            get { return this.firstUpdate; }
            set { this.firstUpdate = value; }
        }

        /// <summary>
        /// Running totals, unlike the interval fields above. ResetArgs leaves them alone, so they
        /// persist across resets.
        /// </summary>
        private ulong accumulateRxBytes = 0;
        private ulong accumulateTxBytes = 0;
        private ulong accumulateTime = 0;

        public ulong AccumulateRxBytes
        {
            get { return accumulateRxBytes; }
            set { accumulateRxBytes = value; }
        }

        public ulong AccumulateTxBytes
        {
            get { return accumulateTxBytes; }
            set { accumulateTxBytes = value; }
        }

        public ulong AccumulateTime
        {
            get { return accumulateTime; }
            set { accumulateTime = value; }
        }
        #endregion


        #region Construction

        /// <summary>
        /// Takes the accumulated transmit total before the receive total, the reverse of the
        /// property order. The interval byte counts stay at zero.
        /// </summary>
        public StatisticsTimeArgs(ulong milliseconds, ulong accumulateTx, ulong accumulateRx, ulong accumulateTime, bool firstUpdate)
        {
            this.milliseconds = milliseconds;
            accumulateTxBytes = accumulateTx;
            accumulateRxBytes = accumulateRx;
            this.accumulateTime = accumulateTime;

            this.firstUpdate = firstUpdate;
        }

        /// <summary>
        /// Like the shorter overload but also sets the interval byte counts. rxBytes comes before
        /// txBytes here, while accumulateTx still comes before accumulateRx.
        /// </summary>
        public StatisticsTimeArgs(ulong milliseconds, ulong rxBytes, ulong txBytes, ulong accumulateTx, ulong accumulateRx, ulong accumulateTime, bool firstUpdate)
        {
            this.milliseconds = milliseconds;
            this.firstUpdate = firstUpdate;
            this.rxBytes = rxBytes;
            this.txBytes = txBytes;
            accumulateTxBytes = accumulateTx;
            accumulateRxBytes = accumulateRx;
            this.accumulateTime = accumulateTime;
            this.firstUpdate = firstUpdate;
        }

        #endregion

        #region Method

        /// <summary>
        /// reset the property for non accumulat
        /// </summary>
        public virtual void ResetArgs()
        {
            // For example, after an interval of 1500 ms with 4000 bytes received and 2000 sent, a
            // reset sets all three to 0, while AccumulateRxBytes, AccumulateTxBytes and
            // AccumulateTime keep their values.
            milliseconds = 0;
            rxBytes = 0;
            txBytes = 0;
        }
        #endregion
    }
}
