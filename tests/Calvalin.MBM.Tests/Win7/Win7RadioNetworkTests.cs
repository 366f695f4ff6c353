/*
 * Drives the Windows 7 client's radio and network calls against the simulated modem and WMCore
 * service, checking both the returned values and the events. Each test opens the device and
 * registers an Events collector per event type with RegisterCallback, followed by StartNotify for
 * it. It then changes the modem through Modem.Update or a client call and takes the matching event
 * with Next before checking the client's getters. Values put on Modem or Core before Open are what
 * the device reads when it opens. Later changes are made through Modem.Update and then seen as
 * events.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Calvalin.MBM.Tests.Win7
{
    /// <summary>
    /// The Windows 7 client: radio, registration, network selection.
    /// Changing the radio mode or the network selection takes several seconds (the library
    /// paces register-mode requests), so each test makes one such change.
    /// </summary>
    [Collection("WMCore port")]
    public class Win7RadioNetworkTests : Win7Device
    {
        [Fact]
        public void RadioStateModeAndWirelessDisable()
        {
            Open();
            Events<RadioEventArgs> radio = new Events<RadioEventArgs>();
            Events<WirelessDisableStateChangedEventArgs> wirelessDisable = new Events<WirelessDisableStateChangedEventArgs>();
            Device.RegisterCallback(EventType.RadioEvent, radio.Add);
            Device.RegisterCallback(EventType.WirelessDisableStateChanged, wirelessDisable.Add);
            Device.StartNotify(EventType.RadioEvent);
            Device.StartNotify(EventType.WirelessDisableStateChanged);

            int err = -1;
            // The simulated modem starts in ThreeGPreferred. Switching to TwoG is this test's one
            // paced mode change.
            Assert.Equal(RadioMode.ThreeGPreferred, Device.GetRadioMode(ref err));
            Assert.Equal((int)Errors.NO_ERROR, Device.SetRadioMode(RadioMode.TwoG));
            Assert.Equal(RadioMode.TwoG, Device.GetRadioMode(ref err));

            // The mode passed is the one just set, so this call adds no second mode change.
            Assert.Equal((int)Errors.NO_ERROR, Device.SetRadioState(false, RadioMode.TwoG));
            // Takes the first radio event that reports the radio off, passing over any that still
            // report it on.
            radio.Next(e => !e.IsOn);
            Assert.False(Modem.SoftwareRadioOn);
            Assert.False(Device.GetRadioState(ref err));

            Assert.Equal(WirelessDisableState.WirelessDisableNotActivated, Device.GetWirelessDisableState(ref err));
            // Turning the hardware radio off in the simulated modem is what moves the
            // wireless-disable state from NotActivated to Activated.
            Modem.Update(m => m.HardwareRadioOn = false);
            wirelessDisable.Next(e => e.WirelessDisableState == WirelessDisableState.WirelessDisableActivated);
            Assert.Equal(WirelessDisableState.WirelessDisableActivated, Device.GetWirelessDisableState(ref err));

            // Radio settings the WMCore service keeps.
            Assert.Equal((int)Errors.NO_ERROR, Device.SetAutoRadioState(false));
            Assert.False(Device.GetAutoRadioState(ref err));
            Assert.Equal((int)Errors.NO_ERROR, Device.SetSleepRadioState(true));
            Assert.True(Device.GetSleepRadioState(ref err));
            Assert.Equal((int)Errors.NO_ERROR, Device.SetShutdownRadioState(true));
            Assert.True(Device.GetShutdownRadioState(ref err));
            // The band list is read, its first entry flipped and the whole list written back. The
            // list needs at least one band for bands[0].
            List<FrequencyBand> bands = Device.GetFrequencyBands(ref err);
            Assert.Equal((int)Errors.NO_ERROR, err);
            FrequencyBand first = bands[0];
            first.isEnabled = !first.isEnabled;
            // Storing the edited copy back makes the change reach SetFrequencyBands even if
            // FrequencyBand is a value type, whose copy in first would otherwise be lost.
            bands[0] = first;
            Assert.Equal((int)Errors.NO_ERROR, Device.SetFrequencyBands(bands));
            Assert.Equal(first.isEnabled, Device.GetFrequencyBands(ref err)[0].isEnabled);
        }

        [Fact]
        public void RegistrationAndSignal()
        {
            // Set before Open so the device's first reading is 24, which the client shows as 4
            // bars. The drop to 6 further down gives 1 bar.
            Modem.SignalStrength = 24;
            Open();
            Events<SignalStrengthEventArgs> signal = new Events<SignalStrengthEventArgs>();
            Events<NetworkStatusEventArgs> network = new Events<NetworkStatusEventArgs>();
            Device.RegisterCallback(EventType.SignalStrengthEvent, signal.Add);
            Device.RegisterCallback(EventType.NetworkStatusEvent, network.Add);
            Device.StartNotify(EventType.SignalStrengthEvent);
            Device.StartNotify(EventType.NetworkStatusEvent);

            int err = -1;
            NetworkStatus status = Device.GetNetworkStatus(ref err);
            Assert.Equal((int)Errors.NO_ERROR, err);
            Assert.True(status.hasService);
            Assert.Equal(Modem.HomeProviderId, status.networkCode);
            Assert.Equal(Modem.HomeProviderName, status.OperatorName);
            Assert.Equal(RegistrationType.Home, status.registration);
            Assert.Equal(4, Device.GetRssiBar(ref err));

            Modem.Update(m => m.SignalStrength = 6);
            Assert.Equal(1, signal.Next().Bars);

            // The home network refuses the SIM: the modem roams on the neighbour.
            Modem.Update(m => m.Networks[0].Forbidden = true);
            NetworkStatusEventArgs roaming = network.Next(e => e.Registration == RegistrationType.Roaming);
            Assert.Equal("24008", roaming.NetworkCode);
            Assert.Equal("Neighbour Net", roaming.OperatorName);

            // Registration types and signal reporting are the WMCore service's.
            Assert.Equal(RegistrationType.Home, Device.GetPSRegistrationType(ref err));
            Assert.Equal((int)Errors.NO_ERROR, Device.SetSignalStrengthReporting(5, 2));
            int interval = 0, level = 0;
            Assert.Equal((int)Errors.NO_ERROR, Device.GetSignalStrengthReporting(ref interval, ref level));
            Assert.Equal(5, interval);
            Assert.Equal(2, level);
        }

        [Fact]
        public void NetworksAreScannedAndOneIsSelectedByHand()
        {
            // Set before Open so the service reports false from the start.
            Core.ManualSelectionAllowed = false;
            Events<ManuelPLMNSelectionAllowedChangedEventArgs> allowed = new Events<ManuelPLMNSelectionAllowedChangedEventArgs>();
            // The callback is registered in the action given to Open rather than after it returns,
            // so an allowed-changed event raised while opening can be caught.
            Open(false, () =>
            {
                Device.RegisterCallback(EventType.ManuellPLMNSelectionAllowedChanged, allowed.Add);
                Device.StartNotify(EventType.ManuellPLMNSelectionAllowedChanged);
            });
            // Only the WMCore service knows whether the user may pick the network.
            Assert.False(allowed.Next().IsAllowed);
            Events<PLMNsIdentifiedEventArgs> scanned = new Events<PLMNsIdentifiedEventArgs>();
            Events<PLMNSelectionModeEventArgs> selection = new Events<PLMNSelectionModeEventArgs>();
            Device.RegisterCallback(EventType.PLMNsIdentifiedEvent, scanned.Add);
            Device.RegisterCallback(EventType.PLMNSelectionModeEvent, selection.Add);
            Device.StartNotify(EventType.PLMNsIdentifiedEvent);
            Device.StartNotify(EventType.PLMNSelectionModeEvent);

            // Starts a scan. The networks found arrive as a PLMNsIdentifiedEvent, not as the
            // return value.
            Assert.Equal((int)Errors.NO_ERROR, Device.GetPLMNSelection());
            List<NetworkData> found = scanned.Next().Networks.Cast<NetworkData>().ToList();
            // Distinct is applied because a network can be listed more than once, for example once
            // per radio technology. The availability checks below hold for every entry with each
            // code.
            Assert.Equal(new[] { "24001", "24008" }, found.Select(n => n.networkCode).Distinct());
            Assert.All(found.Where(n => n.networkCode == "24001"), n => Assert.Equal(Availability.Current, n.availability));
            Assert.All(found.Where(n => n.networkCode == "24008"), n => Assert.Equal(Availability.Available, n.availability));
            Assert.Contains(found, n => n.networkCode == "24008" && n.name == "Neighbour Net" && n.rat == 1);

            int err = -1;
            // Selection mode starts at 0. Setting 1 with the neighbour's code and rat registers
            // the modem there, and the network status turns to roaming.
            Assert.Equal(0, Device.GetPLMNSelectionMode(ref err));
            Assert.Equal((int)Errors.NO_ERROR, Device.SetPLMNSelectionMode(1, new PLMNData { networkCode = "24008", rat = 1 }));
            Assert.Equal(1, selection.Next(e => e.SelectionMode == 1).SelectionMode);
            Assert.Equal(1, Device.GetPLMNSelectionMode(ref err));
            NetworkStatus status = Device.GetNetworkStatus(ref err);
            Assert.Equal("24008", status.networkCode);
            Assert.Equal(RegistrationType.Roaming, status.registration);

            // The flag stays false even though the manual selection above returned NO_ERROR. The
            // client did not refuse that selection on account of it.
            Assert.False(Device.GetIsManualPLMNSelectionModeAllowed(ref err));
            Assert.Equal((int)Errors.NO_ERROR, err);
        }
    }
}
