// Stand-in for the WMCore service (the Windows service the library's WMCore back end talks to
// over loopback TCP). This file: the command dispatch, and the device, radio, network,
// connection and SIM commands. Every answer is computed from ModemState; the events that follow
// an action are sent after its reply, spaced out, because the client handles each event on a
// thread of its own.
using System;
using System.Collections.Generic;
using System.Threading;
using Calvalin.MBM;
using Calvalin.Mbm.Internal;

namespace WMCore
{
    /// <summary>
    /// The result of a command: a raw WMCoreErrors code and the response payload.
    /// </summary>
    internal class Answer
    {
        internal WMCoreErrors Error;
        internal byte[] Payload;
    }

    internal partial class Commands
    {
        private static readonly byte[] None = new byte[0];

        private readonly WMCoreService m_service;
        private readonly ModemState m;
        private readonly Dictionary<CommandId, Func<Request, Answer>> m_handlers;
        private Timer m_rssiTimer;

        internal Commands(WMCoreService service, ModemState modem)
        {
            m_service = service;
            m = modem;
            m_handlers = new Dictionary<CommandId, Func<Request, Answer>>
            {
                // Device information
                { CommandId.WM_CMD_GET_IMEI, r => Ok(new PayloadWriter().Ascii(m.Imei)) },
                { CommandId.WM_CMD_GET_IMSI, r => SimGated(new PayloadWriter().Ascii(m.Imsi)) },
                { CommandId.WM_CMD_GET_ICCID, r => m.SimInserted ? Ok(new PayloadWriter().Ascii(m.Iccid)) : Fail(WMCoreErrors.WM_CME10_SIM_NOT_INSERTED) },
                { CommandId.WM_CMD_GET_MSISDN, r => SimGated(new PayloadWriter().Ascii(m.Msisdn)) },
                { CommandId.WM_CMD_GET_DEVICETYPE, r => Ok(new PayloadWriter().Ascii(m.DeviceType)) },
                { CommandId.WM_CMD_GET_FIRMWARE_VERSION, r => Ok(new PayloadWriter().Ascii(m.FirmwareVersion + ";" + m.FirmwareBuildDate)) },
                { CommandId.WM_CMD_GET_HARDWARE_VERSION, r => Ok(new PayloadWriter().Ascii(m.HardwareVersion)) },
                { CommandId.WM_CMD_GET_DRIVER_VERSION, r => Ok(new PayloadWriter().Ascii(m.DriverVersion)) },
                { CommandId.WM_CMD_GET_CUSTOMIZATION_VERSION, r => Ok(new PayloadWriter().Ascii(m.Customization)) },
                { CommandId.WM_CMD_GET_FIRMWARE_PRODUCT, r => Ok(new PayloadWriter().Ascii(m.FirmwareProduct)) },
                { CommandId.WM_CMD_GET_NETWORK_CUSTOMIZATION_VERSION, r => Ok(new PayloadWriter().Ascii(m.NetworkCustomization)) },
                { CommandId.WM_CMD_GET_DEVICE_MANUFACTURER, r => Ok(new PayloadWriter().Ascii(m.Manufacturer)) },
                { CommandId.WM_CMD_GET_MNC_LENGTH, r => Ok(new PayloadWriter().Word(m.MncLength)) },
                { CommandId.WM_GET_DIAGNOSIS, r => Ok(new PayloadWriter().Word(m.ModuleAvailable ? (uint)DeviceState.DeviceAviable : 0).Word(0)) },
                { CommandId.WM_CMD_CUSTOM_AT_COMMAND, AtCommand },
                { CommandId.WM_CMD_RESET, Reset },
                { CommandId.WM_CMD_REQUEST_STATUS_REPORT, r => { ReportStatus(); return Ok(); } },

                // Radio and persistent configuration
                { CommandId.WM_CMD_GET_RADIO_STATE, r => Ok(new PayloadWriter().Word(m.Radio)) },
                { CommandId.WM_CMD_SET_RADIO_STATE, SetRadio },
                { CommandId.WM_CMD_CONFIG_GET_AUTORADIO, r => Ok(new PayloadWriter().Word(m.AutoRadio)) },
                { CommandId.WM_CMD_CONFIG_SET_AUTORADIO, r => { uint v = r.Payload.Word(); if (!IsRadioState(v)) return Fail(WMCoreErrors.WM_INVALID_PARAMETER); m.AutoRadio = v; return Ok(); } },
                { CommandId.WM_CMD_CONFIG_GET_AUTOCONNECT, r => Ok(new PayloadWriter().Word(m.AutoConnect ? 1 : 0)) },
                { CommandId.WM_CMD_CONFIG_SET_AUTOCONNECT, r => { m.AutoConnect = r.Payload.Word() != 0; return Ok(); } },
                { CommandId.WM_CMD_CONFIG_GET_ALLOW_AUTOCONNECT_AFTER_SLEEP, r => Ok(new PayloadWriter().Word(m.AutoConnectAfterSleep ? 1 : 0)) },
                { CommandId.WM_CMD_CONFIG_SET_ALLOW_AUTOCONNECT_AFTER_SLEEP, r => { m.AutoConnectAfterSleep = r.Payload.Word() != 0; return Ok(); } },
                // Read back as a RADIO_STATE by the client: 1 (full functionality) means "keep".
                { CommandId.WM_CMD_CONFIG_GET_KEEP_RADIOSTATE_DURING_SLEEP, r => Ok(new PayloadWriter().Word(m.KeepRadioInSleep ? 1 : 0)) },
                { CommandId.WM_CMD_CONFIG_SET_KEEP_RADIOSTATE_DURING_SLEEP, r => { m.KeepRadioInSleep = r.Payload.Word() != 0; return Ok(); } },
                { CommandId.WM_CMD_CONFIG_GET_KEEP_RADIOSTATE_DURING_SHUTDOWN, r => Ok(new PayloadWriter().Word(m.KeepRadioInShutdown ? 1 : 0)) },
                { CommandId.WM_CMD_CONFIG_SET_KEEP_RADIOSTATE_DURING_SHUTDOWN, r => { m.KeepRadioInShutdown = r.Payload.Word() != 0; return Ok(); } },
                { CommandId.WM_CMD_GET_W_DISABLE_STATE, r => Ok(new PayloadWriter().Word(m.WirelessDisable)) },
                { CommandId.WM_CMD_GET_FREQUENCY_BANDS, r => Ok(WriteBands()) },
                { CommandId.WM_CMD_SET_FREQUENCY_BANDS, SetBands },
                { CommandId.WM_CMD_GET_CHANNEL_INFO, r => { FrequencyBands band = CurrentBand(); return Ok(new PayloadWriter().Word((uint)band).Word(Channel(band))); } },
                { CommandId.WM_CMD_GET_CURRENT_NETWORK_SETTING, r => Ok(new PayloadWriter().Ascii(NetworkSetting())) },

                // Registration and network selection
                { CommandId.WM_CMD_GET_NETWORK_STATUS, r => Ok(WriteNetworkStatus()) },
                { CommandId.WM_CMD_GET_REGISTRATION_STATE, r => Ok(new PayloadWriter().Word(m.Registration).Word(m.Registration)) },
                { CommandId.WM_CMD_GET_OPERATOR_DISPLAYSTRING, r => Ok(new PayloadWriter().Ascii(m.Registered ? m.SelectedNetwork.Name : "")) },
                { CommandId.WM_CMD_GET_OPERATOR_DISPLAYSTRING_W, r => Ok(new PayloadWriter().Unicode(m.Registered ? m.SelectedNetwork.Name : "")) },
                { CommandId.WM_CMD_GET_CELLID, r => m.Registered ? Ok(new PayloadWriter().Ascii(m.CellId)) : Fail(WMCoreErrors.WM_NO_VALID_DATA, new PayloadWriter().Ascii("")) },
                { CommandId.WM_CMD_GET_LAC, r => m.Registered ? Ok(new PayloadWriter().Ascii(m.Lac)) : Fail(WMCoreErrors.WM_NO_VALID_DATA, new PayloadWriter().Ascii("")) },
                { CommandId.WM_CMD_GET_SYSTEM_INDICATORS, r => Ok(new PayloadWriter().Ascii(string.Format("5,{0},{1},0,0,0,0", m.SignalBars, m.Registered ? 1 : 0))) },
                { CommandId.WM_CMD_GET_PLMNSEL_MODE, r => Ok(new PayloadWriter().Word(m.ManualSelection ? 1 : 0)) },
                { CommandId.WM_CMD_SET_PLMNSEL_MODE, SetPlmnSelection },
                { CommandId.WM_CMD_GET_IS_MANUAL_SELECTION_MODE_ALLOWED, r => Ok(new PayloadWriter().Word(m.ManualSelectionAllowed ? 1 : 0)) },
                { CommandId.WM_CMD_REQUEST_PLMN_LIST, PlmnList },
                { CommandId.WM_CMD_SET_RSSI_REPORTING, SetRssiReporting },
                { CommandId.WM_CMD_GET_RSSI_REPORTING, r => Ok(new PayloadWriter().Word(m.RssiInterval).Word(m.RssiLevel)) },

                // Connection and statistics (counters: low word, then a zero high word)
                { CommandId.WM_CMD_CONNECT_NDIS, Connect },
                { CommandId.WM_CMD_DISCONNECT, Disconnect },
                { CommandId.WM_CMD_GET_CONNECTION_STATE, r => Ok(new PayloadWriter().Word(m.Connection)) },
                { CommandId.WM_CMD_GET_NETWORK_STATS, r => Ok(new PayloadWriter().Word(m.SessionTxBytes).Word(0).Word(m.SessionRxBytes).Word(0).Word(m.SessionMilliseconds).Word(0)) },
                { CommandId.WM_CMD_GET_ACC_NETWORK_STATS, r => Ok(new PayloadWriter().Word(m.AccTxBytes + m.SessionTxBytes).Word(0).Word(m.AccRxBytes + m.SessionRxBytes).Word(0).Word(m.AccMilliseconds + m.SessionMilliseconds).Word(0)) },
                { CommandId.WM_CMD_RESET_ACC_NETWORK_STATS, r => { m.AccTxBytes = m.AccRxBytes = m.AccMilliseconds = 0; return Ok(); } },
                { CommandId.WM_CMD_GET_IP_ADDRESS, r => Ok(new PayloadWriter().Ascii(m.IpAddress)) },
                { CommandId.WM_CMD_GET_DNS_ADDRESS, r => Ok(new PayloadWriter().Ascii(m.Dns1).Ascii(m.Dns2)) },
                { CommandId.WM_CMD_SET_DNS_ADDRESS, SetDns },
                { CommandId.WM_CMD_GET_DISCONNECT_CAUSE, r => Ok(new PayloadWriter().Word(m.LastCause)) },

                // SIM
                { CommandId.WM_CMD_GET_SIMLOCK_STATE, r => Ok(new PayloadWriter().Word(m.SimLockState)) },
                { CommandId.WM_CMD_UNLOCK_SIM, UnlockSim },
                { CommandId.WM_CMD_CHANGE_SIM_PASSWORD, ChangePin },
                { CommandId.WM_CMD_QUERY_SIMLOCK_FACILITY, r => Ok(new PayloadWriter().Word(QueryFacility(r.Payload.Word()))) },
                { CommandId.WM_CMD_ENABLE_SIMLOCK_FACILITY, r => SetFacility(r, true) },
                { CommandId.WM_CMD_DISABLE_SIMLOCK_FACILITY, r => SetFacility(r, false) },
                { CommandId.WM_CMD_GET_PIN_INFORMATION, r => Ok(PinPukLeft()) },
            };
            AddMessagingHandlers();
        }

