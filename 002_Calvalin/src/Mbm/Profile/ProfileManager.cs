namespace Calvalin.Mbm.Profile
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Linq;
    using Calvalin.Mbm.Connection;
    using Calvalin.Mbm.Debug;
    using Calvalin.Mbm.MbnComApi;
    using Calvalin.MBM;

    /// <summary>
    /// ProfileManager handles the connection profiles of the Windows 7 client. The profiles added
    /// through the API and the choice of current profile are kept in the profile settings file
    /// under UserDataPath; imported profiles are kept by ImportedProfileList. The current profile
    /// is handed to the broadband API as an MBN profile: for Connect, and as the library's own
    /// profile, whose connection mode carries the auto-connect.
    /// </summary>
    internal class ProfileManager : IProfileManager
    {
        #region Constants

        /// <summary>
        /// Name of the library's own MBN profile.
        /// </summary>
        protected const string PROFILE_NAME_WM_INTERNAL = "WMCoreInternal";

        /// <summary>
        /// Connection mode values of an MBN profile.
        /// </summary>
        protected const string CONNECTION_MODE_AUTO = "auto";
        protected const string CONNECTION_MODE_AUTO_HOME = "auto-home";
        protected const string CONNECTION_MODE_MANUAL = "manual";

        /// <summary>
        /// Element names of the profile settings file.
        /// </summary>
        protected const string PROFILE_SETTINGS_CONNECTION_MODE = "ConnectionMode";
        private const string PROFILE_SETTINGS_FILE_NAME = "ProfileSettings.xml";
        private const string PROFILE_SETTINGS_ROOT = "ProfileSettings";
        private const string PROFILE_SETTINGS_CURRENT_PROFILE = "CurrentProfile";
        private const string PROFILE_SETTINGS_PROFILES = "Profiles";
        private const string PROFILE_SETTINGS_PROFILE = "Profile";
        private const string PROFILE_ID = "Id";
        private const string PROFILE_PROFILE_NAME = "ProfileName";
        private const string PROFILE_USER_NAME = "UserName";
        private const string PROFILE_PASSWORD = "Password";
        private const string PROFILE_APN = "Apn";
        private const string PROFILE_APN2 = "Apn2";
        private const string PROFILE_AUTH_PROTOCOLS = "AuthenticationProtocols";
        private const string PROFILE_ASK_FOR_PASSWORD = "AskForPassword";
        private const string PROFILE_DNS1 = "Dns1";
        private const string PROFILE_DNS2 = "Dns2";
        private const string PROFILE_STATIC_IP = "StaticIP";
        private const string PROFILE_COUNTRY = "Country";

        #endregion

        #region Variables

        /// <summary>
        /// Held while the profile settings file is read and written.
        /// </summary>
        protected object mSettingsLockObject = new object();

        /// <summary>
        /// Held while the library's own MBN profile is written.
        /// </summary>
        protected object mUpdateMbnProfileLockObject = new object();

        protected MbnApiManager m_interfaceManager;

        /// <summary>
        /// ID of the profile in use; 0 when no profile is selected.
        /// </summary>
        protected int m_currentProfile;

        private static string mUserDataPath;
        private ConnectionMode mAutoConnectionMode = ConnectionMode.Manual;
        private bool mMbnAutoConnect;
        private bool mModifiedAutoConnect;
        private bool mDisconnectedByTurningOffRadio;
        private bool mUseSecondaryApn;

        #endregion

        #region Events

        /// <summary>
        /// Raised with the profile status whenever the current profile is selected, and with the
        /// events of a derived manager.
        /// </summary>
        internal event CoreEventhandler CoreEvent;

        protected void OnCoreEvent(EventType p_eventType, EventArgs p_eventArgs)
        {
            CoreEventhandler handler = CoreEvent;
            if (handler != null)
            {
                handler(this, new CoreEventArgs(p_eventType, p_eventArgs));
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Nothing is read here; Initialize loads the current profile.
        /// </summary>
        internal ProfileManager()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The per-user folder of the settings files, ending with a separator. It is created when
        /// it does not exist. Tests set a folder of their own.
        /// </summary>
        internal static string UserDataPath
        {
            get
            {
                if (mUserDataPath == null)
                {
                    mUserDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Calvalin", "MBM") + Path.DirectorySeparatorChar;
                }
                Directory.CreateDirectory(mUserDataPath);
                return mUserDataPath;
            }
            set
            {
                mUserDataPath = value;
            }
        }

        /// <summary>
        /// False: auto-connect is the service manager's, and MbnAutoConnect only re-arms a
        /// connection the library itself broke.
        /// </summary>
        public virtual bool IsMbnAutoConnectApi
        {
            get { return false; }
        }

        public virtual ConnectionMode AutoConnectionMode
        {
            get { return mAutoConnectionMode; }
            set { mAutoConnectionMode = value; }
        }

        /// <summary>
        /// When true the library's own MBN profile is written with connection mode auto, so the
        /// operating system connects as soon as it can. A change is written at once when a device
        /// is present, else when the device is back (AutoConnectAfterSleep).
        /// </summary>
        public virtual bool MbnAutoConnect
        {
            get { return mMbnAutoConnect; }
            set
            {
                if (mMbnAutoConnect != value)
                {
                    mMbnAutoConnect = value;
                    ModifiedAutoConnect = true;
                    UpdateMbnProfile();
                }
            }
        }

        /// <summary>
        /// True when the radio was turned off during a connection.
        /// </summary>
        internal virtual bool DisconnectedByTurningOffRadio
        {
            get { return mDisconnectedByTurningOffRadio; }
            set { mDisconnectedByTurningOffRadio = value; }
        }

        /// <summary>
        /// True while a change of MbnAutoConnect has not been written to the MBN profile.
        /// </summary>
        protected virtual bool ModifiedAutoConnect
        {
            get { return mModifiedAutoConnect; }
            set { mModifiedAutoConnect = value; }
        }

        /// <summary>
        /// The profile chosen by the user as stored in the settings file; 0 means automatic
        /// selection.
        /// </summary>
        protected int CurrentProfile
        {
            get
            {
                int id = 0;
                XElement current = GetProfileSettingsXml().Element(PROFILE_SETTINGS_CURRENT_PROFILE);
                if (current != null)
                {
                    int.TryParse(current.Value, out id);
                }
                return id;
            }
        }

        /// <summary>
        /// True when the current profile has a secondary APN to try.
        /// </summary>
        public bool HasCurrentProfileSecondaryApn
        {
            get
            {
                MBM.Profile profile;
                return FindProfile(m_currentProfile, out profile) && !string.IsNullOrEmpty(profile.apn2);
            }
        }

        #endregion

        #region Setup

        /// <summary>
        /// Selects the current profile and follows the changes of the operating system's profiles.
        /// </summary>
        public virtual void Initialize(MbnApiManager p_interfaceManager, ServiceManager p_serviceManager)
        {
            m_interfaceManager = p_interfaceManager;
            m_interfaceManager.ConnectionProfiles.ProfileUpdate += ProfileUpdate;

            int currentProfile = CurrentProfile;
            m_currentProfile = currentProfile == 0 ? GetAutomaticSelection() : GetManualSelection(currentProfile);
        }

        public void Close()
        {
            if (m_interfaceManager != null)
            {
                m_interfaceManager.ConnectionProfiles.ProfileUpdate -= ProfileUpdate;
            }
        }

        #endregion

        #region Auto-connect

        public virtual void SetAutoConnectionMode(ConnectionMode connectionMode)
        {
            AutoConnectionMode = connectionMode;
        }

        /// <summary>
        /// A connection broken by sleep is re-armed, so it comes back after resume.
        /// </summary>
        public virtual void EnterSleepState(ConnectionState currentConnectionState)
        {
            if (currentConnectionState == ConnectionState.Connected)
            {
                MbnAutoConnect = true;
            }
        }

        /// <summary>
        /// Called when the device is communicating again; writes an auto-connect change that could
        /// not be written while the device was away.
        /// </summary>
        public virtual void AutoConnectAfterSleep()
        {
            if (ModifiedAutoConnect)
            {
                UpdateMbnProfile();
            }
        }

        /// <summary>
        /// Once connected, the auto-connect armed by the library has done its work and is
        /// disarmed.
        /// </summary>
        public virtual void ResetMbnAutoConnect(ConnectionState currentConnectionState)
        {
            if (currentConnectionState == ConnectionState.Connected)
            {
                DisconnectedByTurningOffRadio = false;
                MbnAutoConnect = false;
            }
        }

        /// <summary>
        /// Called when the operating system reports a change of one of its profiles. The library's
        /// own profile is rewritten from here whenever it changes, so nothing is taken over.
        /// </summary>
        protected virtual void ProfileUpdate(MbnConnectionProfile updatedProfile)
        {
        }

        protected virtual void SetMbnProfileAutoConnectionMode(MbnProfile mbnProfile)
        {
            mbnProfile.ConnectionMode = MbnAutoConnect ? CONNECTION_MODE_AUTO : CONNECTION_MODE_MANUAL;
        }

        /// <summary>
        /// Writes the library's own MBN profile from the current profile, adding it when the
        /// operating system does not have it yet. Without a device nothing is written.
        /// </summary>
        protected void UpdateMbnProfile()
        {
            lock (mUpdateMbnProfileLockObject)
            {
                if (m_interfaceManager == null || !m_interfaceManager.Interface.HasDevice)
                {
                    return;
                }

                string xml = GetCurrentMbnProfile();
                ConnectionProfiles connectionProfiles = m_interfaceManager.ConnectionProfiles;
                int err = connectionProfiles.Profiles.Exists(p => p.Name == PROFILE_NAME_WM_INTERNAL)
                    ? connectionProfiles.UpdateProfile(xml)
                    : connectionProfiles.AddProfile(xml);

                if (err == 0)
                {
                    ModifiedAutoConnect = false;
                }
                else
                {
                    MbmFramework.Debug.Log(Severity.Warning, "MbnProfile not written, error: {0}", err);
                }
            }
        }

        #endregion

        #region Current profile

        /// <summary>
        /// Selects a profile; 0 selects one automatically.
        /// </summary>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int SetCurrentProfile(int id)
        {
            MBM.Profile profile;
            if (id != 0 && !FindProfile(id, out profile))
            {
                return (int)Errors.NO_PROFILE_MATCHING_ID;
            }

            lock (mSettingsLockObject)
            {
                XElement profileSettingsXml = GetProfileSettingsXml();
                profileSettingsXml.SetElementValue(PROFILE_SETTINGS_CURRENT_PROFILE, id);
                if (!SaveProfileSettings(profileSettingsXml))
                {
                    return (int)Errors.PROFILE_NOT_SAVED;
                }
            }

            mUseSecondaryApn = false;
            m_currentProfile = id == 0 ? GetAutomaticSelection() : GetManualSelection(id);
            UpdateMbnProfile();

            return (int)Errors.NO_ERROR;
        }

        /// <param name="err">NO_ACTIVE_PROFILE when no profile is selected.</param>
        public MBM.CurrentProfile GetCurrentProfile(ref int err)
        {
            MBM.CurrentProfile currentProfile = new MBM.CurrentProfile();
            MBM.Profile profile;
            if (!FindProfile(m_currentProfile, out profile))
            {
                err = (int)Errors.NO_ACTIVE_PROFILE;
                return currentProfile;
            }

            currentProfile.id = profile.id;
            currentProfile.profileName = profile.profileName;
            currentProfile.name = profile.name;
            currentProfile.password = profile.password;
            currentProfile.apn = profile.apn;
            currentProfile.apn2 = profile.apn2;
            currentProfile.dns1 = profile.dns1;
            currentProfile.dns2 = profile.dns2;
            currentProfile.staticIP = profile.staticIP;
            currentProfile.country = profile.country;

            err = (int)Errors.NO_ERROR;
            return currentProfile;
        }

        /// <summary>
        /// Selects the current profile again, for a SIM or device that may have changed. The MBN
        /// profile is rewritten when the selection changes.
        /// </summary>
        public void ReSetCurrentProfile()
        {
            int currentProfile = CurrentProfile;
            int selected = currentProfile == 0 ? GetAutomaticSelection() : GetManualSelection(currentProfile);
            if (selected != m_currentProfile)
            {
                mUseSecondaryApn = false;
                m_currentProfile = selected;
                UpdateMbnProfile();
            }
        }

        /// <summary>
        /// Picks the profile named like the home provider of the SIM; with several such profiles
        /// the first is taken. The profile status is raised with the matching profiles.
        /// </summary>
        /// <returns>ID of the selected profile, 0 when none matches.</returns>
        protected int GetAutomaticSelection()
        {
            string homeProvider = null;
            if (m_interfaceManager != null)
            {
                homeProvider = m_interfaceManager.Interface.HomeProvider.providerName;
            }

            List<MBM.Profile> matches = GetProfiles().FindAll(
                p => !string.IsNullOrEmpty(homeProvider) && string.Equals(p.profileName, homeProvider, StringComparison.OrdinalIgnoreCase));

            ProfileStatus status = matches.Count == 0 ? ProfileStatus.NoAutoProfileMatchFound
                : matches.Count == 1 ? ProfileStatus.AutoProfileSet : ProfileStatus.MultipleAutoProfilesFound;
            OnCoreEvent(EventType.ProfileStatusChangedEvent, new ProfileStatusChangedEventArgs(status, matches, (int)Errors.NO_ERROR));

            return matches.Count == 0 ? 0 : matches[0].id;
        }

        /// <summary>
        /// Takes the profile chosen by the user. The profile status is raised with it.
        /// </summary>
        /// <returns>The ID, 0 when no profile has it.</returns>
        protected int GetManualSelection(int id)
        {
            List<MBM.Profile> matches = GetProfiles().FindAll(p => p.id == id);

            ProfileStatus status = matches.Count == 0 ? ProfileStatus.NoProfileSet : ProfileStatus.ManualProfileSet;
            OnCoreEvent(EventType.ProfileStatusChangedEvent, new ProfileStatusChangedEventArgs(status, matches, (int)Errors.NO_ERROR));

            return matches.Count == 0 ? 0 : id;
        }

        /// <summary>
        /// The current profile as an MBN profile XML, named as the library's own profile. The
        /// secondary APN is used after ToggleUseSecondaryApn.
        /// </summary>
        public string GetCurrentMbnProfile()
        {
            MBM.Profile profile;
            FindProfile(m_currentProfile, out profile);

            // Elements are added in the order of the MBN profile schema.
            MbnProfile mbnProfile = new MbnProfile();
            mbnProfile.Name = PROFILE_NAME_WM_INTERNAL;
            mbnProfile.IsDefault = true;
            if (m_interfaceManager != null)
            {
                mbnProfile.SubscriberID = m_interfaceManager.Interface.SubscriberID;
                mbnProfile.SimIccID = m_interfaceManager.Interface.SimIccID;
            }
            SetMbnProfileAutoConnectionMode(mbnProfile);
            mbnProfile.AccessString = mUseSecondaryApn ? profile.apn2 : profile.apn;
            mbnProfile.UserName = profile.name;
            mbnProfile.Password = profile.password;
            mbnProfile.Compression = MbnProfile.Compressions.DISABLE;
            mbnProfile.AuthProtocol = MbmFramework.Profile.GetAuthProtocol(profile.authenticationProtocols);

            return mbnProfile.XML;
        }

        /// <summary>
        /// Switches between the primary and the secondary APN of the current profile.
        /// </summary>
        public void ToggleUseSecondaryApn()
        {
            mUseSecondaryApn = !mUseSecondaryApn;
        }

        #endregion

        #region Profile list

        /// <summary>
        /// Adds a profile under a new ID.
        /// </summary>
        /// <param name="err">NOT_VALID_PROFILE without a name, PROFILE_ALREADY_EXISTS when the name is taken.</param>
        /// <returns>ID of the new profile, 0 when it was not added.</returns>
        public int AddProfile(MBM.Profile newProfile, ref int err)
        {
            if (string.IsNullOrEmpty(newProfile.profileName))
            {
                err = (int)Errors.NOT_VALID_PROFILE;
                return 0;
            }

            if (GetProfiles().Exists(p => p.profileName == newProfile.profileName))
            {
                err = (int)Errors.PROFILE_ALREADY_EXISTS;
                return 0;
            }

            lock (mSettingsLockObject)
            {
                XElement profileSettingsXml = GetProfileSettingsXml();
                List<MBM.Profile> profiles = ReadProfiles(profileSettingsXml);

                newProfile.id = 1;
                foreach (MBM.Profile profile in profiles)
                {
                    newProfile.id = Math.Max(newProfile.id, profile.id + 1);
                }
                profiles.Add(newProfile);

                WriteProfiles(profileSettingsXml, profiles);
                if (!SaveProfileSettings(profileSettingsXml))
                {
                    err = (int)Errors.PROFILE_NOT_SAVED;
                    return 0;
                }
            }

            err = (int)Errors.NO_ERROR;
            return newProfile.id;
        }

        /// <summary>
        /// All profiles: those added through the API, then the imported ones.
        /// </summary>
        public ArrayList GetProfileList(ref int err)
        {
            err = (int)Errors.NO_ERROR;
            return new ArrayList(GetProfiles());
        }

        /// <summary>
        /// Replaces the profile with the ID of the modified one.
        /// </summary>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int ModifyProfile(MBM.Profile modifiedProfile)
        {
            lock (mSettingsLockObject)
            {
                XElement profileSettingsXml = GetProfileSettingsXml();
                List<MBM.Profile> profiles = ReadProfiles(profileSettingsXml);
                int index = profiles.FindIndex(p => p.id == modifiedProfile.id);
                if (index >= 0)
                {
                    profiles[index] = modifiedProfile;
                    WriteProfiles(profileSettingsXml, profiles);
                    if (!SaveProfileSettings(profileSettingsXml))
                    {
                        return (int)Errors.PROFILE_NOT_SAVED;
                    }
                }
                else
                {
                    ImportedProfileList importedProfileList = new ImportedProfileList();
                    List<CsvProfile> importedProfiles = importedProfileList.ReadImportedProfilesFile();
                    CsvProfile importedProfile = importedProfiles.Find(p => p.ID == modifiedProfile.id);
                    if (importedProfile == null)
                    {
                        return (int)Errors.NO_PROFILE_MATCHING_ID;
                    }
                    importedProfiles[importedProfiles.IndexOf(importedProfile)] = ToCsvProfile(modifiedProfile);
                    importedProfileList.WriteProfileCSV(importedProfiles);
                }
            }

            if (modifiedProfile.id == m_currentProfile)
            {
                UpdateMbnProfile();
            }
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Deletes a profile. When it was the current one, a profile is selected again.
        /// </summary>
        /// <returns>See <see cref="Errors"/>.</returns>
        public int DeleteProfile(int id)
        {
            lock (mSettingsLockObject)
            {
                XElement profileSettingsXml = GetProfileSettingsXml();
                List<MBM.Profile> profiles = ReadProfiles(profileSettingsXml);
                if (profiles.RemoveAll(p => p.id == id) > 0)
                {
                    WriteProfiles(profileSettingsXml, profiles);
                    if (!SaveProfileSettings(profileSettingsXml))
                    {
                        return (int)Errors.PROFILE_NOT_SAVED;
                    }
                }
                else
                {
                    ImportedProfileList importedProfileList = new ImportedProfileList();
                    List<CsvProfile> importedProfiles = importedProfileList.ReadImportedProfilesFile();
                    if (importedProfiles.RemoveAll(p => p.ID == id) == 0)
                    {
                        return (int)Errors.NO_PROFILE_MATCHING_ID;
                    }
                    importedProfileList.WriteProfileCSV(importedProfiles);
                }
            }

            // A deleted choice of the user falls back to automatic selection, so a later profile
            // that gets the same ID does not become current.
            if (CurrentProfile == id)
            {
                return SetCurrentProfile(0);
            }
            ReSetCurrentProfile();
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Imports the profiles of a CSV file through ImportedProfileList. A profile added through
        /// the API that has the name of an imported one is taken over by the import.
        /// </summary>
        /// <returns>See <see cref="Errors"/>; NOT_VALID_PROFILE when the file is corrupt.</returns>
        public int OpenImportedProfileList(string path, ref string alreadyExistingProfiles, ref string overwrittenProfiles)
        {
            lock (mSettingsLockObject)
            {
                ImportedProfileList importedProfileList = new ImportedProfileList();
                // Read first: it sets the ID counter of the import above the stored IDs.
                List<CsvProfile> importedProfiles = importedProfileList.ReadImportedProfilesFile();

                XElement profileSettingsXml = GetProfileSettingsXml();
                List<MBM.Profile> profiles = ReadProfiles(profileSettingsXml);
                List<CsvProfile> customProfiles = profiles.ConvertAll(ToCsvProfile);

                bool corruptFile = false;
                List<CsvProfile> newProfiles = importedProfileList.ImportProfiles(path, new List<CsvProfile>(), customProfiles, importedProfiles,
                    ref alreadyExistingProfiles, ref overwrittenProfiles, ref corruptFile);
                if (newProfiles == null || corruptFile)
                {
                    return (int)Errors.NOT_VALID_PROFILE;
                }

                importedProfiles.AddRange(newProfiles);
                importedProfileList.WriteProfileCSV(importedProfiles);

                // The profiles taken over by the import are no longer the user's own.
                profiles.RemoveAll(p => !customProfiles.Exists(c => c.ID == p.id));
                WriteProfiles(profileSettingsXml, profiles);
                if (!SaveProfileSettings(profileSettingsXml))
                {
                    return (int)Errors.PROFILE_NOT_SAVED;
                }
            }

            ReSetCurrentProfile();
            return (int)Errors.NO_ERROR;
        }

        #endregion

        #region Profile settings file

        private static string ProfileSettingsFileName
        {
            get { return UserDataPath + PROFILE_SETTINGS_FILE_NAME; }
        }

        /// <summary>
        /// The content of the profile settings file; an empty root when there is no readable file.
        /// </summary>
        protected XElement GetProfileSettingsXml()
        {
            lock (mSettingsLockObject)
            {
                if (File.Exists(ProfileSettingsFileName))
                {
                    try
                    {
                        return XElement.Load(ProfileSettingsFileName);
                    }
                    catch (Exception e)
                    {
                        MbmFramework.Debug.LogException(e, "Exception when reading the profile settings: {0}", ProfileSettingsFileName);
                    }
                }
                return new XElement(PROFILE_SETTINGS_ROOT);
            }
        }

        /// <returns>False when the file could not be written.</returns>
        protected bool SaveProfileSettings(XElement profileSettingsXml)
        {
            lock (mSettingsLockObject)
            {
                try
                {
                    profileSettingsXml.Save(ProfileSettingsFileName);
                    return true;
                }
                catch (Exception e)
                {
                    MbmFramework.Debug.LogException(e, "Exception when writing the profile settings: {0}", ProfileSettingsFileName);
                    return false;
                }
            }
        }

        /// <summary>
        /// The profiles added through the API, then the imported ones.
        /// </summary>
        private List<MBM.Profile> GetProfiles()
        {
            List<MBM.Profile> profiles = ReadProfiles(GetProfileSettingsXml());
            profiles.AddRange(new ImportedProfileList().ReadImportedProfilesFile().ConvertAll(FromCsvProfile));
            return profiles;
        }

        private bool FindProfile(int id, out MBM.Profile profile)
        {
            List<MBM.Profile> matches = GetProfiles().FindAll(p => p.id == id);
            profile = matches.Count > 0 ? matches[0] : new MBM.Profile();
            return id != 0 && matches.Count > 0;
        }

        private static List<MBM.Profile> ReadProfiles(XElement profileSettingsXml)
        {
            List<MBM.Profile> profiles = new List<MBM.Profile>();
            XElement profilesXml = profileSettingsXml.Element(PROFILE_SETTINGS_PROFILES);
            if (profilesXml == null)
            {
                return profiles;
            }

            foreach (XElement p in profilesXml.Elements(PROFILE_SETTINGS_PROFILE))
            {
                MBM.Profile profile = new MBM.Profile();
                int.TryParse((string)p.Element(PROFILE_ID), out profile.id);
                profile.profileName = (string)p.Element(PROFILE_PROFILE_NAME);
                profile.name = (string)p.Element(PROFILE_USER_NAME);
                profile.password = (string)p.Element(PROFILE_PASSWORD);
                profile.apn = (string)p.Element(PROFILE_APN);
                profile.apn2 = (string)p.Element(PROFILE_APN2);
                profile.authenticationProtocols = (string)p.Element(PROFILE_AUTH_PROTOCOLS);
                profile.askForPwd = (string)p.Element(PROFILE_ASK_FOR_PASSWORD) == "true";
                profile.dns1 = (string)p.Element(PROFILE_DNS1);
                profile.dns2 = (string)p.Element(PROFILE_DNS2);
                profile.staticIP = (string)p.Element(PROFILE_STATIC_IP);
                profile.country = (string)p.Element(PROFILE_COUNTRY);
                profiles.Add(profile);
            }
            return profiles;
        }

        private static void WriteProfiles(XElement profileSettingsXml, List<MBM.Profile> profiles)
        {
            XElement profilesXml = new XElement(PROFILE_SETTINGS_PROFILES);
            foreach (MBM.Profile profile in profiles)
            {
                profilesXml.Add(new XElement(PROFILE_SETTINGS_PROFILE,
                    new XElement(PROFILE_ID, profile.id),
                    new XElement(PROFILE_PROFILE_NAME, profile.profileName),
                    new XElement(PROFILE_USER_NAME, profile.name),
                    new XElement(PROFILE_PASSWORD, profile.password),
                    new XElement(PROFILE_APN, profile.apn),
                    new XElement(PROFILE_APN2, profile.apn2),
                    new XElement(PROFILE_AUTH_PROTOCOLS, profile.authenticationProtocols),
                    new XElement(PROFILE_ASK_FOR_PASSWORD, profile.askForPwd ? "true" : "false"),
                    new XElement(PROFILE_DNS1, profile.dns1),
                    new XElement(PROFILE_DNS2, profile.dns2),
                    new XElement(PROFILE_STATIC_IP, profile.staticIP),
                    new XElement(PROFILE_COUNTRY, profile.country)));
            }
            profileSettingsXml.SetElementValue(PROFILE_SETTINGS_PROFILES, null);
            profileSettingsXml.Add(profilesXml);
        }

        private static CsvProfile ToCsvProfile(MBM.Profile profile)
        {
            CsvProfile csvProfile = new CsvProfile();
            csvProfile.ID = profile.id;
            csvProfile.ProfileName = profile.profileName;
            csvProfile.APN = profile.apn;
            csvProfile.UserName = profile.name;
            csvProfile.Password = profile.password;
            csvProfile.StaticIP = profile.staticIP;
            csvProfile.DNS = profile.dns1;
            csvProfile.DNS2 = profile.dns2;
            csvProfile.AuthProtocol = MbmFramework.Profile.GetAuthProtocol(profile.authenticationProtocols);
            return csvProfile;
        }

        private static MBM.Profile FromCsvProfile(CsvProfile csvProfile)
        {
            MBM.Profile profile = new MBM.Profile();
            profile.id = csvProfile.ID;
            profile.profileName = csvProfile.ProfileName;
            profile.apn = csvProfile.APN;
            profile.name = csvProfile.UserName;
            profile.password = csvProfile.Password;
            profile.staticIP = csvProfile.StaticIP;
            profile.dns1 = csvProfile.DNS;
            profile.dns2 = csvProfile.DNS2;
            profile.authenticationProtocols = csvProfile.AuthProtocol.ToString();
            return profile;
        }

        #endregion
    }
}
