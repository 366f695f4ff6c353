/*
 * Tracks traffic and connection time for one connection: session byte counts, averaged receive and
 * transmit rates, elapsed connection time, and accumulative totals that outlive a session reset.
 * CalculateByteStatistics takes cumulative octet counters, adds their deltas to both the session
 * and accumulative totals, and then ComputeDataRates averages the most recent deltas over their
 * durations. Those durations come from milliseconds, which only CalculateConnectionTime refreshes,
 * so it should run between byte updates for rates to change. SynchronizeConnectionTime,
 * SetAccumulativeStatistics and the system-clock handler rebase the stored start times, and the
 * three Set methods raise the matching events when a handler is attached.
 */
using System;
using System.Linq;
using Calvalin.MBM;
using Calvalin.MBM.Debug;
using Microsoft.Win32;


namespace Calvalin.Mbm.Connection
{
    internal class StatisticsDataHolder
    {
        internal delegate void OnStartCalculatingStatistics();
        internal event OnStartCalculatingStatistics StartCalculatingStatistics;

        internal delegate void OnStopCalculatingStatistics();
        internal event OnStopCalculatingStatistics StopCalculatingStatistics;

        internal delegate void OnStartShowGui();
        internal event OnStartShowGui StartShowGui;


        /// <summary>
        /// Width of the averaging window: rates are averaged over the five most recent rate
        /// computations.
        /// </summary>
        private const int CSampleArraySize = 5;
        /// <summary>
        /// Slot in the circular sample buffers that holds the most recent delta.
        /// </summary>
        private int newestIndex;
        /// <summary>
        /// Session byte and time totals as of the previous rate computation, used to turn totals
        /// into per-sample deltas.
        /// </summary>
        private ulong lastTxTotal;
        private ulong lastRxTotal;
        private ulong lastDurationTotal;
        private int[] txAveragingSamples;
        private int[] rxAveragingSamples;
        private ulong[] durationAveragingSamples;

        /// <summary>
        /// Raw counter values from the previous CalculateByteStatistics call.
        /// </summary>
        private ulong lastRxOctets = 0;
        private ulong lastTxOctets = 0;
        private bool firstUpdate = true;

        /// <summary>
        /// Session start; milliseconds is the time elapsed since it, so moving it shifts the
        /// reported connection time.
        /// </summary>
        private DateTime timeStamp;
        private DateTime accumulativeTimeStamp;

        private ulong rxBytes;
        private ulong rxRate;
        private ulong txBytes;
        private ulong txRate;
        private ulong milliseconds;

        /// <summary>
        /// Accumulative counters are cleared only by ResetAccumulateStatistics, not by
        /// ResetStatistics.
        /// </summary>
        private ulong accumulateRxBytes;
        private ulong accumulateTxBytes;
        private ulong accumulateTime;

        public ulong RxBytes
        {
            get { return this.rxBytes; }
            set { this.rxBytes = value; }
        }

        public ulong RxRate
        {
            get { return this.rxRate; }
            set { this.rxRate = value; }
        }
        
        public ulong TxBytes
        {
            get { return this.txBytes; }
            set { this.txBytes = value; }
        }
        
        public ulong TxRate
        {
            get { return this.txRate; }
            set { this.txRate = value; }
        }

        public ulong Milliseconds
        {
            get { return this.milliseconds; }
        }

        public ulong AccumulateRxBytes
        {
            get { return this.accumulateRxBytes; }
        }

        public ulong AccumulateTxBytes
        {
            get { return this.accumulateTxBytes; }
        }

        public ulong AccumulateTime
        {
            get { return accumulateTime; }
        }


        public StatisticsDataHolder()
        {
            this.rxAveragingSamples = new int[CSampleArraySize];
            this.txAveragingSamples = new int[CSampleArraySize];
            this.durationAveragingSamples = new ulong[CSampleArraySize];

            timeStamp = DateTime.Now;
            accumulativeTimeStamp = DateTime.Now;

            // The handler corrects timeStamp when the wall clock is changed.
            SystemEvents.TimeChanged += new EventHandler(OnSystemTimeChanged);
        }


