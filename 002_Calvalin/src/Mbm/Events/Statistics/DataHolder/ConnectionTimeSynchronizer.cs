namespace Calvalin.MBM.Events.Statistics.DataHolder
{
    /// <summary>
    /// This class will notify the thread that wants to implement a synchronisation mechanism and has differing interfaces for Receive Rate, Send rate, Total Bytes Rate and Packet Rate, 
    /// because the threads calling on this interfaces may have different run times. To solve this the implementer of this interface can halt a thread until the other thread
    /// has reached the same point on the time axel.
    /// </summary>
    internal class ConnectionTimeSynchronizer
    {
        /// <summary>
        /// Delegate for the Synchronize Connection event.
        /// </summary>
        /// <param name="dc">DataCounter object holding the current time of the connection.</param>
        internal delegate void OnSynchronizeConnectionTime(DataCount dc);
        /// <summary>
        /// Delegate for the Synchonize Accumulate Statistics event. 
        /// </summary>
        internal delegate void OnSynchronizeAccumulateStatistics();

        /// <summary>
        /// Setting this event will notify the implementer that a Receive Rate has been made and that the implementer 
        /// might to block his thread until a Send Rate has been set.
        /// </summary>
        internal event OnSynchronizeConnectionTime SynchronizeConnectionTime;
        /// <summary>
        /// Setting this event will notify the implementer that a Send Rate has been made and that the implementer 
        /// might to block his thread until a Receive Rate has been set.
        /// </summary>  
        internal event OnSynchronizeAccumulateStatistics SynchronizeAccumulateStatistics;

        /// <summary>
        /// If set to true implementers will not implemnt the protocol since their implementation has already been synchronized.
        /// </summary>
        bool hasSynchronize;
        /// <summary>
        /// Get and Sets Synchronized to true or false
        /// </summary>
        public bool HasSynchronize
        {
            get { return hasSynchronize; }
            set { hasSynchronize = value; }
        }

        /// <summary>
        /// General constructor
        /// </summary>
        public ConnectionTimeSynchronizer()
        {
            // A new synchronizer starts unsynchronized, so the first SetSyncEvent or
            // SetSyncAccumulateStatistics call is the one that raises its event before the flag
            // turns true.
            hasSynchronize = false;
        }

        #region Event Setter Methods

        /// <summary>
        ///  Start the SynchronizeConnectionTime event and is used by the ConnectionTimeDataCounterRates class.
        ///  Also it set Synchronize to true, meaning that the receiver already will be synchronized.
        /// </summary>
        /// <param name="dc">DataCount is the time of the connection</param>
        public void SetSyncEvent(DataCount dc)
        {
            if (SynchronizeConnectionTime != null)
            {
                // Handlers run on the caller's thread. A handler that blocks until the other rate
                // thread catches up also blocks this caller, and keeps hasSynchronize false until
                // it returns.
                SynchronizeConnectionTime(dc);
            }
            // The flag is set after the event handlers return, whether or not any handler was
            // attached. Once it is true, SetSyncEvent and SetSyncAccumulateStatistics never reset
            // it to false, so only the HasSynchronize setter can clear it.
            hasSynchronize = true;
        }

        /// <summary>
        ///  Start the SynchronizeAccumulateStatistics event and is used by the AccumulateStatistics class.
        ///  Also it set Synchronize to true, meening that the receiver already will be synchronized.
        /// </summary>
        public void SetSyncAccumulateStatistics()
        {
            if (SynchronizeAccumulateStatistics != null)
            {
                // A handler here can block the calling thread in the same way, holding it until
                // the matching point on the other thread is reached.
                SynchronizeAccumulateStatistics();
            }
            hasSynchronize = true;
        }

        #endregion
    }
}
