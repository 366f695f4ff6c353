/*
 * Declares module firmware upgrade. GetUpgradeInfo reads state, three Verify calls answer with an
 * allow flag, and four standard EventHandler<T> events carry notifications, results, NDFU and
 * status changes.
 */
using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// Interface to the module firmware upgrade.
    /// </summary>
    public interface IModuleUpgrade
    {
        UpgradeInfo GetUpgradeInfo(ref int err);
        int VerifyUpgrade(bool allow);
        int VerifyUpgradeActivation(bool allow);
        int VerifyNDFUActivation(bool allow);

        event EventHandler<UpgradeNotificationEventArgs> UpgradeNotification;
        event EventHandler<UpgradeResultEventArgs> UpgradeResult;
        event EventHandler<UpgradeNDFUEventArgs> UpgradeNDFU;
        event EventHandler<UpgradeStatusChangeEventArgs> UpgradeStatusChange;
    }
}