        /// <summary>
        /// Clears session values only, and sets firstUpdate so that the next counter reading
        /// becomes a new baseline rather than a delta.
        /// </summary>
        public void ResetStatistics()
        {
            this.timeStamp = DateTime.Now;
            this.milliseconds = 0;
            this.txBytes = 0;
            this.txRate = 0;
            this.rxBytes = 0;
            this.rxRate = 0;
            this.firstUpdate = true;
            ResetSampleArrays();
        }


        public void ResetAccumulateStatistics()
        {
            this.accumulateRxBytes = 0;
            this.accumulateTxBytes = 0;
            this.accumulativeTimeStamp = DateTime.Now;
        }


        private void ResetSampleArrays()
        {
            for (int i = 0; i < CSampleArraySize; i++)
            {
                this.rxAveragingSamples[i] = 0;
                this.txAveragingSamples[i] = 0;
                this.durationAveragingSamples[i] = 0;
            }
        }



        /// <summary>
        /// Example: the first call with rxOctets 1000 only records the baseline, a later 1500 adds
        /// 500 to both rxBytes and accumulateRxBytes, and a following 400 adds nothing and skips
        /// the rate update but still becomes the new baseline.
        /// </summary>
        public void CalculateByteStatistics(uint rxOctets, uint txOctets)
        {
            bool validResult = true;

            // Adopting the first reading as the baseline makes its delta zero, so counters that
            // started before this object do not count as traffic.
            if (firstUpdate)
            {
                lastTxOctets = txOctets;
                lastRxOctets = rxOctets;
                firstUpdate = false;
            }

            if (txOctets > lastTxOctets)
            {
                txBytes = txBytes + (txOctets - lastTxOctets);
                accumulateTxBytes = accumulateTxBytes + (txOctets - lastTxOctets);
            }
            else if (txOctets < lastTxOctets)
            {
                // A smaller counter value is not counted as traffic and blocks the rate update for
                // this call.
                validResult = false;
            }

            if (rxOctets > lastRxOctets)
            {
                rxBytes = rxBytes + (rxOctets - lastRxOctets);
                accumulateRxBytes = accumulateRxBytes + (rxOctets - lastRxOctets);
            }
            else if (rxOctets < lastRxOctets)
            {
                validResult = false;
            }

            // Baselines move even on an invalid reading, so counting resumes from the new counter
            // value.
            lastTxOctets = txOctets;
            lastRxOctets = rxOctets;


            // GetIPStatistics does not give rxBytes and txBytes, only the min and max value
            // Therefor rxRate and txRate has to be calculated from our own calculations (this.rxBytes, this.txBytes)
            if (validResult)
            {
                ComputeDataRates();
            }
        }


        /// <summary>
        /// Stores the newest byte and duration deltas in the circular buffers, then divides the
        /// byte sums by the summed duration. Example: 5000 bytes received across samples totalling
        /// 2500 ms gives 2.5 s and an rxRate of 2000 bytes per second.
        /// </summary>
        private void ComputeDataRates()
        {

            // Get the next index in the Circular buffer
            this.newestIndex = (this.newestIndex + 1) % CSampleArraySize;

            // Check for underflow - if the byteCount has been reset
            if ((this.lastRxTotal > this.rxBytes) || (this.lastTxTotal > this.txBytes))
            {
                // Reset the totals if there was an underflow
                this.lastRxTotal = 0;
                // After ResetStatistics, rxBytes and txBytes restart below the old totals, and
                // zeroing the totals makes the next deltas count from zero.
                this.lastTxTotal = 0;
                this.lastDurationTotal = 0;
            }

            this.rxAveragingSamples[this.newestIndex] = (int)(this.rxBytes - lastRxTotal);
            this.txAveragingSamples[this.newestIndex] = (int)(this.txBytes - lastTxTotal);
            // If milliseconds has not been refreshed since the last computation, this duration is
            // zero.
            this.durationAveragingSamples[this.newestIndex] = (this.milliseconds - this.lastDurationTotal);

            // Keep track of the last totals to calculate the delta next time
            this.lastRxTotal = this.rxBytes;
            this.lastTxTotal = this.txBytes;
            this.lastDurationTotal = this.milliseconds;

            ulong averagedRxBytes = 0, averagedTxBytes = 0;
            float averagedDeltaDurations = 0f;

            // Get the average over the last x seconds
            for (int i = 0; i < CSampleArraySize; i++)
            {
                averagedRxBytes += (ulong) this.rxAveragingSamples[i];
                averagedTxBytes += (ulong) this.txAveragingSamples[i];
				averagedDeltaDurations += this.durationAveragingSamples[i];
            }

            float seconds = averagedDeltaDurations / 1000f;

            // With no elapsed time in the window the previous rates are kept rather than dividing
            // by zero.
            if (seconds > 0)
            {
                float rxByte = ((float)averagedRxBytes / seconds);
                float txByte = ((float)averagedTxBytes / seconds);
                // The casts truncate fractional bytes per second.
                this.rxRate = (ulong) rxByte;
                this.txRate = (ulong) txByte;
            }
        }

