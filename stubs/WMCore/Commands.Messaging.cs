// Stand-in for the WMCore service (the Windows service the library's WMCore back end talks to
// over loopback TCP). This file: the SMS, phonebook, profile, GPS, certificate and module
// upgrade commands of the simulated modem, and the outside stimuli (an SMS arriving, a SUPL
// request, an upgrade offer) that tests can trigger.
using System;
using System.Collections.Generic;
using System.IO;
using Calvalin.MBM;
using Calvalin.Mbm.Internal;

namespace WMCore
{
    internal partial class Commands
    {
        private void AddMessagingHandlers()
        {
            Dictionary<CommandId, Func<Request, Answer>> more = new Dictionary<CommandId, Func<Request, Answer>>
            {
                // SMS. One index space for all messages; text and PDU messages are read back in
                // the form they were stored in.
                { CommandId.WM_CMD_SMS_READ_ALL_MSG, r => ReadAll(r, false) },
                { CommandId.WM_CMD_SMS_READ_ALL_PDU, r => ReadAll(r, true) },
                { CommandId.WM_CMD_SMS_READ_MSG, r => ReadOne(r, false) },
                { CommandId.WM_CMD_SMS_READ_PDU, r => ReadOne(r, true) },
                { CommandId.WM_CMD_SMS_DELETE_MSG, DeleteSms },
                { CommandId.WM_CMD_SMS_DELETE_PDU, DeleteSms },
                { CommandId.WM_CMD_SMS_SAVE_MSG, r => SaveSms(r, false) },
                { CommandId.WM_CMD_SMS_SAVE_PDU, r => SaveSms(r, true) },
                { CommandId.WM_CMD_SMS_SEND_MSG, r => SendSms(r, false) },
                { CommandId.WM_CMD_SMS_SEND_PDU, r => SendSms(r, true) },
                { CommandId.WM_CMD_SMS_SEND_STORED_MSG, r => SendStored(r, false) },
                { CommandId.WM_CMD_SMS_SEND_STORED_PDU, r => SendStored(r, true) },
                { CommandId.WM_CMD_SMS_GET_CONFIG, r => Ok(WriteSmsConfig()) },
                { CommandId.WM_CMD_SMS_SET_CONFIG, SetSmsConfig },
                { CommandId.WM_CMD_SET_DEFAULT_SMS_SETTINGS_MSG, r => { m.ResetSmsConfig(); return Ok(WriteSmsConfig()); } },
                { CommandId.WM_CMD_GET_SERVICE_CENTER_NUMBER, r => Ok(new PayloadWriter().Ascii(m.SmsConfig.serviceCenter)) },
                { CommandId.WM_CMD_SMS_PREFERRED_STORAGE, SetPreferredStorage },
                { CommandId.WM_CMD_SMS_ENABLE, r => { uint mode = r.Payload.Word(); if (mode > 2) return Fail(WMCoreErrors.WM_INVALID_PARAMETER); m.SmsMode = mode; return Ok(); } },
                { CommandId.WM_CMD_GET_SMS_SERVICE, r => Ok(new PayloadWriter().Word(m.SmsService)) },
                { CommandId.WM_CMD_SET_SMS_SERVICE, r => { uint service = r.Payload.Word(); if (service > 3) return Fail(WMCoreErrors.WM_INVALID_PARAMETER); m.SmsService = service; return Ok(); } },
                { CommandId.WM_CMD_GET_SMS_STORAGE_STATUS_MSG, r => Ok(WriteStorageStatus()) },
                { CommandId.WM_CMD_GET_SMS_STORAGE_STATUS_PDU, r => Ok(WriteStorage(m.Mem1).Bytes(WriteStorage(m.Mem2).ToArray()).Bytes(WriteStorage(m.Mem3).ToArray())) },
                { CommandId.WM_CMD_SMS_UNREAD_PDUS, r => { StoredSms first = m.Messages.Find(s => s.Status == 0); return Ok(new PayloadWriter().Word(m.Messages.FindAll(s => s.Status == 0).Count).Word(first == null ? 0 : first.Index)); } },

                // Phonebook (on the SIM)
                { CommandId.WM_CMD_PB_GET_STOREINFO, r => SimGated(new PayloadWriter().Word(m.PhoneBookCapacity - m.PhoneBook.Count).Word(m.PhoneBook.Count)) },
                { CommandId.WM_CMD_PB_READ_ALL, r => SimGated(WritePhoneBook()) },
                { CommandId.WM_CMD_PB_WRITE_ENTRY, WritePhoneBookEntry },
                { CommandId.WM_CMD_PB_DELETE_ENTRY, r => { WMCoreErrors error = SimError(); if (error != WMCoreErrors.WM_NO_ERRORS) return Fail(error); return m.PhoneBook.Remove(r.Payload.Int()) ? Ok() : Fail(WMCoreErrors.WM_INVALID_PARAMETER); } },

                // Profiles
                { CommandId.WM_CMD_PROFILE_GET_CURRENT, r => m.CurrentProfile.HasValue ? Ok(WriteCurrentProfile(m.CurrentProfile.Value)) : Fail(WMCoreErrors.WM_NO_PROFILE_SET) },
                { CommandId.WM_CMD_PROFILE_GET_LIST, r => Ok(WriteProfileList(false)) },
                { CommandId.WM_CMD_PROFILE_GET_EXTENDED_LIST, r => Ok(WriteProfileList(true)) },
                { CommandId.WM_CMD_PROFILE_UPDATE, UpdateProfile },
                { CommandId.WM_CMD_PROFILE_DELETE, DeleteProfile },
                { CommandId.WM_CMD_PROFILE_SET_CURRENT, SetCurrentProfile },
                { CommandId.WM_CMD_PROFILE_IMPORT_LIST, ImportProfiles },

                // GPS
                { CommandId.WM_CMD_GET_GPS_COMPORT, r => Ok(new PayloadWriter().Word(m.GpsPort)) },
                { CommandId.WM_CMD_GET_GPS_STATE, r => Ok(new PayloadWriter().Word(m.GpsMode).Word(m.GpsFix).Word(m.GpsStatus).Word(m.GpsTemperature).Word(m.GpsAgps)) },
                { CommandId.WM_CMD_GPS_CONTROL, GpsControl },
                { CommandId.WM_CMD_GET_GPS_SUPPORT, r => Ok(new PayloadWriter().Word(1).Word(1).Word(1).Word(1)) },
                { CommandId.WM_CMD_SET_GPS_SUPL_CONFIG, SetSupl },
                { CommandId.WM_CMD_GET_GPS_SUPL_CONFIG, r => Ok(WriteSupl()) },
                { CommandId.WM_CMD_GPS_SUPL_NOTIF_RESP, r => m.PendingSuplNotifications.Remove(r.Payload.Int()) ? Ok() : Fail(WMCoreErrors.WM_INVALID_PARAMETER) },
                { CommandId.WM_CMD_GPS_GET_POSITION, r => m.GpsStatus == 2 ? Ok(WritePosition()) : Fail(WMCoreErrors.WM_NO_VALID_DATA, new PayloadWriter().Bytes(new byte[30])) },
                { CommandId.WM_CMD_SET_GPS_AUTOSENSING, r => { m.AutoSensing = new GpsAutoSensingConfig { isAutoSensingEnabled = r.Payload.Word() != 0, gpsMode = (GPSMode)r.Payload.Word(), fixInterrval = r.Payload.Int() }; return Ok(); } },
                { CommandId.WM_CMD_GET_GPS_AUTOSENSING, r => Ok(new PayloadWriter().Word(m.AutoSensing.isAutoSensingEnabled ? 1 : 0).Word((uint)m.AutoSensing.gpsMode).Word(m.AutoSensing.fixInterrval)) },
                { CommandId.WM_CMD_GPS_ENABLE_ASSISTANCE_DATA_EVENT, r => { m.AssistanceDataEvent = true; return Ok(); } },
                { CommandId.WM_CMD_GPS_DISABLE_ASSISTANCE_DATA_EVENT, r => { m.AssistanceDataEvent = false; return Ok(); } },
                { CommandId.WM_CMD_GPS_GET_ASSISTANCE_DATA_EVENT_STATE, r => Ok(new PayloadWriter().Word(m.AssistanceDataEvent ? 1 : 0)) },
                { CommandId.WM_CMD_GPS_ALLOW_ASSISTANCE_DATA_DOWNLOAD, r => { m.AllowAssistanceDataDownload = r.Payload.Word() != 0; return Ok(); } },

                // The simulated modem raises no unknown-certificate or provisioning-document
                // notifications, so no message id is one it waits an answer for.
                { CommandId.WM_CMD_CERTIFICATE_UNKNOWN_RESP, r => Fail(WMCoreErrors.WM_INVALID_PARAMETER) },
                { CommandId.WM_CMD_PROVISIONING_DOCUMENT_RESP, r => Fail(WMCoreErrors.WM_INVALID_PARAMETER) },

                // Module upgrade
                { CommandId.WM_CMD_UPGRADE_GET_INFO, r => Ok(new PayloadWriter().Word(m.UpgradeType).Word(m.UpgradeState).Ascii(m.DeviceType).Ascii(m.FirmwareVersion).Ascii(m.UpgradeTarget)) },
                { CommandId.WM_CMD_UPGRADE_RESP, UpgradeResponse },
                { CommandId.WM_CMD_UPGRADE_ACTIVATION_RESP, ActivationResponse },
                { CommandId.WM_CMD_NDFU_ACTIVATION_RESP, ActivationResponse },
            };
            foreach (KeyValuePair<CommandId, Func<Request, Answer>> handler in more)
            {
                m_handlers.Add(handler.Key, handler.Value);
            }
        }

