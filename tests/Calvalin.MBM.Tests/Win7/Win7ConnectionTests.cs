using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;

namespace Calvalin.MBM.Tests.Win7
{
    /// <summary>
    /// The Windows 7 client: the data connection with the current profile,
    /// auto-connect, statistics, IP and DNS; and what happens when the network refuses the APN.
    /// </summary>
    [Collection("WMCore port")]
    public class Win7ConnectionTests : Win7Device
    {
        private static readonly XNamespace Ns = "http://www.microsoft.com/networking/WWAN/profile/v1";

        private readonly Events<ConnectionStatusEventArgs> status = new Events<ConnectionStatusEventArgs>();

        private void OpenWithProfile(Profile profile, bool extendedProfileManager = false, System.Action beforeOpen = null)
        {
            Open(extendedProfileManager, beforeOpen);
            Device.RegisterCallback(EventType.ConnectionStatusEvent, status.Add);
            Device.StartNotify(EventType.ConnectionStatusEvent);
            int err = -1;
            int id = Device.AddProfile(profile, ref err);
            Assert.Equal((int)Errors.NO_ERROR, err);
            Assert.Equal((int)Errors.NO_ERROR, Device.SetCurrentProfile(id));
        }

        private static string AccessString(string profileXml)
        {
            return (string)XElement.Parse(profileXml).Element(Ns + "Context").Element(Ns + "AccessString");
        }

        [Fact]
        public void ConnectsWithTheCurrentProfileAndDisconnects()
        {
            Modem.AcceptedAccessStrings = new List<string> { "internet.seven" };
            OpenWithProfile(new Profile { profileName = "Seven", apn = "internet.seven", name = "user7", password = "pw7", dns1 = "10.7.0.1", dns2 = "10.7.0.2" });

            Assert.Equal((int)Errors.NO_ERROR, Device.Connect(ConnectionType.Ndis));
            Assert.Equal((int)Errors.NO_ERROR, status.Next(e => e.State == ConnectionState.Connected).ErrorCode);
            int err = -1;
            Assert.Equal(ConnectionState.Connected, Device.GetConnectionState(ref err));
            XElement active = XElement.Parse(Modem.ActiveProfileXml);
            Assert.Equal("internet.seven", AccessString(Modem.ActiveProfileXml));
            Assert.Equal("user7", (string)active.Element(Ns + "Context").Element(Ns + "UserLogonCred").Element(Ns + "UserName"));
            // The profile's DNS servers are handed to the WMCore service for the connection.
            Assert.Equal("10.7.0.1", Core.Dns1);
            Assert.Equal("10.7.0.2", Core.Dns2);

            Assert.Equal((int)Errors.NO_ERROR, Device.Disconnect());
            status.Next(e => e.State == ConnectionState.Disconnected);
            Assert.Equal(ConnectionState.Disconnected, Device.GetConnectionState(ref err));
            Assert.Null(Modem.ActiveProfileXml);

            // Auto-connect is the WMCore service's with the plain profile manager.
            Assert.Equal((int)Errors.NO_ERROR, Device.SetAutoConnect(true));
            Assert.True(Core.AutoConnect);
            Assert.True(Device.GetAutoConnect(ref err));
        }

