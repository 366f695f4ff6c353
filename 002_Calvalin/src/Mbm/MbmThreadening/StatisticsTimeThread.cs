/*
 * Keeps the connection-time statistics current and raises StatisticsTime. Synchronization requests
 * from ConnectionTimeSynchronizer arrive as callbacks that only store data and set an
 * AutoResetEvent. Those events are registered through AddEvent and handled in HandleEvent, where
 * the data holder is updated. StartCalculating resets the holder and sends an event at once.
 */
using System;
using System.Threading;
using Calvalin.Mbm.Connection;
using Calvalin.Mbm.Events;
using Calvalin.MBM;
using MbmFramework;

namespace Calvalin.Mbm.MbmThreadening {
	// Update connected time at intervall
	internal class StatisticsTimeThread : StatisticsThread {
		private const long CalcStatIntervallMs = 1000;

		internal delegate void OnStatisticsTime(StatisticsTimeArgs args);
		internal event OnStatisticsTime StatisticsTime;

		private ConnectionTimeSynchronizer connectionTimeSync;
		private StatisticsDataHolder timeDataHolder;
		public AutoResetEvent SyncTimeEvent = new AutoResetEvent(false);
		public AutoResetEvent SyncAccTimeEvent = new AutoResetEvent(false);
		private bool firstUpdate = true;
		private DataCount syncData;

		internal StatisticsTimeThread(StatisticsDataHolder statDataHolder, ConnectionTimeSynchronizer timeSync)
			: base(CalcStatIntervallMs, "StatisticsTimeThread", statDataHolder) {
			timeDataHolder = statDataHolder;
			connectionTimeSync = timeSync;

			// Registered with the base so HandleEvent receives their signals.
			AddEvent(SyncTimeEvent);
			AddEvent(SyncAccTimeEvent);
			connectionTimeSync.SynchronizeConnectionTime += connectionTimeSync_SynchronizeConnectionTime;
			connectionTimeSync.SynchronizeAccumulateStatistics += connectionTimeSync_SynchronizeAccumulateStatistics;
		}

		private void connectionTimeSync_SynchronizeAccumulateStatistics() {
			SyncAccTimeEvent.Set();
		}

		private void connectionTimeSync_SynchronizeConnectionTime(DataCount dc) {
			// Only a DataCount with nonzero Milliseconds closes this gate. HandleEvent clears syncData
			// once it is applied, so the next connection synchronizes again.
			if (syncData.Milliseconds == 0) {
				syncData = dc;
				SyncTimeEvent.Set();
			}
		}

		protected override void HandleApiEvent(CalculateStatEventEnum eventType) {
			MbmFramework.Text.String.PrintInformation(
				"StatisticsThreads.HandleApiEvent",
				String.Format("API Event: {0}. Thread: {1}", eventType, Name),
				false, true, false
			);

			// A new session starts from zeroed statistics and gets its first event immediately
			// instead of after an interval.
			if (eventType == CalculateStatEventEnum.StartCalculating) {
				timeDataHolder.ResetStatistics();

				// Calculate the first statistics event
				CalculateStatistics();
			}

			base.HandleApiEvent(eventType);
		}

		protected override void HandleEvent(WaitHandle waitHandle) {
			try {
				if (waitHandle == SyncTimeEvent) {
					// Copied and then cleared, so the callback accepts new data again however this
					// one turns out.
					DataCount data = syncData;
					syncData = new DataCount();
					// Only a successful synchronization triggers an immediate event.
					if (timeDataHolder.SynchronizeConnectionTime(data)) {
						CalculateStatistics();
					}
				} else if (waitHandle == SyncAccTimeEvent) {
					timeDataHolder.ResetAccumulateStatistics();
				} else if (waitHandle == EnterSleepState) {
					timeDataHolder.ResetStatistics();
				}

				base.HandleEvent(waitHandle);
			} catch (Exception e) {
				MbmFramework.Debug.LogException(e, "Thread: {0} . Exception in HandleEvent.", Name);
			}
		}

		protected override void CalculateStatistics() {
			timeDataHolder.CalculateConnectionTime();
			
            if (StatisticsTime != null) {
				// firstUpdate is per thread, not per session: only the very first event carries
				// the current RxBytes and TxBytes.
				if (firstUpdate) {
					StatisticsTime(new StatisticsTimeArgs(timeDataHolder.Milliseconds, timeDataHolder.RxBytes, timeDataHolder.TxBytes, 
						timeDataHolder.AccumulateTxBytes, timeDataHolder.AccumulateRxBytes, timeDataHolder.AccumulateTime, true));
					firstUpdate = false;
				} else {
					StatisticsTime(new StatisticsTimeArgs(timeDataHolder.Milliseconds, timeDataHolder.AccumulateTxBytes, 
						timeDataHolder.AccumulateRxBytes, timeDataHolder.AccumulateTime, false));
				}
			}
		}

		protected override void OnClose() {
			base.OnClose();
			// Handlers are removed so the synchronizer no longer signals a closed thread.
			connectionTimeSync.SynchronizeConnectionTime -= connectionTimeSync_SynchronizeConnectionTime;
			connectionTimeSync.SynchronizeAccumulateStatistics -= connectionTimeSync_SynchronizeAccumulateStatistics;
		}
	}
}