        #region SMS
        /// <summary>
        /// SMSREC: index, 3GPP status, reply request, class, on SIM, attachment, time stamp
        /// (unused by the client), ASCII phone, UTF-16 text. PDUREC: index, status, size, PDU.
        /// </summary>
        private static void WriteSms(PayloadWriter w, StoredSms sms)
        {
            if (sms.IsPdu)
            {
                w.Word(sms.Index).Word(sms.Status).Word(sms.PduSize).Ascii(sms.Pdu);
                return;
            }
            bool onSim = sms.Storage == ModemState.StorageSim;
            w.Word(sms.Index).Word(sms.Status).Word(0).Word(onSim ? (uint)SMSClass.SIM : (uint)SMSClass.Module)
                .Word(onSim ? 1 : 0).Word((uint)SMSAttachment.None).Word(0).Ascii(sms.Phone).Unicode(sms.Text);
        }

        /// <summary>
        /// The read parameter is the 3GPP status to list (0 unread, 1 read, 2 unsent, 3 sent),
        /// or 4 for all. Listed unread messages become read.
        /// </summary>
        private Answer ReadAll(Request r, bool pdu)
        {
            uint filter = r.Payload.Word();
            List<StoredSms> found = m.Messages.FindAll(s => s.IsPdu == pdu && (filter == 4 || s.Status == filter));
            found.Sort((a, b) => a.Index.CompareTo(b.Index));
            PayloadWriter w = new PayloadWriter().Word(found.Count);
            foreach (StoredSms sms in found)
            {
                WriteSms(w, sms);
                if (sms.Status == 0)
                    sms.Status = 1;
            }
            return Ok(w);
        }