        [Fact]
        public void StatisticsAndAddressesOfTheConnection()
        {
            // The connection's adapter, whose counters and address the statistics read.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WMCore"))
            {
                key.SetValue("NdisDeviceList", new[] { "lo" }, RegistryValueKind.MultiString);
            }
            Core.AccRxBytes = 5000;
            Core.AccTxBytes = 700;
            Events<ConnectionStatisticsEventArgs> statistics = new Events<ConnectionStatisticsEventArgs>();
            Events<GenericUpdaterEventArgs> updates = new Events<GenericUpdaterEventArgs>();
            OpenWithProfile(new Profile { profileName = "Stats", apn = "stats.apn" }, false, () =>
            {
                Device.RegisterCallback(EventType.ConnectionStatisticsEvent, statistics.Add);
                Device.RegisterCallback(EventType.GenericUpdaterEvent, updates.Add);
                Device.StartNotify(EventType.ConnectionStatisticsEvent);
                Device.StartNotify(EventType.GenericUpdaterEvent);
            });
            // The WMCore service reports its own state on opening, no connection among it: the
            // statistics show the idle figures, and follow the connection made below.
            statistics.Next();

            int err = -1;
            AccumulativeStatistics accumulated = Device.GetAccumulativeStatistics(ref err);
            Assert.Equal(5000UL, accumulated.RxBytes);
            Assert.Equal(700UL, accumulated.TxBytes);
            Device.ResetAccumulativeStatistics(ref err);
            Assert.Equal((int)Errors.NO_ERROR, err);
            Assert.Equal(0UL, Device.GetAccumulativeStatistics(ref err).RxBytes);

            Assert.Equal((int)Errors.NO_ERROR, Device.Connect(ConnectionType.Ndis));
            status.Next(e => e.State == ConnectionState.Connected);
            statistics.Next(e => e.Milliseconds > 0);
            updates.Next(e => e.Type == GenericUpdaterEventType.IPAddress);
            Assert.Equal("127.0.0.1", Device.GetIPAddress(ref err));

            Assert.Equal((int)Errors.NO_ERROR, Device.SetDNSAddress("10.9.0.1", "10.9.0.2"));
            string dns1 = null, dns2 = null;
            Assert.Equal((int)Errors.NO_ERROR, Device.GetDNSAddress(ref dns1, ref dns2));
            Assert.Equal(new[] { "10.9.0.1", "10.9.0.2" }, new[] { dns1, dns2 });
        }

        [Fact]
        public void AutoConnectionModeIsWrittenToTheSystemProfile()
        {
            OpenWithProfile(new Profile { profileName = "Auto", apn = "auto.apn" }, true);
            // The client takes every update of the system profile, its own writes included, for a
            // change made by another application; the echo of an earlier write arriving late
            // would undo the mode set below, so those echoes are let through first.
            Modem.Flush();

            Assert.Equal((int)Errors.NO_ERROR, Device.SetAutoConnectionMode(ConnectionMode.AutoHome));
            int err = -1;
            Assert.Equal(ConnectionMode.AutoHome, Device.GetAutoConnectionMode(ref err));
            XElement written = Modem.ProfileXmls.Select(XElement.Parse).Single();
            Assert.Equal("auto-home", (string)written.Element(Ns + "ConnectionMode"));
            Assert.Equal("auto.apn", AccessString(written.ToString()));
            Assert.Equal((int)Errors.FUNCTION_NOT_SUPPORTED, Device.SetAutoConnect(true));
        }

        [Fact]
        public void RefusedApnIsRetriedWithTheSecondary()
        {
            Modem.AcceptedAccessStrings = new List<string> { "backup.apn" };
            OpenWithProfile(new Profile { profileName = "Two", apn = "primary.apn", apn2 = "backup.apn" });

            Assert.Equal((int)Errors.NO_ERROR, Device.Connect(ConnectionType.Ndis));
            status.Next(e => e.State == ConnectionState.Connected);
            Assert.Equal("backup.apn", AccessString(Modem.ActiveProfileXml));
        }

        [Fact]
        public void ConnectFailsWhenNoApnIsAccepted()
        {
            Modem.AcceptedAccessStrings = new List<string> { "other.apn" };
            OpenWithProfile(new Profile { profileName = "Two", apn = "primary.apn", apn2 = "backup.apn" });

            Assert.Equal((int)Errors.NO_ERROR, Device.Connect(ConnectionType.Ndis));
            // Both APNs refused: the attempt ends disconnected with the refusal.
            status.Next(e => e.State == ConnectionState.Disconnected && e.ErrorCode == (int)Errors.NOT_VALID_PROFILE);
            int err = -1;
            // Cause 27 of TS 24.008, "missing or unknown APN", as the network gave it.
            Assert.Equal(27, Device.GetActivationNetworkError(ref err));
            Assert.Equal(ConnectionState.Disconnected, Device.GetConnectionState(ref err));

            // The next attempt starts again with the primary APN.
            Modem.AcceptedAccessStrings = new List<string> { "primary.apn" };
            Assert.Equal((int)Errors.NO_ERROR, Device.Connect(ConnectionType.Ndis));
            status.Next(e => e.State == ConnectionState.Connected);
            Assert.Equal("primary.apn", AccessString(Modem.ActiveProfileXml));
        }
    }
}
