namespace Calvalin.Mbm.MbmThreadening
{
    using System;
    using System.Collections;
    using System.Threading;
    using Calvalin.Mbm.Connection;
    using Calvalin.Mbm.Debug;
    using Calvalin.Mbm.MbmFramework;
    using Thread = System.Threading.Thread;

    /// <summary>
    /// A base class for threads
    /// </summary>
    internal abstract class ThreadBase
    {
        /// <summary>
        /// Wait handle array list.
        /// </summary>
        private ArrayList waitHandleArrayList = new ArrayList();

        /// <summary>
        /// Thread reference
        /// </summary>
        private Thread thread;

        /// <summary>
        /// A stop Event
        /// </summary>
        protected AutoResetEvent stopThreadEvent = new AutoResetEvent(false);

        /// <summary>
        /// Error string. Contains information about why the thread aborted.
        /// </summary>
        private string errorMessage = "";

        /// <summary>
        /// The handle to all the objects the thread is waiting for
        /// </summary>
        private WaitHandle[] waitHandles;

        /// <summary>
        /// Flag to determind if the thread have stopped.
        /// </summary>
        private bool threadStopped = false;

        /// <summary>
        /// Gets an array containing all wait handles.
        /// </summary>
        public WaitHandle[] WaitHandles
        {
            get
            {
                return this.waitHandles;
            }
        }

        /// <summary>
        /// Gets or sets the error message
        /// </summary>
        public string ErrorMessage
        {
            get { return this.errorMessage; }
            set { this.errorMessage = value; }
        }

        /// <summary>
        /// Gets or sets the priority of the thread.
        /// </summary>
        public ThreadPriority Priority
        {
            get
            {
                return this.thread.Priority;
            }
            set
            {
                this.thread.Priority = value;
            }
        }

        /// <summary>
        /// Gets the thread state of the thread.
        /// </summary>
        public ThreadState ThreadState
        {
            get
            {
                return this.thread.ThreadState;
            }
        }

        /// <summary>
        /// Gets a bool that represents of the thread have stopped.
        /// </summary>
        public bool ThreadStopped
        {
            get { return this.threadStopped; }
        }

        /// <summary>
        /// Gets the name of the thread
        /// </summary>
        public string Name
        {
            get { return this.thread.Name; }
        }

        /// <summary>
        /// Initialises a new instance of the ThreadBase class.
        /// </summary>
        public ThreadBase()
            : this(null)
        {
            // The chained constructor already registers stopThreadEvent, so this second call is
            // skipped as a duplicate and only logs an error.
            this.AddEvent(this.stopThreadEvent);
        }

        /// <summary>
        /// Initialises a new instance of the ThreadBase class.
        /// </summary>
        /// <param name="threadName">The name of the thread.</param>
        public ThreadBase(string threadName)
        {
            this.thread = new Thread(new ThreadStart(this.ThreadStartMethod));

            if (threadName != null)
            {
                this.thread.Name = threadName;
            }

            // The stop event is always first in the handle list, which places it at index 0 for
            // WaitAny.
            this.AddEvent(this.stopThreadEvent);
        }

        /// <summary>
        /// Initialises a new instance of the ThreadBase class.
        /// </summary>
        /// <param name="threadName">The name of the thread</param>
        /// <param name="start">Should the thread be started yes/no.</param>
        public ThreadBase(string threadName, bool start)
            : this(threadName, false, false)
        {
            if (start)
            {
                this.Start();
            }
        }

        /// <summary>
        /// Initialises a new instance of the ThreadBase class.
        /// </summary>
        /// <param name="threadName">The name of the thread</param>
        /// <param name="start">Should the thread be started yes/no.</param>
        /// <param name="isBackgroundThread">Should the thread be a background thread or not.</param>
        public ThreadBase(string threadName, bool start, bool isBackgroundThread)
            : this(threadName)
        {
            // IsBackground must be set before Start, which is why start is handled here rather
            // than by the chained call.
            this.thread.IsBackground = isBackgroundThread;

            if (start)
            {
                this.Start();
            }
        }

        /// <summary>
        /// Called when an exception occurs in the execute loop.
        /// </summary>
        protected virtual void OnExecuteLoopExceptionHandling()
        {
        }

        /// <summary>
        /// Add an event to wait on, can only be done one before the thread have started.
        /// </summary>
        /// <param name="waitHandle">The waithandle to object to wait for.</param>
        protected void AddEvent(WaitHandle waitHandle)
        {
            // A duplicate is logged and skipped. The array is rebuilt on each change so Execute
            // waits on a snapshot; changes made after the thread starts take effect at the next
            // wait.
            if (!waitHandleArrayList.Contains(waitHandle))
            {
                waitHandleArrayList.Add(waitHandle);
                waitHandles = (WaitHandle[])waitHandleArrayList.ToArray(typeof(WaitHandle));
            }
            else
            {
                Debug.Log(Severity.Error, "Thread: {0}. waitHandleArrayList already contains waithandle", Name);
            }
        }

