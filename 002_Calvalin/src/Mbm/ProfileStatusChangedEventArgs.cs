using System;
using System.Collections.Generic;

namespace Calvalin.MBM {
    /// <summary>
    /// This class is returned in the event ProfileStatusChanged.
    /// This class containes profiles and a status of the profiles.
    /// </summary>
    public class ProfileStatusChangedEventArgs : EventArgs {
        private ProfileStatus           m_profileStatus;
        private List<Profile>           m_Profiles;
        private int                     m_errorCode;

        /// <summary>
        /// Initializes a new instance of the ProfileStatusChanged class.
        /// </summary>
        /// <param name="p_profileStatus">Status of the profiles.</param>
        /// <param name="p_Profiles">A list of profiles.</param>
        /// <param name="p_error">The error code.</param>
        internal ProfileStatusChangedEventArgs(ProfileStatus p_profileStatus, List<Profile> p_Profiles, int p_error) {
            // The list is stored by reference and may be null if the caller passes null.
            m_profileStatus = p_profileStatus;
            m_errorCode = p_error;
            m_Profiles = p_Profiles;
        }

        /// <summary>
        /// Returns status of the profiles.
        /// </summary>
        public ProfileStatus ProfileStatus {
            get { return m_profileStatus; }
        }

        /// <summary>
        /// A list of profiles.
        /// </summary>
        public List<Profile> Profiles {
            get { return m_Profiles; }
        }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        public int ErrorCode {
            get { return m_errorCode; }
        }
    }
}
