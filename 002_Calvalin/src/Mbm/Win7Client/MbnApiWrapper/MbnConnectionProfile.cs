/*
 * Wraps one COM connection profile, pairing the live IMbnConnectionProfile with a parsed
 * MbnProfile built from its XML. UpdateInterface must run before the parsed properties give
 * meaningful values, because it fetches the XML and hands it to the parser. UpdateProfile and
 * DeleteProfile return 0 on success, Int32.MaxValue when no interface is set, or the HRESULT of a
 * COMException.
 */
using System;
using MbnApi;
using System.Runtime.InteropServices;
using Calvalin.MBM.Win7Client.Profiles;

namespace Calvalin.MBM.Win7Client.MbnApiWrapper
{
    internal class MbnConnectionProfile : IDisposable
    {
        private IMbnConnectionProfile m_profile;
        
        /// <summary>
        /// Filled from the XML only in UpdateInterface, so Name, IsDefault, SubscriberID and
        /// AutoConnect reflect the XML as it was at that call, even after UpdateProfile.
        /// </summary>
        private MbnProfile m_parsedProfile;

        #region Public Properties

        public int LastError { get; set; }

        /// <summary>
        /// Returns the empty string when there is no interface or the COM call throws; LastError
        /// tells which.
        /// </summary>
        public string ProfileXmlData
        {
            get
            {
                string prof = string.Empty;
                
                if (m_profile == null)
                {
                    LastError = Int32.MaxValue;
                    return prof;
                }
                
                try
                {
                    prof = m_profile.GetProfileXmlData();
                    LastError = 0;
                }

                catch (COMException cEx)
                {
                    LastError = cEx.ErrorCode;
                }
                return prof;
            }
        }
        
        public string Name { get { return m_parsedProfile.Name; } }
        
        public bool IsDefault { get { return m_parsedProfile.IsDefault; } }

        public string SubscriberID { get { return m_parsedProfile.SubscriberID; } }

        /// <summary>
        /// True only when ConnectionMode is exactly "auto"; the == comparison is ordinal and
        /// case-sensitive.
        /// </summary>
        public bool AutoConnect { get { return (m_parsedProfile.ConnectionMode == "auto"); } }
        #endregion


        #region Public Interface

        public MbnConnectionProfile()
        {
            m_parsedProfile = new MbnProfile();
        }

        public void UpdateInterface(IMbnConnectionProfile p_profile)
        {
            m_profile = p_profile;
            // Reads through ProfileXmlData, so LastError is set here as a side effect.
            m_parsedProfile.XML = ProfileXmlData;
        }

        /// <summary>
        /// Sends the new XML to the device profile but does not re-parse it into m_parsedProfile.
        /// </summary>
        internal int UpdateProfile(string xmlProfile)
        {
            if (m_profile == null)
            {
                return Int32.MaxValue;
            }
            
            try
            {                                
                    m_profile.UpdateProfile(xmlProfile);
                                    
            }
            catch (COMException cEx)
            {
                return (cEx.ErrorCode);
            }

            return (int)0;
        }

        /// <summary>
        /// The wrapped interface is kept after deletion, so later calls still reach the COM object.
        /// </summary>
        public int DeleteProfile()
        {
            if (m_profile == null)
            {
                return Int32.MaxValue;
            }

            try
            {
                m_profile.Delete();
            }
            catch (COMException cEx)
            {
                return (cEx.ErrorCode);
            }
            return (int)0;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            
        }

        #endregion
    }
}
