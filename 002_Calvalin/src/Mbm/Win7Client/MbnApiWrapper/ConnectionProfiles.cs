/*
 * Keeps a local list of mobile broadband connection profiles in step with the MBN connection
 * profile manager, and lets callers add, update and delete profiles given as XML. The constructor
 * subscribes this object to both profile-manager events and profile events, then fills the list
 * from the manager. After that the list changes only through the callbacks: arrivals append,
 * removals drop entries by name, and updates refresh the matching entry and raise ProfileUpdate.
 * The add, update and delete calls return an int status: 0 or ERROR_NONE on success, a COM HRESULT
 * on failure, and Int32.MaxValue when there is no manager; update and delete also return 1 when no
 * listed profile has the XML's name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MbnApi;
using Calvalin.MBM.Debug; //Debug Package
using Calvalin.MBM.Win7Client.Convert;

namespace Calvalin.MBM.Win7Client.MbnApiWrapper
{
    /// <summary>
    /// Acts as its own COM event sink for both subscriptions, so one instance receives manager and
    /// profile callbacks alike.
    /// </summary>
    internal class ConnectionProfiles : IDisposable, IMbnConnectionProfileEvents, IMbnConnectionProfileManagerEvents
    {
        private MbnApi.IMbnConnectionProfileManager m_profileManager;

        private uint m_profileSinkNbr;
        private IConnectionPoint m_profileConnectionPoint;
        private List<MbnConnectionProfile> m_connectionProfiles;

        /// <summary>
        /// Static, so every instance shares it and each construction reassigns it; only the
        /// constructor reads it.
        /// </summary>
        private static MbnApi.IConnectionPointContainer m_profileConnectionPoints;

        private IConnectionPoint m_connectionPoint;
        private uint m_sinkNbr;

        /// <summary>
        /// Raised with the list's own entry, after OnProfileUpdate has refreshed that entry.
        /// </summary>
        internal delegate void ProfileUpdateHandler(MbnConnectionProfile UpdatedProfile);
        public event ProfileUpdateHandler ProfileUpdate;

        /// <summary>
        /// Returns the same list instance that the callbacks change, so callers see additions and
        /// removals in place.
        /// </summary>
        public List<MbnConnectionProfile> Profiles
        {
            get
            {
                return m_connectionProfiles;
            }
        }

        public ConnectionProfiles()
        {
            m_profileManager = new MbnApi.MbnConnectionProfileManagerClass();
            m_profileConnectionPoints = (IConnectionPointContainer)m_profileManager;
            Guid iidprofileManagerEvents = typeof(IMbnConnectionProfileManagerEvents).GUID;
            // Subscribes for arrival and removal events; Dispose needs the cookie stored in
            // m_profileSinkNbr to unsubscribe.
            m_profileConnectionPoints.FindConnectionPoint(ref iidprofileManagerEvents, out m_profileConnectionPoint);
            m_profileConnectionPoint.Advise(this, out m_profileSinkNbr);

            // Profile update events are found on the same manager's container, giving a second
            // subscription with its own cookie.
            Guid iidprofileEvents = typeof(IMbnConnectionProfileEvents).GUID;
            m_profileConnectionPoints.FindConnectionPoint(ref iidprofileEvents, out m_connectionPoint);
            m_connectionPoint.Advise(this, out m_sinkNbr);

            // create profile list
            m_connectionProfiles = new List<MbnConnectionProfile>();
            // A COMException while listing is swallowed, leaving the list empty or holding only
            // the profiles added before the failure; both subscriptions stay in place.
            try
            {
                // Passes null for the interface argument.
                Array resultSet = m_profileManager.GetConnectionProfiles(null);
                MbnConnectionProfile connectionProfile;
                foreach (MbnApi.IMbnConnectionProfile element in resultSet)
                {
                    connectionProfile = new MbnConnectionProfile();
                    connectionProfile.UpdateInterface(element);
                    m_connectionProfiles.Add(connectionProfile);

                }
            }
            catch (COMException)
            {
            }
        }

        public int AddProfile(string xmlProfile)
        {
            if (null == m_profileManager)
            {
                return System.Int32.MaxValue;
            }

                int result = (int)MbnErrors.ERROR_NONE;
                try
                {
                    // Only the manager is told; this method does not touch the local list, which
                    // after construction grows only in OnConnectionProfileArrival.
                    m_profileManager.CreateConnectionProfile(xmlProfile);
                               
                }
                 catch (COMException commex)
                {
                     result = commex.ErrorCode;
                }

            return result;
            
        }

        public int UpdateProfile(string xmlProfile)
        {
            if (null == m_profileManager)
            {
                return System.Int32.MaxValue;
            }

            // The name read from the XML is the only key, compared with a case-sensitive exact
            // string match.
            string name = ConvertProfile.GetNameFromXML(xmlProfile);
            MbnConnectionProfile profile = Profiles.Find(delegate(MbnConnectionProfile p)
            {
                 return p.Name.Equals(name);
             }
             );
            if (null != profile)
            {
                try
                {
                    profile.UpdateProfile(xmlProfile);
                }
                catch (COMException comex)
                {
                    return comex.ErrorCode;
                }
                return 0;
            }
            else
            {
                // 1 means no listed profile has that name, and nothing is sent to the device.
                return 1;
            }
        }

        public int DeleteProfile(string xmlProfile)
        {
            if (null == m_profileManager)
            {
                return System.Int32.MaxValue;
            }

            string name = ConvertProfile.GetNameFromXML(xmlProfile);
            MbnConnectionProfile profile = Profiles.Find(delegate(MbnConnectionProfile p)
            {
                return p.Name.Equals(name);
            }
             );
            if (null != profile)
            {
                try
                {
                    // The entry stays in the local list until OnConnectionProfileRemoval drops it.
                    profile.DeleteProfile();
                }
                catch (COMException comex)
                {
                    return comex.ErrorCode;
                }
                return 0;
            }
            else
            {
                return 1;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Unsubscribes both sinks with the cookies the constructor saved; ProfileUpdate handlers
        /// are not cleared.
        /// </summary>
        public void Dispose()
        {
            m_connectionPoint.Unadvise(m_sinkNbr);
            m_profileConnectionPoint.Unadvise(m_profileSinkNbr);
        }

        #endregion

        #region IMbnConnectionProfileEvents Members

        public void OnProfileUpdate(IMbnConnectionProfile newProfile)
        {
            // A temporary wrapper is built only to read the incoming profile's name for matching
            // and its XML for logging.
            MbnConnectionProfile profileToParse = new MbnConnectionProfile();
            profileToParse.UpdateInterface(newProfile) ;
            MbmDbg.Logg(Severity.Info, Block.API, "ConnectionProfiles.OnProfileUpdate",
                            "A Profile has been updated: {0}", profileToParse.ProfileXmlData);

            MbnConnectionProfile profile = Profiles.Find( delegate(MbnConnectionProfile p)
                {
                    return profileToParse.Name.Equals(p.Name);
                }
                );

            // Updates for profiles that are not in the list are ignored and raise no event.
            if (null == profile)
                return;

            profile.UpdateInterface(newProfile);

            if ( ProfileUpdate!=null)
                ProfileUpdate(profile);            

        }

        #endregion

        #region IMbnConnectionProfileManagerEvents Members

        public void OnConnectionProfileArrival(IMbnConnectionProfile newConnectionProfile)
        {
            MbnConnectionProfile profileToParse = new MbnConnectionProfile();
            profileToParse.UpdateInterface(newConnectionProfile);
            MbmDbg.Logg(Severity.Info, Block.API, "ConnectionProfiles.OnConnectionProfileArrival",
                            "A Profile has been added: {0}", profileToParse.ProfileXmlData);
            // Appended without checking for an entry of the same name, so a repeated arrival gives
            // two entries; a later removal drops all of them.
            Profiles.Add(profileToParse);

        }

        public void OnConnectionProfileRemoval(IMbnConnectionProfile oldConnectionProfile)
        {
            MbnConnectionProfile profileToParse = new MbnConnectionProfile();
            profileToParse.UpdateInterface(oldConnectionProfile);
            // RemoveAll deletes every entry with the removed profile's name, and does nothing when
            // none match.
            Profiles.RemoveAll(delegate(MbnConnectionProfile p)
            {
                return p.Name.Equals(profileToParse.Name);
            }
             );
        }

        #endregion
    }
}
