/*
 * Tests the Windows 7 client by inheriting Win7Device and using its Open, Device, Modem, Core and
 * Service members. Each test sets modem or Core values first, then opens and checks the IDevice
 * results and error codes. Some values are expected from the modem and others from the WMCore
 * service.
 */
using Xunit;

namespace Calvalin.MBM.Tests.Win7
{
    /// <summary>
    /// The Windows 7 client: opening and the device events, identity, AT commands.
    /// </summary>
    [Collection("WMCore port")]
    public class Win7DeviceTests : Win7Device
    {
        [Fact]
        public void OpenCloseAndDeviceEvents()
        {
            Open();
            // A second Open on an already open device must return API_ALREADY_OPEN.
            Assert.Equal((int)Errors.API_ALREADY_OPEN, Device.Open());

            Events<DeviceInsertedEventArgs> inserted = new Events<DeviceInsertedEventArgs>();
            Events<DeviceInsertedEventArgs> dropped = new Events<DeviceInsertedEventArgs>();
            Events<DeviceCommunicatingEventArgs> communicating = new Events<DeviceCommunicatingEventArgs>();
            Device.RegisterCallback(EventType.DeviceInsertedEvent, inserted.Add);
            // A second handler is added for the same event type and removed at once, so dropped
            // must stay empty while inserted still receives events.
            Device.RegisterCallback(EventType.DeviceInsertedEvent, dropped.Add);
            Device.RegisterCallback(EventType.DeviceCommunicatingEvent, communicating.Add);
            Assert.Equal(0, Device.DeregisterCallback(EventType.DeviceInsertedEvent, dropped.Add));
            Device.StartNotify(EventType.DeviceInsertedEvent);
            Device.StartNotify(EventType.DeviceCommunicatingEvent);

            // Removing the modem must raise a removal event and make getters fail with
            // NO_DEVICE_ACCESS.
            Modem.Update(m => m.Present = false);
            inserted.Next(e => !e.IsInserted);
            int err = -1;
            Device.GetIMEI(ref err);
            Assert.Equal((int)Errors.NO_DEVICE_ACCESS, err);
            Assert.Equal(0, dropped.Count);
            // The service's own status report may have raised one while the modem was still there.
            while (communicating.Count > 0)
            {
                communicating.Next();
            }

            // Making the modem present again must raise a communicating event and restore IMEI
            // reads without error.
            Modem.Update(m => m.Present = true);
            communicating.Next(e => e.IsCommunicating);
            Assert.Equal(Modem.DeviceId, Device.GetIMEI(ref err));
            Assert.Equal((int)Errors.NO_ERROR, err);

            Device.Close();
            // After Close, getters must report API_NOT_OPEN.
            Device.GetIMEI(ref err);
            Assert.Equal((int)Errors.API_NOT_OPEN, err);
        }

        [Fact]
        public void DeviceAndSimIdentity()
        {
            Modem.DeviceId = "359876543210987";
            Modem.Model = "MODEL-7";
            Modem.FirmwareInfo = "R9Z999";
            Modem.Imsi = "310410123456789";
            // MncLength 3 splits IMSI 310410123456789 into MCC 310 and MNC 410.
            Modem.MncLength = 3;
            Modem.Iccid = "8901410000000000001";
            Core.HardwareVersion = "HW-7";
            Core.Msisdn = "+15550001";
            Core.Manufacturer = "Maker 7";
            Open();

            int err = -1;
            Assert.Equal("359876543210987", Device.GetIMEI(ref err));
            Assert.Equal("MODEL-7", Device.GetDeviceType(ref err));
            Assert.Equal("R9Z999", Device.GetFirmwareVersion(ref err));
            Assert.Equal("310410123456789", Device.GetIMSI(ref err));
            Assert.Equal("8901410000000000001", Device.GetICCID(ref err));
            Assert.Equal(310, Device.GetMCC(ref err));
            Assert.Equal(410, Device.GetMNC(ref err));
            Assert.Equal(3, Device.GetMNCLength(ref err));
            Assert.Equal((int)Errors.NO_ERROR, err);

            // The rest comes from the WMCore service.
            Assert.Equal("HW-7", Device.GetHardwareVersion(ref err));
            Assert.Equal("+15550001", Device.GetMSISDN(ref err));
            Assert.Equal("Maker 7", Device.GetDeviceManufacturer(ref err));
            Assert.Equal(Core.CellId, Device.GetCellID(ref err));
            Assert.Equal(DeviceState.DeviceAviable, Device.GetDiagnosis(ref err).deviceState);
            Assert.Equal((int)Errors.NO_ERROR, err);
            Assert.Equal("INCORRECT_PIN", Device.GetErrorMessage((int)Errors.INCORRECT_PIN, ref err));
        }

        [Fact]
        public void OperatorNameFallsBackToTheRegisteredNetwork()
        {
            Modem.Networks[0].Name = "Home Seven";
            Open();
            int err = -1;
            // While the service runs, the operator name is the one Core holds; once the service
            // stops, the name of the first modem network is expected instead.
            Assert.Equal(Core.OperatorName, Device.GetOperatorDisplayString(ref err));

            Service.Stop();
            Assert.Equal("Home Seven", Device.GetOperatorDisplayString(ref err));
            Assert.Equal((int)Errors.NO_ERROR, err);
        }

        [Fact]
        public void AtCommandGoesToTheModem()
        {
            Core.Imei = "351234567890123";
            Open();
            int err = -1;
            // Contains only requires the IMEI to appear somewhere in the AT reply.
            Assert.Contains("351234567890123", Device.SendAtCommand(1000, "AT+CGSN", ref err));
            Assert.Equal((int)Errors.NO_ERROR, err);
        }
    }
}
