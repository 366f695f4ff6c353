namespace Calvalin.Mbm.Events
{
    /// <summary>
    /// Statistics about connection time, transferred bytes and rates.
    /// </summary>
    internal class StatisticsByteTimeArgs : StatisticsTimeArgs
    {
        private ulong rxRate;
        private ulong txRate;
        private int errorCode;

        /// <summary>
        /// Every counter starts at zero and FirstUpdate starts false.
        /// </summary>
        public StatisticsByteTimeArgs() : base(0, 0, 0, 0, false)
        {
        }

        /// <summary>
        /// Receive rate.
        /// </summary>
        public ulong RxRate
        {
            get { return rxRate; }
            set { rxRate = value; }
        }

        /// <summary>
        /// Transmit rate.
        /// </summary>
        public ulong TxRate
        {
            get { return txRate; }
            set { txRate = value; }
        }

        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        public int ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }

        /// <summary>
        /// Resets the rates and the counters of the current update.
        /// </summary>
        public override void ResetArgs()
        {
            // The rates are cleared before the base counters; the order does not matter, because
            // the fields are independent.
            rxRate = 0;
            txRate = 0;
            // Calling the base method keeps the accumulated totals, as it does in the base class.
            base.ResetArgs();
        }
    }
}
