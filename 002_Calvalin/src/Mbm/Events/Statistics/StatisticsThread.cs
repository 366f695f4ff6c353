/*
 * Base for worker threads that compute statistics on a timer and react to API and power events.
 * Callbacks from StatisticsDataHolder, the one-shot timer and SystemEvents run on other threads
 * and only record a request and signal an AutoResetEvent; HandleEvent, on the worker thread, then
 * starts or stops polling and calls the derived CalculateStatistics. The constructor wires these
 * sources and calls Initialize, which registers the four handles and starts the thread; Stop
 * detaches the subscriptions through OnClose.
 */
using System;
using Calvalin.MBM.Common.Helpers;
using Calvalin.MBM.Debug;
using System.Threading;
using Microsoft.Win32;
using Calvalin.MBM.Common.Threading;
using Calvalin.MBM.Events.Statistics.DataHolder;
using System.Timers;

namespace Calvalin.MBM.Events.Statistics
{
    internal abstract class StatisticsThread : ThreadBase
    {
        /// <summary>
        /// Initialize is virtual and called last here, so a derived override runs before the
        /// derived constructor body.
        /// </summary>
        internal StatisticsThread(long calcStatIntervallMs, string name, StatisticsDataHolder dataHolder)
            : base(name)
        {
            statDataHolder = dataHolder;

            // Init timer.
            calcStatisticsTimer = new System.Timers.Timer(calcStatIntervallMs);
            // One-shot: the timer is restarted only after CalculateStatistics returns, so ticks
            // never overlap and a slow calculation delays the next tick instead of queueing it.
            calcStatisticsTimer.AutoReset = false;
            calcStatisticsTimer.Elapsed += new ElapsedEventHandler(CalcStatisticsTimerElapsed);
            
            // These handlers run on the caller's thread; each only records a request and signals
            // ApiEvent.
            statDataHolder.StartCalculatingStatistics += new StatisticsDataHolder.OnStartCalculatingStatistics(OnStartCalculatingStatistics);
            statDataHolder.StopCalculatingStatistics += new StatisticsDataHolder.OnStopCalculatingStatistics(OnStopCalculatingStatistics);		
            statDataHolder.StartShowGui += new StatisticsDataHolder.OnStartShowGui(OnStartShowGui);

            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(OnPowerModeChanged);

            Initialize();
        }

        protected abstract void CalculateStatistics();

        /// <summary>
        /// Set from the timer's thread and consumed on the worker thread.
        /// </summary>
        protected AutoResetEvent calculateStatisticsEvent = new AutoResetEvent(false);
        private StatisticsDataHolder statDataHolder;
        private System.Timers.Timer calcStatisticsTimer;
        /// <summary>
        /// Gates timer ticks; cleared by stop and sleep, set by the two start requests.
        /// </summary>
        private bool pollingActive;

        private ApiStatisticsEvent apiStatEvent = new ApiStatisticsEvent();

        protected AutoResetEvent ApiEvent = new AutoResetEvent(false);
        protected AutoResetEvent EnterSleepState = new AutoResetEvent(false);
        protected AutoResetEvent EnterResumeState = new AutoResetEvent(false);

        /// <summary>
        /// NoEvent means no API request is pending.
        /// </summary>
        internal enum CalculateStatEventEnum { StartCalculating, StopCalculating, StartShowGuiApplication, NoEvent };
        /// <summary>
        /// Holds the single pending API request and also serves as its lock. Only the latest
        /// request survives: two arriving before the worker handles them leave just the second.
        /// </summary>
        private class ApiStatisticsEvent
        {
            private CalculateStatEventEnum apiEventType;

            public CalculateStatEventEnum ApiEventType
            {
                get
                {
                    return apiEventType;
                }
                set
                {
                    apiEventType = value;
                }
            }
            public ApiStatisticsEvent()
            {
                apiEventType = CalculateStatEventEnum.NoEvent;
            }
        }

        protected override bool Initialize()
        {
            // Registers the four handles that HandleEvent tells apart, then starts the worker
            // thread.
            AddEvent(calculateStatisticsEvent);
            AddEvent(ApiEvent);
            AddEvent(EnterSleepState);
            AddEvent(EnterResumeState);
            Start();
            return true;
        }       

        #region Callback functions

        private void OnStopCalculatingStatistics()
        {            
            lock (apiStatEvent)
            {
                apiStatEvent.ApiEventType = CalculateStatEventEnum.StopCalculating;
                StringHelper.PrintInformation("StatisticsThreads.OnStopCalculatingStatistics", "API StopCalculating", false, true, false);
            }
            // Signalled after the lock is released; the worker takes the lock to read and clear
            // the request.
            ApiEvent.Set();
        }
        private void OnStartCalculatingStatistics()
        {
            lock (apiStatEvent)
            {
                apiStatEvent.ApiEventType = CalculateStatEventEnum.StartCalculating;
                StringHelper.PrintInformation("OnStartCalculatingStatistics", "API StartCalculating", false, true, false);
            }
            ApiEvent.Set();
        }
        private void OnStartShowGui()
        {
            lock (apiStatEvent)
            {
                apiStatEvent.ApiEventType = CalculateStatEventEnum.StartShowGuiApplication;
                StringHelper.PrintInformation("OnStopShowWm", "API StopShowWmGui", false, true, false);
            }
            ApiEvent.Set();
        }

