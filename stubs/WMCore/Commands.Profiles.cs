// Stand-in for the WMCore service (the Windows service the library's WMCore back end talks to
// over loopback TCP). This file: the profile, GPS and module upgrade commands of the simulated
// modem, and the outside stimuli of GPS and upgrade (a SUPL request, an upgrade offer) that
// tests can trigger.
using System;
using System.Collections.Generic;
using System.IO;
using Calvalin.MBM;
using Calvalin.Mbm.Internal;

namespace WMCore
{
    internal partial class Commands
    {
        #region Profiles
        /// <summary>
        /// Current profile: id, then profile name, user name, password, APN, DNS 1, DNS 2 and
        /// static IP, all UTF-16.
        /// </summary>
        private static PayloadWriter WriteCurrentProfile(Profile p)
        {
            return new PayloadWriter().Word(p.id).Unicode(p.profileName).Unicode(p.name).Unicode(p.password)
                .Unicode(p.apn).Unicode(p.dns1).Unicode(p.dns2).Unicode(p.staticIP);
        }

        /// <summary>
        /// A profile record, padded to 4 bytes. The extended record adds APN 2 (ASCII) and
        /// country (UTF-16) after the static IP, the layout ConverterXP.PayloadToProfileList
        /// reads for WM_CMD_PROFILE_GET_EXTENDED_LIST.
        /// </summary>
        private static void WriteProfile(PayloadWriter w, Profile p, bool extended)
        {
            w.Word(p.id).Word(p.askForPwd ? 1 : 0).Unicode(p.profileName).Unicode(p.name).Unicode(p.password)
                .Unicode(p.dns1).Unicode(p.dns2).Ascii(p.apn).Ascii(p.authenticationProtocols).Unicode(p.staticIP);
            if (extended)
                w.Ascii(p.apn2).Unicode(p.country);
            w.Pad();
        }

        private PayloadWriter WriteProfileList(bool extended)
        {
            PayloadWriter w = new PayloadWriter().Word(m.Profiles.Count);
            foreach (Profile p in m.Profiles)
            {
                WriteProfile(w, p, extended);
            }
            return w;
        }

        /// <summary>
        /// The profile event: manual profile set (or no profile set), then the list.
        /// </summary>
        private void ProfileStatusEvent()
        {
            PayloadWriter w = new PayloadWriter()
                .Word(m.CurrentProfile.HasValue ? (uint)PROFILE_STATUS.MANUAL_PROFILE_SET : (uint)PROFILE_STATUS.NO_PROFILE_SET)
                .Word(m.Profiles.Count);
            foreach (Profile p in m.Profiles)
            {
                WriteProfile(w, p, false);
            }
            Event(CommandId.WM_EVENT_PROFILE_STATUS, w);
        }

        /// <summary>
        /// Id -1 adds a profile and replies with its new id; another id replaces that profile
        /// (keeping its APN 2 and country, which the record does not carry).
        /// </summary>
        private Answer UpdateProfile(Request r)
        {
            PayloadReader p = r.Payload;
            Profile profile = new Profile
            {
                id = p.Int(), askForPwd = p.Word() != 0, profileName = p.Unicode(), name = p.Unicode(), password = p.Unicode(),
                dns1 = p.Unicode(), dns2 = p.Unicode(), apn = p.Ascii(), authenticationProtocols = p.Ascii(), staticIP = p.Unicode(),
            };
            if (profile.id == -1)
            {
                profile.id = m.NextProfileId++;
                m.Profiles.Add(profile);
            }
            else
            {
                int index = m.Profiles.FindIndex(x => x.id == profile.id);
                if (index < 0)
                    return Fail(WMCoreErrors.WM_NO_SUCH_CUSTOM_PROFILE, new PayloadWriter().Word(0));
                profile.apn2 = m.Profiles[index].apn2;
                profile.country = m.Profiles[index].country;
                m.Profiles[index] = profile;
            }
            m_service.Later(50, ProfileStatusEvent);
            return Ok(new PayloadWriter().Word(profile.id));
        }

        private Answer DeleteProfile(Request r)
        {
            int id = r.Payload.Int();
            if (m.Profiles.RemoveAll(x => x.id == id) == 0)
                return Fail(WMCoreErrors.WM_NO_SUCH_CUSTOM_PROFILE);
            if (m.CurrentProfileId == id)
                m.CurrentProfileId = -1;
            m_service.Later(50, ProfileStatusEvent);
            return Ok();
        }

        private Answer SetCurrentProfile(Request r)
        {
            int id = r.Payload.Int();
            if (!m.Profiles.Exists(x => x.id == id))
                return Fail(WMCoreErrors.WM_NO_SUCH_CUSTOM_PROFILE);
            m.CurrentProfileId = id;
            m_service.Later(50, ProfileStatusEvent);
            return Ok();
        }