        private Answer ReadOne(Request r, bool pdu)
        {
            int index = r.Payload.Int();
            StoredSms sms = m.Messages.Find(s => s.Index == index && s.IsPdu == pdu);
            if (sms == null)
                return Fail(WMCoreErrors.WM_INVALID_PARAMETER);
            PayloadWriter w = new PayloadWriter();
            WriteSms(w, sms);
            if (sms.Status == 0)
                sms.Status = 1;
            return Ok(w);
        }

        /// <summary>
        /// Parameter 0 deletes the message at the index; 1 read, 2 read and sent, 3 read and
        /// unsent, 4 all. The reply word is 0, or the API error when nothing was at the index.
        /// </summary>
        private Answer DeleteSms(Request r)
        {
            uint param = r.Payload.Word();
            int index = r.Payload.Int();
            if (param == 0)
            {
                if (m.Messages.RemoveAll(s => s.Index == index) == 0)
                    return Fail(WMCoreErrors.WM_INVALID_PARAMETER, new PayloadWriter().Word((uint)Errors.INVALID_PARAMETER));
                return Ok(new PayloadWriter().Word(0));
            }
            if (param > 4)
                return Fail(WMCoreErrors.WM_INVALID_PARAMETER, new PayloadWriter().Word((uint)Errors.INVALID_PARAMETER));
            m.Messages.RemoveAll(s => param == 4 || s.Status == 1 || (param == 2 && s.Status == 3) || (param == 3 && s.Status == 2));
            return Ok(new PayloadWriter().Word(0));
        }

