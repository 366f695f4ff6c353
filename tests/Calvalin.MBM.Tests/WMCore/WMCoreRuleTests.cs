/*
 * Tests the rules the device API keeps on the WMCore back end. Each test builds a WMCoreDevice
 * from key=value modem settings, opens it where needed, and checks the returned error codes. The
 * cases are: refusing calls while closed, PIN and PUK attempt counting, Connect needing a current
 * profile with an APN, and AT command errors. The class belongs to the "WMCore port" collection,
 * so xUnit does not run it in parallel with other tests in that collection.
 */
using System.Linq;
using Xunit;

namespace Calvalin.MBM.Tests.WMCoreJobs
{
    /// <summary>
    /// The rules and error paths the jobs rest on, on the WMCore back end.
    /// </summary>
    [Collection("WMCore port")]
    public class WMCoreRuleTests
    {
        [Fact]
        public void ClosedDeviceRefusesCallsBeforeOpenAndAfterCloseOrDispose()
        {
            // The IMEI setting lets the value read after Open be compared.
            using (WMCoreDevice w = new WMCoreDevice("imei=490154203237518"))
            {
                IDevice d = w.Device;
                int err = 0;
                // While closed, GetIMEI returns an empty string and GetPhoneBook returns null,
                // with the code given in err.
                Assert.Equal("", d.GetIMEI(ref err));
                Assert.Equal((int)Errors.API_NOT_OPEN, err);
                Assert.Equal((int)Errors.API_NOT_OPEN, d.Connect(ConnectionType.Ndis));
                Assert.Equal((int)Errors.API_NOT_OPEN, d.StopNotify(EventType.RadioEvent));
                Assert.Null(d.GetPhoneBook(ref err));
                // Clearing err first shows that GetUpgradeInfo itself sets API_NOT_OPEN, rather
                // than the value being left over from the earlier call.
                err = 0;
                d.ModuleUpgrade.GetUpgradeInfo(ref err);
                Assert.Equal((int)Errors.API_NOT_OPEN, err);

                w.Open();
                Assert.Equal((int)Errors.API_ALREADY_OPEN, d.Open());
                Assert.Equal("490154203237518", d.GetIMEI(ref err));
                // Close can be undone by a later Open, which returns 0.
                d.Close();
                // Reset so that this assertion checks the code GetIMEI sets after Close.
                err = 0;
                d.GetIMEI(ref err);
                Assert.Equal((int)Errors.API_NOT_OPEN, err);
                Assert.Equal(0, d.Open());
                Assert.Equal("490154203237518", d.GetIMEI(ref err));
                d.Dispose();
                // After Dispose, calls are refused with API_NOT_OPEN.
                Assert.Equal((int)Errors.API_NOT_OPEN, d.RequestStatusReport());

                // Nothing listens at the port any more.
                w.Service.Stop();
                // A fresh interface cannot open with no service at the port.
                Assert.Equal((int)Errors.ERROR_COULD_NOT_OPEN_CONNECTION, Device.GetDeviceInterface().Open());
            }
        }

        [Fact]
        public void WrongPinUsesUpTheAttemptsThenThePukUnblocksWithANewPin()
        {
            using (WMCoreDevice w = new WMCoreDevice("pin=1111", "puk=87654321", "pinlock=on"))
            {
                IDevice d = w.Open();
                int err = 0;
                // The remaining attempts are read first. If left.pin is 3, the wrong PIN leaves 2,
                // 1 and then 0.
                UnlockResult left = d.GetPinInformation();
                for (int used = 1; used <= left.pin; used++)
                {
                    UnlockResult wrong = d.SIMVerifyEx(SimUnlockType.Pin, "9999", null);
                    Assert.Equal((int)Errors.INCORRECT_PASSWORD, wrong.error);
                    Assert.Equal(left.pin - used, wrong.pin);
                }
                // With no PIN attempts left the SIM wants the PUK, and even the correct PIN gets
                // SIM_PUK_REQUIRED.
                Assert.Equal(LockType.Puk, d.GetSIMLockState(ref err));
                Assert.Equal((int)Errors.SIM_PUK_REQUIRED, d.SIMVerifyEx(SimUnlockType.Pin, "1111", null).error);

                // For the Puk type, the second argument is the new PIN and the third is the PUK,
                // matching the puk setting on the successful call. A wrong PUK costs one PUK
                // attempt.
                UnlockResult wrongPuk = d.SIMVerifyEx(SimUnlockType.Puk, "2222", "12345678");
                Assert.Equal((int)Errors.INCORRECT_PASSWORD, wrongPuk.error);
                Assert.Equal(left.puk - 1, wrongPuk.puk);
                Assert.Equal(0, d.SIMVerify(SimUnlockType.Puk, "2222", "87654321"));
                Assert.Equal(LockType.Ready, d.GetSIMLockState(ref err));
                // Unblocking restores the PIN attempt count to its starting value.
                Assert.Equal(left.pin, d.GetPinInformation().pin);
                // The PIN is now the one given with the PUK.
                Assert.Equal((int)Errors.INCORRECT_PASSWORD, d.SetSIMPassword("1111", "3333"));
                Assert.Equal(0, d.SetSIMPassword("2222", "3333"));
            }
        }

        [Fact]
        public void ConnectNeedsACurrentProfileWithAnApn()
        {
            using (WMCoreDevice w = new WMCoreDevice("pinlock=off"))
            {
                IDevice d = w.Open();
                int err = 0;
                // With no current profile, Connect and GetCurrentProfile both give
                // NO_ACTIVE_PROFILE, and an unknown id gives NO_PROFILE_MATCHING_ID.
                Assert.Equal((int)Errors.NO_ACTIVE_PROFILE, d.Connect(ConnectionType.Ndis));
                d.GetCurrentProfile(ref err);
                Assert.Equal((int)Errors.NO_ACTIVE_PROFILE, err);
                Assert.Equal((int)Errors.NO_PROFILE_MATCHING_ID, d.SetCurrentProfile(42));

                // A profile without an APN can be made current, but Connect then refuses with
                // MISSING_OR_UNKNOWN_APN and the state stays Disconnected.
                int id = d.AddProfile(new Calvalin.MBM.Profile { profileName = "No APN" }, ref err);
                Assert.Equal(0, d.SetCurrentProfile(id));
                Assert.Equal((int)Errors.MISSING_OR_UNKNOWN_APN, d.Connect(ConnectionType.Ndis));
                Assert.Equal(ConnectionState.Disconnected, d.GetConnectionState(ref err));
            }
        }

        [Fact]
        public void AtCommandErrorIsShownAsCmeError()
        {
            // The PIN lock is on and no PIN is given, so a command that needs the SIM fails.
            using (WMCoreDevice w = new WMCoreDevice("pinlock=on"))
            {
                IDevice d = w.Open();
                int err = 0;
                // 3GPP TS 27.007 numbers: 11 SIM PIN required, 4 operation not supported.
                Assert.Equal("+CME ERROR: 11", d.SendAtCommand(5000, "AT+CIMI", ref err));
                // The CME number is also mapped to an Errors value in err: 11 becomes
                // SIM_PIN_REQUIRED.
                Assert.Equal((int)Errors.SIM_PIN_REQUIRED, err);
                Assert.Equal("+CME ERROR: 4", d.SendAtCommand(5000, "AT+NOSUCH", ref err));
            }
        }
    }
}