        /// <summary>
        /// Answers a request; a command the simulated modem does not know is answered "not
        /// supported". A handler returning null replies later itself.
        /// </summary>
        internal void Handle(Request r)
        {
            Func<Request, Answer> handler;
            if (!m_handlers.TryGetValue(r.CmdId, out handler))
            {
                r.Reply(WMCoreErrors.WM_NOT_SUPPORTED, None);
                return;
            }
            Answer answer = handler(r);
            if (answer != null)
            {
                r.Reply(answer.Error, answer.Payload);
            }
        }

        internal void Stop()
        {
            if (m_rssiTimer != null)
                m_rssiTimer.Dispose();
        }

        #region Helpers
        private static Answer Ok()
        {
            return new Answer { Error = WMCoreErrors.WM_NO_ERRORS, Payload = None };
        }

        private static Answer Ok(PayloadWriter payload)
        {
            return new Answer { Error = WMCoreErrors.WM_NO_ERRORS, Payload = payload.ToArray() };
        }

        private static Answer Fail(WMCoreErrors error)
        {
            return new Answer { Error = error, Payload = None };
        }

        private static Answer Fail(WMCoreErrors error, PayloadWriter payload)
        {
            return new Answer { Error = error, Payload = payload.ToArray() };
        }

        private void Event(CommandId eventId, PayloadWriter payload)
        {
            m_service.Broadcast(eventId, payload == null ? None : payload.ToArray());
        }

