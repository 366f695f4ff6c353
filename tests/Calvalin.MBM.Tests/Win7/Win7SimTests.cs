/*
 * Exercises the Windows 7 client's SIM calls against the simulated modem's PIN store. Each test
 * puts the PIN, PUK or network-lock codes and their state on Modem.Pins before Open, so the SIM
 * comes up locked. It then checks the lock state and the remaining attempts the client reports
 * after each verify.
 */
using MbnApi;
using Microsoft.Win32;
using Xunit;

namespace Calvalin.MBM.Tests.Win7
{
    /// <summary>
    /// The Windows 7 client: the SIM PIN, its lock and its attempts; a wrong PIN
    /// down to the PUK and the unblock; a network lock opened with its long code over AT.
    /// </summary>
    [Collection("WMCore port")]
    public class Win7SimTests : Win7Device
    {
        /// <summary>
        /// The PIN1 entry of the simulated modem. Settings made through it are what the device sees
        /// when it opens.
        /// </summary>
        private SimulatedPin Pin1
        {
            get { return Modem.Pins[MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1]; }
        }

        [Fact]
        public void PinIsEnteredLockedAndChanged()
        {
            // An enabled PIN is set before Open, so the SIM starts in the Pin lock state. IMSI is
            // refused with SIM_PIN_REQUIRED until the PIN is verified.
            Pin1.Code = "2468";
            Pin1.Enabled = true;
            Open();
            int err = -1;
            Assert.Equal(LockType.Pin, Device.GetSIMLockState(ref err));
            Device.GetIMSI(ref err);
            Assert.Equal((int)Errors.SIM_PIN_REQUIRED, err);

            Assert.Equal((int)Errors.NO_ERROR, Device.SIMVerify(SimUnlockType.Pin, "2468", null));
            Assert.Equal(LockType.Ready, Device.GetSIMLockState(ref err));
            Assert.Equal(Modem.Imsi, Device.GetIMSI(ref err));

            Assert.Equal(SimlockFacilityState.LockActive, Device.GetSIMLock(SimUnlockType.Pin, ref err));
            // Turning the lock off or on takes the current PIN, and the modem's Enabled flag
            // follows.
            Assert.Equal((int)Errors.NO_ERROR, Device.SetSIMLock(SimUnlockType.Pin, false, "2468"));
            Assert.False(Pin1.Enabled);
            Assert.Equal(SimlockFacilityState.LockNotActive, Device.GetSIMLock(SimUnlockType.Pin, ref err));
            Assert.Equal((int)Errors.NO_ERROR, Device.SetSIMLock(SimUnlockType.Pin, true, "2468"));
            Assert.Equal(SimlockFacilityState.LockActive, Device.GetSIMLock(SimUnlockType.Pin, ref err));

            // Changing the password takes the old PIN and then the new one, and the modem stores
            // the new one.
            Assert.Equal((int)Errors.NO_ERROR, Device.SetSIMPassword("2468", "9876"));
            Assert.Equal("9876", Pin1.Code);
        }

        [Fact]
        public void WrongPinsLeadToThePukAndTheUnblock()
        {
            Pin1.Enabled = true;
            Pin1.Puk = "55667788";
            Pin1.PukAttemptsLeft = 7;
            Open();
            Events<SIMUnlockRetryEventArgs> retries = new Events<SIMUnlockRetryEventArgs>();
            Device.RegisterCallback(EventType.SIMUnlockRetryEvent, retries.Add);
            Device.StartNotify(EventType.SIMUnlockRetryEvent);

            // One wrong PIN leaves 2 attempts, so the modem starts with 3. The result and
            // GetPinInformation both show 2, and the next wrong PIN, reported as a
            // SIMUnlockRetryEvent, leaves 1.
            UnlockResult result = Device.SIMVerifyEx(SimUnlockType.Pin, "0000", null);
            Assert.Equal((int)Errors.INCORRECT_PIN, result.error);
            Assert.Equal(2, result.pin);
            Assert.Equal(2, Device.GetPinInformation().pin);

            Assert.Equal((int)Errors.INCORRECT_PIN, Device.SIMVerify(SimUnlockType.Pin, "1111", null));
            SIMUnlockRetryEventArgs retry = retries.Next();
            Assert.Equal((int)Errors.INCORRECT_PIN, retry.ErrorCode);
            Assert.Equal(1, retry.Pin1Attempts);

            // The third wrong PIN blocks the SIM: only the PUK opens it now.
            Device.SIMVerify(SimUnlockType.Pin, "2222", null);
            int err = -1;
            Assert.Equal(LockType.Puk, Device.GetSIMLockState(ref err));
            // The PUK count is the 7 set above, untouched by the PIN failures. In this Puk state a
            // PIN verify is refused with OPERATION_NOT_ALLOWED_IN_CURRENT_STATE.
            Assert.Equal(7, Device.GetPinInformation().puk);
            Assert.Equal((int)Errors.OPERATION_NOT_ALLOWED_IN_CURRENT_STATE, Device.SIMVerify(SimUnlockType.Pin, "1234", null));

            // For Puk the first code is the new PIN and the second is the PUK. A wrong PUK drops
            // its count from 7 to 6.
            result = Device.SIMVerifyEx(SimUnlockType.Puk, "4321", "87654321");
            Assert.Equal((int)Errors.INCORRECT_PUK, result.error);
            Assert.Equal(6, result.puk);

            // The right PUK unlocks the SIM, stores 4321 as the PIN and sets its attempts back to
            // 3.
            Assert.Equal((int)Errors.NO_ERROR, Device.SIMVerify(SimUnlockType.Puk, "4321", "55667788"));
            Assert.Equal(LockType.Ready, Device.GetSIMLockState(ref err));
            Assert.Equal("4321", Pin1.Code);
            Assert.Equal(3u, Pin1.AttemptsLeft);
        }

        [Fact]
        public void NetworkLockIsOpenedWithItsLongCodeOverAt()
        {
            Modem.Pins[MBN_PIN_TYPE.MBN_PIN_TYPE_NETWORK_PIN].Code = "123456789012345";
            Modem.Pins[MBN_PIN_TYPE.MBN_PIN_TYPE_NETWORK_PIN].Enabled = true;
            // The driver version value is written only around Open and is removed in finally, so
            // it is gone again even when Open throws.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WMCore"))
            {
                key.SetValue("DriverVersion", "8.9.723.2 M1-M4-A-G24 R2C100 R2M05 Ssss: NBT 0");
            }
            try
            {
                Open();
            }
            finally
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WMCore"))
                {
                    key.DeleteValue("DriverVersion");
                }
            }

            int err = -1;
            Assert.Equal(LockType.Network, Device.GetSIMLockState(ref err));
            // A wrong 15-digit code is answered with SIM_PIN_REQUIRED and costs one attempt,
            // leaving 2.
            Assert.Equal((int)Errors.SIM_PIN_REQUIRED, Device.SIMVerify(SimUnlockType.Network, "999999999999999", null));
            Assert.Equal(2u, Modem.Pins[MBN_PIN_TYPE.MBN_PIN_TYPE_NETWORK_PIN].AttemptsLeft);
            Assert.Equal((int)Errors.NO_ERROR, Device.SIMVerify(SimUnlockType.Network, "123456789012345", null));
            Assert.Equal(LockType.Ready, Device.GetSIMLockState(ref err));
        }
    }
}
