// Stand-in for the connection and the connection profiles of Windows' Mobile Broadband API
// (IMbnConnection, IMbnConnectionProfile, the profile manager's store). Profiles are MBNProfile XML
// documents (namespace http://www.microsoft.com/networking/WWAN/profile/v1) kept in memory and
// identified by their Name element; a connection is made with a stored profile's name or with a
// temporary profile's XML, and succeeds when the network accepts the XML's Context/AccessString.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace MbnApi
{
    public sealed partial class SimulatedModem
    {
        private static readonly XNamespace ProfileNs = "http://www.microsoft.com/networking/WWAN/profile/v1";
        // 3GPP session-management cause "missing or unknown APN"
        private const uint CauseUnknownApn = 27;
        /// <summary>How long activating or deactivating the context takes on the network.</summary>
        private const int ContextSetupMilliseconds = 100;

        #region Connection

        private void Connect(MBN_CONNECTION_MODE mode, string profile, out uint requestID)
        {
            Request(out requestID, id =>
            {
                int status = S_OK;
                XElement xml = null;
                lock (m_sync)
                {
                    if (SimStatus() != S_OK) status = SimStatus();
                    else if (!RadioOn) status = E_MBN_RADIO_POWER_OFF;
                    else if (!Registered) status = E_MBN_NOT_REGISTERED;
                    else if (m_activationState == MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_ACTIVATED ||
                             m_activationState == MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_ACTIVATING)
                        status = E_MBN_MAX_ACTIVATED_CONTEXTS;
                    else if (mode == MBN_CONNECTION_MODE.MBN_CONNECTION_MODE_TMP_PROFILE)
                    {
                        if (!TryParseProfile(profile, out xml)) status = E_MBN_INVALID_PROFILE;
                    }
                    else
                    {
                        StoredProfile stored = m_profiles.FirstOrDefault(p => p.Name == profile);
                        if (stored == null || !TryParseProfile(stored.Xml, out xml)) status = E_MBN_INVALID_PROFILE;
                    }
                }
                if (status != S_OK)
                {
                    Raise<IMbnConnectionEvents>(s => s.OnConnectComplete(Connection, id, status));
                    return;
                }

                Notify(Apply(() => m_activationState = MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_ACTIVATING));
                // Activation always takes this fixed delay here and blocks the request's thread
                // meanwhile. On the real API, how long activation takes depends on the device and
                // the network.
                Thread.Sleep(ContextSetupMilliseconds);

                XElement context = xml.Element(ProfileNs + "Context");
                XElement accessElement = context == null ? null : context.Element(ProfileNs + "AccessString");
                string accessString = accessElement == null ? string.Empty : accessElement.Value.Trim();
                // This stub rejects an activation that reached the network only for an empty or
                // unaccepted access string, always with cause 27. On the real API the network can
                // refuse a context for other causes as well, and GetActivationNetworkError reports
                // that cause.
                List<Action> n = Apply(() =>
                {
                    // The radio or the network may have gone while activating.
                    if (m_activationState != MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_ACTIVATING)
                        status = E_MBN_NOT_REGISTERED;
                    else if (accessString.Length == 0 || (AcceptedAccessStrings.Count > 0 &&
                             !AcceptedAccessStrings.Any(a => string.Equals(a, accessString, StringComparison.OrdinalIgnoreCase))))
                    {
                        status = E_MBN_INVALID_ACCESS_STRING;
                        m_activationNetworkError = CauseUnknownApn;
                        m_activationState = MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_DEACTIVATED;
                    }
                    else
                    {
                        m_activationNetworkError = 0;
                        m_activationState = MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_ACTIVATED;
                        m_activeProfileXml = xml.ToString();
                        m_activeProfileName = (string)xml.Element(ProfileNs + "Name");
                    }
                }, true);
                Raise<IMbnConnectionEvents>(s => s.OnConnectComplete(Connection, id, status));
                Notify(n);
            });
        }

        private void Disconnect(out uint requestID)
        {
            Request(out requestID, id =>
            {
                bool active;
                lock (m_sync) active = m_activationState == MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_ACTIVATED;
                if (!active)
                {
                    Raise<IMbnConnectionEvents>(s => s.OnDisconnectComplete(Connection, id, E_MBN_CONTEXT_NOT_ACTIVATED));
                    return;
                }
                Notify(Apply(() => m_activationState = MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_DEACTIVATING));
                Thread.Sleep(ContextSetupMilliseconds);
                List<Action> n = Apply(() =>
                {
                    m_activationState = MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_DEACTIVATED;
                    m_activeProfileXml = null;
                    m_activeProfileName = null;
                }, true);
                Raise<IMbnConnectionEvents>(s => s.OnDisconnectComplete(Connection, id, S_OK));
                Notify(n);
            });
        }

        /// <summary>The device's one data connection.</summary>
        internal sealed class SimulatedConnection : IMbnConnection
        {
            private readonly SimulatedModem m_modem;

            internal SimulatedConnection(SimulatedModem modem)
            {
                m_modem = modem;
            }

            public string ConnectionID { get { return m_modem.m_interfaceId; } }
            public string InterfaceID { get { return m_modem.m_interfaceId; } }

            public void Connect(MBN_CONNECTION_MODE connectionMode, string strProfile, out uint requestID)
            {
                m_modem.Connect(connectionMode, strProfile, out requestID);
            }

            public void Disconnect(out uint requestID)
            {
                m_modem.Disconnect(out requestID);
            }

            public void GetConnectionState(out MBN_ACTIVATION_STATE ConnectionState, out string ProfileName)
            {
                lock (m_modem.m_sync)
                {
                    ConnectionState = m_modem.m_activationState;
                    ProfileName = m_modem.m_activeProfileName ?? string.Empty;
                }
            }

            /// <summary>
            /// This always gives a fixed value whatever the caller has done. The real
            /// IMbnConnection reports the device's current voice call state.
            /// </summary>
            public MBN_VOICE_CALL_STATE GetVoiceCallState()
            {
                // A data-only modem: no voice call is ever in progress.
                return MBN_VOICE_CALL_STATE.MBN_VOICE_CALL_STATE_NONE;
            }

            public uint GetActivationNetworkError()
            {
                lock (m_modem.m_sync) return m_modem.m_activationNetworkError;
            }
        }

        #endregion

        #region Connection profiles

        private static bool TryParseProfile(string xml, out XElement root)
        {
            root = null;
            try { root = XElement.Parse(xml ?? string.Empty); }
            catch (XmlException) { return false; }
            return root.Name == ProfileNs + "MBNProfile" && !string.IsNullOrEmpty((string)root.Element(ProfileNs + "Name"));
        }

        private static XElement ParseProfile(string xml)
        {
            XElement root;
            if (!TryParseProfile(xml, out root)) throw Error(E_MBN_INVALID_PROFILE);
            return root;
        }

        private static bool IsDefault(XElement profile)
        {
            return string.Equals((string)profile.Element(ProfileNs + "IsDefault"), "true", StringComparison.OrdinalIgnoreCase);
        }

        private static string SubscriberOf(XElement profile)
        {
            return (string)profile.Element(ProfileNs + "SubscriberID") ?? string.Empty;
        }

        /// <summary>Only one default profile per subscriber.</summary>
        private bool DefaultTaken(XElement profile, StoredProfile except)
        {
            return IsDefault(profile) && m_profiles.Any(p => p != except && IsDefault(XElement.Parse(p.Xml)) &&
                                                            SubscriberOf(XElement.Parse(p.Xml)) == SubscriberOf(profile));
        }

        /// <summary>All profiles, or (for an interface) those for its SIM and those for no SIM in particular.</summary>
        internal Array GetConnectionProfiles(IMbnInterface mbnInterface)
        {
            lock (m_sync)
            {
                return m_profiles.Where(p =>
                {
                    string subscriber = SubscriberOf(XElement.Parse(p.Xml));
                    return mbnInterface == null || subscriber.Length == 0 || subscriber == Imsi;
                }).ToArray<object>();
            }
        }

        internal void CreateConnectionProfile(string xmlProfile)
        {
            XElement root = ParseProfile(xmlProfile);
            StoredProfile profile;
            lock (m_sync)
            {
                string name = (string)root.Element(ProfileNs + "Name");
                if (m_profiles.Any(p => p.Name == name)) throw Error(ERROR_ALREADY_EXISTS);
                if (DefaultTaken(root, null)) throw Error(E_MBN_DEFAULT_PROFILE_EXIST);
                profile = new StoredProfile(this, name, xmlProfile);
                m_profiles.Add(profile);
            }
            Post(() => Raise<IMbnConnectionProfileManagerEvents>(s => s.OnConnectionProfileArrival(profile)));
        }

        private void UpdateConnectionProfile(StoredProfile profile, string xmlProfile)
        {
            XElement root = ParseProfile(xmlProfile);
            lock (m_sync)
            {
                if (!m_profiles.Contains(profile)) throw Error(ERROR_NOT_FOUND);
                if ((string)root.Element(ProfileNs + "Name") != profile.Name) throw Error(E_MBN_INVALID_PROFILE);
                if (DefaultTaken(root, profile)) throw Error(E_MBN_DEFAULT_PROFILE_EXIST);
                profile.Xml = xmlProfile;
            }
            Post(() => Raise<IMbnConnectionProfileEvents>(s => s.OnProfileUpdate(profile)));
        }

        private void DeleteConnectionProfile(StoredProfile profile)
        {
            lock (m_sync)
            {
                if (!m_profiles.Remove(profile)) throw Error(ERROR_NOT_FOUND);
            }
            Post(() => Raise<IMbnConnectionProfileManagerEvents>(s => s.OnConnectionProfileRemoval(profile)));
        }

        /// <summary>A stored profile; after Delete it still returns its last XML.</summary>
        private sealed class StoredProfile : IMbnConnectionProfile
        {
            private readonly SimulatedModem m_modem;

            internal StoredProfile(SimulatedModem modem, string name, string xml)
            {
                m_modem = modem;
                Name = name;
                Xml = xml;
            }

            internal string Name { get; private set; }
            internal string Xml { get; set; }

            public string GetProfileXmlData()
            {
                lock (m_modem.m_sync) return Xml;
            }

            public void UpdateProfile(string strProfile)
            {
                m_modem.UpdateConnectionProfile(this, strProfile);
            }

            public void Delete()
            {
                m_modem.DeleteConnectionProfile(this);
            }
        }

        #endregion
    }
}