        /// <summary>
        /// Why the SIM cannot be used now, or WM_NO_ERRORS when it is ready.
        /// </summary>
        private WMCoreErrors SimError()
        {
            if (!m.SimInserted)
                return WMCoreErrors.WM_CME10_SIM_NOT_INSERTED;
            switch ((SIMLOCK_STATE)m.SimState)
            {
                case SIMLOCK_STATE.SIM_READY: return WMCoreErrors.WM_NO_ERRORS;
                case SIMLOCK_STATE.SIM_PIN_LOCKED: return WMCoreErrors.WM_CME11_SIM_PIN_REQUIRED;
                case SIMLOCK_STATE.SIM_PUK_LOCKED: return WMCoreErrors.WM_CME12_SIM_PUK_REQUIRED;
                default: return WMCoreErrors.WM_CME3_OPERATION_NOT_ALLOWED;
            }
        }

        private Answer SimGated(PayloadWriter payload)
        {
            WMCoreErrors error = SimError();
            return error == WMCoreErrors.WM_NO_ERRORS ? Ok(payload) : Fail(error, new PayloadWriter().Ascii(""));
        }

        private static bool IsRadioState(uint value)
        {
            return value == 1 || value == 4 || value == 5 || value == 6;
        }

        private PayloadWriter WriteNetworkStatus()
        {
            Network network = m.Registered ? m.SelectedNetwork : null;
            return new PayloadWriter().Word(m.Registration).Word(m.Service)
                .Ascii(network == null ? "" : network.Name).Ascii(network == null ? "" : network.Code);
        }

