/*
 * Runs a statistics worker thread that works out connection time and reports it through the
 * StatisticsTime event, handing the base thread a 1000 ms interval. Callbacks from
 * ConnectionTimeSynchronizer only store data and set an AutoResetEvent, and the actual work
 * happens later in HandleEvent. A connection-time sync is parked in syncData, applied to the
 * shared StatisticsDataHolder, and followed by a recalculation if the holder accepts it. An
 * accumulate sync resets the accumulated counters, while entering the sleep state or a
 * DATA_FINISHED event resets the statistics. The constructor subscribes to both synchronizer
 * events and OnClose unsubscribes from them.
 */
using System;
using Calvalin.MBM.Debug;
using Calvalin.MBM.Events.Statistics.DataHolder;
using Calvalin.MBM.Common.Helpers;
using System.Threading;



namespace Calvalin.MBM.Events.Statistics
{ 
    class StatisticsTimeThread : StatisticsThread
    {
        /// <summary>
        /// Passed to the base thread as its interval in milliseconds.
        /// </summary>
        private const long CalcStatIntervallMs = 1000;
        
        internal delegate void OnStatisticsTime(StatisticsTimeArgs args);
        internal event OnStatisticsTime StatisticsTime;
        public AutoResetEvent SyncTimeEvent = new AutoResetEvent(false);
        public AutoResetEvent SyncAccTimeEvent = new AutoResetEvent(false);

        private ConnectionTimeSynchronizer connectionTimeSync;
        private StatisticsDataHolder timeDataHolder;
        
        /// <summary>
        /// Pending connection-time sync passed from the synchronizer callback to this thread; a
        /// Milliseconds of 0 marks it as empty.
        /// </summary>
        private DataCount syncData;
        /// <summary>
        /// Makes only the first StatisticsTime event carry the per-session RxBytes and TxBytes
        /// together with the true flag.
        /// </summary>
        private bool firstUpdate = true;

        internal StatisticsTimeThread(StatisticsDataHolder statDataHolder, ConnectionTimeSynchronizer timeSync)
            : base(CalcStatIntervallMs, "StatisticsTimeThread", statDataHolder)
        {
            timeDataHolder = statDataHolder;
            connectionTimeSync = timeSync;
            // Registering both handles with the base thread lets HandleEvent match them, so sync
            // work runs on this thread instead of inside the synchronizer's callback.
            AddEvent(SyncTimeEvent);
            AddEvent(SyncAccTimeEvent);
            connectionTimeSync.SynchronizeConnectionTime += connectionTimeSync_SynchronizeConnectionTime;
            connectionTimeSync.SynchronizeAccumulateStatistics += connectionTimeSync_SynchronizeAccumulateStatistics;
        }

        void connectionTimeSync_SynchronizeAccumulateStatistics()
        {
            SyncAccTimeEvent.Set();
        }

        /// <summary>
        /// Only the first sync value is kept until it is applied: while syncData holds a nonzero
        /// Milliseconds, later sync requests are ignored. HandleEvent clears it once applied.
        /// </summary>
        void connectionTimeSync_SynchronizeConnectionTime(DataCount dc)
        {
            if (syncData.Milliseconds == (ulong)0)
            {
                syncData = dc;
                SyncTimeEvent.Set();
            }
        }

        protected override void HandleApiEvent(CalculateStatEventEnum eventType)
        {
            StringHelper.PrintInformation("StatisticsThreads.HandleApiEvent", string.Format("API Event: {0}. Thread: {1}", eventType, Name));

            // The holder is reset before CalculateStatistics, so the event raised right after
            // DATA_FINISHED reports the values left after the reset.
            if (eventType == CalculateStatEventEnum.DATA_FINISHED)
            {
                timeDataHolder.ResetStatistics();
                CalculateStatistics();
            }
            base.HandleApiEvent(eventType);
        }

        protected override void HandleEvent(WaitHandle waitHandle)
        {
            try
            {
                if (waitHandle == SyncTimeEvent)
                {
                    // The value is copied and cleared before it is applied, so a sync that arrives
                    // meanwhile is stored and signalled again; recalculation happens only when the
                    // holder returns true.
                    DataCount data = syncData;
                    syncData = new DataCount();
                    if (timeDataHolder.SynchronizeConnectionTime(data))
                    {
                        CalculateStatistics();
                    }
                }
                else if (waitHandle == SyncAccTimeEvent)
                {
 
                    timeDataHolder.ResetAccumulateStatistics();
                }
                else if (waitHandle == EnterSleepState)
                {
                    timeDataHolder.ResetStatistics();
                }
                // The base handler runs after the specific branch for every handle, including the
                // ones matched above.
                base.HandleEvent(waitHandle);
            }
            catch (Exception error)
            {
                MbmDbg.LogException(error, Block.API, "StatisticsTimeThread.HandleEvent",
                                    "Thread: {0} . Exception in HandleEvent.", Name);
            }
        }

        protected override void CalculateStatistics()
        {
            timeDataHolder.CalculateConnectionTime();
            if (StatisticsTime != null)
            {
                // The first event uses the seven-argument form that adds RxBytes and TxBytes;
                // every later event sends only time and the accumulated totals, with false.
                if (firstUpdate)
                {
                    StatisticsTime(new StatisticsTimeArgs(timeDataHolder.Milliseconds, timeDataHolder.RxBytes, timeDataHolder.TxBytes, 
                        timeDataHolder.AccumulateTxBytes, timeDataHolder.AccumulateRxBytes, timeDataHolder.AccumulateTime, true));
                    firstUpdate = false;
                }
                else
                {
                    StatisticsTime(new StatisticsTimeArgs(timeDataHolder.Milliseconds, timeDataHolder.AccumulateTxBytes, timeDataHolder.AccumulateRxBytes,
                        timeDataHolder.AccumulateTime, false));
                }
            }
        }

        protected override void OnClose()
        {
            // Detaching here stops the synchronizer from signalling this thread's events after
            // close.
            base.OnClose();
            connectionTimeSync.SynchronizeConnectionTime -= connectionTimeSync_SynchronizeConnectionTime;
            connectionTimeSync.SynchronizeAccumulateStatistics -= connectionTimeSync_SynchronizeAccumulateStatistics;
        }
    }
}