        /// <summary>
        /// Stores a message as unsent in the write storage (mem2); replies with its index.
        /// </summary>
        private Answer SaveSms(Request r, bool pdu)
        {
            StoredSms sms = ReadSubmitted(r, pdu);
            sms.Status = 2;
            if (!Store(sms, m.Mem2))
                return Fail(WMCoreErrors.WM_SMS_MEMORY_FULL, new PayloadWriter().Word(0));
            return Ok(new PayloadWriter().Word(sms.Index));
        }

        private StoredSms ReadSubmitted(Request r, bool pdu)
        {
            if (pdu)
            {
                int size = r.Payload.Int();
                return new StoredSms { IsPdu = true, PduSize = size, Pdu = r.Payload.Ascii() };
            }
            string phone = r.Payload.Ascii();
            return new StoredSms { Phone = phone, Text = r.Payload.Unicode() };
        }

        /// <summary>
        /// Puts a message at the lowest free index if its storage has room.
        /// </summary>
        private bool Store(StoredSms sms, uint storage)
        {
            if (m.FreeSmsSlots(storage) <= 0)
                return false;
            int index = 1;
            while (m.Messages.Exists(s => s.Index == index))
            {
                index++;
            }
            sms.Index = index;
            sms.Storage = storage;
            m.Messages.Add(sms);
            return true;
        }

        /// <summary>
        /// Sending needs a ready SIM and a network. Replies with the message reference; a
        /// delivery report follows when the configuration asks for one, and a text message sent
        /// to the modem's own number arrives as a received one.
        /// </summary>
        private Answer SendSms(Request r, bool pdu)
        {
            return Send(ReadSubmitted(r, pdu));
        }

        private Answer SendStored(Request r, bool pdu)
        {
            int index = r.Payload.Int();
            StoredSms sms = m.Messages.Find(s => s.Index == index && s.IsPdu == pdu);
            if (sms == null)
                return Fail(WMCoreErrors.WM_INVALID_PARAMETER, new PayloadWriter().Word(0));
            Answer answer = Send(sms);
            if (answer.Error == WMCoreErrors.WM_NO_ERRORS)
                sms.Status = 3;
            return answer;
        }

        private Answer Send(StoredSms sms)
        {
            WMCoreErrors error = SimError();
            if (error == WMCoreErrors.WM_NO_ERRORS && !m.Registered)
                error = WMCoreErrors.WM_CME30_NO_NETWORK_SERVICE;
            if (error != WMCoreErrors.WM_NO_ERRORS)
                return Fail(error, new PayloadWriter().Word(0));
            int reference = m.NextMessageReference;
            m.NextMessageReference = (m.NextMessageReference + 1) % 256;
            if (m.SmsConfig.deliveryReport)
                m_service.Later(100, () => Event(CommandId.WM_EVENT_SMS_RECIVED_DELIVERY_REPORT, new PayloadWriter().Word(reference).Word((uint)SMS_STATUS.SMS_RECIVED_BT_SME)));
            if (!sms.IsPdu && Digits(sms.Phone) == Digits(m.Msisdn))
                m_service.Later(100, () => ReceiveSms(m.Msisdn, sms.Text));
            return Ok(new PayloadWriter().Word(reference));
        }

        private static string Digits(string phone)
        {
            return new string(Array.FindAll((phone ?? "").ToCharArray(), char.IsDigit));
        }

