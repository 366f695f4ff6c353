/*
 * Runs each IDevice job end to end on the WMCore back end. Every test builds a WMCoreDevice from
 * key=value settings, may adjust its modem before Open, then calls IDevice methods and checks both
 * the returned values and the events that arrive. Event recorders are registered before Open so
 * that startup events are captured too. A recorder is cleared before a step whose event is then
 * awaited, so an older event cannot satisfy the wait. Getters report errors through a shared err
 * variable, which each test checks is still zero at the end.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Calvalin.MBM.Tests.WMCoreJobs
{
    /// <summary>
    /// One test per job of IDevice on the WMCore back end, through Device.GetDeviceInterface()
    /// against the stand-in service.
    /// </summary>
    [Collection("WMCore port")]
    public class WMCoreJobTests
    {
        /// <summary>
        /// Hex PDU used by the save and send checks; wherever it is used, it is passed with the
        /// size 23.
        /// </summary>
        private const string Submit = "0011000B916407281553F80000AA0AE8329BFD4697D9EC37";
        /// <summary>
        /// Hex PDU injected as an incoming message; the receive check derives its expected size
        /// from this string's length.
        /// </summary>
        private const string Deliver = "07917283010010F5040BC87238880900F10000993092516195800AE8329BFD4697D9EC37";

        [Fact]
        public void OpenResetStatusReportAndDeviceEvents()
        {
            // With radio=2g, the first radio-on event after Open is expected to report the TwoG
            // RAT.
            using (WMCoreDevice w = new WMCoreDevice("radio=2g"))
            {
                IDevice d = w.Device;
                Recorder<DeviceInsertedEventArgs> inserted = new Recorder<DeviceInsertedEventArgs>();
                Recorder<RadioEventArgs> radio = new Recorder<RadioEventArgs>();
                // The delegate is kept in a variable so that the identical instance can be passed
                // to DeregisterCallback further down.
                DeviceInsertedEventhandler onInserted = inserted.Add;
                // Callbacks are registered and notification is started before Open, so the
                // insertion and radio events raised while opening are recorded; 0 means success.
                Assert.Equal(0, d.RegisterCallback(EventType.DeviceInsertedEvent, onInserted));
                Assert.Equal(0, d.RegisterCallback(EventType.RadioEvent, new RadioEventhandler(radio.Add)));
                d.StartNotify(EventType.DeviceInsertedEvent);
                d.StartNotify(EventType.RadioEvent);
                w.Open();
                // A predicate of true accepts the first insertion event recorded, which must say
                // the device is inserted.
                Assert.True(inserted.WaitFor(e => true).IsInserted);
                Assert.Equal(RadioMode.TwoG, radio.WaitFor(e => e.IsOn).RAT);

                // Reset restarts the module, which comes back with its power-up radio state.
                Assert.Equal(0, d.SetAutoRadioState(false));
                // All three recorders are emptied before Reset, so each wait below can only be
                // satisfied by events that follow the reset.
                inserted.Clear();
                radio.Clear();
                w.Connection.Clear();
                Assert.Equal(0, d.Reset());
                // The test expects a removal event and then a fresh insertion event, as the module
                // drops off and returns.
                inserted.WaitFor(e => !e.IsInserted);
                inserted.WaitFor(e => e.IsInserted);
                // Auto radio state was switched off just above, so the state the module comes back
                // with is radio off.
                radio.WaitFor(e => !e.IsOn);
                // The reset must also produce a connection event carrying an empty IP address.
                w.Connection.WaitFor(e => e.IPAddress == "");

                // A status report reaches only what is still notified and registered.
                Assert.Equal(0, d.StopNotify(EventType.RadioEvent));
                Assert.Equal(0, d.DeregisterCallback(EventType.DeviceInsertedEvent, onInserted));
                // Counts are snapshotted so the assertions below can show that the status report
                // added nothing to either recorder.
                int insertedBefore = inserted.Count, radioBefore = radio.Count;
                w.Connection.Clear();
                Assert.Equal(0, d.RequestStatusReport());
                // Waiting for the report's connection event first shows the report was delivered;
                // without it, the unchanged counts could simply mean nothing had arrived yet.
                w.Connection.WaitFor(e => true);
                Assert.Equal(insertedBefore, inserted.Count);
                Assert.Equal(radioBefore, radio.Count);
            }
        }

        [Fact]
        public void DeviceAndSimIdentity()
        {
            // MCC and MNC are split from the IMSI using mnclength: 240071234567890 gives MCC 240,
            // and with length 2 the MNC digits 07, read back as 7.
            using (WMCoreDevice w = new WMCoreDevice("imei=490154203237518", "imsi=240071234567890", "mnclength=2",
                "iccid=8946071234567890123", "msisdn=+46701112233", "manufacturer=Acme", "devicetype=Acme X1", "hardware=HW7",
                "driver=4.2.0.1", "firmware=R7B012", "builddate=2011-05-17", "operator=Nordic Test", "cellid=00C0FFEE",
                "lac=7A1B", "pinlock=off"))
            {
                // These three values are set on the modem object directly rather than through
                // constructor settings, and before Open so the getters below see them.
                w.Modem.FirmwareProduct = "X1-PROD";
                w.Modem.Customization = "Nordic";
                w.Modem.NetworkCustomization = "NC-3";
                IDevice d = w.Open();
                int err = 0;
                Assert.Equal("490154203237518", d.GetIMEI(ref err));
                Assert.Equal("240071234567890", d.GetIMSI(ref err));
                Assert.Equal("8946071234567890123", d.GetICCID(ref err));
                Assert.Equal("+46701112233", d.GetMSISDN(ref err));
                Assert.Equal(240, d.GetMCC(ref err));
                Assert.Equal(7, d.GetMNC(ref err));
                Assert.Equal(2, d.GetMNCLength(ref err));
                Assert.Equal("Acme", d.GetDeviceManufacturer(ref err));
                Assert.Equal("Acme X1", d.GetDeviceType(ref err));
                Assert.Equal("HW7", d.GetHardwareVersion(ref err));
                Assert.Equal("4.2.0.1", d.GetDriverVersion(ref err));
                Assert.Equal("R7B012", d.GetFirmwareVersion(ref err));
                Assert.Equal("2011-05-17", d.GetFirmwareBuildDate(ref err));
                Assert.Equal("X1-PROD", d.GetFirmwareProduct(ref err));
                Assert.Equal("Nordic", d.GetFirmwareCustomization(ref err));
                Assert.Equal("NC-3", d.GetNetworkCustomizationVersion(ref err));
                Assert.Equal("Nordic Test", d.GetOperatorDisplayString(ref err));
                Assert.Equal("00C0FFEE", d.GetCellID(ref err));
                Assert.Equal("7A1B", d.GetLocationAreaCode(ref err));
                // err is checked only once after all these getters, so a non-zero error from any
                // of them fails here without naming which call set it.
                Assert.Equal(DeviceState.DeviceAviable, d.GetDiagnosis(ref err).deviceState);
                Assert.Equal(0, err);
                // GetErrorMessage turns an error code into its enum name as text.
                Assert.Equal("INCORRECT_PASSWORD", d.GetErrorMessage((int)Errors.INCORRECT_PASSWORD, ref err));
                Assert.Equal(0, err);
            }
        }

        [Fact]
        public void AtCommandAnswersFromTheModem()
        {
            using (WMCoreDevice w = new WMCoreDevice("imei=490154203237518", "manufacturer=Acme", "pinlock=off"))
            {
                IDevice d = w.Open();
                int err = 0;
                // StartsWith only requires the AT reply to begin with the configured value, so any
                // text after it is allowed.
                Assert.StartsWith("490154203237518", d.SendAtCommand(5000, "AT+CGSN", ref err));
                Assert.StartsWith("Acme", d.SendAtCommand(5000, "AT+CGMI", ref err));
                Assert.Equal(0, err);
            }
        }

        [Fact]
        public void RadioBandsAndWirelessDisable()
        {
            using (WMCoreDevice w = new WMCoreDevice("pinlock=off"))
            {
                IDevice d = w.Device;
                // Listen is called before Open for each event type, so events raised during
                // startup are recorded as well.
                Recorder<RadioEventArgs> radio = w.Listen<RadioEventArgs>(EventType.RadioEvent);
                Recorder<ChannelUpdateEventArgs> channel = w.Listen<ChannelUpdateEventArgs>(EventType.ChannelUpdate);
                Recorder<WirelessDisableStateChangedEventArgs> wDisable = w.Listen<WirelessDisableStateChangedEventArgs>(EventType.WirelessDisableStateChanged);
                w.Open();
                int err = 0;

                // The radio is switched off and the off event awaited first, so the radio-on event
                // with TwoG afterwards can only come from SetRadioMode.
                Assert.Equal(0, d.SetRadioState(false));
                radio.WaitFor(e => !e.IsOn);
                Assert.False(d.GetRadioState(ref err));
                Assert.Equal(0, d.SetRadioMode(RadioMode.TwoG));
                radio.WaitFor(e => e.IsOn && e.RAT == RadioMode.TwoG);
                Assert.True(d.GetRadioState(ref err));
                Assert.Equal(RadioMode.TwoG, d.GetRadioMode(ref err));

                // What the radio does at power-up, in sleep and at shutdown.
                Assert.Equal(0, d.SetAutoRadioState(false));
                Assert.False(d.GetAutoRadioState(ref err));
                Assert.Equal(0, d.SetSleepRadioState(true));
                Assert.True(d.GetSleepRadioState(ref err));
                Assert.Equal(0, d.SetShutdownRadioState(true));
                Assert.True(d.GetShutdownRadioState(ref err));

                // A single enabled band is set and must read back equal; both the ChannelUpdate
                // event and GetChannelInfo must then report that band.
                List<FrequencyBand> bands = new List<FrequencyBand> { new FrequencyBand { type = FrequencyBands.GsmDcs1800, isEnabled = true } };
                Assert.Equal(0, d.SetFrequencyBands(bands));
                Assert.Equal(bands, d.GetFrequencyBands(ref err));
                Assert.Equal(FrequencyBands.GsmDcs1800, channel.WaitFor(e => true).FrequenceBand);
                FrequencyBands band;
                uint centre;
                Assert.Equal(0, d.GetChannelInfo(out band, out centre));
                Assert.Equal(FrequencyBands.GsmDcs1800, band);

                // The modem object is locked while its WirelessDisable flag changes, so the write
                // cannot interleave with other code that locks the same object.
                lock (w.Modem)
                {
                    w.Modem.WirelessDisable = 1;
                }
                // ReportStatus is called so the service reports the changed flag and the
                // WirelessDisableStateChanged event can be awaited.
                w.Service.ReportStatus();
                wDisable.WaitFor(e => e.WirelessDisableState == WirelessDisableState.WirelessDisableActivated);
                Assert.Equal(WirelessDisableState.WirelessDisableActivated, d.GetWirelessDisableState(ref err));
                Assert.Equal(0, err);
            }
        }

        [Fact]
        public void ConnectDisconnectAndAutoConnect()
        {
            using (WMCoreDevice w = new WMCoreDevice("pinlock=off", "apn=internet.test"))
            {
                IDevice d = w.Open();
                int err = 0;
                Assert.Equal(0, d.Connect(ConnectionType.Ndis));
                // Both the connecting-start state and the connected state must be reported after
                // Connect.
                w.Connection.WaitFor(e => e.State == ConnectionState.ConnectingStart);
                w.Connection.WaitFor(e => e.State == ConnectionState.Connected);
                Assert.Equal(ConnectionState.Connected, d.GetConnectionState(ref err));
                // A second Connect while already connected must return ALREADY_CONNECTED as its
                // result instead of 0.
                Assert.Equal((int)Errors.ALREADY_CONNECTED, d.Connect(ConnectionType.Ndis));

                // Clearing first means the Disconnected wait can only match an event raised after
                // Disconnect.
                w.Connection.Clear();
                Assert.Equal(0, d.Disconnect());
                w.Connection.WaitFor(e => e.State == ConnectionState.Disconnected);
                Assert.Equal(ConnectionState.Disconnected, d.GetConnectionState(ref err));
                // After an ordinary disconnect, the activation network error is expected to be 0.
                Assert.Equal(0, d.GetActivationNetworkError(ref err));

                Assert.Equal(0, d.SetAutoConnect(true));
                Assert.True(d.GetAutoConnect(ref err));
                Assert.Equal(0, d.SetAutoconnectAfterSleep(true));
                Assert.True(d.GetAutoconnectAfterSleep(ref err));
                Assert.Equal(0, err);
            }
        }

        [Fact]
        public void DataCountersAccumulatedStatisticsAndTheirEvents()
        {
            using (WMCoreDevice w = new WMCoreDevice("pinlock=off", "apn=internet.test"))
            {
                // The rates are 3000 rx and 1000 tx bytes per second, that is 3 and 1 bytes per
                // millisecond. After 1500 ms, for example, RxBytes must be exactly 4500 and
                // TxBytes 1500.
                w.Modem.RxBytesPerSecond = 3000;
                w.Modem.TxBytesPerSecond = 1000;
                IDevice d = w.Device;
                Recorder<ConnectionStatisticsEventArgs> stats = new Recorder<ConnectionStatisticsEventArgs>();
                // The callback is registered before Open, but notification is only started after
                // Open.
                d.RegisterCallback(EventType.ConnectionStatisticsEvent, new ConnectionStatisticsEventhandler(stats.Add));
                w.Open();
                int err = 0;
                Assert.Equal(0, d.StartNotify(EventType.ConnectionStatisticsEvent));
                Assert.Equal(0, d.Connect(ConnectionType.Ndis));

                // The connection time ticks; the modem counts at the rates set above.
                stats.WaitFor(e => e.Milliseconds >= 1000);
                DataCount session = d.GetDataCounters(ref err);
                Assert.True(session.Milliseconds >= 1000);
                // Exact equality requires the byte counters and Milliseconds to come from the same
                // reading.
                Assert.Equal(session.Milliseconds * 3, session.RxBytes);
                Assert.Equal(session.Milliseconds, session.TxBytes);

                // Statistics notification is stopped here, yet the wait after the reset below
                // still expects a statistics event.
                Assert.Equal(0, d.StopNotify(EventType.ConnectionStatisticsEvent));
                Assert.Equal(0, d.Disconnect());
                // The accumulated totals include this session, so they must last at least as long
                // and follow the same 3-to-1 receive rate.
                AccumulativeStatistics total = d.GetAccumulativeStatistics(ref err);
                Assert.True(total.Milliseconds >= session.Milliseconds);
                Assert.Equal(total.Milliseconds * 3, total.RxBytes);

                // A reset zeroes the modem's totals and is shown at once.
                stats.Clear();
                d.ResetAccumulativeStatistics(ref err);
                Assert.Equal(0, err);
                ConnectionStatisticsEventArgs shown = stats.WaitFor(e => true);
                // The three accumulated values are summed and compared with 0UL in one assertion;
                // while the unsigned sum does not wrap, it is zero only when each part is zero.
                Assert.Equal(0UL, shown.AccumulateRxBytes + shown.AccumulateTxBytes + shown.AccumulateTime);
                total = d.GetAccumulativeStatistics(ref err);
                Assert.Equal(0UL, total.RxBytes + total.TxBytes + total.Milliseconds);
            }
        }

        [Fact]
        public void IpAndDnsOfTheConnection()
        {
            using (WMCoreDevice w = new WMCoreDevice("pinlock=off"))
            {
                IDevice d = w.Open();
                int err = 0;
                // The profile carries a static IP and two DNS servers, which the connection must
                // report back.
                int id = d.AddProfile(new Calvalin.MBM.Profile
                {
                    profileName = "Static", apn = "static.test", staticIP = "10.20.30.40", dns1 = "10.20.0.53", dns2 = "10.20.0.54",
                }, ref err);
                // Making the new profile current is what lets Connect use its static address.
                Assert.Equal(0, d.SetCurrentProfile(id));
                Assert.Equal(0, d.Connect(ConnectionType.Ndis));
                Assert.Equal("10.20.30.40", w.Connection.WaitFor(e => e.State == ConnectionState.Connected).IPAddress);
                Assert.Equal("10.20.30.40", d.GetIPAddress(ref err));

                // The strings are initialised because C# requires ref arguments to be definitely
                // assigned before the call.
                string dns1 = "", dns2 = "";
                Assert.Equal(0, d.GetDNSAddress(ref dns1, ref dns2));
                Assert.Equal(new[] { "10.20.0.53", "10.20.0.54" }, new[] { dns1, dns2 });
                // The DNS pair set here replaces the profile's servers, and the second read must
                // show the new pair.
                Assert.Equal(0, d.SetDNSAddress("9.9.9.9", "149.112.112.112"));
                Assert.Equal(0, d.GetDNSAddress(ref dns1, ref dns2));
                Assert.Equal(new[] { "9.9.9.9", "149.112.112.112" }, new[] { dns1, dns2 });
            }
        }

        [Fact]
        public void RegistrationAndSignal()
        {
            // The network code 24007 expected below is the IMSI's first five digits, MCC 240 plus
            // a two-digit MNC; rssi=3 must read back as three bars.
            using (WMCoreDevice w = new WMCoreDevice("imsi=240071234567890", "operator=Nordic Test", "rssi=3", "pinlock=off"))
            {
                IDevice d = w.Device;
                Recorder<NetworkStatusEventArgs> network = w.Listen<NetworkStatusEventArgs>(EventType.NetworkStatusEvent);
                Recorder<RegistrationTypeChangedEventArgs> ps = w.Listen<RegistrationTypeChangedEventArgs>(EventType.PSRegistrationTypeChangedEvent);
                Recorder<SignalStrengthEventArgs> signal = w.Listen<SignalStrengthEventArgs>(EventType.SignalStrengthEvent);
                w.Open();
                int err = 0;

                // The first network status event after Open must already show home registration
                // with the configured operator.
                NetworkStatusEventArgs registered = network.WaitFor(e => true);
                Assert.Equal(RegistrationType.Home, registered.Registration);
                Assert.Equal("Nordic Test", registered.OperatorName);
                Assert.Equal("24007", registered.NetworkCode);
                Assert.Equal(RegistrationType.Home, ps.WaitFor(e => true).RegistrationType);
                NetworkStatus status = d.GetNetworkStatus(ref err);
                Assert.True(status.hasService);
                Assert.Equal("24007", status.networkCode);
                Assert.Equal(RegistrationType.Home, d.GetPSRegistrationType(ref err));
                Assert.Equal(RegistrationType.Home, d.GetCSRegistrationType(ref err));
                Assert.Equal(3, d.GetRssiBar(ref err));

                // Clearing first means the signal event awaited below follows the reporting
                // change.
                signal.Clear();
                // Interval 1 and level 2 must read back unchanged, and a signal event carrying the
                // configured 3 bars is then expected.
                Assert.Equal(0, d.SetSignalStrengthReporting(1, 2));
                int interval = 0, level = 0;
                Assert.Equal(0, d.GetSignalStrengthReporting(ref interval, ref level));
                Assert.Equal(new[] { 1, 2 }, new[] { interval, level });
                Assert.Equal(3, signal.WaitFor(e => true).Bars);
                Assert.Equal(0, err);
            }
        }

        [Fact]
        public void NetworkScanAndManualSelection()
        {
            // networks adds 24099 "Roam Net" next to the home network built from the IMSI and
            // operator, so the scan is expected to list the home network first and then the extra
            // one.
            using (WMCoreDevice w = new WMCoreDevice("imsi=240071234567890", "operator=Nordic Test", "networks=24099:Roam Net", "pinlock=off"))
            {
                IDevice d = w.Device;
                Recorder<PLMNsIdentifiedEventArgs> scan = w.Listen<PLMNsIdentifiedEventArgs>(EventType.PLMNsIdentifiedEvent);
                Recorder<PLMNSelectionModeEventArgs> mode = w.Listen<PLMNSelectionModeEventArgs>(EventType.PLMNSelectionModeEvent);
                Recorder<NetworkStatusEventArgs> network = w.Listen<NetworkStatusEventArgs>(EventType.NetworkStatusEvent);
                w.Open();
                int err = 0;

                // GetPLMNSelection returns 0 when called; the networks found arrive afterwards in
                // a PLMNsIdentified event.
                Assert.Equal(0, d.GetPLMNSelection());
                List<NetworkData> found = scan.WaitFor(e => true).Networks.Cast<NetworkData>().ToList();
                Assert.Equal(new[] { "24007", "24099" }, found.Select(n => n.networkCode));
                Assert.Equal(new[] { "Nordic Test", "Roam Net" }, found.Select(n => n.name));

                Assert.True(d.GetIsManualPLMNSelectionModeAllowed(ref err));
                // Mode 1 with code 24099 selects that network manually; the mode event,
                // GetPLMNSelectionMode and a Roaming registration on Roam Net must all follow.
                Assert.Equal(0, d.SetPLMNSelectionMode(1, new PLMNData { networkCode = "24099" }));
                Assert.Equal(1, mode.WaitFor(e => true).SelectionMode);
                Assert.Equal(1, d.GetPLMNSelectionMode(ref err));
                Assert.Equal("Roam Net", network.WaitFor(e => e.Registration == RegistrationType.Roaming).OperatorName);

                network.Clear();
                // Mode 0 with an empty PLMNData returns to automatic selection, after which
                // registration must go back to Home.
                Assert.Equal(0, d.SetPLMNSelectionMode(0, new PLMNData()));
                network.WaitFor(e => e.Registration == RegistrationType.Home);
                Assert.Equal(0, d.GetPLMNSelectionMode(ref err));
                Assert.Equal(0, err);
            }
        }

        [Fact]
        public void PinVerifyLockAndChange()
        {
            // pinlock=on with pin=2468 makes the SIM start PIN-locked, as the first SIM lock event
            // shows.
            using (WMCoreDevice w = new WMCoreDevice("pin=2468", "pinlock=on"))
            {
                IDevice d = w.Device;
                Recorder<SIMLockStatusEventArgs> sim = w.Listen<SIMLockStatusEventArgs>(EventType.SIMLockStatusEvent);
                w.Open();
                int err = 0;
                Assert.Equal(LockType.Pin, sim.WaitFor(e => true).Lock);
                Assert.Equal(LockType.Pin, d.GetSIMLockState(ref err));

                // Verifying with the configured PIN must move the lock state to Ready.
                Assert.Equal(0, d.SIMVerify(SimUnlockType.Pin, "2468", null));
                sim.WaitFor(e => e.Lock == LockType.Ready);
                Assert.Equal(LockType.Ready, d.GetSIMLockState(ref err));
                // The PIN facility stays active after verification; only SetSIMLock below switches
                // it off.
                Assert.Equal(SimlockFacilityState.LockActive, d.GetSIMLock(SimUnlockType.Pin, ref err));

                // The PIN changes from 2468 to 1357, so every later SetSIMLock call must pass the
                // new value.
                Assert.Equal(0, d.SetSIMPassword("2468", "1357"));
                Assert.Equal(0, d.SetSIMLock(SimUnlockType.Pin, false, "1357"));
                Assert.Equal(SimlockFacilityState.LockNotActive, d.GetSIMLock(SimUnlockType.Pin, ref err));
                Assert.Equal(0, d.SetSIMLock(SimUnlockType.Pin, true, "1357"));
                Assert.Equal(SimlockFacilityState.LockActive, d.GetSIMLock(SimUnlockType.Pin, ref err));
                Assert.Equal(0, err);
            }
        }

        [Fact]
        public void ProfilesAddModifyCurrentImportDelete()
        {
            using (WMCoreDevice w = new WMCoreDevice("pinlock=off"))
            {
                IDevice d = w.Device;
                Recorder<ProfileStatusChangedEventArgs> changed = w.Listen<ProfileStatusChangedEventArgs>(EventType.ProfileStatusChangedEvent);
                w.Open();
                int err = 0;

                // AddProfile returns the new id as its result and reports errors through err.
                int id = d.AddProfile(new Calvalin.MBM.Profile { profileName = "Work", apn = "work.apn", name = "alice", password = "secret", dns1 = "10.0.0.1" }, ref err);
                Assert.Equal(0, err);
                // Assert.Single both checks that exactly one profile exists and returns it for the
                // field comparison.
                Calvalin.MBM.Profile stored = Assert.Single(d.GetProfileList(ref err).Cast<Calvalin.MBM.Profile>());
                Assert.Equal(new object[] { id, "Work", "work.apn", "alice", "secret", "10.0.0.1" },
                    new object[] { stored.id, stored.profileName, stored.apn, stored.name, stored.password, stored.dns1 });

                // The listed profile object is changed and passed back, so ModifyProfile gets the
                // same id with the new APN.
                stored.apn = "work2.apn";
                Assert.Equal(0, d.ModifyProfile(stored));
                Assert.Equal(0, d.SetCurrentProfile(id));
                CurrentProfile current = d.GetCurrentProfile(ref err);
                Assert.Equal(id, current.id);
                Assert.Equal("work2.apn", current.apn);
                // The profile event must report a manual profile set and already contain the
                // modified APN.
                changed.WaitFor(e => e.ProfileStatus == ProfileStatus.ManualProfileSet && e.Profiles.Exists(p => p.apn == "work2.apn"));

                // Import: name, APN, user, password, static IP, DNS, DNS 2, authentication.
                string csv = Path.GetTempFileName();
                // Two rows of eight comma-separated fields. The Work row matches the stored
                // profile and must come back in existing with nothing overwritten; the Home row is
                // new and must be added.
                File.WriteAllText(csv, "Work,work2.apn,alice,secret,,10.0.0.1,,\nHome,home.apn,,,,,,\n");
                string existing = "", overwritten = "";
                Assert.Equal(0, d.OpenImportedProfileList(csv, ref existing, ref overwritten));
                File.Delete(csv);
                Assert.Equal("Work", existing);
                Assert.Equal("", overwritten);
                Assert.Contains(d.GetProfileList(ref err).Cast<Calvalin.MBM.Profile>(), p => p.profileName == "Home" && p.apn == "home.apn");

                // After deletion, the id must be absent from the profile list.
                Assert.Equal(0, d.DeleteProfile(id));
                Assert.DoesNotContain(d.GetProfileList(ref err).Cast<Calvalin.MBM.Profile>(), p => p.id == id);
                Assert.Equal(0, err);
            }
        }

        [Fact]
        public void GpsFixPositionSuplAndAssistedData()
        {
            // A signed position must come back as magnitudes with hemisphere letters: -33.8688
            // becomes 33.8688 'S', and 151.2093 becomes 151.2093 'E'.
            using (WMCoreDevice w = new WMCoreDevice("latitude=-33.8688", "longitude=151.2093", "pinlock=off"))
            {
                // The GPS port is set on the modem before Open, and GetGPSPort must return it.
                w.Modem.GpsPort = 7;
                IDevice d = w.Device;
                Recorder<GPSStatusEventArgs> gps = w.Listen<GPSStatusEventArgs>(EventType.GPSStatusEvent);
                Recorder<GPSSuplNotifyEventArgs> supl = w.Listen<GPSSuplNotifyEventArgs>(EventType.GpsSuplNotify);
                Recorder<AssistedGpsDataEventArgs> assisted = w.Listen<AssistedGpsDataEventArgs>(EventType.AssistedGpsDataEvent);
                w.Open();
                int err = 0;
                Assert.Equal(7, d.GetGPSPort(ref err));

                // Standalone mode with fix interval 5; the locked-and-tracking status is awaited
                // before the state and position are read.
                Assert.Equal(0, d.EnableGPS(GPSMode.Standalone, 5));
                gps.WaitFor(e => e.Status == GPSStatus.LockedAndTracking);
                GpsState state = d.GetGpsState(ref err);
                Assert.Equal(GPSMode.Standalone, state.gpsMode);
                Assert.Equal(5, state.fixInterval);
                Position position = d.GetGpsPosition(ref err);
                Assert.Equal(new object[] { 33.8688, 'S', 151.2093, 'E' },
                    new object[] { position.Latitude, position.LatitudeHemisphere, position.Longitude, position.LongitudeHemisphere });
                Assert.Equal(0, d.SetGPSFixInterval(9));
                Assert.Equal(9, d.GetGPSFixInterval(ref err));
                Assert.Equal(0, d.SetGPSMode(GPSMode.Supl));
                Assert.Equal(GPSMode.Supl, d.GetGPSMode(ref err));

                Assert.Equal(0, d.SetGpsSuplConfig(new GpsSuplConfig { enableSupl = true, slpAddress = "slp.test:7275", apn = "supl.apn" }));
                GpsSuplConfig config = d.GetGpsSuplConfig(ref err);
                Assert.Equal(new object[] { true, "slp.test:7275", "supl.apn" }, new object[] { config.enableSupl, config.slpAddress, config.apn });
                // The field name fixInterrval is used as the type declares it; 12 must read back.
                Assert.Equal(0, d.SetGpsAutoSensingConfig(new GpsAutoSensingConfig { isAutoSensingEnabled = true, gpsMode = GPSMode.Standalone, fixInterrval = 12 }));
                Assert.Equal(12, d.GetGpsAutoSensingConfig(ref err).fixInterrval);

                // A network-initiated request is answered once.
                int id = w.Service.NotifySupl("+46705550000", "Locator");
                // NotifySupl returns the message id, which the event must carry and which
                // VerifySuplNotification then answers.
                GPSSuplNotifyEventArgs request = supl.WaitFor(e => true);
                Assert.Equal(new object[] { id, "+46705550000", "Locator" }, new object[] { request.MessageID, request.RequestorIdText, request.ClientNameText });
                Assert.Equal(0, d.VerifySuplNotification(id, true));
                // A second answer to the same id must return INVALID_PARAMETER instead of 0.
                Assert.Equal((int)Errors.INVALID_PARAMETER, d.VerifySuplNotification(id, true));

                // Assisted-data events are enabled first, so that starting LTO mode with interval
                // 10 is expected to produce an assisted data event.
                Assert.Equal(0, d.EnableAssistedGpsDataEvent());
                Assert.Equal(AssistedGpsDataEventState.Enabled, d.GetAssistedGpsDataEventState(ref err));
                Assert.Equal(0, d.EnableGPS(GPSMode.LTO, 10));
                assisted.WaitFor(e => true);
                // Clearing first means the Off status must come after DisableGPS.
                gps.Clear();
                Assert.Equal(0, d.DisableGPS());
                gps.WaitFor(e => e.Status == GPSStatus.Off);
                Assert.Equal(0, err);
            }
        }

        [Fact]
        public void SmsTextSendReceiveStoreAndConfigure()
        {
            // The msisdn is the modem's own number, so a message sent to it comes back as a
            // received message.
            using (WMCoreDevice w = new WMCoreDevice("msisdn=+46701234567", "smsc=+46708000000", "pinlock=off"))
            {
                IDevice d = w.Device;
                Recorder<SMSSentEventArgs> sent = w.Listen<SMSSentEventArgs>(EventType.SMSSentEvent);
                Recorder<SMSRecivedEventArgs> received = w.Listen<SMSRecivedEventArgs>(EventType.SMSRecivedEvent);
                Recorder<SMSRecivedDeliveryReportEventArgs> report = w.Listen<SMSRecivedDeliveryReportEventArgs>(EventType.SMSRecivedDeliveryReportEvent);
                w.Open();
                int err = 0;

                // To the modem's own number: sent, then received, unread until read.
                int delivery = d.SendSMS(new SMSContent { phoneNumber = "+46701234567", text = "Hello me" }, ref err);
                Assert.True(sent.WaitFor(e => e.DeliveryReference == delivery).WasSentSuccessfull);
                SMSContent sms = received.WaitFor(e => true).SMS;
                Assert.Equal(new[] { "+46701234567", "Hello me" }, new[] { sms.phoneNumber, sms.text });
                // One unread message before GetSMS and none after: reading by index is expected to
                // mark it read.
                Assert.Equal(1, d.GetNbrOfNewSMS(ref err).nbrOfNewSMS);
                Assert.Equal("Hello me", d.GetSMS(sms.index, ref err).text);
                Assert.Equal(0, d.GetNbrOfNewSMS(ref err).nbrOfNewSMS);

                // A draft: saved, listed, sent from the store, deleted.
                int draft = d.SaveSMS(new SMSContent { phoneNumber = "+46709999999", text = "Draft" }, ref err);
                // The draft must be listed under its returned index with Draft status.
                Assert.Contains(d.GetSMSList(ref err), m => m.index == draft && m.text == "Draft" && m.smsStatus == SMSStatus.Draft);
                // Two messages on the SIM at this point: the received one and the draft.
                Assert.Equal(2, d.GetSMSStorageStatus(ref err).nbrOfSMSOnSIM);
                // SendStoredSMS returns nothing that is checked; its outcome is read from err.
                d.SendStoredSMS(draft, ref err);
                Assert.Equal(0, err);
                Assert.Equal(0, d.DeleteSMS(draft, ref err));
                Assert.DoesNotContain(d.GetSMSList(ref err), m => m.index == draft);

                // Configuration: service centre and delivery reports, bearer, storage, mode.
                Assert.Equal("+46708000000", d.GetSMSConfig(ref err).serviceCenter);
                // Delivery reports are switched on here, which is why the send that follows
                // expects a delivery report.
                Assert.Equal(0, d.SetSMSConfig(new SMSConfig { serviceCenter = "+46708000001", deliveryReport = true, validityPeriod = SMSValidityPeriod.OneDay }));
                Assert.Equal("+46708000001", d.GetSmsServiceCenterNumber(ref err));
                delivery = d.SendSMS(new SMSContent { phoneNumber = "+46709999999", text = "Report?" }, ref err);
                // The sent event links the reference returned by SendSMS to the network message
                // reference, and the delivery report is matched by that message reference.
                int reference = sent.WaitFor(e => e.DeliveryReference == delivery).MessageReference;
                Assert.Equal(SMSDeliveryStatus.Ok, report.WaitFor(e => e.MessageReference == reference).Status);
                Assert.Equal(0, d.SetSmsConnectionType(SMSConnectionType.CSPrefered));
                Assert.Equal(SMSConnectionType.CSPrefered, d.GetSmsConnectionType(ref err));
                Assert.Equal(0, d.SetPreferredSmsStorage(SmsStorage.Me, SmsStorage.Me, SmsStorage.Me));
                Assert.Equal(SmsStorage.Me, d.GetSmsStorageStatus_PDU(ref err).Mem3);
                Assert.Equal(0, d.SetSMSMode(SMSMode.MSG));
                // SetSMSDefaultConfig returns the configuration it restores, whose service centre
                // is the smsc setting again, not the number set above.
                Assert.Equal("+46708000000", d.SetSMSDefaultConfig(ref err).serviceCenter);
                Assert.Equal(0, err);
            }
        }

        [Fact]
        public void SmsPduSaveSendReceiveDelete()
        {
            using (WMCoreDevice w = new WMCoreDevice("pinlock=off"))
            {
                IDevice d = w.Device;
                Recorder<SMSRecivedPDUEventArgs> received = w.Listen<SMSRecivedPDUEventArgs>(EventType.SMSRecivedPDUEvent);
                w.Open();
                int err = 0;

                // SaveSMS_PDU returns the storage index; the stored copy must keep the PDU and
                // size and be marked Draft.
                int index = d.SaveSMS_PDU(new SMSPdu { pdu = Submit, size = 23 }, ref err);
                SMSPdu stored = d.GetSMS_PDU(index, ref err);
                Assert.Equal(new object[] { Submit, 23, SMSStatus.Draft }, new object[] { stored.pdu, stored.size, stored.status });
                d.SendStoredSMS_PDU(index, ref err);
                Assert.Equal(0, err);
                // Sending from storage must change the stored status to Sent.
                Assert.Equal(SMSStatus.Sent, d.GetSMS_PDU(index, ref err).status);
                d.SendSMS_PDU(new SMSPdu { pdu = Submit, size = 23 }, ref err);
                Assert.Equal(0, err);

                // The TPDU length counts the octets after the SMSC part.
                w.Service.ReceiveSmsPdu(Deliver);
                SMSPdu arrived = received.WaitFor(e => true).PDU;
                // Two hex characters make one octet, so the expected size is Deliver.Length / 2
                // minus 8.
                Assert.Equal(new object[] { Deliver, Deliver.Length / 2 - 8 }, new object[] { arrived.pdu, arrived.size });

                // Once the saved message is deleted, only the received one is left in the list.
                Assert.Equal(0, d.DeleteSMS_PDU(index, ref err));
                Assert.Equal(new[] { arrived.index }, d.GetSMSList_PDU(SMSReadParameter.All, ref err).Select(s => s.index));
                // Deleting with SMSDeleteParameter.All must leave the list empty.
                Assert.Equal(0, d.DeleteSMS_PDU(SMSDeleteParameter.All, ref err));
                Assert.Empty(d.GetSMSList_PDU(SMSReadParameter.All, ref err));
                Assert.Equal(0, err);
            }
        }

        [Fact]
        public void PhonebookSaveReadDelete()
        {
            using (WMCoreDevice w = new WMCoreDevice("pinlock=off"))
            {
                IDevice d = w.Open();
                int err = 0;
                // The name has non-ASCII letters that must survive the save and read-back
                // unchanged, together with index 5.
                Assert.Equal(0, d.SavePostToPhoneBook(new PhoneBookPost { index = 5, name = "Åsa Öberg", number = "+46812345" }));
                PhoneBookPost post = Assert.Single(d.GetPhoneBook(ref err));
                Assert.Equal(new object[] { 5, "Åsa Öberg", "+46812345" }, new object[] { post.index, post.name, post.number });
                Assert.Equal(1, d.GetPhoneBookStorageStatus(ref err).nbrOfPostsOnSIM);
                // Deleting the post that was read back must leave the phone book empty.
                Assert.Equal(0, d.DeletePostInPhoneBook(post));
                Assert.Empty(d.GetPhoneBook(ref err));
                Assert.Equal(0, err);
            }
        }

        [Fact]
        public void ModuleUpgradeOfferedDownloadedActivated()
        {
            using (WMCoreDevice w = new WMCoreDevice("firmware=R1A001", "devicetype=Acme X1", "imsi=240071234567890", "pinlock=off"))
            {
                // Handlers are attached to the upgrade events before Open so that no offer or
                // progress event is missed.
                IModuleUpgrade upgrade = w.Device.ModuleUpgrade;
                Recorder<UpgradeNotificationEventArgs> offered = new Recorder<UpgradeNotificationEventArgs>();
                Recorder<UpgradeStatusChangeEventArgs> progress = new Recorder<UpgradeStatusChangeEventArgs>();
                Recorder<UpgradeResultEventArgs> result = new Recorder<UpgradeResultEventArgs>();
                Recorder<UpgradeNDFUEventArgs> ndfu = new Recorder<UpgradeNDFUEventArgs>();
                upgrade.UpgradeNotification += offered.Add;
                upgrade.UpgradeStatusChange += progress.Add;
                upgrade.UpgradeResult += result.Add;
                upgrade.UpgradeNDFU += ndfu.Add;
                w.Open();
                int err = 0;

                // The offer must carry the model and current firmware from the settings, plus the
                // target R2B007.
                w.Service.OfferUpgrade("R2B007");
                UpgradeEventInfo info = offered.WaitFor(e => true).Info;
                Assert.Equal(new[] { "Acme X1", "R1A001", "R2B007" }, new[] { info.Model, info.CurrentConfig, info.TargetConfig });
                Assert.Equal("R2B007", upgrade.GetUpgradeInfo(ref err).TargetConfig);

                // Accepting the offer must lead to 100% file progress, a Confirmed result and an
                // NDFU event whose HPLMN 24007 is the IMSI's first five digits.
                Assert.Equal(0, upgrade.VerifyUpgrade(true));
                progress.WaitFor(e => e.FileProgress == 100);
                result.WaitFor(e => e.UpgradeResult.Type == ModuleUpgradeResultType.Confirmed);
                Assert.Equal("24007", ndfu.WaitFor(e => true).UpgradeNDFU.HPLMN);
                // Accepting activation must yield an Activated result, after which the firmware
                // version reads as the target.
                Assert.Equal(0, upgrade.VerifyUpgradeActivation(true));
                result.WaitFor(e => e.UpgradeResult.Type == ModuleUpgradeResultType.Activated);
                Assert.Equal("R2B007", w.Device.GetFirmwareVersion(ref err));
                Assert.Equal(0, err);
            }
        }
    }
}