        private PayloadWriter WriteBands()
        {
            PayloadWriter w = new PayloadWriter().Word(m.Bands.Count);
            foreach (FrequencyBand band in m.Bands)
            {
                w.Word((uint)band.type).Word(band.isEnabled ? 1 : 0);
            }
            return w;
        }

        /// <summary>
        /// The band in use: the first enabled GSM band on 2G only, else the first enabled WCDMA
        /// band (or any enabled band); none when not registered.
        /// </summary>
        private FrequencyBands CurrentBand()
        {
            if (!m.Registered)
                return FrequencyBands.NoBand;
            bool gsm = m.Radio == (uint)RADIO_STATE.RADIO_2G_ONLY;
            FrequencyBand found = m.Bands.Find(b => b.isEnabled && (b.type >= FrequencyBands.GsmGsm850) == gsm);
            if (!found.isEnabled)
                found = m.Bands.Find(b => b.isEnabled);
            return found.isEnabled ? found.type : FrequencyBands.NoBand;
        }

        /// <summary>
        /// A channel number inside the band: the middle downlink (U)ARFCN of the common bands.
        /// </summary>
        private static uint Channel(FrequencyBands band)
        {
            switch (band)
            {
                case FrequencyBands.Wcdma1: return 10700;
                case FrequencyBands.Wcdma2: return 9800;
                case FrequencyBands.Wcdma5: return 4400;
                case FrequencyBands.Wcdma8: return 3012;
                case FrequencyBands.GsmGsm850: return 190;
                case FrequencyBands.GsmPgsm900: case FrequencyBands.GsmEgsm900: return 62;
                case FrequencyBands.GsmDcs1800: return 698;
                case FrequencyBands.GsmPcs1900: return 661;
                case FrequencyBands.NoBand: return 0;
                default: return 1;
            }
        }

        private string NetworkSetting()
        {
            switch ((RADIO_STATE)m.Radio)
            {
                case RADIO_STATE.RADIO_FULL_FUNCTIONALITY: return "3G preferred";
                case RADIO_STATE.RADIO_2G_ONLY: return "2G only";
                case RADIO_STATE.RADIO_3G_ONLY: return "3G only";
                default: return "Radio off";
            }
        }

        private PayloadWriter PinPukLeft()
        {
            return new PayloadWriter().Word(m.PinLeft).Word(m.PukLeft);
        }
        #endregion

