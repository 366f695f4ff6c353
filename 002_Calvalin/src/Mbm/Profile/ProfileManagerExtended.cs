/*
 * Keeps the auto-connection mode in step between the operating system's connection profile with
 * the internal name and a settings XML file. At start the mode is read from that system profile
 * unless the profile is missing or the registry disables auto-connect, in which case the file is
 * used. Every assignment to AutoConnectionMode writes the value back to the file.
 * SetAutoConnectionMode stores a new mode and then calls UpdateMbnProfile, while ProfileUpdate
 * takes modes changed by other applications in that profile back into the file. The auto-connect
 * flags are fixed to false and the sleep hooks do nothing.
 */
namespace Calvalin.Mbm.Profile
{
    using System;
    using System.Linq;
    using Calvalin.Mbm.MbnComApi;
    using Calvalin.Mbm.MbmFramework;
    using Calvalin.MBM;
    using Calvalin.Mbm.Connection;
    using Calvalin.Mbm.MbmThreadening;
    using System.Xml.Linq;
    using Calvalin.Mbm.Debug;
    using Calvalin.Mbm.Updater;

    /// <summary> 
    /// ProfileManager handles profiles. 
    /// </summary> 
    internal class ProfileManagerExtended : ProfileManager
    {
        internal ProfileManagerExtended()
            : base()
        {
        }

        public override void Initialize(MbnApiManager p_interfaceManager, ServiceManager p_serviceManager)
        {
            base.Initialize(p_interfaceManager, p_serviceManager);

            // Zero takes the automatic selection; any other value is passed to the manual
            // selection as the profile to resolve.
            if (this.CurrentProfile == 0)
            {
                this.m_currentProfile = this.GetAutomaticSelection();
            }
            else
            {
                this.m_currentProfile = GetManualSelection(this.CurrentProfile);
            }

            // The profile held by the operating system takes precedence over the settings file;
            // the file is consulted when no profile with this name exists or the registry
            // disables auto-connect.
            MbnConnectionProfile wmProfile = this.m_interfaceManager.ConnectionProfiles.Profiles.Find(delegate(MbnConnectionProfile p)
            {
                return p.Name.Equals(PROFILE_NAME_WM_INTERNAL);
            });

            // Both branches go through the AutoConnectionMode setter, so the chosen mode is also
            // written to the settings file here. A mode read from the system profile therefore
            // overwrites whatever the file held.
            if (wmProfile != null && !Calvalin.Mbm.MbmFramework.Registry.DisableAutoConnect)
            {
                Debug.Log(Calvalin.Mbm.Debug.Severity.Information, "Retrieved ConnectionMode from MbnProfile.", new object[0]);
                this.AutoConnectionMode = wmProfile.ConnectionMode;
            }
            else
            {
                Debug.Log(Calvalin.Mbm.Debug.Severity.Information, "No MbnProfile found, retrieve ConnectionMode from file.", new object[0]);
                this.AutoConnectionMode = GetAutoConnectionModeFromFile();
            }

            // The profile is only updated when a device is present; without one the mode stays in
            // memory and in the file only.
            if (this.m_interfaceManager.Interface.HasDevice)
            {
                this.UpdateMbnProfile();
            }
        }

        public override bool IsMbnAutoConnectApi
        {
            get
            {
                return true;
            }
        }

        private ConnectionMode mAutoConnectionMode;
        /// <summary>
        /// Each assignment, even of an unchanged value, logs the value and rewrites the settings
        /// file under the settings lock.
        /// </summary>
        public override ConnectionMode AutoConnectionMode
        {
            get { return this.mAutoConnectionMode; }
            set
            {
                this.mAutoConnectionMode = value;
                Debug.Log(Calvalin.Mbm.Debug.Severity.Information, "AutoConnectionMode = {0}", value.ToString());
                this.SaveAutoConnectionModeToFile(value);
            }
        }

        /// <summary>
        /// Reads always return false and assignments are discarded; the same holds for the two
        /// auto-connect properties below.
        /// </summary>
        internal override bool DisconnectedByTurningOffRadio { get { return false; } set { } }

        public override bool MbnAutoConnect 
        {
            get
            {
                return false;
            }

            set
            {
            }
        }

        protected override bool ModifiedAutoConnect
        {
            get
            {
                return false;
            }

            set
            {
            }
        }

        /// <summary>
        /// These three overrides are empty, so entering sleep, reconnecting after sleep and
        /// resetting auto-connect do nothing in this manager.
        /// </summary>
        public override void EnterSleepState(ConnectionState currentConnectionState)
        {
        }

        public override void AutoConnectAfterSleep()
        {
        }

        public override void ResetMbnAutoConnect(ConnectionState currentConnectionState)
        {
        }

        public override void SetAutoConnectionMode(ConnectionMode connectionMode)
        {
            // The setter persists the mode to the file first, so the mode is already stored when
            // UpdateMbnProfile runs.
            this.AutoConnectionMode = connectionMode;
            this.UpdateMbnProfile();
        }

