// Stand-in for the WMCore service (the Windows service the library's WMCore back end talks to
// over loopback TCP). This file: the device, radio, network selection, connection and SIM
// commands of the simulated modem.
using System;
using System.Collections.Generic;
using System.Threading;
using Calvalin.MBM;
using Calvalin.Mbm.Internal;

namespace WMCore
{
    internal partial class Commands
    {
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
            uint session = m.SessionMilliseconds;
            m.AccTxBytes += ModemState.SessionBytes(session, m.TxBytesPerSecond);
            m.AccRxBytes += ModemState.SessionBytes(session, m.RxBytesPerSecond);
            m.AccMilliseconds += session;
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
