using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event OnSMSMemoryFull.
    /// </summary>
    public class SMSMemoryFullEventArgs : EventArgs
    {
        private Calvalin.MBM.SMSStorageStatus m_storageStatus;
        private int m_errorCode;

        /// <summary>
        /// The error code is stored first, but the order of these assignments does not matter.
        /// </summary>
        internal SMSMemoryFullEventArgs(Calvalin.MBM.SMSStorageStatus p_storageStatus, int p_error)
        {
            m_errorCode = p_error;
            m_storageStatus = p_storageStatus;
        }

        /// <summary>
        /// Storage status of the phone memory.
        /// </summary>
        public Calvalin.MBM.SMSStorageStatus StorageStatus
        {
            get { return m_storageStatus; }
        }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        public int ErrorCode
        {
            get { return m_errorCode; }
        }
    }
}