        /// <summary>
        /// Only the profile with the internal name is considered. When the registry disables
        /// auto-connect the change is ignored, and the file and in-memory mode keep their values.
        /// Otherwise the new mode is stored through the setter, which also writes the file, and an
        /// AutoConnect updater event is raised, all while the profile-update lock is held.
        /// </summary>
        protected override void ProfileUpdate(MbnConnectionProfile updatedProfile)
        {
            lock (mUpdateMbnProfileLockObject)
            {
                if (updatedProfile.Name == PROFILE_NAME_WM_INTERNAL)
                {
                    Debug.Log(Calvalin.Mbm.Debug.Severity.Information, "Profile updated event", new object[0]);
                    if (!Calvalin.Mbm.MbmFramework.Registry.DisableAutoConnect)
                    {
                        this.AutoConnectionMode = updatedProfile.ConnectionMode;
                        Debug.Log(Calvalin.Mbm.Debug.Severity.Information, "Profile updated by Win7 Application. AutoConnectionMode: {0}", updatedProfile.ConnectionMode.ToString());
                        OnCoreEvent(EventType.GenericUpdaterEvent, new GenericUpdaterEventArgs(GenericUpdaterEventType.AutoConnect));
                    }
                }
            }
        }

        protected override void SetMbnProfileAutoConnectionMode(MbnProfile mbnProfile)
        {
            // The registry switch overrides the stored mode: with auto-connect disabled the
            // profile always gets the manual string, even when AutoConnectionMode is Auto, and the
            // stored mode is left unchanged.
            if (Calvalin.Mbm.MbmFramework.Registry.DisableAutoConnect)
            {
                mbnProfile.ConnectionMode = ProfileManagerExtended.CONNECTION_MODE_MANUAL;
                return;
            }

            mbnProfile.ConnectionMode = ConvertConnectionModeToString(this.AutoConnectionMode);
        }

        /// <summary>
        /// A settings file without the connection-mode element is repaired on first read: the
        /// manual value is added and saved, and Manual is returned. For example, an empty settings
        /// root gains one element holding the manual string.
        /// </summary>
        private ConnectionMode GetAutoConnectionModeFromFile()
        {
            ConnectionMode returnValue;

            lock (mSettingsLockObject)
            {
                XElement profileSettingsXml = GetProfileSettingsXml();

                if (profileSettingsXml.Element(PROFILE_SETTINGS_CONNECTION_MODE) == null)
                {
                    profileSettingsXml.Add(new XElement(PROFILE_SETTINGS_CONNECTION_MODE,
                        CONNECTION_MODE_MANUAL));

                    SaveProfileSettings(profileSettingsXml);

                    returnValue = ConnectionMode.Manual;
                }
                else
                {
                    returnValue = ConvertStringToConnectionMode(profileSettingsXml.Element(PROFILE_SETTINGS_CONNECTION_MODE).Value);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Creates the element when it is absent or overwrites its text, then saves the whole
        /// settings document. The settings lock keeps this from interleaving with
        /// GetAutoConnectionModeFromFile.
        /// </summary>
        private void SaveAutoConnectionModeToFile(ConnectionMode connectionMode)
        {
            lock (mSettingsLockObject)
            {
                XElement profileSettingsXml = GetProfileSettingsXml();

                if (profileSettingsXml.Element(PROFILE_SETTINGS_CONNECTION_MODE) == null)
                {
                    profileSettingsXml.Add(new XElement(PROFILE_SETTINGS_CONNECTION_MODE,
                        ConvertConnectionModeToString(connectionMode)));
                }
                else
                {
                    profileSettingsXml.Element(PROFILE_SETTINGS_CONNECTION_MODE).Value =
                        ConvertConnectionModeToString(connectionMode);
                }

                SaveProfileSettings(profileSettingsXml);
            }
        }

        /// <summary>
        /// Any enum value other than the three handled ones maps to the manual string, so an
        /// unknown mode never reaches the file or the profile.
        /// </summary>
        private string ConvertConnectionModeToString(ConnectionMode connectionMode)
        {
            switch (connectionMode)
            {
                case ConnectionMode.Auto:
                    return CONNECTION_MODE_AUTO;
                case ConnectionMode.AutoHome:
                    return CONNECTION_MODE_AUTO_HOME;
                case ConnectionMode.Manual:
                    return CONNECTION_MODE_MANUAL;
            }

            return CONNECTION_MODE_MANUAL;
        }

        /// <summary>
        /// String matching is exact and case-sensitive, so an unrecognised or null string becomes
        /// Manual. For example, the auto-home string read from the file returns AutoHome, while the
        /// same text in other letter case returns Manual.
        /// </summary>
        private ConnectionMode ConvertStringToConnectionMode(string connectionModeString)
        {
            switch (connectionModeString)
            {
                case CONNECTION_MODE_AUTO:
                    return ConnectionMode.Auto;

                case CONNECTION_MODE_AUTO_HOME:
                    return ConnectionMode.AutoHome;

                case CONNECTION_MODE_MANUAL:
                    return ConnectionMode.Manual;
            }

            return ConnectionMode.Manual;
        }
    }
}