        /// <summary>
        /// Imports a CSV file, one profile a line: name, APN, user name, password, static IP,
        /// DNS, DNS 2, authentication ('#' starts a comment line). A profile with the same name
        /// is overwritten if it differs and named in the first reply string if it is the same;
        /// the second reply string names the overwritten ones.
        /// </summary>
        private Answer ImportProfiles(Request r)
        {
            string path = r.Payload.Unicode();
            if (!File.Exists(path))
                return Fail(WMCoreErrors.WM_INVALID_PARAMETER, new PayloadWriter().Ascii("").Ascii(""));
            List<string> existing = new List<string>();
            List<string> overwritten = new List<string>();
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                    continue;
                string[] f = line.Split(',');
                Array.Resize(ref f, 8);
                Profile profile = new Profile
                {
                    profileName = f[0].Trim(), apn = f[1] ?? "", name = f[2] ?? "", password = f[3] ?? "", staticIP = f[4] ?? "",
                    dns1 = f[5] ?? "", dns2 = f[6] ?? "", authenticationProtocols = f[7] ?? "",
                };
                int index = m.Profiles.FindIndex(x => x.profileName == profile.profileName);
                if (index < 0)
                {
                    profile.id = m.NextProfileId++;
                    m.Profiles.Add(profile);
                    continue;
                }
                profile.id = m.Profiles[index].id;
                Profile old = m.Profiles[index];
                if (old.apn == profile.apn && old.name == profile.name && old.password == profile.password && old.staticIP == profile.staticIP
                    && old.dns1 == profile.dns1 && old.dns2 == profile.dns2 && old.authenticationProtocols == profile.authenticationProtocols)
                {
                    existing.Add(profile.profileName);
                    continue;
                }
                m.Profiles[index] = profile;
                overwritten.Add(profile.profileName);
            }
            m_service.Later(50, ProfileStatusEvent);
            return Ok(new PayloadWriter().Ascii(string.Join(",", existing)).Ascii(string.Join(",", overwritten)));
        }
        #endregion

        #region GPS
        /// <summary>
        /// Mode (0 disabled, 1 standalone, 2 LTO, 3 SUPL), fix interval, and for LTO a proxy.
        /// Enabled, the receiver searches and then locks; each step is a status event.
        /// </summary>
        private Answer GpsControl(Request r)
        {
            uint mode = r.Payload.Word();
            uint fix = r.Payload.Word();
            if (mode > 3)
                return Fail(WMCoreErrors.WM_INVALID_PARAMETER);
            m.GpsMode = mode;
            if (mode != 0)
                m.GpsFix = fix;
            m.GpsStatus = mode == 0 ? 0u : 1u;
            m_service.Later(50, GpsStatusEvent);
            if (mode != 0)
            {
                m_service.Later(300, () =>
                {
                    if (m.GpsMode == 0)
                        return;
                    m.GpsStatus = 2;
                    GpsStatusEvent();
                    if (m.GpsMode == 2 && m.AssistanceDataEvent)
                        Event(CommandId.WM_EVENT_GPS_ASSISTANCE_DATA_EVENT, null);
                });
            }
            return Ok();
        }

        private void GpsStatusEvent()
        {
            Event(CommandId.WM_EVENT_GPS_STATUS, new PayloadWriter().Word(m.GpsStatus).Word(m.GpsTemperature).Word(m.GpsMode).Word(m.GpsAgps));
        }

        /// <summary>
        /// Latitude, its hemisphere, longitude, its hemisphere, altitude, horizontal and vertical
        /// uncertainty: 30 bytes without padding between the fields.
        /// </summary>
        private PayloadWriter WritePosition()
        {
            return new PayloadWriter().Double(Math.Abs(m.Latitude)).Byte((byte)(m.Latitude < 0 ? 'S' : 'N'))
                .Double(Math.Abs(m.Longitude)).Byte((byte)(m.Longitude < 0 ? 'W' : 'E')).Word(m.Altitude).Word(10).Word(15);
        }

        /// <summary>
        /// Enable SUPL, allow network-initiated SUPL, SLP address, user, password, APN and
        /// authentication (ASCII), padding to 4 bytes, then automatic configuration used.
        /// </summary>
        private PayloadWriter WriteSupl()
        {
            GpsSuplConfig c = m.Supl;
            return new PayloadWriter().Word(c.enableSupl ? 1 : 0).Word(c.allowNetworkInitiatedSupl ? 1 : 0).Ascii(c.slpAddress)
                .Ascii(c.userName).Ascii(c.password).Ascii(c.apn).Ascii(c.authenticationProtocols).Pad().Word(c.isAutomaticSuplConfigUsed ? 1 : 0);
        }

        private Answer SetSupl(Request r)
        {
            PayloadReader p = r.Payload;
            GpsSuplConfig c = new GpsSuplConfig
            {
                enableSupl = p.Word() != 0, allowNetworkInitiatedSupl = p.Word() != 0, slpAddress = p.Ascii(), userName = p.Ascii(),
                password = p.Ascii(), apn = p.Ascii(), authenticationProtocols = p.Ascii(),
            };
            p.Pad();
            c.isAutomaticSuplConfigUsed = p.Word() != 0;
            m.Supl = c;
            return Ok();
        }

