using System;
using System.Collections;
using System.Threading;
using Calvalin.MBM.Debug;

namespace Calvalin.MBM.Common.Threading
{
    internal abstract class ThreadBase
    {

        #region Private members
        /// <summary>
        /// Every registered handle goes into one WaitAny call, which accepts at most 64 handles.
        /// </summary>
        private ArrayList waitHandleArrayList = new ArrayList();
        protected AutoResetEvent stopThreadEvent = new AutoResetEvent(false);
        private Thread thread;
        private string errorMessage = "";
        private WaitHandle[] waitHandles;
        private bool threadStopped = false;

        #endregion

        #region Protected methods
        /// <summary>
        /// Method that is called after the thread is created. Memory setup, objects init etc should go here.
        /// </summary>
        /// <returns>True if initialization is successful.</returns>
        protected abstract bool Initialize();
        /// <summary>
        /// Used to handle the different events that the thread is listening to.
        /// </summary>
        /// <param name="waitHandle">The event that occurred.</param>
        protected abstract void HandleEvent(WaitHandle waitHandle);
        
        /// <summary>
        /// Called when the thread has been stopped. Used for clean shutdown.
        /// </summary>
        protected abstract void OnClose();


        #endregion

        #region Public methods and properties

        /// <summary>
        /// The waithandles vector.
        /// </summary>
        public WaitHandle[] WaitHandles
        {
            get { return waitHandles; }
        }

        /// <summary>
        /// If an error has occurred the message is here.
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }

        /// <summary>
        /// In which order this thread is run.
        /// </summary>
        public ThreadPriority Priority
        {
            get { return thread.Priority; }
            set { thread.Priority = value; }
        }

        /// <summary>
        /// The threads state, e.g. stopped or running.
        /// </summary>
        public ThreadState ThreadState
        {
            get { return thread.ThreadState; }
        }

        /// <summary>
        /// Is the thread stopped.
        /// </summary>
        public bool ThreadStopped
        {
            get { return threadStopped; }
        }

        /// <summary>
        /// The name of the thread, if set.
        /// </summary>
        public string Name
        {
            get { return thread.Name; }
        }


        public ThreadBase()
            : this(null)
        {
            // The chained constructor already added stopThreadEvent, so this second add only logs
            // the duplicate warning.
            this.AddEvent(this.stopThreadEvent); //a hack to force derived classes to add their own events
        }

        public ThreadBase(string threadName)
        {
            thread = new Thread(new ThreadStart(ThreadStartMethod));

            if (threadName != null)
                thread.Name = threadName;

            this.AddEvent(this.stopThreadEvent); //a hack to force derived classes to add their own events
        }

        public ThreadBase(string threadName, bool start)
            : this(threadName, false, false)
        {
            // The chained constructor is passed false, so the thread is started only here, once.
            if (start)
                this.Start();
        }

        /// <summary>
        /// Other constructors lead here, so the thread object exists before Start can run.
        /// </summary>
        public ThreadBase(string threadName, bool start, bool isBackgroundThread)
            : this(threadName)
        {
            thread.IsBackground = isBackgroundThread;
            if (start)
                this.Start();
        }

        protected virtual void OnExecuteLoopExceptionHandling()
        {
        }

        protected void AddEvent(WaitHandle waitHandle)
        {
            if (!waitHandleArrayList.Contains(waitHandle))
            {
                waitHandleArrayList.Add(waitHandle);
                // The array is rebuilt on every change so Execute's WaitAny sees the current set.
                waitHandles = (WaitHandle[])waitHandleArrayList.ToArray(typeof(WaitHandle));
            }
            else
            {
                // Name reads thread.Name, which is null when no name was given.
                MbmDbg.Logg(Severity.Warning, Block.API, "ThreadBase.AddEvent", "Thread: {0}. waitHandleArrayList already contains waithandle", Name);
            }
        }

        protected void RemoveEvent(WaitHandle waitHandle)
        {
            waitHandleArrayList.Remove(waitHandle);
            waitHandles = (WaitHandle[])waitHandleArrayList.ToArray(typeof(WaitHandle));
        }

        private void ThreadStartMethod()
        {
            try
            {
                this.Execute();
            }
            catch (ThreadAbortException)
            {
                errorMessage = "Thread aborted.";
                return;
            }
            catch (Exception e)
            {
                errorMessage = "Thread terminated abnormally.";
                MbmDbg.LogException(e, Block.API, "ThreadBase.ThreadStartMethod", "Thread: {0}. Thread terminated abnormally", thread.Name);
                return;
            }
            // Reached only when Execute returns normally, e.g. after Stop signals the stop event.
            errorMessage = "Thread stopped";
            MbmDbg.Logg(Severity.Info, Block.API, "ThreadBase.ThreadStartMethod", "Thread: {0}. Message= " + errorMessage, this.Name);
        }

        protected virtual void Execute()
        {
            while (!threadStopped)
            {
                try
                {
                    // WaitAny returns the lowest index when several handles are signaled, so
                    // stopThreadEvent at index 0 wins over pending work.
                    int signaledEvent = WaitHandle.WaitAny(waitHandles);
                    if (waitHandles[signaledEvent] == stopThreadEvent)
                    {
                        threadStopped = true;
                    }
                    else
                    {
                        try
                        {
                            this.HandleEvent(waitHandles[signaledEvent]);
                        }
                        catch (Exception handlerEx)
                        {
                            MbmDbg.LogException(handlerEx, Block.API, "ThreadBase.Execute", "Thread: {0} . Exception in Thread Main Loop.", thread.Name);
                            this.OnExecuteLoopExceptionHandling();
                        }
                    }
                }
                catch (Exception ex)
                {
                    MbmDbg.LogException(ex, Block.API, "ThreadBase.Execute", "Thread: {0} . Exception in Thread Main Loop.", thread.Name);
                    // An exception from the wait itself ends the loop for good
                    // without setting threadStopped.
                    break;
                }
            }
        }

        public void Start()
        {
            thread.Start();
        }
        public bool IsAlive()
        {
            return thread.IsAlive;
        }
        public void Abort()
        {
            thread.Abort();
        }
        public virtual void Stop()
        {
            // AutoResetEvent stays signaled until the worker's WaitAny takes it, so Stop before
            // the thread waits is not lost.
            stopThreadEvent.Set();
        }
        public override string ToString()
        {
            if (this.IsAlive())
                return thread.Name + " " + thread.ThreadState.ToString();
            else
                return thread.Name + " " + errorMessage;
        }
        public void Join(int millisecondTimeout)
        {
            thread.Join(millisecondTimeout);
        }
        public void Join()
        {
            thread.Join();
        }
        #endregion
    }
}
