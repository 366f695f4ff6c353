/*
 * Every IDevice member in this part of Win7Client throws NotImplementedException, so a caller
 * reaching them through the Windows 7 client gets an exception, not an error code.
 */
namespace Calvalin.Mbm.Device
{
    using Calvalin.MBM;

    /// <summary>
    /// The IDevice members the Windows 7 client does not offer, as the earlier client had them.
    /// </summary>
    internal partial class Win7Client
    {
        #region Not implemented

        public int RequestStatusReport()
        {
            throw new System.NotImplementedException();
        }

        public SMSUnreadMsg GetNbrOfNewSMS(ref int err)
        {
            throw new System.NotImplementedException();
        }

        public int SetPreferredSmsStorage(SmsStorage mem1, SmsStorage mem2, SmsStorage mem3)
        {
            throw new System.NotImplementedException();
        }

        public SmsStorageStatusPdu GetSmsStorageStatus_PDU(ref int err)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Both SMS connection type members throw, whether reading or setting the type.
        /// </summary>
        public SMSConnectionType GetSmsConnectionType(ref int err)
        {
            throw new System.NotImplementedException();
        }

        public int SetSmsConnectionType(SMSConnectionType type)
        {
            throw new System.NotImplementedException();
        }

        #endregion // Not implemented
    }
}
