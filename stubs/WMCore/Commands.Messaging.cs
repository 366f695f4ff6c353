// Stand-in for the WMCore service (the Windows service the library's WMCore back end talks to
// over loopback TCP). This file: the handler table of the SMS, phonebook, profile, GPS,
// certificate and module upgrade commands, and the SMS and phonebook commands themselves
// (with an SMS arriving from outside, as text or as a PDU, which tests can trigger).
using System;
using System.Collections.Generic;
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

        /// <summary>
        /// A message arrives as a PDU (hex, SMSC part first) into the receive storage (mem3), as
        /// a modem in PDU mode keeps it: the PDU commands list it, unread until it is read.
        /// </summary>
        internal void ReceiveSmsPdu(string pdu)
        {
            int smscOctets = Convert.ToInt32(pdu.Substring(0, 2), 16) + 1;
            StoredSms sms = new StoredSms { IsPdu = true, Pdu = pdu, PduSize = pdu.Length / 2 - smscOctets, Status = 0 };
            if (!Store(sms, m.Mem3))
            {
                Event(CommandId.WM_EVENT_SMS_MEMORY_FULL, WriteStorageStatus());
                return;
            }
            PayloadWriter w = new PayloadWriter();
            WriteSms(w, sms);
            Event(CommandId.WM_EVENT_SMS_RECIVED_PDU, w);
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
    }
}
