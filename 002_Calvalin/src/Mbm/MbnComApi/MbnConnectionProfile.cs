/*
 * Wraps one IMbnConnectionProfile COM object and keeps an MbnProfile parsed from its XML.
 * UpdateInterface stores the object and reparses right away, so Name, IsDefault, SubscriberID and
 * the connection-mode properties reflect the XML as read at that moment. UpdateProfile and
 * DeleteProfile act on the COM object without refreshing the parsed copy. Calls return 0 on
 * success, the HRESULT on COMException, and Int32.MaxValue when no object is set.
 */
using System;
using MbnApi;
using Calvalin.Mbm.Profile;
using Calvalin.Mbm.Debug;
using MbmFramework;
using System.Runtime.InteropServices;

namespace Calvalin.Mbm.MbnComApi
{
    internal class MbnConnectionProfile : IDisposable
    {
        IMbnConnectionProfile m_profile;
        /// <summary>
        /// Created in the constructor, so the parsed-profile getters never dereference a null
        /// reference, even before UpdateInterface.
        /// </summary>
        MbnProfile m_parsedProfile;
        public int LastError { get; set; }

        public string ProfileXmlData
        {
            get
            {
                string profile = string.Empty;

                if (null == m_profile)
                {
                    LastError = Int32.MaxValue;
                    return profile;
                }
                try
                {
                    profile = m_profile.GetProfileXmlData();
                    LastError = 0;
                }
                catch (COMException ex)
                {
                    LastError = ex.ErrorCode;
                }

                return profile;

            }

        }

        public string Name
        {
            get { return m_parsedProfile.Name; }
        }

        public bool IsDefault
        {
            get { return m_parsedProfile.IsDefault; }
        }

        public string SubscriberID
        {
            get
            {
                return m_parsedProfile.SubscriberID;
            }
        }

        /// <summary>
        /// Only the exact string auto counts; auto-home gives false here although ConnectionMode
        /// maps it to AutoHome.
        /// </summary>
        public bool AutoConnect
        {
            get { return (m_parsedProfile.ConnectionMode == "auto"); }
        }

        public Calvalin.MBM.ConnectionMode ConnectionMode
        {
            get
            {
                switch (m_parsedProfile.ConnectionMode)
                {
                    case "auto":
                        {
                            return Calvalin.MBM.ConnectionMode.Auto;
                        }
                    case "auto-home":
                        {
                            return Calvalin.MBM.ConnectionMode.AutoHome;
                        }
                    case "manual":
                        {
                            return Calvalin.MBM.ConnectionMode.Manual;
                        }
                }
                // Any other mode string falls back to Manual, so an unrecognised value in the XML
                // reads as a manual connection.
                return Calvalin.MBM.ConnectionMode.Manual;
            }
        }
        public MbnConnectionProfile()
        {
            m_parsedProfile = new MbnProfile();
        }

        public void UpdateInterface(IMbnConnectionProfile p_profile)
        {
            m_profile = p_profile;
            // Reading ProfileXmlData also sets LastError; with a null profile, the parser is given
            // an empty string and LastError becomes Int32.MaxValue.
            m_parsedProfile.XML = ProfileXmlData;
        }

        internal int UpdateProfile(string xmlProfile)
        {

            if (null == m_profile)
            {
                return Int32.MaxValue;
            }

            try
            {
                MbmFramework.Debug.Log(Severity.Debug, "Send, Profile: {0}", xmlProfile);
                // Sends the new XML to the COM object; the parsed copy used by Name and the other
                // getters keeps its old values until UpdateInterface runs again.
                m_profile.UpdateProfile(xmlProfile);
                MbmFramework.Debug.Log(Severity.Debug, "Sent");
            }
            catch (COMException ex)
            {
                MbmFramework.Debug.Log(Severity.Warning, "{0}, {1}, {2}", ex.GetType().ToString(), ex.Message, ex.ToString());
                return ex.ErrorCode;
            }

            return 0;
        }
        public int DeleteProfile()
        {
            if (null == m_profile)
            {
                return Int32.MaxValue;
            }

            try
            {
                // GetProfileXmlData is called for the log inside the try, so a COMException from
                // it is returned just like one from Delete, and the profile is not deleted.
                MbmFramework.Debug.Log(Severity.Debug, "Send, m_profle: {0}", m_profile.GetProfileXmlData());
                m_profile.Delete();
                MbmFramework.Debug.Log(Severity.Debug, "Sent");
            }
            catch (COMException ex)
            {
                MbmFramework.Debug.Log(Severity.Warning, "{0}, {1}, {2}", ex.GetType().ToString(), ex.Message, ex.ToString());
                return ex.ErrorCode;
            }

            return 0;
        }
        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