        #region Status and events that follow a change
        /// <summary>
        /// The whole device state as events: module, radio, SIM, then registration and the rest,
        /// the connection last (the client ignores a connection reported before the radio).
        /// </summary>
        internal void ReportStatus()
        {
            m_service.Later(0, () =>
            {
                Event(CommandId.WM_EVENT_MODULE_STATE, new PayloadWriter().Word(m.ModuleAvailable ? (uint)DeviceState.DeviceAviable : 0));
                if (!m.ModuleAvailable)
                    return;
                Event(CommandId.WM_EVENT_INITIALIZATION_DONE, null);
                Event(CommandId.WM_EVENT_RADIO_STATE, new PayloadWriter().Word(m.Radio));
                Event(CommandId.WM_EVENT_W_DISABLE, new PayloadWriter().Word(m.WirelessDisable));
                Event(CommandId.WM_EVENT_SIM_HOTSWAP_STATE, new PayloadWriter().Word(m.SimInserted ? 1 : 0));
            });
            m_service.Later(100, () =>
            {
                if (m.ModuleAvailable)
                    Event(CommandId.WM_EVENT_SIMLOCK_STATE, new PayloadWriter().Word(m.SimLockState));
            });
            m_service.Later(100, () =>
            {
                if (!m.ModuleAvailable)
                    return;
                RegistrationEvents();
                Event(CommandId.WM_EVENT_ALLOW_MANUAL_SELECTION_MODE, new PayloadWriter().Word(m.ManualSelectionAllowed ? 1 : 0));
                ProfileStatusEvent();
                GpsStatusEvent();
            });
            m_service.Later(100, () =>
            {
                if (m.ModuleAvailable)
                    ConnectionEvent();
            });
        }

        private void RegistrationEvents()
        {
            Event(CommandId.WM_EVENT_NET_REGISTRATION, WriteNetworkStatus());
            Event(CommandId.WM_EVENT_PS_REGISTRATION_STATE, new PayloadWriter().Word(m.Registration));
            Event(CommandId.WM_EVENT_CS_REGISTRATION_STATE, new PayloadWriter().Word(m.Registration));
            Event(CommandId.WM_EVENT_RSSI, new PayloadWriter().Word(m.SignalBars));
        }

        private void ConnectionEvent()
        {
            Event(CommandId.WM_EVENT_CONNECTION, new PayloadWriter().Word(m.Connection).Ascii(m.IpAddress));
        }

        /// <summary>
        /// After the radio, W_DISABLE, SIM or network selection changed: a connection that lost
        /// its registration ends, and the registration is reported.
        /// </summary>
        private void NetworkChanged()
        {
            m_service.Later(100, () =>
            {
                if (m.Connection != (uint)CONNECTION_STATE.NOT_CONNECTED && !m.Registered)
                {
                    EndSession(WMCoreErrors.WM_NO_ERRORS);
                    ConnectionEvent();
                }
                RegistrationEvents();
            });
        }

        private void SimStateChanged()
        {
            m_service.Later(50, () => Event(CommandId.WM_EVENT_SIMLOCK_STATE, new PayloadWriter().Word(m.SimLockState)));
            NetworkChanged();
        }
        #endregion

        #region Device and radio
        private Answer Reset(Request r)
        {
            if (m.Connection != (uint)CONNECTION_STATE.NOT_CONNECTED)
                EndSession(WMCoreErrors.WM_NO_ERRORS);
            // The module restarts: it is gone for a moment, then comes back with the auto-radio
            // state and a SIM that asks for its PIN again.
            m_service.Later(50, () => Event(CommandId.WM_EVENT_MODULE_STATE, new PayloadWriter().Word(0)));
            m_service.Later(200, () =>
            {
                m.Radio = m.AutoRadio;
                m.PowerUp();
                ReportStatus();
            });
            return Ok();
        }

        private Answer SetRadio(Request r)
        {
            uint value = r.Payload.Word();
            if (!IsRadioState(value))
                return Fail(WMCoreErrors.WM_INVALID_PARAMETER);
            // W_DISABLE holds the radio off.
            if (value != (uint)RADIO_STATE.RADIO_INACTIVE && m.WirelessDisable == 1)
                return Fail(WMCoreErrors.WM_CME3_OPERATION_NOT_ALLOWED);
            m.Radio = value;
            m_service.Later(50, () => Event(CommandId.WM_EVENT_RADIO_STATE, new PayloadWriter().Word(m.Radio)));
            NetworkChanged();
            return Ok();
        }

        private Answer SetBands(Request r)
        {
            uint count = r.Payload.Word();
            List<FrequencyBand> bands = new List<FrequencyBand>();
            for (int i = 0; i < count && r.Payload.Remaining >= 8; i++)
            {
                bands.Add(new FrequencyBand { type = (FrequencyBands)r.Payload.Word(), isEnabled = r.Payload.Word() != 0 });
            }
            if (!bands.Exists(b => b.isEnabled))
                return Fail(WMCoreErrors.WM_INVALID_PARAMETER);
            m.Bands = bands;
            m_service.Later(50, () =>
            {
                FrequencyBands band = CurrentBand();
                Event(CommandId.WM_EVENT_CHANNEL_UPDATE, new PayloadWriter().Word((uint)band).Word(Channel(band)));
            });
            return Ok();
        }

