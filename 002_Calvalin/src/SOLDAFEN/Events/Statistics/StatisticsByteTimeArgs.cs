/*
 * Extends the time-and-byte statistics record with receive and transmit rates and an error code,
 * and extends the reset to clear the rates too.
 */
namespace Calvalin.SOLDAFEN.Events.Statistics
{
    internal class StatisticsByteTimeArgs : StatisticsTimeArgs
    {
        #region Attributes

        private ulong rxRate = 0;
        private ulong txRate = 0;

        private int errorCode = 0;

        #endregion

        #region Properties

        public ulong RxRate
        {
            get { return this.rxRate; }
            set { this.rxRate = value; }
        }

        public ulong TxRate
        {
            get { return this.txRate; }
            set { this.txRate = value; }
        }

        public int ErrorCode
        {
            get { return this.errorCode; }
            set { this.errorCode = value; }
        }
        #endregion

        #region Construction

        /// <summary>
        /// Every inherited value starts at zero and FirstUpdate at false, and the fields here start
        /// at zero as well.
        /// </summary>
        public StatisticsByteTimeArgs()
            : base(0, 0, 0, 0, false)
        {
        }

        #endregion

        #region Method
        /// <summary>
        /// reset the property for non accumulat
        /// </summary>
        public override void ResetArgs()
        {            
            // Only the rates are cleared here. ErrorCode is kept, and the base reset leaves the
            // accumulated totals and FirstUpdate untouched.
            rxRate = 0;
            txRate = 0;

            base.ResetArgs();
        }
        #endregion
    }
}
