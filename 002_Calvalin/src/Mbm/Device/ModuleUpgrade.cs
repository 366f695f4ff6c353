using System;
using Calvalin.Mbm.Internal;
using Calvalin.Mbm.Converter;
using Calvalin.Mbm.Connection;
using Calvalin.Mbm;
using Calvalin.MBM;

namespace Calvalin.Mbm.Device
{
    /// <summary>
    /// Class for Firmware Upgrade function for WMCore
    /// </summary>
    internal class ModuleUpgrade : IModuleUpgrade
    {
        #region Fields

        /// <summary>
        /// WMCore Connection
        /// </summary>
        private WMCoreConnection mWmCore;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="wmCore">wmCore for communication</param>
        public ModuleUpgrade(WMCoreConnection wmCore)
        {
            mWmCore = wmCore;
            // The subscription is made in the constructor and never removed, so the connection's
            // event handler keeps this instance reachable for as long as it lives.
            mWmCore.EventHandler.UpgradeEvent += new EventHandler<EventArgs>(HandleEventHandlerUpgradeEvent);
        }
        #endregion

        #region Events
        /// <summary>
        /// Firmware upgrade notification event
        /// </summary>
        public event EventHandler<UpgradeNotificationEventArgs> UpgradeNotification;
        /// <summary>
        /// Firmware upgrade result event
        /// </summary>
        public event EventHandler<UpgradeResultEventArgs> UpgradeResult;
        /// <summary>
        /// Firmware NDFU event
        /// </summary>
        public event EventHandler<UpgradeNDFUEventArgs> UpgradeNDFU;
        /// <summary>
        /// Firmware upgrade progress event
        /// </summary>
        public event EventHandler<UpgradeStatusChangeEventArgs> UpgradeStatusChange;
        #endregion

        #region Methods

        /// <summary>
        /// Get the upgrade information
        /// </summary>
        /// <param name="err">Returns the error code if any error occurs.</param>
        /// <returns>Upgrade information.</returns>
        public UpgradeInfo GetUpgradeInfo(ref int err)
        {
            // When the connection is closed, no request is sent. err is set to 1003 and a default
            // UpgradeInfo is returned.
            if (mWmCore.IsOpen != true)
            {
                err = 1003;
                return default(UpgradeInfo);
            }

            // err is filled in by the request and passed back to the caller unchanged. The payload
            // is converted even when err reports a failure.
            byte[] payload = this.mWmCore.SendSyncRequest(ref err, CommandId.WM_CMD_UPGRADE_GET_INFO);

            UpgradeInfo info = ConverterXP.PayloadToUpgradeInfo(payload);
            return info;
        }

        /// <summary>
        /// Verifies of not the upgrade command.
        /// </summary>
        /// <param name="allow">True if the upgrade should be allowed.</param>
        /// <returns>Error code</returns>
        public int VerifyUpgrade(bool allow)
        {
            if (mWmCore.IsOpen != true)
            {
                return 1003;
            }

            // tlv data
            int error = 0;
            // The decision is sent as a 32-bit value: 1 to allow, 0 to refuse.
            byte[] tlvPayload = ConverterXP.UintToArray(Convert.ToUInt32(allow == true ? 1 : 0));

            // The response payload is ignored. Only the error code set by the request is reported.
            this.mWmCore.SendSyncRequest(ref error, CommandId.WM_CMD_UPGRADE_RESP, tlvPayload);

            return error;
        }
        /// <summary>
        /// Verifies upgrade activation.
        /// </summary>
        /// <param name="allow">True if the upgrade activation should be allowed.</param>
        /// <returns>Error code</returns>
        public int VerifyUpgradeActivation(bool allow)
        {
            if (mWmCore.IsOpen != true)
            {
                // 1003 is the same closed-connection code that the other upgrade methods return.
                return 1003;
            }

            // tlv data
            int error = 0;
            // The encoding is the same 1/0 value used by VerifyUpgrade, but it is sent under the
            // activation command.
            byte[] tlvPayload = ConverterXP.UintToArray(Convert.ToUInt32(allow == true ? 1 : 0));

            this.mWmCore.SendSyncRequest(ref error, CommandId.WM_CMD_UPGRADE_ACTIVATION_RESP, tlvPayload);

            return error;
        }
        /// <summary>
        /// Verifies NDFU activation.
        /// </summary>
        /// <param name="allow">True if the NDFU activation should be allowed.</param>
        /// <returns>Error code</returns>
        public int VerifyNDFUActivation(bool allow)
        {
            if (mWmCore.IsOpen != true)
            {
                return 1003;
            }

            // tlv data
            int error = 0;
            // The encoding is again 1/0, this time under the NDFU activation command.
            byte[] tlvPayload = ConverterXP.UintToArray(Convert.ToUInt32(allow == true ? 1 : 0));

            this.mWmCore.SendSyncRequest(ref error, CommandId.WM_CMD_NDFU_ACTIVATION_RESP, tlvPayload);

            return error;
        }
        #endregion

        #region Functions

        /// <summary>
        /// Upgrade event handler.
        /// </summary>
        /// <param name="sender">The WMCore Connection</param>
        /// <param name="e">Upgrade event args</param>
        private void HandleEventHandlerUpgradeEvent(object sender, EventArgs e)
        {
            // One upgrade event is routed to one of four typed events by its runtime type.
            // Argument types not listed here are dropped without notice.
            if (e is UpgradeResultEventArgs)
                e.FireEvent<UpgradeResultEventArgs>(this, ref UpgradeResult);
            else if (e is UpgradeNotificationEventArgs)
                e.FireEvent<UpgradeNotificationEventArgs>(this, ref UpgradeNotification);
            else if (e is UpgradeStatusChangeEventArgs)
                e.FireEvent<UpgradeStatusChangeEventArgs>(this, ref UpgradeStatusChange);
            else if (e is UpgradeNDFUEventArgs)
                e.FireEvent<UpgradeNDFUEventArgs>(this, ref UpgradeNDFU);
        }

        #endregion Functions
    }
}
