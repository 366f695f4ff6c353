using System;
using Calvalin.Mbm.MbmSystem;

namespace Calvalin.MBM
{
    /// <summary>
    /// EventArgs to be used with firmware upgrade.
    /// </summary>
    public class UpgradeNotificationEventArgs : EventArgs
    {
        #region Fields
        /// <summary>
        /// Upgrade Event Information
        /// </summary>
        private UpgradeEventInfo mEventInfo;
        /// <summary>
        /// Error Code
        /// </summary>
        private int mErrorCode;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="errorCode"></param>
        public UpgradeNotificationEventArgs(UpgradeEventInfo info, int errorCode)
        {
            // The info object is stored as given, without validation, so Info may be null.
            mEventInfo = info;
            mErrorCode = errorCode;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns UpgradeEventInfo
        /// </summary>
        public UpgradeEventInfo Info
        {
            get
            {
                // The value comes back exactly as passed to the constructor.
                return mEventInfo;
            }
        }
        /// <summary>
        /// Returns error Code
        /// </summary>
        public int ErrorCode
        {
            get
            {
                // The value is passed through unchanged. Its meaning as a code comes from the
                // sender that built these arguments.
                return mErrorCode;
            }
        }
        #endregion
    }

    /// <summary>
    /// EventArgs to be use with NDFU upgrade
    /// </summary>
    public class UpgradeNDFUEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Upgrade NDFU Result Information
        /// </summary>
        private NDFUInfo mNDFUinfo;

        /// <summary>
        /// Error Code
        /// </summary>
        private int mErrorCode;

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for UpgradeNDFUEventArgs
        /// </summary>
        /// <param name="infoNDFU"></param>
        /// <param name="errorCode"></param>
        public UpgradeNDFUEventArgs(NDFUInfo infoNDFU, int errorCode)
        {
            // Both values are stored as given and never changed after construction, so the
            // instance is read-only for handlers.
            this.mNDFUinfo = infoNDFU;
            this.mErrorCode = errorCode;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Upgrade NDFU Result Property
        /// </summary>
        public NDFUInfo UpgradeNDFU
        {
            get
            {
                // May be null if the sender passed null.
                return mNDFUinfo;
            }
        }

        /// <summary>
        /// Error Code Property
        /// </summary>
        public int ErrorCode
        {
            get
            {
                return mErrorCode;
            }
        }
        #endregion
    }

    /// <summary>
    /// EventArgs to be use with Upgrade result.
    /// </summary>
    public class UpgradeResultEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Upgrade Result Information
        /// </summary>
        private UpgradeResultInfo mUpgradeResultinfo;

        /// <summary>
        /// Error Code
        /// </summary>
        private int mErrorCode;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for UpgradeResultEventArgs
        /// </summary>
        /// <param name="infoUpgradeResult"></param>
        /// <param name="errorCode"></param>
        public UpgradeResultEventArgs(UpgradeResultInfo infoUpgradeResult, int errorCode)
        {
            // The result info and error code are fixed at construction, so every subscriber sees
            // the same values.
            this.mUpgradeResultinfo = infoUpgradeResult;
            this.mErrorCode = errorCode;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Upgrade Result Property
        /// </summary>
        public UpgradeResultInfo UpgradeResult
        {
            get
            {
                // The value comes back exactly as passed to the constructor. No copy or check is
                // made.
                return mUpgradeResultinfo;
            }
        }

        /// <summary>
        /// Error Code Property
        /// </summary>
        public int ErrorCode
        {
            get
            {
                return mErrorCode;
            }
        }
        #endregion
    }

    /// <summary>
    /// EventArgs to be use with Upgrade changes.
    /// </summary>
    public class UpgradeStatusChangeEventArgs : EventArgs
    {
        #region Fields
        /// <summary>
        /// File Progress
        /// </summary>
        private int mFileProgress;
        /// <summary>
        /// Update progress
        /// </summary>
        private int mUpdateProgress;
        /// <summary>
        /// Error Code
        /// </summary>
        private int mErrorCode;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for UpgradeStatusChangeEventArgs
        /// </summary>
        /// <param name="fileProgress"></param>
        /// <param name="updateProgress"></param>
        /// <param name="errorCode"></param>
        public UpgradeStatusChangeEventArgs(int fileProgress, int updateProgress, int errorCode)
        {
            // The progress values are stored without range checks. Whatever scale the sender uses
            // reaches subscribers unchanged.
            mFileProgress = fileProgress;
            mUpdateProgress = updateProgress;
            mErrorCode = errorCode;
        }
        #endregion

        #region Properties
        /// <summary>
        /// File Progress Property
        /// </summary>
        public int FileProgress
        {
            get
            {
                // The value is returned as received from the sender.
                return mFileProgress;
            }
        }

        /// <summary>
        /// Progress Update Progress
        /// </summary>
        public int UpdateProgress
        {
            get
            {
                return mUpdateProgress;
            }
        }

        /// <summary>
        /// Return Error Code Property
        /// </summary>
        public int ErrorCode
        {
            get
            {
                return mErrorCode;
            }
        }
        #endregion
    }
}