        public void CalculateConnectionTime()
        {

            // When the clock has gone back behind the start time, the else branch rebases instead
            // of subtracting into a negative span.
            if (DateTime.Now >= timeStamp)
            {
                this.milliseconds = CompareTimeStamp(DateTime.Now, timeStamp);
            }
            else // Current time is earlier than the time stamp
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "StatisticsTimeThread.CalculateStatistics",
                    string.Format("Timestamp error: Now {0} less than TimeStamp {1}", DateTime.Now, timeStamp));
                // Example: with 10000 ms recorded, timeStamp becomes ten seconds before now, so
                // the connection time stays near 10000 ms instead of jumping.
                timeStamp = DateTime.Now.AddMilliseconds(-(long)this.milliseconds);
                this.milliseconds = CompareTimeStamp(DateTime.Now, timeStamp);
            }

            TimeSpan ts = DateTime.Now - accumulativeTimeStamp;
            // Measured from accumulativeTimeStamp, so it keeps counting across ResetStatistics.
            this.accumulateTime = (ulong) ts.TotalMilliseconds; 
        }


        private ulong CompareTimeStamp(DateTime newTime, DateTime oldTime)
        {
            return (ulong)(newTime - oldTime).TotalMilliseconds;
        }

        public bool SynchronizeConnectionTime(DataCount dc)
        {
            // Example: if 60 s have passed locally but dc reports 120000 ms, the offset is -60 s,
            // which exceeds 30, so local time and byte counts are replaced by the device values.
            // Returns true only when that replacement happens.
            bool isSynchronized = false;
            // The offset is the local elapsed time since timeStamp minus the device's connection
            // time, so the 30-second test passes only when the two have drifted apart.
            TimeSpan ts = DateTime.Now - this.timeStamp.AddMilliseconds(dc.Milliseconds);

            //Synchronize only if difference is larger then 30 seconds
            if (Math.Abs(ts.TotalSeconds) > 30)
            {
                // Backdating the start by the device's time makes the elapsed time equal
                // dc.Milliseconds.
                this.timeStamp = DateTime.Now.AddMilliseconds(-(double)dc.Milliseconds);
                // The raw octet baselines are unchanged, so later counter deltas are added on top
                // of the device values.
                this.txBytes = dc.TxBytes;
                this.rxBytes = dc.RxBytes;
                isSynchronized = true;
                MbmDbg.Logg(Severity.Info, Block.API, "StatisticsDataHolder.SynchronizeConnectionTime", 
                    "SyncData: Connected since: {0}, RxByte: {1}, TxByte: {2}", timeStamp, rxBytes, txBytes);
                this.milliseconds = CompareTimeStamp(DateTime.Now, timeStamp);
            }
           
            return isSynchronized;
        }

        public void SetAccumulativeStatistics(AccumulativeStatistics accStat)
        {
            this.accumulateTxBytes = accStat.TxBytes;
            this.accumulateRxBytes = accStat.RxBytes;
            // Backdating the accumulative start makes AccumulateTime continue from the stored
            // duration instead of from zero.
            this.accumulativeTimeStamp = DateTime.Now.AddMilliseconds(-(double)accStat.Milliseconds);
        }

        public void SetStartCalculatingStatistics()
        {
            // With no handler attached, nothing is raised.
            if (this.StartCalculatingStatistics != null)
            {
                this.StartCalculatingStatistics();
            }
        }

        public void SetStopCalculatingStatistics()
        {
            if (this.StopCalculatingStatistics != null)
            {
                this.StopCalculatingStatistics();
            }
        }

        public void SetStartShowGui()
        {
            if (this.StartShowGui != null)
            {
                this.StartShowGui();
            }
        }


        /// <summary>
        /// Measures the jump as the time elapsed now minus the last computed milliseconds. Example:
        /// if the clock moves forward one hour, the result is about 3600 s, and the start is
        /// rebased so the connection time keeps its last value. The accumulative start is not
        /// adjusted here.
        /// </summary>
        private void OnSystemTimeChanged(object sender, System.EventArgs e)
        {
            MbmDbg.Logg(Severity.Info, Block.API, "StatisticsDataHolder.OnSystemTimeChanged", "System time changed: {0}", DateTime.Now.ToString("HH:mm:ss:fff"));

            TimeSpan ts = (DateTime.Now - this.timeStamp) - TimeSpan.FromMilliseconds((double)this.milliseconds);
            
            //Synchronize only if time left or right is larger then 30 seconds
            if (Math.Abs(ts.TotalSeconds) > 30)
            {
                this.timeStamp = DateTime.Now.AddMilliseconds(-(long)this.milliseconds);

                MbmDbg.Logg(Severity.Info, Block.API, "StatisticsDataHolder.OnSystemTimeChanged", "Updating timeStamp: {0}", this.timeStamp.ToString("HH:mm:ss:fff"));
            }
        }

        /// <summary>
        /// Writes the session values to the debug log under the given thread name.
        /// </summary>
        public void PrintStatistics(string threadName)
        {
            MbmDbg.Logg(Severity.Info, Block.API, "StatisticsDataHolder.PrintStatistics", threadName);
            MbmDbg.Logg(Severity.Detailed, Block.API, "StatisticsDataHolder.PrintStatistics", "TxBytes: {0}", this.TxBytes.ToString());
            MbmDbg.Logg(Severity.Detailed, Block.API, "StatisticsDataHolder.PrintStatistics", "RxBytes: {0}", this.RxBytes.ToString());
            MbmDbg.Logg(Severity.Detailed, Block.API, "StatisticsDataHolder.PrintStatistics", "TxRate: {0}", this.TxRate.ToString());
            MbmDbg.Logg(Severity.Detailed, Block.API, "StatisticsDataHolder.PrintStatistics", "RxRate: {0}", this.RxRate.ToString());
            MbmDbg.Logg(Severity.Info, Block.API, "StatisticsDataHolder.PrintStatistics", "Milliseconds: {0}", this.Milliseconds.ToString());
        }

        /// <summary>
        /// Print connection time, format hh:mm:ss
        /// </summary>
        public void PrintConnectionTime()
        {
            // Division truncates partial seconds.
            ulong seconds = this.milliseconds / 1000;
            TimeSpan ts = TimeSpan.FromSeconds(seconds);
            string time;
            int hours;
            // Folding days into hours lets durations over a day print past 24. Example: 93785 s is
            // 1 day, 2 h, 3 min and 5 s, which prints as 26:03:05.
            hours = (ts.Days * 24) + ts.Hours;
            time = (hours).ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
            
            MbmDbg.Logg(Severity.Info, Block.API, "StatisticsDataHolder.PrintConnectionTime", "Time: {0}, seconds: {1}", time, seconds);
        }



    }
} // Calvalin.MBM.Events.Statistics.DataHolder