        /// <summary>
        /// Remove an event
        /// </summary>
        /// <param name="waitHandle">The event to remove</param>
        protected void RemoveEvent(WaitHandle waitHandle)
        {
            waitHandleArrayList.Remove(waitHandle);
            waitHandles = (WaitHandle[])waitHandleArrayList.ToArray(typeof(WaitHandle));
        }
        
        /// <summary>
        /// Overrid this method for thread initialization
        /// </summary>
        /// <returns>True if init ok.</returns>
        protected abstract bool Initialize();

        /// <summary>
        /// A method to be callen when a wait hatle is triggered
        /// </summary>
        /// <param name="waitHandle">The wait handle that was triggerd.</param>
        protected abstract void HandleEvent(WaitHandle waitHandle);

        /// <summary>
        /// Releases the resources used by the thread.
        /// </summary>
        protected abstract void OnClose();

        /// <summary>
        /// Method that start the thread.
        /// </summary>
        private void ThreadStartMethod()
        {
            // Every exit path records errorMessage, which ToString reports once the thread is no
            // longer alive.
            try
            {
                this.Execute();
            }
            catch (ThreadAbortException)
            {
                // An abort is expected after Abort and is recorded without logging the exception.
                errorMessage = "Thread aborted.";
                return;
            }
            catch (Exception e)
            {
                errorMessage = "Thread terminated abnormally.";
                MbmFramework.Debug.LogException(e, "Thread: {0}. Thread terminated abnormally", thread.Name);
                return;
            }

            errorMessage = "Thread stopped";
            MbmFramework.Debug.Log(Severity.Information, "Thread: {0}. Message= " + errorMessage, this.Name);
        }

        /// <summary>
        /// Execute the thread.
        /// </summary>
        protected virtual void Execute()
        {
            // The loop stops when the stop event is signalled or when any exception escapes
            // HandleEvent, which also ends the thread.
            while (!this.threadStopped)
            {
                try
                {
                    // WaitAny returns the lowest signalled index, so the stop event at index 0
                    // wins when several handles are set together.
                    int id = WaitHandle.WaitAny(this.waitHandles);

                    if (this.waitHandles[id] == this.stopThreadEvent)
                    {
                        this.threadStopped = true;
                    }
                    else
                    {
                        this.HandleEvent(this.waitHandles[id]);
                    }
                }
                catch (Exception exception)
                {
                    MbmFramework.Debug.LogException(exception, "Thread: {0} . Exception in Thread Main Loop.", thread.Name);
                    break;
                }
            }
        }

        /// <summary>
        /// Start the thread.
        /// </summary>
        public void Start()
        {
            // Thread.Start throws if called twice, so each ThreadBase can be started at most once.
            this.thread.Start();
        }

        /// <summary>
        /// Method that determind if the thread still is running.
        /// </summary>
        /// <returns>True if the thread still is running, false otherwise.</returns>
        public bool IsAlive()
        {
            return this.thread.IsAlive;
        }
        
        /// <summary>
        /// Force the thread to be aborted.
        /// </summary>
        public void Abort()
        {
            // Raises ThreadAbortException in the worker, which ThreadStartMethod catches.
            this.thread.Abort();
        }
        
        /// <summary>
        /// The funtion to be called when the thread is to be stopped from its parent.
        /// </summary>
        public virtual void Stop()
        {
            // Only signals the thread; callers use Join to wait for it to finish.
            this.stopThreadEvent.Set();
        }

        /// <summary>
        /// Method to get information from the thread.
        /// </summary>
        /// <returns>String description: thread name and thread state of if the thread not is running the error message.</returns>
        public override string ToString()
        {
            // Reports the live state while running and the recorded exit reason afterwards.
            if (IsAlive())
            {
                return this.thread.Name + " " + this.thread.ThreadState;
            }
            else
            {
                return this.thread.Name + " " + this.errorMessage;
            }
        }

        /// <summary>
        /// Method to make one thread wait for another using a time limit.
        /// </summary>
        /// <param name="millisecondTimeout">The longest time to wait for the thread to finnish.</param>
        /// <remarks>If the time is exceeded, the thread will stop waiting.</remarks>
        public void Join(int millisecondTimeout)
        {
            this.thread.Join(millisecondTimeout);
        }

        /// <summary>
        /// Method to make one thread wait for another.
        /// </summary>
        public void Join()
        {
            this.thread.Join();
        }
    }
}