        /// <summary>
        /// A few AT commands answered from the state; anything else is "+CME ERROR: 4".
        /// </summary>
        private Answer AtCommand(Request r)
        {
            r.Payload.Word(); // timeout
            string command = r.Payload.Ascii().Trim().ToUpperInvariant();
            string response;
            switch (command)
            {
                case "AT": response = ""; break;
                case "AT+CGSN": response = m.Imei; break;
                case "AT+CGMI": response = m.Manufacturer; break;
                case "AT+CGMM": response = m.DeviceType; break;
                case "AT+CGMR": response = m.FirmwareVersion; break;
                case "AT+CIMI":
                    if (SimError() != WMCoreErrors.WM_NO_ERRORS)
                        return Fail(SimError(), new PayloadWriter().Ascii(""));
                    response = m.Imsi;
                    break;
                case "AT+CFUN?": response = "+CFUN: " + (m.RadioOn ? 1 : 4); break;
                case "AT+CPIN?":
                    if (!m.SimInserted)
                        return Fail(WMCoreErrors.WM_CME10_SIM_NOT_INSERTED, new PayloadWriter().Ascii(""));
                    response = "+CPIN: " + (m.SimState == (uint)SIMLOCK_STATE.SIM_READY ? "READY" : m.SimState == (uint)SIMLOCK_STATE.SIM_PIN_LOCKED ? "SIM PIN" : "SIM PUK");
                    break;
                case "AT+COPS?":
                    response = "+COPS: " + (m.ManualSelection ? 1 : 0) + (m.Registered ? ",0,\"" + m.SelectedNetwork.Name + "\"" : "");
                    break;
                case "AT+CSQ": response = "+CSQ: " + (m.SignalBars == 0 ? 99 : m.SignalBars * 6) + ",99"; break;
                default:
                    return Fail(WMCoreErrors.WM_CME4_OPERATION_NOT_SUPPORTED, new PayloadWriter().Ascii(""));
            }
            return Ok(new PayloadWriter().Ascii(response.Length == 0 ? "OK" : response + "\r\nOK"));
        }
        #endregion

        #region Network selection
        private Answer SetPlmnSelection(Request r)
        {
            if (r.Payload.Word() == 0)
            {
                m.ManualSelection = false;
            }
            else
            {
                // The client sends the network code as a number, so leading zeros are lost.
                uint code = r.Payload.Word();
                if (!m.ManualSelectionAllowed)
                    return Fail(WMCoreErrors.WM_CME3_OPERATION_NOT_ALLOWED);
                Network network = m.Networks.Find(n => uint.Parse(n.Code) == code);
                if (network == null || !m.RadioOn)
                    return Fail(WMCoreErrors.WM_CME30_NO_NETWORK_SERVICE);
                m.ManualSelection = true;
                m.SelectedCode = network.Code;
            }
            NetworkChanged();
            return Ok();
        }

        /// <summary>
        /// The scan result as the client parses it: (availability,"short","long","code",rat),...
        /// with availability 2 for the network in use and 1 for the others.
        /// </summary>
        private Answer PlmnList(Request r)
        {
            if (!m.RadioOn || m.WirelessDisable == 1)
                return Fail(WMCoreErrors.WM_CME30_NO_NETWORK_SERVICE, new PayloadWriter().Ascii(""));
            List<string> entries = new List<string>();
            string rat = m.Radio == (uint)RADIO_STATE.RADIO_2G_ONLY ? "0" : "2";
            foreach (Network network in m.Networks)
            {
                bool current = m.Registered && m.SelectedNetwork.Code == network.Code;
                entries.Add(string.Format("({0},\"{1}\",\"{1}\",\"{2}\",{3})", current ? 2 : 1, network.Name, network.Code, rat));
            }
            return Ok(new PayloadWriter().Ascii(string.Join(",", entries)));
        }

