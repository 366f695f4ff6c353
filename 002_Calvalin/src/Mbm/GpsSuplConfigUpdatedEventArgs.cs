using System;
using Calvalin.Mbm.Gps;

namespace Calvalin.MBM {
    /// <summary>
    /// This class is returned in the event GpsSuplConfigUpdated.
    /// </summary>
    /// <remarks>
    /// The relevant values are read from the event. The values can
    /// be accessed by the properties.
    /// </remarks>
    public class GpsSuplConfigUpdatedEventArgs : EventArgs {
        private ProfileStatus   m_profileStatus;
        private GpsSuplConfig   m_suplConfig;
        private int             myErrorCode;

        /// <summary>
        /// The configuration is kept as the reference passed in; it is not copied here.
        /// </summary>
        internal GpsSuplConfigUpdatedEventArgs( ProfileStatus profileStatus, GpsSuplConfig suplConfig, int errorCode ) {
            m_profileStatus = profileStatus;
            m_suplConfig    = suplConfig;
            // A non-zero code means the SuplConfig values should not be relied upon.
            myErrorCode     = errorCode;
        }

        /// <summary>
        /// Returns the status of the SUPL profile.
        /// </summary>
        public ProfileStatus ProfileStatus {
            get { return m_profileStatus; }
        }
        /// <summary>
        /// SUPL configuration data.
        /// Please read the error code on update from profile
        /// that will ensure that the supl configuration is correct.
        /// </summary>
        public GpsSuplConfig SuplConfig {
            get { return m_suplConfig; }
        }
        /// <summary>
        /// ErrorCode is set to 0 if everything succeeded.
        /// </summary>
        public int ErrorCode {
            get { return myErrorCode; }
        }
    }
}
