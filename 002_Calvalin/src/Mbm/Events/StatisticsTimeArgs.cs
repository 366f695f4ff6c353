namespace Calvalin.Mbm.Events
{
    /// <summary>
    /// Statistics about connection time and transferred bytes.
    /// </summary>
    internal class StatisticsTimeArgs : StatisticsArgs
    {
        private ulong milliseconds;
        private ulong rxBytes;
        private ulong txBytes;
        private bool firstUpdate;
        private ulong accumulateRxBytes;
        private ulong accumulateTxBytes;
        private ulong accumulateTime;

        /// <summary>
        /// This overload leaves the current byte counts at zero and sets only the time, the totals
        /// and the flag.
        /// </summary>
        public StatisticsTimeArgs(ulong milliseconds, ulong accumulateTx, ulong accumulateRx, ulong accumulateTime, bool firstUpdate)
        {
            this.milliseconds = milliseconds;
            // The parameters are ordered transmit then receive, the reverse of the
            // receive-then-transmit order used by the fields and the second overload.
            accumulateTxBytes = accumulateTx;
            accumulateRxBytes = accumulateRx;
            this.accumulateTime = accumulateTime;
            this.firstUpdate = firstUpdate;
        }

        /// <summary>
        /// Note the parameter order: rxBytes comes before txBytes, but accumulateTx comes before
        /// accumulateRx.
        /// </summary>
        public StatisticsTimeArgs(ulong milliseconds, ulong rxBytes, ulong txBytes, ulong accumulateTx, ulong accumulateRx, ulong accumulateTime, bool firstUpdate)
        {
            this.milliseconds = milliseconds;
            this.rxBytes = rxBytes;
            this.txBytes = txBytes;
            accumulateTxBytes = accumulateTx;
            accumulateRxBytes = accumulateRx;
            this.accumulateTime = accumulateTime;
            this.firstUpdate = firstUpdate;
        }

        /// <summary>
        /// Elapsed time in milliseconds.
        /// </summary>
        public ulong Milliseconds
        {
            get { return milliseconds; }
            set { milliseconds = value; }
        }

        /// <summary>
        /// Received bytes.
        /// </summary>
        public ulong RxBytes
        {
            get { return rxBytes; }
            set { rxBytes = value; }
        }

        /// <summary>
        /// Transmitted bytes.
        /// </summary>
        public ulong TxBytes
        {
            get { return txBytes; }
            set { txBytes = value; }
        }

        /// <summary>
        /// True if this is the first update.
        /// </summary>
        public bool FirstUpdate
        {
            get { return firstUpdate; }
            set { firstUpdate = value; }
        }

        /// <summary>
        /// Accumulated received bytes.
        /// </summary>
        public ulong AccumulateRxBytes
        {
            get { return accumulateRxBytes; }
            set { accumulateRxBytes = value; }
        }

        /// <summary>
        /// Accumulated transmitted bytes.
        /// </summary>
        public ulong AccumulateTxBytes
        {
            get { return accumulateTxBytes; }
            set { accumulateTxBytes = value; }
        }

        /// <summary>
        /// Accumulated time.
        /// </summary>
        public ulong AccumulateTime
        {
            get { return accumulateTime; }
            set { accumulateTime = value; }
        }

        /// <summary>
        /// Resets the time and the byte counters of the current update.
        /// </summary>
        public virtual void ResetArgs()
        {
            milliseconds = 0;
            rxBytes = 0;
            txBytes = 0;
        }
    }
}
