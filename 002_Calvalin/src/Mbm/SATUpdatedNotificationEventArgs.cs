/*
 * Event data with no values; raising the event is the whole notification.
 */
using System;

namespace Calvalin.MBM
{
    public class SATUpdatedNotificationEventArgs : EventArgs
    {
        /// <summary>
        /// Internal, so only this assembly can create instances.
        /// </summary>
        internal SATUpdatedNotificationEventArgs()
        {
        }
    }
}
