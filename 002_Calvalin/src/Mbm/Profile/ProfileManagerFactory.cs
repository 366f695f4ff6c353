namespace Calvalin.Mbm.Profile
{
    /// <summary> 
    /// This class is used to select version of ProfileManager 
    /// </summary> 
    static class ProfileManagerFactory
    {
        /// <summary>
        /// Created lazily on first read; a value assigned beforehand replaces the default
        /// ProfileManager.
        /// </summary>
        private static IProfileManager mProfileManager = null;

        /// <summary>
        /// Gets or sets the profileManager.
        /// </summary>
        public static IProfileManager ProfileManager
        {
            get 
            {
                // This check is not synchronized, so concurrent first reads may each create an
                // instance.
                if (mProfileManager == null)
                {
                    mProfileManager = new Calvalin.Mbm.Profile.ProfileManager();
                }

                return mProfileManager;
            }
            set
            {
                // Assigning null makes the next read build a fresh default ProfileManager.
                mProfileManager = value;
            }
        }
    }
}
