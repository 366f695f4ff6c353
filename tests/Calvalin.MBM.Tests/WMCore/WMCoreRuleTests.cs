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
            using (WMCoreDevice w = new WMCoreDevice("imei=490154203237518"))
            {
                IDevice d = w.Device;
                int err = 0;
                Assert.Equal("", d.GetIMEI(ref err));
                Assert.Equal((int)Errors.API_NOT_OPEN, err);
                Assert.Equal((int)Errors.API_NOT_OPEN, d.Connect(ConnectionType.Ndis));
                Assert.Equal((int)Errors.API_NOT_OPEN, d.StopNotify(EventType.RadioEvent));
                Assert.Null(d.GetPhoneBook(ref err));
                err = 0;
                d.ModuleUpgrade.GetUpgradeInfo(ref err);
                Assert.Equal((int)Errors.API_NOT_OPEN, err);

                w.Open();
                Assert.Equal((int)Errors.API_ALREADY_OPEN, d.Open());
                Assert.Equal("490154203237518", d.GetIMEI(ref err));
                d.Close();
                err = 0;
                d.GetIMEI(ref err);
                Assert.Equal((int)Errors.API_NOT_OPEN, err);
                Assert.Equal(0, d.Open());
                Assert.Equal("490154203237518", d.GetIMEI(ref err));
                d.Dispose();
                Assert.Equal((int)Errors.API_NOT_OPEN, d.RequestStatusReport());

                // Nothing listens at the port any more.
                w.Service.Stop();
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
                UnlockResult left = d.GetPinInformation();
                for (int used = 1; used <= left.pin; used++)
                {
                    UnlockResult wrong = d.SIMVerifyEx(SimUnlockType.Pin, "9999", null);
                    Assert.Equal((int)Errors.INCORRECT_PASSWORD, wrong.error);
                    Assert.Equal(left.pin - used, wrong.pin);
                }
                Assert.Equal(LockType.Puk, d.GetSIMLockState(ref err));
                Assert.Equal((int)Errors.SIM_PUK_REQUIRED, d.SIMVerifyEx(SimUnlockType.Pin, "1111", null).error);

                UnlockResult wrongPuk = d.SIMVerifyEx(SimUnlockType.Puk, "2222", "12345678");
                Assert.Equal((int)Errors.INCORRECT_PASSWORD, wrongPuk.error);
                Assert.Equal(left.puk - 1, wrongPuk.puk);
                Assert.Equal(0, d.SIMVerify(SimUnlockType.Puk, "2222", "87654321"));
                Assert.Equal(LockType.Ready, d.GetSIMLockState(ref err));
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
                Assert.Equal((int)Errors.NO_ACTIVE_PROFILE, d.Connect(ConnectionType.Ndis));
                d.GetCurrentProfile(ref err);
                Assert.Equal((int)Errors.NO_ACTIVE_PROFILE, err);
                Assert.Equal((int)Errors.NO_PROFILE_MATCHING_ID, d.SetCurrentProfile(42));

                int id = d.AddProfile(new Calvalin.MBM.Profile { profileName = "No APN" }, ref err);
                Assert.Equal(0, d.SetCurrentProfile(id));
                Assert.Equal((int)Errors.MISSING_OR_UNKNOWN_APN, d.Connect(ConnectionType.Ndis));
                Assert.Equal(ConnectionState.Disconnected, d.GetConnectionState(ref err));
            }
        }

        [Fact]
        public void SmsListFiltersUnreadReadUnsentSentAndAll()
        {
            const string Submit = "0011000B916407281553F80000AA0AE8329BFD4697D9EC37";
            const string Deliver = "07917283010010F5040BC87238880900F10000993092516195800AE8329BFD4697D9EC37";
            using (WMCoreDevice w = new WMCoreDevice("pinlock=off"))
            {
                IDevice d = w.Device;
                Recorder<SMSRecivedPDUEventArgs> received = w.Listen<SMSRecivedPDUEventArgs>(EventType.SMSRecivedPDUEvent);
                w.Open();
                int err = 0;
                int unsent = d.SaveSMS_PDU(new SMSPdu { pdu = Submit, size = 23 }, ref err);
                int sent = d.SaveSMS_PDU(new SMSPdu { pdu = Submit, size = 23 }, ref err);
                d.SendStoredSMS_PDU(sent, ref err);
                w.Service.ReceiveSmsPdu(Deliver);
                int unread = received.WaitFor(e => true).PDU.index;

                Assert.Equal(new[] { unread }, d.GetSMSList_PDU(SMSReadParameter.Unread, ref err).Select(s => s.index));
                // Listed once, it is read.
                Assert.Empty(d.GetSMSList_PDU(SMSReadParameter.Unread, ref err));
                Assert.Equal(new[] { unread }, d.GetSMSList_PDU(SMSReadParameter.Read, ref err).Select(s => s.index));
                Assert.Equal(new[] { unsent }, d.GetSMSList_PDU(SMSReadParameter.Unsent, ref err).Select(s => s.index));
                Assert.Equal(new[] { sent }, d.GetSMSList_PDU(SMSReadParameter.Sent, ref err).Select(s => s.index));
                Assert.Equal(new[] { unsent, sent, unread }.OrderBy(i => i), d.GetSMSList_PDU(SMSReadParameter.All, ref err).Select(s => s.index));
                Assert.Equal(0, err);
            }
        }

        [Fact]
        public void AtCommandErrorIsShownAsCmeError()
        {
            using (WMCoreDevice w = new WMCoreDevice("pinlock=on"))
            {
                IDevice d = w.Open();
                int err = 0;
                // 3GPP TS 27.007 numbers: 11 SIM PIN required, 4 operation not supported.
                Assert.Equal("+CME ERROR: 11", d.SendAtCommand(5000, "AT+CIMI", ref err));
                Assert.Equal((int)Errors.SIM_PIN_REQUIRED, err);
                Assert.Equal("+CME ERROR: 4", d.SendAtCommand(5000, "AT+NOSUCH", ref err));
            }
        }
    }
}