        private Answer SetRssiReporting(Request r)
        {
            int interval = r.Payload.Int();
            int level = r.Payload.Int();
            if (interval < 0 || interval > 600 || level < 0 || level > 9)
                return Fail(WMCoreErrors.WM_INVALID_PARAMETER);
            m.RssiInterval = interval;
            m.RssiLevel = level;
            if (m_rssiTimer != null)
                m_rssiTimer.Dispose();
            m_rssiTimer = null;
            // Reported now and then every interval seconds while registered.
            if (m.RssiInterval > 0)
            {
                int period = m.RssiInterval * 1000;
                m_rssiTimer = new Timer(state => m_service.Later(0, () =>
                {
                    if (m.Registered)
                        Event(CommandId.WM_EVENT_RSSI, new PayloadWriter().Word(m.SignalBars));
                }), null, 50, period);
            }
            return Ok();
        }
        #endregion

        #region Connection
        /// <summary>
        /// Checks SIM, registration, profile and state, then steps through connecting and
        /// acquiring IP to connected, one event each; the reply comes last.
        /// </summary>
        private Answer Connect(Request r)
        {
            WMCoreErrors error = SimError();
            if (error == WMCoreErrors.WM_NO_ERRORS && !m.Registered)
                error = WMCoreErrors.WM_CME30_NO_NETWORK_SERVICE;
            Profile? profile = m.CurrentProfile;
            if (error == WMCoreErrors.WM_NO_ERRORS && !profile.HasValue)
                error = WMCoreErrors.WM_NO_PROFILE_SET;
            if (error == WMCoreErrors.WM_NO_ERRORS && m.Connection != (uint)CONNECTION_STATE.NOT_CONNECTED)
                error = WMCoreErrors.WM_ALREADY_CONNECTED_OR_CONNECTING;
            if (error != WMCoreErrors.WM_NO_ERRORS)
                return Fail(error);

            m.Connection = (uint)CONNECTION_STATE.CONNECTING;
            ConnectionEvent();
            m_service.Later(100, () =>
            {
                if (m.Connection != (uint)CONNECTION_STATE.CONNECTING)
                    return;
                // The network refuses an activation without an APN.
                if (string.IsNullOrEmpty(profile.Value.apn))
                {
                    EndSession(WMCoreErrors.WM_SM27_MISSING_OR_UNKNOWN_APN);
                    ConnectionEvent();
                    return;
                }
                m.Connection = (uint)CONNECTION_STATE.ACQUIRING_IP;
                ConnectionEvent();
            });
            m_service.Later(100, () =>
            {
                if (m.Connection != (uint)CONNECTION_STATE.ACQUIRING_IP)
                {
                    r.Reply(m.LastCause != 0 ? (WMCoreErrors)m.LastCause : WMCoreErrors.WM_FAILED_TO_CONNECT, None);
                    return;
                }
                m.Connection = (uint)CONNECTION_STATE.CONNECTED;
                m.ConnectedSince = DateTime.Now;
                m.IpAddress = string.IsNullOrEmpty(profile.Value.staticIP) ? "10.64.0." + (2 + m.ConnectCount % 250) : profile.Value.staticIP;
                m.ConnectCount++;
                m.LastCause = 0;
                ConnectionEvent();
                r.Reply(WMCoreErrors.WM_NO_ERRORS, None);
            });
            return null;
        }

        private Answer Disconnect(Request r)
        {
            if (m.Connection == (uint)CONNECTION_STATE.NOT_CONNECTED)
                return Ok();
            EndSession(WMCoreErrors.WM_NO_ERRORS);
            m_service.Later(50, ConnectionEvent);
            return Ok();
        }

        /// <summary>
        /// The session's traffic and time go into the accumulated statistics.
        /// </summary>
        private void EndSession(WMCoreErrors cause)
        {
            m.AccTxBytes += m.SessionTxBytes;
            m.AccRxBytes += m.SessionRxBytes;
            m.AccMilliseconds += m.SessionMilliseconds;
            m.Connection = (uint)CONNECTION_STATE.NOT_CONNECTED;
            m.IpAddress = "";
            m.LastCause = (uint)cause;
        }

        private Answer SetDns(Request r)
        {
            string dns1 = r.Payload.Ascii();
            string dns2 = r.Payload.Ascii();
            // Empty addresses give the profile's (or the network's) back.
            m.Dns1Override = dns1.Length == 0 ? null : dns1;
            m.Dns2Override = dns2.Length == 0 ? null : dns2;
            return Ok();
        }
        #endregion

