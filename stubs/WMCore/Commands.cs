// Stand-in for the WMCore service (the Windows service the library's WMCore back end talks to
// over loopback TCP). This file: the command dispatch and its handler table, the shared
// helpers, and the status report and other events that follow a change. Every answer is
// computed from ModemState; the events that follow an action are sent after its reply, spaced
// out, because the client handles each event on a thread of its own.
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
                { CommandId.WM_CMD_GET_NETWORK_STATS, r => Ok(WriteCounters(0, 0, 0)) },
                { CommandId.WM_CMD_GET_ACC_NETWORK_STATS, r => Ok(WriteCounters(m.AccTxBytes, m.AccRxBytes, m.AccMilliseconds)) },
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

        /// <summary>
        /// Tx bytes, Rx bytes and milliseconds: the running session's, all from one sample, added
        /// to the given totals.
        /// </summary>
        private PayloadWriter WriteCounters(uint tx, uint rx, uint ms)
        {
            uint session = m.SessionMilliseconds;
            return new PayloadWriter().Word(tx + ModemState.SessionBytes(session, m.TxBytesPerSecond)).Word(0)
                .Word(rx + ModemState.SessionBytes(session, m.RxBytesPerSecond)).Word(0).Word(ms + session).Word(0);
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
    }
}
