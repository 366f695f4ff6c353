using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using MbnApi;
using MbmFramework;

namespace Calvalin.Mbm.MbnComApi
{
    using Debug = MbmFramework.Debug;
    using Severity = Calvalin.Mbm.Debug.Severity;

    /// <summary>
    /// Handles all sdk profiles with all method like adding, updating etc.
    /// </summary>
    internal class ConnectionProfiles : IDisposable, IMbnConnectionProfileEvents, IMbnConnectionProfileManagerEvents
    {
        #region Variables
        /// <summary>
        /// The reference to the MBN API profile manager.
        /// </summary>
        private IMbnConnectionProfileManager m_profileManager;

        /// <summary>
        /// The reference number (cookie) received when registering
        /// for IMbnConnectionProfileManagerEvents notifications.
        /// </summary>
        private uint m_profileSinkNbr;

        /// <summary>
        /// An IConnectionPoint interface pointer representing
        /// IMbnConnectionProfileManagerEvents.
        /// </summary>
        private IConnectionPoint m_profileConnectionPoint;
        /// <summary>
        /// This list mirrors the operating system profiles and is kept current by the arrival,
        /// removal and update callbacks below.
        /// </summary>
        private List<MbnConnectionProfile> m_connectionProfiles;
        #endregion

        #region Profile event variables
        /// <summary>
        /// The connection point container instance to be used.
        /// </summary>
        static private IConnectionPointContainer m_profileConnectionPoints;

        /// <summary>
        /// The connection point used for IMbnConnectionProfileEvents.
        /// </summary>
        private IConnectionPoint m_connectionPoint;

        /// <summary>
        /// The sink number received when registering
        /// for IMbnConnectionProfileEvents notifications.
        /// </summary>
        private uint m_sinkNbr;
        #endregion


        #region Properties

        /// <summary>
        /// Get all the sdk profiles.
        /// </summary>
        public List<MbnConnectionProfile> Profiles
        {
            get { return m_connectionProfiles; }
        }

        /// <summary>
        /// Gets a mutex.
        /// </summary>
        public Mutex ProfileUpdateMutex
        {
            get { return m_profilUpdateMutex; }
        }

        #endregion


        #region Events
        /// <summary>
        /// An update was done to the profile.
        /// </summary>
        /// <param name="UpdatedProfile">The profile that was modified</param>
        internal delegate void ProfileUpdateHandler(MbnConnectionProfile UpdatedProfile);
        public event ProfileUpdateHandler ProfileUpdate;
        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="ConnectionProfiles"/>
        /// </summary>
        public ConnectionProfiles()
        {
            // Both event registrations below go through this single profile manager object.
            m_profileManager = new MbnConnectionProfileManagerClass();
            m_profileConnectionPoints = (IConnectionPointContainer)m_profileManager;

            // Register IMbnConnectionProfileManagerEvents
            Guid managerEventsUuid = typeof(IMbnConnectionProfileManagerEvents).GUID;
            m_profileConnectionPoints.FindConnectionPoint(ref managerEventsUuid, out m_profileConnectionPoint);
            // Advise is called before the list exists, so a callback can arrive while the list is
            // still null.
            m_profileConnectionPoint.Advise(this, out m_profileSinkNbr);

            Guid eventsUuid = typeof(IMbnConnectionProfileEvents).GUID;
            m_profileConnectionPoints.FindConnectionPoint(ref eventsUuid, out m_connectionPoint);
            // The second cookie is kept so that Dispose can unregister it.
            m_connectionPoint.Advise(this, out m_sinkNbr);

            m_connectionProfiles = new List<MbnConnectionProfile>();
            // If the initial listing fails, the list stays empty and the constructor still
            // succeeds.
            try
            {
                // A null argument asks for profiles from all interfaces.
                Array profiles = m_profileManager.GetConnectionProfiles(null);

                MbnConnectionProfile mbnProfile;
                foreach (IMbnConnectionProfile mbnApiProfile in profiles)
                {
                    mbnProfile = new MbnConnectionProfile();

                    mbnProfile.UpdateInterface(mbnApiProfile);

                    m_connectionProfiles.Add(mbnProfile);
                }
            }
            catch (COMException) { }
        }
        #endregion