        /// <summary>
        /// Sends a SUPL network-initiated request (verification, allowed on no answer) and
        /// returns its message id.
        /// </summary>
        internal int NotifySupl(string requestorId, string clientName)
        {
            int id = m.NextNotificationId++;
            m.PendingSuplNotifications.Add(id);
            Event(CommandId.WM_EVENT_GPS_SUPL_NOTIF, new PayloadWriter().Word(id).Word((uint)GPSSuplNIMessageType.VerificationAllowedOnNoAnswer)
                .Word((uint)GPSSuplNITextType.MSISDN).Word((uint)GPSSuplNITextType.LogicalName).Unicode(requestorId).Unicode(clientName));
            return id;
        }
        #endregion

        #region Module upgrade
        /// <summary>
        /// An upgrade the user must confirm: the notification carries type, model, current and
        /// target configuration.
        /// </summary>
        internal void OfferUpgrade(string targetConfig)
        {
            m.UpgradeType = (uint)MODULE_UPGRADE_TYPE.CONFIRMED;
            m.UpgradeState = (uint)MODULE_UPDATE_STATE_TYPE.STATE_UPDATE_PRESENTATION;
            m.UpgradeTarget = targetConfig;
            Event(CommandId.WM_EVENT_UPGRADE_NOTIF, new PayloadWriter().Word(m.UpgradeType).Ascii(m.DeviceType).Ascii(m.FirmwareVersion).Ascii(m.UpgradeTarget));
        }

        /// <summary>
        /// Accepting an offered upgrade downloads it (progress events), reports it confirmed and
        /// asks for its activation; refusing drops the offer.
        /// </summary>
        private Answer UpgradeResponse(Request r)
        {
            bool allow = r.Payload.Word() != 0;
            if (m.UpgradeState != (uint)MODULE_UPDATE_STATE_TYPE.STATE_UPDATE_PRESENTATION)
                return Fail(WMCoreErrors.WM_INVALID_PARAMETER);
            if (!allow)
            {
                m.UpgradeType = (uint)MODULE_UPGRADE_TYPE.NO_UPGRADE_NEEDED;
                m.UpgradeState = (uint)MODULE_UPDATE_STATE_TYPE.STATE_UPDATED;
                m.UpgradeTarget = "";
                return Ok();
            }
            const int size = 1 << 20;
            m.UpgradeState = (uint)MODULE_UPDATE_STATE_TYPE.STATE_UPDATE_PROGRESS;
            m_service.Later(100, () => Event(CommandId.WM_EVENT_UPGRADE_STATUS, new PayloadWriter().Word(50).Word(size / 2)));
            m_service.Later(100, () =>
            {
                Event(CommandId.WM_EVENT_UPGRADE_STATUS, new PayloadWriter().Word(100).Word(size));
                m.UpgradeState = (uint)MODULE_UPDATE_STATE_TYPE.STATE_UPDATE_COMPLETION;
            });
            m_service.Later(100, () =>
            {
                Event(CommandId.WM_EVENT_UPGRADE_RESULT, new PayloadWriter().Word((uint)MODULE_UPGRADE_RESULT_TYPE.RESULT_CONFIRMED).Ascii(m.DeviceType));
                Event(CommandId.WM_EVENT_NDFU_ACTIVATION, new PayloadWriter().Word((uint)MODULE_NDFU_ACTIVATION_TYPE.NDFU_ACTIVATION_CONFIRMED)
                    .Ascii(m.DeviceType).Ascii(m.OperatorName).Ascii(m.HomeCode));
            });
            return Ok();
        }

        /// <summary>
        /// Activating a downloaded upgrade makes its configuration the current one.
        /// </summary>
        private Answer ActivationResponse(Request r)
        {
            bool allow = r.Payload.Word() != 0;
            if (m.UpgradeState != (uint)MODULE_UPDATE_STATE_TYPE.STATE_UPDATE_COMPLETION)
                return Fail(WMCoreErrors.WM_INVALID_PARAMETER);
            if (allow)
            {
                m.FirmwareVersion = m.UpgradeTarget;
                m.UpgradeType = (uint)MODULE_UPGRADE_TYPE.NO_UPGRADE_NEEDED;
                m.UpgradeState = (uint)MODULE_UPDATE_STATE_TYPE.STATE_UPDATED;
                m.UpgradeTarget = "";
                m_service.Later(100, () => Event(CommandId.WM_EVENT_UPGRADE_RESULT, new PayloadWriter().Word((uint)MODULE_UPGRADE_RESULT_TYPE.RESULT_ACTIVATED).Ascii(m.DeviceType)));
            }
            return Ok();
        }
        #endregion
    }
}
