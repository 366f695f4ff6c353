namespace Calvalin.Mbm.MbmThreadening
{
    using System;
    using System.Threading;
    using System.Timers;
    using Calvalin.Mbm.Connection;
    using Calvalin.Mbm.Debug;
    using Calvalin.Mbm.MbnComApi;
    using Calvalin.Mbm.MbmFramework;    
    using Microsoft.Win32;

    /// <summary>
    /// A class for handling thread that collects statistics about the mobile broad band module.
    /// </summary>
    internal abstract class StatisticsThread : ThreadBase
    {
        /// <summary>
        /// NoEvent marks that no API request is pending in apiStatEvent.
        /// </summary>
        internal enum CalculateStatEventEnum
        {
            StartCalculating,
            StopCalculating,
            StartShowGuiApplication,
            NoEvent
        }

        /// <summary>
        /// Definces timer that when expired triggers so statistics is calculated.
        /// </summary>
        private System.Timers.Timer calcStatisticsTimer;

        /// <summary>
        /// True from an API start until a stop or suspend; a timer signal left over from before
        /// a stop polls nothing.
        /// </summary>
        private bool pollingActive;

        /// <summary>
        /// A reference to a data structure that holds all statistics data.
        /// </summary>
        private StatisticsDataHolder statDataHolder;

        /// <summary>
        /// An event that is triggered when statistics should be calculated.
        /// </summary>
        protected AutoResetEvent calculateStatisticsEvent = new AutoResetEvent(false);

        /// <summary>
        /// Calculate statistics according to the current statistic data.
        /// </summary>
        protected abstract void CalculateStatistics();

        /// <summary>
        /// An event this is triggered from the API when statistics thread should start/stop doing its job.
        /// </summary>
        protected AutoResetEvent ApiEvent = new AutoResetEvent(false);

        /// <summary>
        /// Signalled on system suspend so the worker thread, not the power event thread, stops the
        /// timer.
        /// </summary>
        protected AutoResetEvent EnterSleepState = new AutoResetEvent(false);

        /// <summary>
        /// Registered so a resume wakes the loop, although HandleEvent takes no action for it and
        /// the timer stays stopped until the next API event.
        /// </summary>
        protected AutoResetEvent EnterResumeState = new AutoResetEvent(false);

        /// <summary>
        /// Contains information about api statistic event.
        /// </summary>
        private ApiStatisticsEvent apiStatEvent = new ApiStatisticsEvent();

        /// <summary>
        /// Class holding statistics api parameters.
        /// </summary>
        private class ApiStatisticsEvent
        {
            CalculateStatEventEnum apiEventType;

            public CalculateStatEventEnum ApiEventType { get { return apiEventType; } set { apiEventType = value; } }

            /// <summary>
            /// Starts with no pending request, so an early timer tick calculates normally.
            /// </summary>
            public ApiStatisticsEvent()
            {
                apiEventType = CalculateStatEventEnum.NoEvent;
            }
        }

        /// <summary>
        /// Initialises a new instance of the StatisticsThread class.
        /// </summary>
        /// <param name="calcStatIntervallMs">Time interval between statistics readings.</param>
        /// <param name="name">Thread name.</param>
        /// <param name="dataHolder">A reference to a data structure that holds all statistics data.</param>
        internal StatisticsThread(long calcStatIntervallMs, string name, StatisticsDataHolder dataHolder)
            : base(name)
        {
            this.statDataHolder = dataHolder;

            calcStatisticsTimer = new System.Timers.Timer(calcStatIntervallMs);
            // One-shot timer: it is restarted only after each calculation, so ticks never overlap
            // and a slow calculation delays the next one.
            calcStatisticsTimer.AutoReset = false;
            calcStatisticsTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.CalcStatisticsTimerElapsed);


            this.statDataHolder.StartCalculatingStatistics += new StatisticsDataHolder.OnStartCalculatingStatistics(this.OnStartCalculatingStatistics);
            this.statDataHolder.StopCalculatingStatistics += new StatisticsDataHolder.OnStopCalculatingStatistics(this.OnStopCalculatingStatistics);
            this.statDataHolder.StartShowGui += new StatisticsDataHolder.OnStartShowGui(OnStartShowGui);
            // Subscribing to SystemEvents requires the matching removal in OnClose, which Stop
            // performs.
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(OnPowerModeChanged);
            // Initialize registers the extra handles and then starts the thread, so the thread is
            // running as soon as the constructor returns.
            this.Initialize();
        }

        protected override bool Initialize()
        {
            this.AddEvent(this.calculateStatisticsEvent);
            this.AddEvent(this.ApiEvent);
            this.AddEvent(this.EnterSleepState);
            this.AddEvent(this.EnterResumeState);
            Start();

            return true;
        }

        /// <summary>
        /// Set indication that statistics shouldn't be calculated.
        /// </summary>
        private void OnStopCalculatingStatistics()
        {
            // Only the latest request is kept; a second request arriving before the thread handles
            // ApiEvent overwrites the first.
            lock (apiStatEvent)
            {
                this.apiStatEvent.ApiEventType = CalculateStatEventEnum.StopCalculating;

                MbmFramework.Text.String.PrintInformation("StatisticsThreads.OnStopCalculatingStatistics", "API StopCalculating", false, true, false);
            }

            // Signalled outside the lock so the worker, which takes the same lock, is not woken
            // while this thread still holds it.
            this.ApiEvent.Set();
        }

        /// <summary>
        /// Set indication that statistics should be calculated.
        /// </summary>
        private void OnStartCalculatingStatistics()
        {
            lock (apiStatEvent)
            {
                this.apiStatEvent.ApiEventType = CalculateStatEventEnum.StartCalculating;

                MbmFramework.Text.String.PrintInformation("OnStartCalculatingStatistics", "API StartCalculating", false, true, false);
            }

            this.ApiEvent.Set();
        }

        private void OnStartShowGui()
        {
            lock (apiStatEvent)
            {
                this.apiStatEvent.ApiEventType = CalculateStatEventEnum.StartShowGuiApplication;

                MbmFramework.Text.String.PrintInformation("OnStopShowWm", "API StopShowWmGui", false, true, false);
            }

            this.ApiEvent.Set();
        }

        /// <summary>
        /// Handle events from the API that this thread implements.
        /// </summary>
        /// <param name="eventType">The API event type.</param>
        protected virtual void HandleApiEvent(CalculateStatEventEnum eventType)
        {
            MbmFramework.Text.String.PrintInformation("StatisticsThreads.HandleApiEvent", 
                String.Format("API Event: {0}. Thread: {1}", eventType, this.Name), false, true, false);

            MbmFramework.Debug.Log(Severity.Information, "API event: {0}, Thread: {1}", eventType, this.Name);
            switch (eventType)
            {
                case CalculateStatEventEnum.StartCalculating:
                    {
                        this.pollingActive = true;
                        this.calcStatisticsTimer.Start();
                        break;
                    }
                case CalculateStatEventEnum.StopCalculating:
                    {
                        this.pollingActive = false;
                        this.calcStatisticsTimer.Stop();
                        break;
                    }
                case CalculateStatEventEnum.StartShowGuiApplication:
                    {
                        // Calculates immediately so the display gets data before the first
                        // interval elapses.
                        this.pollingActive = true;
                        this.CalculateStatistics();
                        this.calcStatisticsTimer.Start();
                        break;
                    }
            }
        }

        /// <summary>
        /// Thread handle event mehtod.
        /// </summary>
        /// <param name="waitHandle">A wait handle that the thread is waiting for.</param>
        protected override void HandleEvent(WaitHandle waitHandle)
        {
            try
            {
                if (waitHandle == this.ApiEvent)
                {
                    lock (this.apiStatEvent)
                    {
                        MbmFramework.Text.String.PrintInformation("StatisticsThreads.HandleEvent",
                            String.Format("API Event: {0}. Thread: {1}", this.apiStatEvent.ApiEventType, this.Name), false, true, false);

                        // ApiEvent can be signalled again after its request was consumed, so
                        // NoEvent here means there is nothing to do.
                        if (this.apiStatEvent.ApiEventType != CalculateStatEventEnum.NoEvent)
                        {
                            CalculateStatEventEnum eventType = this.apiStatEvent.ApiEventType;

                            this.HandleApiEvent(eventType);

                            // Cleared under the lock after handling, so a request arriving during
                            // handling waits until the lock is released.
                            this.apiStatEvent.ApiEventType = CalculateStatEventEnum.NoEvent;
                        }
                    }
                }
                else if (waitHandle == this.calculateStatisticsEvent)
                {
                    if (!this.pollingActive)
                    {
                        return;
                    }

                    // A pending API request takes priority over the tick: the timer is not
                    // restarted here and ApiEvent is re-signalled to process the request.
                    if (this.apiStatEvent.ApiEventType == CalculateStatEventEnum.NoEvent)
                    {
                        this.CalculateStatistics();
                        this.calcStatisticsTimer.Start();
                    }
                    else
                    {
                        this.ApiEvent.Set();
                    }
                }

                else if (waitHandle == this.EnterSleepState)
                {
                    this.pollingActive = false;
                    this.calcStatisticsTimer.Stop();
                    MbmFramework.Debug.Log(Severity.Information, "{0} received sleep event.", Name);
                }
            }
            catch (Exception exception)
            {
                MbmFramework.Debug.LogException(exception, "Thread: {0}. Exception when handling events.", Name);
            }
        }

        /// <summary>
        /// Signals that statistics should be calculated when the timer expires.
        /// </summary>
        /// <param name="sender">Sender of event.</param>
        /// <param name="e">Event arguments.</param>
        private void CalcStatisticsTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread; signalling hands the work to this thread so
            // calculations stay serialized.
            this.calculateStatisticsEvent.Set();
        }

        public override void Stop()
        {
            // Unsubscribes and stops the timer before signalling the stop event, so no new ticks
            // or API requests arrive while the thread shuts down.
            OnClose();
            base.Stop();
        }

        protected override void OnClose()
        {
            calcStatisticsTimer.Stop();
            // A new delegate for the same method and target compares equal, so this removes the
            // handler added in the constructor.
            calcStatisticsTimer.Elapsed -= new System.Timers.ElapsedEventHandler(this.CalcStatisticsTimerElapsed);

            this.statDataHolder.StartCalculatingStatistics -= new StatisticsDataHolder.OnStartCalculatingStatistics(this.OnStartCalculatingStatistics);
            this.statDataHolder.StopCalculatingStatistics -= new StatisticsDataHolder.OnStopCalculatingStatistics(this.OnStopCalculatingStatistics);
            this.statDataHolder.StartShowGui -= new StatisticsDataHolder.OnStartShowGui(OnStartShowGui);
            SystemEvents.PowerModeChanged -= new PowerModeChangedEventHandler(OnPowerModeChanged);
        }

        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            MbmFramework.Debug.Log(Severity.Information, "{0}. PowerModeChange: {1}.", Name, e.Mode);

            if (e.Mode == PowerModes.Suspend)
            {
                EnterSleepState.Set();
            }
            else if (e.Mode == PowerModes.Resume)
            {
                EnterResumeState.Set();
            }
            
        }
    }
}