        #region General methods

        /// <summary>
        /// Adds a and xml sdk profile. Example:<br />
        /// <Profile name="M-Commerce" destination="Internet"   user="user1"    password="pass1"
        /// authentication="PAP"    ipType="IPv4"   compression="Off"   iconUri="file:///gprs-card"
        /// indexType="Custom"    index="2"    package="1XEV-DO"     persistent="0"    readonly="0"/> <br />
        /// Only these attributes are used: name, destination, user, password, authentication, ipType, package.
        /// </summary>
        /// <param name="xmlProfile">The profile xml to add.</param>
        /// <returns>If it fails to add the sdk profile an error code is retured. The error code can be parsed to enum.</returns>
        public int AddProfile(string xmlProfile)
        {
            // int.MaxValue is used as the code for no manager, so it cannot be mistaken for a COM
            // HRESULT.
            if (m_profileManager == null)
                return int.MaxValue;

            int error = 0;
            try
            {
                Debug.Log(Severity.Verbose, "Send, Profile: {0}", xmlProfile );
                // The new profile is not added to the list here; it is added by
                // OnConnectionProfileArrival when the arrival event comes in.
                m_profileManager.CreateConnectionProfile(xmlProfile);
                Debug.Log(Severity.Verbose, "Sent");
            }
            catch (COMException comError)
            {
                Debug.Log(Severity.Error, "{0}, {1}, {2}", comError.GetType().ToString(), comError.Message, comError.ToString());
                // ErrorCode is the HRESULT of the COM call, which is negative when the call fails.
                error = comError.ErrorCode;
            }
            return error;
            
        }

        /// <summary>
        /// Used to update a sdk profile by passing an xml sdk profile. Example:<br />
        /// <Profile name="M-Commerce" destination="Internet"   user="user1"    password="pass1"
        /// authentication="PAP"    ipType="IPv4"   compression="Off"   iconUri="file:///gprs-card"
        /// indexType="Custom"    index="2"    package="1XEV-DO"     persistent="0"    readonly="0"/> <br />
        /// Only these attributes are used: name, destination, user, password, authentication, ipType, package.
        /// </summary>
        /// <param name="xmlProfile">The xml profile that will be used to determine which profile that should be updated.</param>
        /// <returns>If it fails to update the sdk profile an error code will be returned. The error code can be parsed to enum</returns>
        public int UpdateProfile(string xmlProfile)
        {
            if (m_profileManager == null)
                return int.MaxValue;

            // The profile is found by the name in the XML, so that name must match an existing
            // profile exactly, including case.
            string name = Converter.ConvertProfile.GetNameFromXML(xmlProfile);

            // Only the first profile with a matching name is updated.
            MbnConnectionProfile profileToBeModified = Profiles.Find(p => p.Name.Equals(name));
            // Returning 1 distinguishes a profile that was not found from a COM failure, which
            // returns an HRESULT.
            if (profileToBeModified == null)
                return 1; //Unspecified Error

            try
            {
                Debug.Log(Severity.Verbose, "Send, Profile: {0}", xmlProfile);
                profileToBeModified.UpdateProfile(xmlProfile); 
                Debug.Log(Severity.Verbose, "Sent");
            }
            catch (COMException comError)
            {
                Debug.Log(Severity.Error, "{0}, {1}, {2}", comError.GetType().ToString(), comError.Message, comError.ToString());
                return comError.ErrorCode;
            }
            return 0;

        }

