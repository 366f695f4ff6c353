/*
 * Relays sync requests to subscribers and records that one was made. SetSyncEvent passes a
 * DataCount to SynchronizeConnectionTime handlers, and SetSyncAccumulateStatistics raises
 * SynchronizeAccumulateStatistics. Both then set the flag that HasSynchronize exposes for reading
 * or resetting.
 */
namespace Calvalin.Mbm.Connection
{
    class ConnectionTimeSynchronizer
    {
        internal delegate void OnSynchronizeConnectionTime(Calvalin.MBM.DataCount dc);
        internal delegate void OnSynchronizeAccumulateStatistics();

        internal event OnSynchronizeConnectionTime SynchronizeConnectionTime;
        internal event OnSynchronizeAccumulateStatistics SynchronizeAccumulateStatistics;

        bool hasSynchronize = false;

        public bool HasSynchronize
        {
            get { return hasSynchronize; }
            set { hasSynchronize = value; }
        }

        public ConnectionTimeSynchronizer()
        {
            hasSynchronize = false;
        }

        public void SetSyncEvent(Calvalin.MBM.DataCount dc)
        {
            if (SynchronizeConnectionTime != null)
            {
                // Handlers run synchronously on the caller's thread, so if one throws, the flag
                // below is not set.
                SynchronizeConnectionTime(dc);
            }

            // Set even when nobody is subscribed, so the flag means a sync was requested, not that
            // one was handled.
            hasSynchronize = true;
        }

        public void SetSyncAccumulateStatistics()
        {
            if (SynchronizeAccumulateStatistics != null)
            {
                SynchronizeAccumulateStatistics();
            }

            hasSynchronize = true;
        }
    }
}
