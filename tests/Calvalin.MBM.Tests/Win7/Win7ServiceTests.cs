/*
 * Checks the calls the Windows 7 client passes on to the WMCore service: GPS with its SUPL and
 * auto-sensing settings, phonebook storage on the SIM, and the module upgrade offer. The service's
 * starting values are set on Core before Open. Service raises requests from the service side, such
 * as a SUPL notification or an upgrade offer, which the test then answers through the device.
 * Results are checked both through the device's getters and on Core.
 */
using System.Linq;
using Xunit;

namespace Calvalin.MBM.Tests.Win7
{
    /// <summary>
    /// What the Windows 7 client hands to the WMCore service: GPS, the
    /// phonebook and the module upgrade.
    /// </summary>
    [Collection("WMCore port")]
    public class Win7ServiceTests : Win7Device
    {
        [Fact]
        public void GpsFindsThePosition()
        {
            // A negative latitude lies south. The client reports it as 33.8688 with hemisphere
            // 'S', and the positive longitude as 151.2093 with 'E'.
            Core.Latitude = -33.8688;
            Core.Longitude = 151.2093;
            Open();
            Events<GPSStatusEventArgs> status = new Events<GPSStatusEventArgs>();
            Device.RegisterCallback(EventType.GPSStatusEvent, status.Add);
            Device.StartNotify(EventType.GPSStatusEvent);

            Assert.Equal((int)Errors.NO_ERROR, Device.EnableGPS(GPSMode.Supl, 7));
            // The position is read only after a LockedAndTracking status event. The mode and the
            // interval 7 given to EnableGPS come back in GetGpsState.
            status.Next(e => e.Status == GPSStatus.LockedAndTracking);
            int err = -1;
            GpsState state = Device.GetGpsState(ref err);
            Assert.Equal(GPSMode.Supl, state.gpsMode);
            Assert.Equal(7, state.fixInterval);
            Position position = Device.GetGpsPosition(ref err);
            Assert.Equal((int)Errors.NO_ERROR, err);
            // Compared to four decimal places.
            Assert.Equal(33.8688, position.Latitude, 4);
            Assert.Equal('S', position.LatitudeHemisphere);
            Assert.Equal(151.2093, position.Longitude, 4);
            Assert.Equal('E', position.LongitudeHemisphere);

            GpsSuplConfig supl = new GpsSuplConfig { enableSupl = true, slpAddress = "slp.example:7275", userName = "", password = "", apn = "supl.apn", authenticationProtocols = "" };
            Assert.Equal((int)Errors.NO_ERROR, Device.SetGpsSuplConfig(supl));
            Assert.Equal("slp.example:7275", Device.GetGpsSuplConfig(ref err).slpAddress);
            Assert.Equal((int)Errors.NO_ERROR, Device.EnableAssistedGpsDataEvent());
            Assert.Equal(AssistedGpsDataEventState.Enabled, Device.GetAssistedGpsDataEventState(ref err));
            Assert.Equal((int)Errors.NO_ERROR, Device.SetGpsAutoSensingConfig(new GpsAutoSensingConfig { isAutoSensingEnabled = true, gpsMode = GPSMode.LTO, fixInterrval = 9 }));
            Assert.Equal(9, Device.GetGpsAutoSensingConfig(ref err).fixInterrval);
            // NotifySupl returns the request number that the device must quote when it accepts the
            // notification.
            int request = Service.NotifySupl("+46700000099", "Locator");
            Assert.Equal((int)Errors.NO_ERROR, Device.VerifySuplNotification(request, true));

            Assert.Equal((int)Errors.NO_ERROR, Device.DisableGPS());
            Assert.Equal(GPSMode.Disabled, Device.GetGPSMode(ref err));
        }

        [Fact]
        public void PhoneBookPostsAreSavedAndDeleted()
        {
            // With room for 30 posts, saving one leaves 29 free on the SIM.
            Core.PhoneBookCapacity = 30;
            Open();
            Assert.Equal((int)Errors.NO_ERROR, Device.SavePostToPhoneBook(new PhoneBookPost { name = "Anna", number = "+46701112233" }));
            int err = -1;
            PhoneBookPost post = Device.GetPhoneBook(ref err).Single();
            Assert.Equal("Anna", post.name);
            Assert.Equal("+46701112233", post.number);
            PhoneBookStorageStatus storage = Device.GetPhoneBookStorageStatus(ref err);
            Assert.Equal(1, storage.nbrOfPostsOnSIM);
            Assert.Equal(29, storage.spaceOnSIM);

            // Deleting takes the post as read back from the phonebook, not the object first saved.
            Assert.Equal((int)Errors.NO_ERROR, Device.DeletePostInPhoneBook(post));
            Assert.Empty(Device.GetPhoneBook(ref err));
        }

        [Fact]
        public void OfferedUpgradeIsDownloadedAndActivated()
        {
            Open();
            Events<UpgradeNotificationEventArgs> offered = new Events<UpgradeNotificationEventArgs>();
            Events<UpgradeResultEventArgs> results = new Events<UpgradeResultEventArgs>();
            Device.ModuleUpgrade.UpgradeNotification += offered.Add;
            Device.ModuleUpgrade.UpgradeResult += results.Add;

            // Order matters. The offer raises UpgradeNotification, and VerifyUpgrade(true) leads
            // to Confirmed. Only then does VerifyUpgradeActivation(true) lead to Activated and the
            // new version on Core.
            Service.OfferUpgrade("R7Z070");
            offered.Next();
            int err = -1;
            Assert.Equal("R7Z070", Device.ModuleUpgrade.GetUpgradeInfo(ref err).TargetConfig);
            Assert.Equal((int)Errors.NO_ERROR, Device.ModuleUpgrade.VerifyUpgrade(true));
            results.Next(e => e.UpgradeResult.Type == ModuleUpgradeResultType.Confirmed);
            Assert.Equal((int)Errors.NO_ERROR, Device.ModuleUpgrade.VerifyUpgradeActivation(true));
            results.Next(e => e.UpgradeResult.Type == ModuleUpgradeResultType.Activated);
            Assert.Equal("R7Z070", Core.FirmwareVersion);
        }
    }
}