        /// <summary>
        /// A message arrives into the receive storage (mem3), or the storage full event is sent
        /// when there is no room.
        /// </summary>
        internal void ReceiveSms(string from, string text)
        {
            StoredSms sms = new StoredSms { Phone = from, Text = text, Status = 0 };
            if (!Store(sms, m.Mem3))
            {
                Event(CommandId.WM_EVENT_SMS_MEMORY_FULL, WriteStorageStatus());
                return;
            }
            PayloadWriter w = new PayloadWriter();
            WriteSms(w, sms);
            Event(CommandId.WM_EVENT_SMS_RECIVED_MSG, w);
        }

        private PayloadWriter WriteSmsConfig()
        {
            return new PayloadWriter().Word((uint)m.SmsConfig.validityPeriod).Word(m.SmsConfig.deliveryReport ? 1 : 0)
                .Word(m.SmsConfig.requestReply ? 1 : 0).Word((uint)m.SmsConfig.connectionType).Ascii(m.SmsConfig.serviceCenter);
        }

        private Answer SetSmsConfig(Request r)
        {
            m.SmsConfig = new SMSConfig
            {
                validityPeriod = (SMSValidityPeriod)r.Payload.Word(),
                deliveryReport = r.Payload.Word() == 1,
                requestReply = r.Payload.Word() == 1,
                connectionType = (SMSConnectionType)r.Payload.Word(),
                serviceCenter = r.Payload.Ascii(),
            };
            return Ok();
        }

        private Answer SetPreferredStorage(Request r)
        {
            uint[] mem = { r.Payload.Word(), r.Payload.Word(), r.Payload.Word() };
            if (Array.Exists(mem, s => s != ModemState.StorageMe && s != ModemState.StorageSim))
                return Fail(WMCoreErrors.WM_INVALID_PARAMETER);
            m.Mem1 = mem[0];
            m.Mem2 = mem[1];
            m.Mem3 = mem[2];
            return Ok();
        }

        /// <summary>
        /// Device full, SIM full, messages on the device, free on the device, messages on the
        /// SIM, free on the SIM.
        /// </summary>
        private PayloadWriter WriteStorageStatus()
        {
            int freeMe = m.FreeSmsSlots(ModemState.StorageMe);
            int freeSim = m.FreeSmsSlots(ModemState.StorageSim);
            return new PayloadWriter().Word(freeMe == 0 ? 1 : 0).Word(freeSim == 0 ? 1 : 0)
                .Word(m.SmsCapacityMe - freeMe).Word(freeMe).Word(m.SmsCapacitySim - freeSim).Word(freeSim);
        }

        private PayloadWriter WriteStorage(uint storage)
        {
            int free = m.FreeSmsSlots(storage);
            int capacity = storage == ModemState.StorageMe ? m.SmsCapacityMe : m.SmsCapacitySim;
            return new PayloadWriter().Word(storage).Word(capacity - free).Word(free);
        }
        #endregion

        #region Phonebook
        private PayloadWriter WritePhoneBook()
        {
            PayloadWriter w = new PayloadWriter().Word(m.PhoneBook.Count);
            foreach (PhoneBookPost post in m.PhoneBook.Values)
            {
                w.Word(post.index).Unicode(post.number).Unicode(post.name);
            }
            return w;
        }

        /// <summary>
        /// Writes an entry at its index, or at the first free one when the index is 0 or less.
        /// </summary>
        private Answer WritePhoneBookEntry(Request r)
        {
            WMCoreErrors error = SimError();
            if (error != WMCoreErrors.WM_NO_ERRORS)
                return Fail(error);
            PhoneBookPost post = new PhoneBookPost { index = r.Payload.Int(), number = r.Payload.Unicode(), name = r.Payload.Unicode() };
            if (post.index <= 0)
            {
                post.index = 1;
                while (m.PhoneBook.ContainsKey(post.index))
                {
                    post.index++;
                }
            }
            if (post.index > m.PhoneBookCapacity)
                return Fail(WMCoreErrors.WM_INVALID_PARAMETER);
            m.PhoneBook[post.index] = post;
            return Ok();
        }
        #endregion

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
