using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// Traffic snapshot for one report. Byte counts, rates and elapsed time are read-only once
    /// built; only the accumulated bridge totals can be changed afterwards.
    /// </summary>
    public class ConnectionStatisticsEventArgs : EventArgs
    {
        ulong myRxBytes;
        ulong myTxBytes;
        ulong myMilliseconds;
        int myErrorCode;
        ulong myRxRate;
        ulong myTxRate;

        //Bridge statistics
        ulong accumulateRxBytes;
        ulong accumulateTxBytes;
        ulong accumulateTime;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tx">Bytes Tx</param>
        /// <param name="rx">Bytes Rx</param>
        /// <param name="txRate">TxRate in bps</param>
        /// <param name="rxRate">RxRate in bps</param>
        /// <param name="milleseconds">Tick</param>
        internal ConnectionStatisticsEventArgs(ulong tx, ulong rx, ulong txRate, ulong rxRate, ulong milleseconds, int errorCode)
        {
            myRxBytes = rx;
            myTxBytes = tx;
            myRxRate = rxRate;
            myTxRate = txRate;
            myMilliseconds = milleseconds;
            myErrorCode = errorCode;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tx">Bytes Tx</param>
        /// <param name="rx">Bytes Rx</param>
        /// <param name="milleseconds">Tick</param>
        internal ConnectionStatisticsEventArgs(ulong tx, ulong rx, ulong milleseconds, int errorCode)
        {
            myRxBytes = rx;
            myTxBytes = tx;
            myMilliseconds = milleseconds;
            myErrorCode = errorCode;
        }

        /// <summary>
        /// Only this overload fills the accumulated bridge totals; the other two leave them at
        /// zero.
        /// </summary>
        internal ConnectionStatisticsEventArgs(ulong tx, ulong rx, ulong txRate, ulong rxRate, ulong milleseconds, ulong accumulateTx, ulong accumulateRx, ulong accumulateTime, int errorCode)
        {
            myRxBytes = rx;
            myTxBytes = tx;
            myRxRate = rxRate;
            myTxRate = txRate;
            myMilliseconds = milleseconds;
            this.accumulateTxBytes = accumulateTx;
            this.accumulateRxBytes = accumulateRx;
            this.accumulateTime = accumulateTime;
            myErrorCode = errorCode;
        }

        /// <summary>
        /// Bytes from modem to Host
        /// </summary>
        public ulong RxBytes
        {
            get { return myRxBytes; }
        }

        /// <summary>
        /// Bytes from host to Mobile Broadband modem
        /// </summary>
        public ulong TxBytes
        {
            get { return myTxBytes; }
        }

        /// <summary>
        /// Download bandwidth calculated as rx bits / time in bits per second
        /// </summary>
        public ulong RxRate
        {
            get { return myRxRate; }
        }

        /// <summary>
        /// Upload bandwidth calculated as tx bits / time in bits per second
        /// </summary>
        public ulong TxRate
        {
            get { return myTxRate; }
        }

        /// <summary>
        /// Milliseconds since connection was established
        /// </summary>
        public ulong Milliseconds
        {
            // Example: with 8000 rx bits over 2000 ms, a rate of 4000 bps matches the rx bits /
            // time rule in the summary.
            get { return myMilliseconds; }
        }

        public int ErrorCode
        {
            get { return myErrorCode; }
        }

        /// <summary>
        /// Settable, unlike the per-report values, so the accumulated totals can be adjusted after
        /// construction.
        /// </summary>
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
    }
}