        #endregion

        #region Protected functions

        /// <summary>
        /// StartShowGuiApplication calculates at once instead of waiting up to one interval, then
        /// arms the timer.
        /// </summary>
        protected virtual void HandleApiEvent(CalculateStatEventEnum eventType)
        {
            StringHelper.PrintInformation("StatisticsThreads.HandleApiEvent", string.Format("API Event: {0}. Thread: {1}", eventType, Name), false, true, false);
            MbmDbg.Logg(Severity.Info, Block.API, "StatisticsThread.HandleApiEvent", "API event: {0}, Thread: {1}", eventType, Name);
            switch (eventType)
            {
                   case CalculateStatEventEnum.StartCalculating:
                    pollingActive = true;
                    calcStatisticsTimer.Start();
                    break;
                case CalculateStatEventEnum.StopCalculating:
                    pollingActive = false;
                    calcStatisticsTimer.Stop();
                    break;
                case CalculateStatEventEnum.StartShowGuiApplication:
                    pollingActive = true;
                    CalculateStatistics();
                    calcStatisticsTimer.Start();
                    break;
            }
        }

        protected override void HandleEvent(WaitHandle waitHandle)
        {
            try
            {
                if (waitHandle == ApiEvent)
                {
                    // The request is read, handled and cleared under one lock, so a callback
                    // arriving meanwhile waits, and its request stays as the next pending one.
                    lock (apiStatEvent)
                    {
                        StringHelper.PrintInformation("StatisticsThreads.HandleEvent", string.Format("API Event: {0}. Thread: {1}", apiStatEvent.ApiEventType, Name), false, true, false);

                        if (apiStatEvent.ApiEventType != CalculateStatEventEnum.NoEvent)
                        {
                            CalculateStatEventEnum e = apiStatEvent.ApiEventType;
                            HandleApiEvent(e);
                            apiStatEvent.ApiEventType = CalculateStatEventEnum.NoEvent;
                        }
                    }
                }
                else if (waitHandle == calculateStatisticsEvent)
                {
                    // With polling off the timer isn't restarted, so ticks stop until a start
                    // request.
                    if (!pollingActive)
                        return;
                    // A pending request is handled first by re-signalling ApiEvent; the timer
                    // isn't restarted here, so a start request rearms it and a stop leaves it off.
                    if (apiStatEvent.ApiEventType == CalculateStatEventEnum.NoEvent)
                    {
                        CalculateStatistics();
                        calcStatisticsTimer.Start();
                    }
                    else
                    {
                        ApiEvent.Set();
                    }
                }
                else if (waitHandle == EnterSleepState)
                {
                    // Only sleep is handled here; EnterResumeState is left to derived classes, and
                    // polling stays off until a new start request.
                    pollingActive = false;
                    calcStatisticsTimer.Stop();
                    MbmDbg.Logg(Severity.Info, Block.API, "StatisticsThread", "{0} received sleep event.", Name);
                }
            }
            catch (Exception ex) { MbmDbg.LogException(ex, Block.API, "StatisticsThread.HandleEvent", "Thread: {0}. Exception when handling events.", Name); }        
        }

        /// <summary>
        /// Detaches the subscriptions before the base stops the thread.
        /// </summary>
        public override void Stop()
        {
            OnClose();
            base.Stop();
        }

        protected override void OnClose()
        {
            calcStatisticsTimer.Stop();
            // Removing a newly created delegate works because delegates compare equal by target
            // and method, so the handlers added in the constructor are detached.
            calcStatisticsTimer.Elapsed -= new ElapsedEventHandler(CalcStatisticsTimerElapsed);
            statDataHolder.StartCalculatingStatistics -= new StatisticsDataHolder.OnStartCalculatingStatistics(OnStartCalculatingStatistics);
            statDataHolder.StopCalculatingStatistics -= new StatisticsDataHolder.OnStopCalculatingStatistics(OnStopCalculatingStatistics);
            statDataHolder.StartShowGui -= new StatisticsDataHolder.OnStartShowGui(OnStartShowGui);
            SystemEvents.PowerModeChanged -= new PowerModeChangedEventHandler(OnPowerModeChanged);
        }

        #endregion

        #region Private help functions.
        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // Raised on a system thread; only signals the matching handle for the worker.
            MbmDbg.Logg(Severity.Info, Block.API, "OnPowerModeChanged", "{0}. PowerModeChange: {1}.", Name, e.Mode);

            if (e.Mode == PowerModes.Suspend)
                EnterSleepState.Set();
            else if (e.Mode == PowerModes.Resume)
                EnterResumeState.Set();
        }

        // calc Statistics Timer
        private void CalcStatisticsTimerElapsed(object sender, ElapsedEventArgs e)
        {            
            // Only signals, so CalculateStatistics runs on the worker thread rather than the
            // timer's thread.
            calculateStatisticsEvent.Set();
        }
        #endregion
    }
}