        /// <summary>
        /// Lets you delete a sdk profile by just passing the name of the sdk profile. Example: <Profile name="M-Commerce"/>
        /// </summary>
        /// <param name="xmlProfile">The profile xml to identify which sdk profile to delete</param>
        /// <returns>If it fails to delete the sdk profile an error code will be returned. The error code can be parsed to enum</returns>
        public int DeleteProfile(string xmlProfile)
        {
            if (m_profileManager == null)
                return int.MaxValue;

            // Only the name attribute of the XML is used to pick the profile.
            string name = Converter.ConvertProfile.GetNameFromXML(xmlProfile);

            MbnConnectionProfile profileToBeDeleted = Profiles.Find(p => p.Name.Equals(name));
            if (profileToBeDeleted == null)
                return 1; //Unspecified Error

            try
            {
                Debug.Log(Severity.Verbose, "Send, Profile: {0}", xmlProfile);
                // The list entry is not removed here; it is removed by OnConnectionProfileRemoval
                // when the removal event comes in.
                profileToBeDeleted.DeleteProfile();
                Debug.Log(Severity.Verbose, "Sent");
            }
            catch (COMException comError)
            {
                Debug.Log(Severity.Error, "{0}, {1}, {2}", comError.GetType().ToString(), comError.Message, comError.ToString());
                return comError.ErrorCode;
            }

            return 0;
        }
        #endregion


        #region IDisposable Members
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Unregister IMbnConnectionProfileEvents
            m_connectionPoint.Unadvise(m_sinkNbr);

            // Unregister IMbnConnectionProfileManagerEvents
            m_profileConnectionPoint.Unadvise(m_profileSinkNbr);
        }
        #endregion


        #region IMbnConnectionProfileManagerEvents Members

        /// <summary>
        /// This is a named mutex, which is shared across processes using the same name and created
        /// once for all instances.
        /// </summary>
        private static Mutex m_profilUpdateMutex = new Mutex(false, "ProfileUpdateMutex");
        /// <summary>
        /// This is identified when a sdk profile has been updated.
        /// </summary>
        /// <param name="newProfile">The profile that has been updated</param>
        public void OnProfileUpdate(IMbnConnectionProfile newProfile)
        {
            try
            {
                // Any failure to acquire the mutex is ignored, and the update then goes ahead
                // without holding it.
                ProfileUpdateMutex.WaitOne();            
            }catch(Exception){}

            try
            {
                // A temporary wrapper is built only to read the profile name, which is then used to
                // find the entry in the list.
                MbnConnectionProfile profileToParse = new MbnConnectionProfile();
                profileToParse.UpdateInterface(newProfile);
                Debug.Log(Severity.Verbose, "A Profile has been updated: {0}", profileToParse.ProfileXmlData);

                MbnConnectionProfile profile = Profiles.Find(p => profileToParse.Name.Equals(p.Name));
                if (profile == null)
                    return;
                profile.UpdateInterface(newProfile);

                // Subscribers are called while the mutex is still held, so a handler that waits on the
                // same mutex from another thread will block.
                if (ProfileUpdate != null)
                    ProfileUpdate(profile);
            }
            finally
            {
                try
                {
                    // If the mutex is not held by this thread, ReleaseMutex throws, and that exception
                    // is swallowed here.
                    ProfileUpdateMutex.ReleaseMutex();
                }catch(Exception){}
            }
        }
        /// <summary>
        /// Identifies if there has been any changes done to the sdk profiles.
        /// </summary>
        /// <param name="newConnectionProfile">The profile that has been added.</param>
        public void OnConnectionProfileArrival(IMbnConnectionProfile newConnectionProfile)
        {
            MbnConnectionProfile profile = new MbnConnectionProfile();
            profile.UpdateInterface(newConnectionProfile);
            Debug.Log(Severity.Verbose, "A Profile has been added: {0}", profile.ProfileXmlData);
            // Arrivals are appended without a name check, so the same name can appear more than
            // once.
            Profiles.Add(profile);
        }
        /// <summary>
        /// Identifies when a profile has been deleted and which one.
        /// </summary>
        /// <param name="oldConnectionProfile">The profile that was deleted</param>
        public void OnConnectionProfileRemoval(IMbnConnectionProfile oldConnectionProfile)
        {
            MbnConnectionProfile profileToParse = new MbnConnectionProfile();
            profileToParse.UpdateInterface(oldConnectionProfile);
            // Every entry with the removed name is dropped, including any duplicates.
            Profiles.RemoveAll(p => p.Name.Equals(profileToParse.Name));
        }
        #endregion
    }
}