        #region SIM
        /// <summary>
        /// PIN (type 1) when the SIM asks for it, PUK and new PIN (type 2) when it asks for the
        /// PUK. A wrong code uses up an attempt: no PIN attempts left asks for the PUK, no PUK
        /// attempts left blocks the SIM. The reply always carries the attempts left.
        /// </summary>
        private Answer UnlockSim(Request r)
        {
            uint type = r.Payload.Word();
            if (!m.SimInserted)
                return Fail(WMCoreErrors.WM_CME10_SIM_NOT_INSERTED, PinPukLeft());
            if (type == (uint)LOCK_TYPE.LOCK_PIN && m.SimState == (uint)SIMLOCK_STATE.SIM_PIN_LOCKED)
            {
                if (!CheckPin(r.Payload.Ascii()))
                    return Fail(WMCoreErrors.WM_CME16_INCORRECT_PASSWORD, PinPukLeft());
            }
            else if (type == (uint)LOCK_TYPE.LOCK_PUK && m.SimState == (uint)SIMLOCK_STATE.SIM_PUK_LOCKED)
            {
                string puk = r.Payload.Ascii();
                string newPin = r.Payload.Ascii();
                if (puk != m.Puk)
                {
                    m.PukLeft--;
                    if (m.PukLeft <= 0)
                    {
                        m.SimState = (uint)SIMLOCK_STATE.SIM_BLOCKED;
                        SimStateChanged();
                    }
                    return Fail(WMCoreErrors.WM_CME16_INCORRECT_PASSWORD, PinPukLeft());
                }
                m.Pin = newPin;
                m.PinLeft = 3;
                m.PukLeft = 10;
            }
            else
            {
                WMCoreErrors error = SimError();
                return Fail(error == WMCoreErrors.WM_NO_ERRORS ? WMCoreErrors.WM_CME3_OPERATION_NOT_ALLOWED : error, PinPukLeft());
            }
            m.SimState = (uint)SIMLOCK_STATE.SIM_READY;
            SimStateChanged();
            return Ok(PinPukLeft());
        }

        /// <summary>
        /// Checks a PIN: right resets the attempts, wrong uses one up (the last one locks the SIM
        /// behind its PUK).
        /// </summary>
        private bool CheckPin(string pin)
        {
            if (pin == m.Pin)
            {
                m.PinLeft = 3;
                return true;
            }
            m.PinLeft--;
            if (m.PinLeft <= 0)
            {
                m.SimState = (uint)SIMLOCK_STATE.SIM_PUK_LOCKED;
                SimStateChanged();
            }
            return false;
        }

        private Answer ChangePin(Request r)
        {
            string oldPin = r.Payload.Ascii();
            string newPin = r.Payload.Ascii();
            WMCoreErrors error = SimError();
            if (error == WMCoreErrors.WM_NO_ERRORS && !m.PinEnabled)
                error = WMCoreErrors.WM_CME3_OPERATION_NOT_ALLOWED;
            if (error != WMCoreErrors.WM_NO_ERRORS)
                return Fail(error, PinPukLeft());
            if (!CheckPin(oldPin))
                return Fail(WMCoreErrors.WM_CME16_INCORRECT_PASSWORD, PinPukLeft());
            m.Pin = newPin;
            return Ok(PinPukLeft());
        }

        /// <summary>
        /// SIMLOCK_FACILITY_STATE of a lock type. Only the PIN facility exists on the simulated
        /// SIM.
        /// </summary>
        private uint QueryFacility(uint type)
        {
            if (type != (uint)LOCK_TYPE.LOCK_PIN || !m.SimInserted)
                return (uint)SIMLOCK_FACILITY_STATE.LOCK_FACILITY_NOT_AVAILABLE;
            return m.PinEnabled ? (uint)SIMLOCK_FACILITY_STATE.LOCK_FACILITY_ACTIVE : (uint)SIMLOCK_FACILITY_STATE.LOCK_FACILITY_NOT_ACTIVE;
        }

        private Answer SetFacility(Request r, bool enable)
        {
            uint type = r.Payload.Word();
            string pin = r.Payload.Ascii();
            WMCoreErrors error = SimError();
            if (error == WMCoreErrors.WM_NO_ERRORS && type != (uint)LOCK_TYPE.LOCK_PIN)
                error = WMCoreErrors.WM_CME3_OPERATION_NOT_ALLOWED;
            if (error != WMCoreErrors.WM_NO_ERRORS)
                return Fail(error, PinPukLeft());
            if (!CheckPin(pin))
                return Fail(WMCoreErrors.WM_CME16_INCORRECT_PASSWORD, PinPukLeft());
            m.PinEnabled = enable;
            return Ok(PinPukLeft());
        }
        #endregion
    }
}
