using Calvalin.MBM.Common.Exceptions;
using Calvalin.MBM.Common.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using Calvalin.MBM.Debug;
using Calvalin.Mbm.Internal;
using Calvalin.MBM.Events.Statistics;
using Calvalin.MBM.Connection;
using System.Threading;
using Calvalin.MBM.Events.Statistics.DataHolder;

using Calvalin.MBM.Win7Client.RegistryManagement;

namespace Calvalin.MBM
{
    #region WmCoreClient class

    class WMCoreClient : IDevice
    {
        #region Attributes
        private StatisticsTimeThread statTimeThread;
        private StatisticsBytesThread statBytesThread;
        private StatisticsByteTimeArgs statisticsByteTimeArgs;
        private StatisticsDataHolder statDataholder;
        private bool m_isStatThreadsRunning;


        /// <summary>
        /// Open state is read from the core connection each time, not cached, so a dropped link
        /// shows up immediately in every check.
        /// </summary>
        private bool m_isOpen
        {
            get { return m_wmCore.IsOpen; }
        }

        private bool resetAccumulateStatistics;

        private WMCoreConnection m_wmCore;
        private List<EventType> toBeNotified;
        #endregion

        #region Private events

        private event DeviceInsertedEventhandler DeviceInsertedEvent;
        private event DeviceCommunicatingEventhandler DeviceCommunicatingEvent;
        private event WirelessDisableStateChangedEventhandler WirelessDisableStateChangedEvent;
        private event ManuelPLMNSelectionAllowedChangedEventhandler ManuelPLMNSelectionAllowedChangedEvent;
        private event SATUpdatedNotificationEventhandler SATUpdatedNotificationEvent;
        private event RadioEventhandler RadioEvent;
        private event GenericUpdaterEventhandler GenericUpdaterEvent;
        private event SignalStrengthEventhandler SignalStrengthEvent;
        private event ConnectionStatusEventhandler ConnectionStatusEvent;
        private event ConnectionStatisticsEventhandler ConnectionStatisticsEvent;
        private event NetworkStatusEventhandler NetworkStatusEvent;
        private event PLMNSIdentifiedEventhandler PLMNsIdentifiedEvent;
        private event PLMNSelectionModeEventhandler PLMNSelectionModeEvent;
        private event SIMLockStatusEventhandler SIMLockStatusEvent;
        private event SIMUnlockEventhandler SIMUnlockStatusEvent;
        private event FacilityLockEventhandler FacilityLockEvent;
        private event SIMUnlockRetryEventhandler SIMUnlockRetryEvent;
        private event ProfileStatusChangedEventhandler ProfileStatusChangedEvent;
        private event GPSDeviceFoundEventhandler GPSDeviceFoundEvent;
        private event GPSStatusEventhandler GPSStatusEvent;
        private event GPSModeChangedEventhandler GPSModeChangedEvent;
        private event GPSSuplNotifyEventhandler GPSSuplNotifyEvent;
        private event GPSStateChangedEventhandler GPSStateChangedEvent;
        private event GpsSuplConfigUpdatedEventhandler GpsSuplConfigUpdatedEvent;
        private event SMSRecivedEventhandler SMSRecivedEvent;
        private event SMSSentEventhandler SMSSentEvent;
        private event SMSMemoryFullEventhandler SMSMemoryFullEvent;
        private event SMSRecivedDeliveryReportEventhandler SMSRecivedDeliveryReportEvent;
        private event SMSRecivedClassZeroEventhandler SMSRecivedClassZeroEvent;
        private event SMSRecivedPDUEventhandler SMSRecivedPDUEvent;
        private event CertificateUnknownEventhandler CertificateUnknownEvent;
        private event ProvisioningDocumentRecivedEventhandler ProvisioningDocumentRecivedEvent;
        private event ChannelUpdateEventHandler ChannelUpdateEvent;

        #endregion


        private ConnectionTimeSynchronizer timeSync;
        /// <summary>
        /// This is static, so every instance shares one cached IMSI.
        /// </summary>
        private static string cashedImsi;


        #region Creating/Destructing


        public WMCoreClient()
        {
            toBeNotified = new List<EventType>();

            m_wmCore = new WMCoreConnection();
            m_wmCore.EventHandler.CoreEvent += new CoreEventhandler(EventManager_CoreEvent);

            m_isStatThreadsRunning = false;
            statisticsByteTimeArgs = new StatisticsByteTimeArgs();

            statDataholder = new StatisticsDataHolder();
        }

        /// <summary>
        /// The threads are built only once; m_isStatThreadsRunning guards against building them
        /// twice. The accumulated totals are loaded into the data holder before the threads are
        /// created, so they start from the core's stored values. If the core call fails, a default
        /// AccumulativeStatistics is stored instead.
        /// </summary>
        private void InitStatisticsThreads()
        {
            if (!m_isStatThreadsRunning)
            {
                AccumulativeStatistics accumulatedStats = GetAccumulativeStatisticsFromWmCore();
                statDataholder.SetAccumulativeStatistics(accumulatedStats);
                timeSync = new ConnectionTimeSynchronizer();

                // Create a thread to calculate time
                statTimeThread = new StatisticsTimeThread(statDataholder, timeSync);
                statTimeThread.StatisticsTime += new StatisticsTimeThread.OnStatisticsTime(statTimeThread_StatisticsTime);

                // Creat a thread to handle the data from WM.
                statBytesThread = new StatisticsBytesThread(statDataholder);
                statBytesThread.StatisticsByte += new StatisticsBytesThread.OnStatisticsByte(statBytesThread_StatisticsByte);
                // The bytes thread's CoreEvent is routed into the same dispatcher as the core
                // connection's events, so its events pass the same open and subscription checks.
                statBytesThread.CoreEvent += new CoreEventhandler(EventManager_CoreEvent);

                m_isStatThreadsRunning = true;
            }
        }


        /// <summary>
        /// Delete the instance and call the Dispose method
        /// </summary>
        ~WMCoreClient()
        {
            // The finalizer runs the same shutdown as Dispose. Nothing here suppresses
            // finalization, so after an explicit Dispose, Close and StopStatisticsThreads run a
            // second time. Both have to tolerate being called again.
            Close();
            StopStatisticsThreads();
        }

        public void Dispose()
        {
            Close();
            StopStatisticsThreads();
        }

        #endregion

        #region Basic client functionality
        /// <summary>
        /// Opens a WmCore connection and a WmIpc channel
        /// </summary>
        public int Open()
        {
            // Open is not reentrant. A second call while open returns APIAlreadyOpen and does not
            // request a new status report.
            if (m_isOpen)
            {
                // Already open
                return (int)ApiErrorCode.APIAlreadyOpen;
            }

            // Open WmCore connection
            if (!m_wmCore.OpenWMCoreConnection())
            {
                Calvalin.MBM.Debug.MbmDbg.Logg(Severity.Warning, Block.API, "API.Open", "Open WmCore connection (open API) Failed");
                return (int)(ApiErrorCode.NoWMConnection);
            }

            Calvalin.MBM.Debug.MbmDbg.Logg(Severity.Info, Block.API, "API.Open", "Open WmCore connection (open API)");

            // Send a status report request to get the latest report
            int err = 0;
            // A status report is requested right after opening so the latest device state arrives
            // as events. Its error is ignored, and Open still returns 0.
            this.m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_REQUEST_STATUS_REPORT);

            Calvalin.MBM.Debug.MbmDbg.Logg(Severity.Info, Block.API, "API.Open", "Open WmCore connection (open API)");

            return 0;
        }

        /// <summary>
        /// Request Status Report from the device
        /// </summary>
        public int RequestStatusReport()
        {
            if (!m_isOpen)
            {
                // No alive connection
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = 0;
            this.m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_REQUEST_STATUS_REPORT);

            return 0;
        }


        /// <summary>
        /// Closes the WMCore conenction and WMIpc connection
        /// </summary>
        public void Close()
        {
            m_wmCore.CloseWMCoreConnection();
            Calvalin.MBM.Debug.MbmDbg.Logg(Severity.Info, Block.API, "API.Close", "Closing WmCore connection (closing API)");
        }

        /// <summary>
        /// Stops the statics threads. This method also removes the statesTimeThread event handler.
        /// </summary>
        private void StopStatisticsThreads()
        {
            // Each thread first loses its handler, then is stopped and joined only if it is still
            // alive. This way no callback reaches this client after the method returns, and a
            // thread that has already ended is not joined.
            if (m_isStatThreadsRunning)
            {
                if (statTimeThread != null)
                {
                    statTimeThread.StatisticsTime -= new StatisticsTimeThread.OnStatisticsTime(statTimeThread_StatisticsTime);

                    if (statTimeThread.IsAlive())
                    {
                        statTimeThread.Stop();
                        statTimeThread.Join();
                    }
                }

                if (statBytesThread != null)
                {
                    statBytesThread.StatisticsByte -= new StatisticsBytesThread.OnStatisticsByte(statBytesThread_StatisticsByte);
                    if (statBytesThread.IsAlive())
                    {
                        statBytesThread.Stop();
                        statBytesThread.Join();
                    }
                }
            }
            // The flag is cleared even when the threads were never started. A later StartNotify
            // therefore always builds a new pair of threads and reloads the accumulated totals.
            m_isStatThreadsRunning = false;
        }


        /// <summary>
        /// Resets the device to factory settings
        /// </summary>
        /// <notes>Reset Device</notes>
        public int Reset()
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = 0;
            this.m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_RESET);

            return err;
        }

        #endregion

        #region Event handling
        /// <summary>
        /// Starts notification of an event
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        public int StartNotify(EventType e)
        {
            // A repeated StartNotify for the same event type returns 0 and does nothing, so the
            // statistics setup runs only once per subscription. Unlike the other public calls,
            // this method does not check m_isOpen.
            if (!toBeNotified.Contains(e))
            {
                toBeNotified.Add(e);

                if (e == EventType.ConnectionStatisticsEvent)
                {
                    // This lock is shared with StopNotify, Disconnect and the connection status
                    // path, so starting statistics cannot interleave with stopping them.
                    lock (statDataholder)
                    {
                        StringHelper.PrintInformation("API.Statistics.StartNotify.", "SetStartCalculatingStatistics", false, true, false);
                        InitStatisticsThreads();

                        // This reads timeSync.HasSynchronize, so InitStatisticsThreads must have
                        // created timeSync first. It does that the first time it runs.
                        MbmDbg.Logg(Severity.Info, Block.API, "API.StartNotify", "ConnectionStatisticsEvent. HasSynchronize: {0}", new object[] { timeSync.HasSynchronize });
                        // On Vista and XP, 'connected' is send several times, the last is about connection to ras session.
                        if ((System.Environment.OSVersion.Version.Build < 7000) || (RegistryManager.WMCoreCapability != WMCoreCaps.MiniCore))
                        {
                            // Only if we're already connected, synchronize the statistics upon registration.
                            // Otherwise, this is done when the ConnectionStatusEvent comes in.
                            int err = 0;
                            ConnectionState connectionState = GetConnectionState(ref err);
                            // The subscription is already recorded in toBeNotified and the threads
                            // are running. Returning 0 here only postpones the synchronization; it
                            // does not refuse the subscription.
                            if (connectionState == ConnectionState.Disconnected || connectionState == ConnectionState.Unkonown)
                            {
                                return 0;
                            }
                        }

                        // This is the first subscription since the last sync. The current core
                        // counters become the baseline, and the cached byte and time values are
                        // cleared, so the first samples count from this point.
                        if (!this.timeSync.HasSynchronize)
                        {
                            // Get time from the core then.
                            DataCount data = GetConnectionTimeFromWMCore();

                            StringHelper.PrintInformation("API.SyncData.StartNotify.", string.Format("Rx: {0}, Tx: {1}, Time: {2}", data.RxBytes, data.TxBytes, data.Milliseconds), false);

                            statDataholder.SetStartCalculatingStatistics();
                            statisticsByteTimeArgs.ResetArgs();
                            this.timeSync.SetSyncEvent(data);
                        }
                        else
                        {
                            // The synchronizer is already seeded, for example by an earlier
                            // Connected event. Only GUI updates are switched on, and the baseline
                            // is not taken again.
                            statDataholder.SetStartShowGui();
                        }
                    }// End of lock
                }
            }
            return 0;
        }


        /// <summary>
        /// Stops notification of an event
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> stop subscribing to.</para></remarks>
        public int StopNotify(EventType e)
        {
            // StopNotify requires an open client, so after Close an event stays in toBeNotified,
            // and statistics keep running until Disconnect or a disconnect event.
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            if (toBeNotified.Contains(e))
                toBeNotified.Remove(e);

            if (e == EventType.ConnectionStatisticsEvent)
            {
                lock (statDataholder)
                {
                    MbmDbg.Logg(Severity.Info, Block.API, "API.StopNotify", "ConnectionStatisticsEvent. SetStopCalculatingStatistics.");
                    StringHelper.PrintInformation("API.Statistics.StopNotify.", "SetStopCalculatingStatistics", false, true, false);
                    statDataholder.SetStopCalculatingStatistics();
                }
            }
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="DeviceInsertedEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, DeviceInsertedEventhandler handler)
        {
            // Registration works even before Open and ignores e. A handler still receives nothing
            // until StartNotify adds the matching event type.
            DeviceInsertedEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="DeviceCommunicatingEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, DeviceCommunicatingEventhandler handler)
        {
            DeviceCommunicatingEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="RadioEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, RadioEventhandler handler)
        {
            RadioEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="ConnectionStatusEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, ConnectionStatusEventhandler handler)
        {
            ConnectionStatusEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="ConnectionStatisticsEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, ConnectionStatisticsEventhandler handler)
        {
            ConnectionStatisticsEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SignalStrengthEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, SignalStrengthEventhandler handler)
        {
            SignalStrengthEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="NetworkStatusEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, NetworkStatusEventhandler handler)
        {
            NetworkStatusEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SIMLockStatusEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, SIMLockStatusEventhandler handler)
        {
            SIMLockStatusEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SIMUnlockEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, SIMUnlockEventhandler handler)
        {
            SIMUnlockStatusEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SIMUnlockRetryEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, SIMUnlockRetryEventhandler handler)
        {
            SIMUnlockRetryEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="FacilityLockEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, FacilityLockEventhandler handler)
        {
            FacilityLockEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="PLMNSIdentifiedEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, PLMNSIdentifiedEventhandler handler)
        {
            PLMNsIdentifiedEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="PLMNSelectionModeEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, PLMNSelectionModeEventhandler handler)
        {
            PLMNSelectionModeEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="GPSDeviceFoundEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, GPSDeviceFoundEventhandler handler)
        {
            GPSDeviceFoundEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="GPSStatusEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, GPSStatusEventhandler handler)
        {
            GPSStatusEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="GPSModeChangedEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, GPSModeChangedEventhandler handler)
        {
            GPSModeChangedEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SMSRecivedEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, SMSRecivedEventhandler handler)
        {
            SMSRecivedEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SMSSentEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, SMSSentEventhandler handler)
        {
            SMSSentEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SMSMemoryFullEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, SMSMemoryFullEventhandler handler)
        {
            SMSMemoryFullEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="ProfileStatusChangedEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, ProfileStatusChangedEventhandler handler)
        {
            ProfileStatusChangedEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SMSRecivedDeliveryReportEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, SMSRecivedDeliveryReportEventhandler handler)
        {
            SMSRecivedDeliveryReportEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SMSRecivedClassZeroEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, SMSRecivedClassZeroEventhandler handler)
        {
            SMSRecivedClassZeroEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SMSRecivedPDUEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, SMSRecivedPDUEventhandler handler)
        {
            SMSRecivedPDUEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="WirelessDisableStateChangedEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, WirelessDisableStateChangedEventhandler handler)
        {
            WirelessDisableStateChangedEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="GPSSuplNotifyEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, GPSSuplNotifyEventhandler handler)
        {
            GPSSuplNotifyEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="GPSStateChangedEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, GPSStateChangedEventhandler handler)
        {
            GPSStateChangedEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="ManuelPLMNSelectionAllowedChangedEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, ManuelPLMNSelectionAllowedChangedEventhandler handler)
        {
            ManuelPLMNSelectionAllowedChangedEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SATUpdatedNotificationEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, SATUpdatedNotificationEventhandler handler)
        {
            SATUpdatedNotificationEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="CertificateUnknownEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, CertificateUnknownEventhandler handler)
        {
            CertificateUnknownEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="GenericUpdaterEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, GenericUpdaterEventhandler handler)
        {
            GenericUpdaterEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="ProvisioningDocumentRecivedEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, ProvisioningDocumentRecivedEventhandler handler)
        {
            ProvisioningDocumentRecivedEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="GpsSuplConfigUpdatedEventhandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, GpsSuplConfigUpdatedEventhandler handler)
        {
            GpsSuplConfigUpdatedEvent += handler;
            return 0;
        }

        /// <summary>
        /// Registers a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="ChannelUpdateEventHandler eventhandler"/> to the callback function.</para>
        public int RegisterCallback(EventType e, ChannelUpdateEventHandler handler)
        {
            ChannelUpdateEvent += handler;
            return 0;
        }



        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="DeviceInsertedEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, DeviceInsertedEventhandler handler)
        {
            // Deregistration fails with APINotOpen after Close, so handlers added earlier remain
            // attached.
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            DeviceInsertedEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="DeviceCommunicatingEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, DeviceCommunicatingEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            DeviceCommunicatingEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="RadioEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, RadioEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            RadioEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="ConnectionStatusEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, ConnectionStatusEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            ConnectionStatusEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="ConnectionStatisticsEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, ConnectionStatisticsEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            ConnectionStatisticsEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SignalStrengthEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, SignalStrengthEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            SignalStrengthEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="NetworkStatusEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, NetworkStatusEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            NetworkStatusEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SIMLockStatusEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, SIMLockStatusEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            SIMLockStatusEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SIMUnlockEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, SIMUnlockEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            SIMUnlockStatusEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SIMUnlockRetryEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, SIMUnlockRetryEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            SIMUnlockRetryEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="FacilityLockEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, FacilityLockEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            FacilityLockEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="PLMNSIdentifiedEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, PLMNSIdentifiedEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            PLMNsIdentifiedEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="PLMNSelectionModeEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, PLMNSelectionModeEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            PLMNSelectionModeEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="GPSDeviceFoundEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, GPSDeviceFoundEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            GPSDeviceFoundEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="GPSStatusEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, GPSStatusEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            GPSStatusEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="GPSModeChangedEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, GPSModeChangedEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            GPSModeChangedEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SMSRecivedEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, SMSRecivedEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            SMSRecivedEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SMSSentEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, SMSSentEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            SMSSentEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SMSMemoryFullEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, SMSMemoryFullEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            SMSMemoryFullEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="ProfileStatusChangedEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, ProfileStatusChangedEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            ProfileStatusChangedEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SMSRecivedDeliveryReportEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, SMSRecivedDeliveryReportEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            SMSRecivedDeliveryReportEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SMSRecivedClassZeroEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, SMSRecivedClassZeroEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            SMSRecivedClassZeroEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SMSRecivedPDUEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, SMSRecivedPDUEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            SMSRecivedPDUEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="WirelessDisableStateChangedEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, WirelessDisableStateChangedEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            WirelessDisableStateChangedEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="GPSSuplNotifyEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, GPSSuplNotifyEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            GPSSuplNotifyEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="GPSStateChangedEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, GPSStateChangedEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            GPSStateChangedEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="ManuelPLMNSelectionAllowedChangedEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, ManuelPLMNSelectionAllowedChangedEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            ManuelPLMNSelectionAllowedChangedEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="SATUpdatedNotificationEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, SATUpdatedNotificationEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            SATUpdatedNotificationEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="CertificateUnknownEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, CertificateUnknownEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            CertificateUnknownEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="GenericUpdaterEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, GenericUpdaterEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            GenericUpdaterEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="ProvisioningDocumentRecivedEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, ProvisioningDocumentRecivedEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            ProvisioningDocumentRecivedEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="GpsSuplConfigUpdatedEventhandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, GpsSuplConfigUpdatedEventhandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            GpsSuplConfigUpdatedEvent -= handler;
            return 0;
        }

        /// <summary>
        /// Deregisters a callback on an event.
        /// </summary>
        /// <remarks><para>The <see cref="EventType Event type"/> to event subscribe to.</para></remarks>
        /// <para>The <see cref="ChannelUpdateEventHandler eventhandler"/> to the callback function.</para>
        public int DeregisterCallback(EventType e, ChannelUpdateEventHandler handler)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            ChannelUpdateEvent -= handler;
            return 0;
        }
        #endregion

        #region Radio and network functions
        /// <summary>
        /// Gets the wireless disable state
        /// </summary>
        /// <remarks><para>Gets latest reported status for the Wireless Disable switch of a 2G/3G enabled device..</para></remarks>
        public WirelessDisableState GetWirelessDisableState(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return WirelessDisableState.WirelessDisableUnknown;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_W_DISABLE_STATE);
            WirelessDisableState wds = (WirelessDisableState)Converter.ArrayToUint(payload, 0);

            return wds;
        }

        /// <summary>
        /// Gets if the manual PLMN Selection mode is allowed.
        /// </summary>
        /// <remarks><para>This function requests the latest reported information (latest received Report) 
        /// if the manual PLMN Selection mode is allowed. The Manual PLMN Selection mode can be turned off by the Calvalin Mobile Broadband Command Line Interface.
        /// If the mode is disabled by the Command Line Interface option -p the return value will be false.
        /// The information is only reported from device with firmware after Custom Product Package 3.2 CXC 1723071/3.</para></remarks>
        public bool GetIsManualPLMNSelectionModeAllowed(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return true;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_IS_MANUAL_SELECTION_MODE_ALLOWED);
            bool isAllowed = Converter.ArrayToUint(payload, 0) == 0 ? false : true;

            return isAllowed;
        }

        /// <summary>
        /// Sends a custom AT command
        /// </summary>
        /// <remarks>
        /// <para>This function sends an AT command on a temporary AT channel that is fully 
        /// controlled by the application. It is the responsibility of the application to select 
        /// a <paramref name="timeout">timeout</paramref> value that is suitable for the selected 
        /// AT command. The return data may not be entirely valid if the called AT command has a 
        /// higher execution time than the value specified in <paramref name="timeout"/>.</para>
        /// <para>Only one custom AT command will be handled at a time. Consequently, the 
        /// application can only have one custom AT request ongoing; otherwise it will fail. 
        /// Furthermore, if any other operation than SendAtCommand is invoked while SendAtCommand 
        /// execution is ongoing it will fail, with the exception that GetErrorMessage is allowed 
        /// to be called without interference with the current SendAtCommand execution.</para>
        /// <para>Attention should be paid to what AT commands are sent when using this function as the 
        /// command might interfer with the API functionality. The number of commands to be sent using 
        /// this API is limited but some are listed in the following table.</para>
        /// <para>
        /// AT Command Set<br />
        /// <see cref="PredefinedATCommand.ERROR_REPORT_FORMAT">AT+CEER</see><br />
        /// <see cref="PredefinedATCommand.MANUFACTURER_IDENTIFICATION">AT+CGMI</see><br />
        /// <see cref="PredefinedATCommand.MODEL_IDENTIFICATION">AT+CGMM</see><br />
        /// <see cref="PredefinedATCommand.REVISION_IDENTIFICATION">AT+CGMR</see><br />
        /// <see cref="PredefinedATCommand.PRODUCT_SERIAL_NUMBER_IDENTIFICATION">AT+CGSN</see><br />
        /// <see cref="PredefinedATCommand.GET_IMSI">AT+CIMI</see><br />
        /// <see cref="PredefinedATCommand.REPORT_MOBILE_TERMINATION_ERROR">AT+CMEE</see><br />
        /// <see cref="PredefinedATCommand.SERVICE_REPORTING_CONTROL">AT+CR</see><br />
        /// <see cref="PredefinedATCommand.REPORTING_OF_SMS_AS_DIRECT_RESULT_UPON_RECEPTION">AT+CRC</see><br />
        /// <see cref="PredefinedATCommand.ERROR_MESSAGE_FORMAT">AT+CRC</see><br />
        /// <see cref="PredefinedATCommand.TE_CHARACTER_SET">AT+CSCS</see><br />
        /// <see cref="PredefinedATCommand.HARDWARE_DEPENDENT_AT_COMMAND">AT+WDEV</see><br />
        /// <see cref="PredefinedATCommand.WHARDVERSION">AT+WHCNF</see><br />
        /// <para>Calvalin AT Command Set Extensions [1]<br />
        /// <see cref="PredefinedATCommand.UNLOCK_SIM">^UNLOCKSIM</see><br />
        /// <see cref="PredefinedATCommand.HW_DIAGNOSTIC_INFORMATION">^WDIAG</see><br />
        /// <see cref="PredefinedATCommand.GPS_BALUN_CURRENT_STATE">^XGLNA</see><br />
        /// </para>
        /// [1] Only a subset of the available commands is shown.<br />
        /// For further details, only through an NDA agreement,
        /// see: "ServiceApplication_ATCommandSpec" (number 1/155 17-CXC 112 96).<br />
        /// </remarks>
        /// <param name="timeout">Maximum response time for the AT command (milliseconds)</param>
        /// <param name="atCommand">AT command string</param>
        /// <exception cref="TimeoutException">Device did not respond within given timeout</exception>
        /// <exception cref="System.InvalidOperationException">Invalid AT command</exception>
        public string SendAtCommand(int timeout, string atCommand, ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return string.Empty;
            }

            // Add timeout
            byte[] payload = Converter.SendAtCommandToPayload(timeout, atCommand);


            // Send command
            byte[] data = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CUSTOM_AT_COMMAND, payload);

            // Response handling
            string response = Converter.ArrayToASCIIString(data);
            return response;
        }

        public string GetErrorMessage(int error, ref int err)
        {
            try
            {
                // Only codes defined in Errors get a name. Any other code returns an empty string
                // with Api_Internal_Error.
                if (Enum.IsDefined(typeof(Errors), error))
                {
                    err = (int)ApiErrorCode.Ok;
                    return ((Errors)error).ToString();
                }
                err = (int)ApiErrorCode.Api_Internal_Error;
                return "";
            }
            catch (SystemException)
            {
                err = (int)ApiErrorCode.Api_Internal_Error;
                return "";
            }
        }
        #endregion

        #region Device information

        /// <summary>
        /// Gets device type information
        /// </summary>
        public string GetDeviceType(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return "";
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_DEVICETYPE);
            string info = Converter.ArrayToASCIIString(payload);
            return info;
        }

        /// <summary>
        /// Gets hardware version information
        /// </summary>
        public string GetHardwareVersion(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return "";
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_HARDWARE_VERSION);
            string info = Converter.ArrayToASCIIString(payload);
            return info;
        }

        /// <summary>
        /// Gets driver version information
        /// </summary>
        public string GetDriverVersion(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return "";
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_DRIVER_VERSION);
            string info = Converter.ArrayToASCIIString(payload);
            return info;
        }

        /// <summary>
        /// Gets firmware version information
        /// </summary>
        public string GetFirmwareVersion(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return "";
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_FIRMWARE_VERSION);
            if (err != (int)ApiErrorCode.Ok)
                return "";

            string info = Converter.PayloadToFirmwareVersion(payload, ref err);
            return info;
        }

        /// <summary>
        /// Get firmware customization
        /// </summary>
        public string GetFirmwareCustomization(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return "";
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_CUSTOMIZATION_VERSION);
            if (err != (int)ApiErrorCode.Ok)
                return "";

            string info = Converter.ArrayToASCIIString(payload);
            return info;
        }

        /// <summary>
        /// Gets firmware build date
        /// </summary>
        public string GetFirmwareBuildDate(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return "";
            }

            // This sends the same firmware version command as GetFirmwareVersion. Only the parser
            // differs.
            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_FIRMWARE_VERSION);
            if (err != (int)ApiErrorCode.Ok)
                return "";

            string info = Converter.PayloadToFirmwareBuildDate(payload, ref err);
            return info;
        }

        /// <summary>
        /// Gets the International Mobile Equipment Identification number. Connection is required.
        /// </summary>
        public string GetIMEI(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return "";
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_IMEI);
            string info = Converter.ArrayToASCIIString(payload);
            return info;
        }

        /// <summary>
        /// This returns the IMSI from the last GetIMSI call by any instance. It is null until one
        /// has run.
        /// </summary>
        internal static string Imsi
        {
            get
            {
                return cashedImsi;
            }
        }
        
        /// <summary>
        /// Gets the International Mobile Subscriber Identity. Connection is required.
        /// </summary>
        public string GetIMSI(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return "";
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_IMSI);
            string info = Converter.ArrayToASCIIString(payload);
            // Every IMSI read updates the static cache, and that cache is shared by all instances.
            // An empty result from a failed read also replaces it.
            cashedImsi = info;
            return info;
        }

        /// <summary>
        /// Gets the Integrated Circuit Card IDentifier. Connection is required.
        /// </summary>
        public string GetICCID(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return "";
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_ICCID);
            string info = Converter.ArrayToASCIIString(payload);
            return info;
        }

        /// <summary>
        /// Gets the Cell ID described in decimal format. If cell ide is not supported 0xFFFFFFFF is displayed.
        /// </summary>
        public string GetCellID(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return "";
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_CELLID);
            string info = Converter.ArrayToASCIIString(payload);
            return info;
        }

        /// <summary>
        /// Gets the Location Area Code. Connection is required. If location area is not supported FFFFFFFF is displayed.
        /// </summary>
        public string GetLocationAreaCode(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return "";
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_LAC);
            string info = Converter.ArrayToASCIIString(payload);
            return info;
        }

        /// <summary>
        /// Gets the Mobile Country Code described in decimal format.
        /// </summary>
        public int GetMCC(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return -1;
            }

            // The country code is taken from the IMSI response. Any request error returns -1
            // before parsing.
            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_IMSI);
            if (err != (int)ApiErrorCode.Ok)
                return -1;

            Int32 mcc = Converter.PayloadToMobileCountryCode(payload, ref err);

            return mcc;
        }

        /// <summary>
        /// Gets the Mobile Network Code described in decimal format.
        /// </summary>
        public int GetMNC(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return -1;
            }

            // The network code needs both the IMSI and the network-code length. An error on either
            // request returns -1.
            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_IMSI);
            if (err != (int)ApiErrorCode.Ok)
                return -1;

            byte[] payload2 = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_MNC_LENGTH);
            if (err != (int)ApiErrorCode.Ok)
                return -1;

            Int32 mnc = Converter.PayloadToMobileNetworkCode(payload, payload2, ref err);

            return mnc;
        }

        /// <summary>
        /// Gets the Mobile Network Code Length.
        /// </summary>
        public int GetMNCLength(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return -1;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_MNC_LENGTH);

            int mncLength = (Int32)Converter.ArrayToUint(payload, 0);

            return mncLength;
        }

        /// <summary>
        /// Gets the MSISDN number. Connection is required.
        /// </summary>
        public string GetMSISDN(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return "";
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_MSISDN);
            string info = Converter.ArrayToASCIIString(payload);
            return info;
        }

        /// <summary>
        /// Gets the service provider name. In case of failure operator id will be returned.
        /// </summary>
        public string GetOperatorDisplayString(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return "";
            }

            string info = string.Empty;
            // The Unicode display string is tried first. Any error falls back to the ASCII
            // command, and err then holds the fallback's result.
            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_OPERATOR_DISPLAYSTRING_W);
            if (err != (int)ApiErrorCode.Ok)
            {
                // Operator display string in unicode not supported, try ascii version instead
                payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_OPERATOR_DISPLAYSTRING);
                info = Converter.ArrayToASCIIString(payload);
            }
            else
            {
                uint pos = 0;
                info = Converter.ArrayToUnicodeString(payload, ref pos);
            }

            return info;
        }

        /// <summary>
        /// Gets diagnosis information
        /// </summary>
        public Diagnosis GetDiagnosis(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return new Diagnosis();
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_GET_DIAGNOSIS);
            Diagnosis info = Converter.PayloadToDiagnosis(payload);
            return info;
        }

        /// <summary>
        /// Returns information about the channel that the device is camped to. The information contains the radio band and channel number.
        /// </summary>
        public int GetChannelInfo(out FrequencyBands frequencyBand, out uint channelCenter)
        {
            if (!m_isOpen)
            {
                frequencyBand = FrequencyBands.GsmDcs1800;
                channelCenter = 0;
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = 0;
            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_CHANNEL_INFO);
            // The payload holds the band in bytes 0 to 3 and the channel center in bytes 4 to 7.
            frequencyBand = (FrequencyBands)Converter.ArrayToUint(payload, 0);
            channelCenter = Converter.ArrayToUint(payload, 4);

            return err;
        }

        /// <summary>
        /// Gets firmware product number
        /// </summary>
        public string GetFirmwareProduct(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return string.Empty;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_FIRMWARE_PRODUCT);
            string info = Converter.ArrayToASCIIString(payload);
            return info;
        }

        /// <summary>
        /// Gets network customization version
        /// </summary>
        public string GetNetworkCustomizationVersion(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return string.Empty;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_NETWORK_CUSTOMIZATION_VERSION);
            string info = Converter.ArrayToASCIIString(payload);
            return info;
        }

        /// <summary>
        /// Gets current network setting
        /// </summary>
        public string GetCurrentNetworkSetting(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return string.Empty;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_CURRENT_NETWORK_SETTING);
            string info = Converter.ArrayToASCIIString(payload);
            return info;
        }

        /// <summary>
        /// Gets the device manufacturer
        /// </summary>
        public string GetDeviceManufacturer(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return string.Empty;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_DEVICE_MANUFACTURER);
            string info = Converter.ArrayToASCIIString(payload);
            return info;
        }
        #endregion

        #region Radio setup
        /// <summary>
        /// Sets the radio state.
        /// </summary>
        /// <remarks><para>Turns on/off the 3G "radio"(on/off). When 3G device is booted and detected it is by default turned off.
        /// The radio must be enabled before connecting, via Autoconnect or <see cref="MBMAPI.Connect"/>. The radio will
        /// remain on even after the connection has been terminated.</para></remarks>
        public int SetRadioState(bool turnOn)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            // The one-argument form always requests ThreeGPreferred.
            int err = SetRadioState(turnOn, RadioMode.ThreeGPreferred);
            return err;
        }

        /// <summary>
        /// Sets the radio state. With mode setting. Some devices only supports ON/OFF.
        /// </summary>
        /// <remarks><para>Turns on/off the 2G/3G "radio"(on/off). When 2G/3G device is booted and detected it is by default turned off.
        /// The radio must be enabled before connecting, via Autoconnect or <see cref="MBMAPI.Connect"/>. The radio will
        /// remain on even after the connection has been terminated.</para></remarks>
        public int SetRadioState(bool turnOn, RadioMode radioMode)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            byte[] payload = Converter.RadioModeToPayload(radioMode, turnOn);

            int err = 0;
            this.m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SET_RADIO_STATE, payload);

            return err;
        }

        /// <summary>
        /// Gets the radio state.
        /// </summary>
        /// <remarks><para>Returns if the 3G radio is turned on or off.</para></remarks>
        public bool GetRadioState(ref int err)
        {
            if (!m_isOpen)
            {
                // Not open
                err = (int)ApiErrorCode.APINotOpen;
                return false;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_RADIO_STATE);

            Calvalin.Mbm.Internal.RADIO_STATE answer = (RADIO_STATE)Converter.ArrayToUint(payload, 0);
            // Any of full functionality, 2G-only or 3G-only counts as on. Any other reported state
            // reads as off.
            bool isRadioOn = answer == RADIO_STATE.RADIO_FULL_FUNCTIONALITY ||
                             answer == RADIO_STATE.RADIO_2G_ONLY || answer == RADIO_STATE.RADIO_3G_ONLY;

            return isRadioOn;
        }

        /// <summary>
        /// Sets the radio mode.
        /// </summary>
        /// <remarks><para>Sets the 3G radio mode specifying overriding the current settings specified via
        /// Cmpc and in the Control Panel and then turns radio on.
        /// </remarks>
        public int SetRadioMode(RadioMode rat)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            // Setting a mode always turns the radio on as well.
            int err = this.SetRadioState(true, rat);

            return err;
        }

        /// <summary>
        /// Gets the radio mode.
        /// </summary>
        /// <remarks><para>Returns the set radio mode.</para></remarks>
        public RadioMode GetRadioMode(ref int err)
        {
            if (!m_isOpen)
            {
                // Not open
                err = (int)ApiErrorCode.APINotOpen;
                return RadioMode.ThreeGPreferred;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_RADIO_STATE);
            if (err != (Int32)ApiErrorCode.Ok)
                return RadioMode.ThreeGPreferred; // dummy value

            RadioMode answer = Converter.PayloadToRadioMode(payload, ref err);

            return answer;
        }

        /// <summary>
        /// Sets the Auto Radio behavior of the device.
        /// </summary>
        /// <remarks><para>Defines the start-up setting (on/off) of the 3G "radio" (on/off). The 3G radio
        /// "radio" is by default off at system boot.
        /// This setting will remain until changed/cleared.</para></remarks>
        public int SetAutoRadioState(bool turnOn)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = this.SetAutoRadioState(turnOn, RadioMode.ThreeGPreferred);

            return err;
        }

        /// <summary>
        /// Sets the Auto Radio behavior of the device. With specified mode.
        /// </summary>
        /// <remarks><para>Defines the start-up setting (on/off) of the 2G/3G "radio" (on/off). The 2G/3G radio
        /// "radio" is by default off at system boot.
        /// This setting will remain until changed/cleared. Mode is only valid on some devices.</para></remarks>
        public int SetAutoRadioState(bool turnOn, RadioMode radioMode)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            byte[] payload = Converter.RadioModeToPayload(radioMode, turnOn);

            int err = 0;
            this.m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONFIG_SET_AUTORADIO, payload);

            return err;
        }

        /// <summary>
        /// Gets the Auto Radio state.
        /// </summary>
        /// <remarks><para>Returns if the radio is turned on or off at start-up.</para></remarks>
        public bool GetAutoRadioState(ref int err)
        {
            if (!m_isOpen)
            {
                // Not open
                err = (int)ApiErrorCode.APINotOpen;
                return false;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONFIG_GET_AUTORADIO);

            Calvalin.Mbm.Internal.RADIO_STATE answer = (RADIO_STATE)Converter.ArrayToUint(payload, 0);
            bool isRadioOn = answer == RADIO_STATE.RADIO_FULL_FUNCTIONALITY ||
                             answer == RADIO_STATE.RADIO_2G_ONLY || answer == RADIO_STATE.RADIO_3G_ONLY;

            return isRadioOn;
        }

        /// <summary>
        /// Configure the device to be autoconnect or not.
        /// </summary>
        /// <remarks><para>When starting/inserting the card, configures the device to be autoconnect, this 
        /// setting will remain until changed by another instance of the api or the user via control panel/
        /// connection manager.</para></remarks>
        public int SetAutoConnect(bool turnOn)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            byte[] payload = Converter.UintToArray(turnOn ? (uint)1 : (uint)0);

            int err = 0;
            this.m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONFIG_SET_AUTOCONNECT, payload);

            return err;
        }

        /// <summary>
        /// Gets the Autoconnect State
        /// </summary>
        /// <remarks><para>Returns if the autoconnect, either by profile, Control panel or WmCore Settings.</para></remarks>
        public bool GetAutoConnect(ref int err)
        {
            if (!m_isOpen)
            {
                // Not open
                err = (int)ApiErrorCode.APINotOpen;
                return false;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONFIG_GET_AUTOCONNECT);

            bool isAutoConnecting = Converter.ArrayToUint(payload, 0) == 0 ? false : true;

            return isAutoConnecting;
        }

        /// <summary>
        /// Sets the sleep radio state.
        /// </summary>
        /// <remarks><para>Specifies the radio state when the device enters sleep mode. </para></remarks>
        public int SetSleepRadioState(bool turnOn)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = this.SetSleepRadioState(turnOn, RadioMode.ThreeGPreferred);

            return err;
        }

        /// <summary>
        /// Sets the sleep radio state.
        /// </summary>
        /// <remarks><para>Specifies the radio state when the device enters sleep mode. </para></remarks>
        public int SetSleepRadioState(bool turnOn, RadioMode radioMode)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            byte[] payload = Converter.RadioModeToPayload(radioMode, turnOn);

            int err = 0;
            this.m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONFIG_SET_SLEEP_CFUN, payload);

            return err;
        }

        /// <summary>
        /// Gets the sleep radio state.
        /// </summary>
        /// <remarks><para>Returns the radio state when the device enters sleep mode. </para></remarks>
        public bool GetSleepRadioState(ref int err)
        {
            if (!m_isOpen)
            {
                // Not open
                err = (int)ApiErrorCode.APINotOpen;
                return false;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONFIG_GET_SLEEP_CFUN);

            Calvalin.Mbm.Internal.RADIO_STATE answer = (RADIO_STATE)Converter.ArrayToUint(payload, 0);
            bool isRadioOn = answer == RADIO_STATE.RADIO_FULL_FUNCTIONALITY || answer == RADIO_STATE.RADIO_2G_ONLY || answer == RADIO_STATE.RADIO_3G_ONLY;

            return isRadioOn;
        }

        /// <summary>
        /// Sets the allowed frequency bands.
        /// </summary>
        /// <remarks><para>Sets the allowed frequency bands. If no bands then
        /// all bands are allowed.</para></remarks>
        public int SetFrequencyBands(List<FrequencyBand> frequencyBands)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            byte[] payload = Converter.FrequencyBandsToPayload(frequencyBands);

            int err = 0;
            this.m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SET_FREQUENCY_BANDS, payload);

            return err;
        }

        /// <summary>
        /// Gets the set frequency bands
        /// </summary>
        /// <remarks><para>Returns the set frequency bands.</para></remarks>
        public List<FrequencyBand> GetFrequencyBands(ref int err)
        {
            List<FrequencyBand> info = new List<FrequencyBand>();
            if (!m_isOpen)
            {
                // Not open
                err = (int)ApiErrorCode.APINotOpen;
                return info;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_FREQUENCY_BANDS);
            info = Converter.PayloadToFrequencyBands(payload);

            return info;

        }

        #endregion

        #region Connection management
        /// <summary>
        /// Connects the device
        /// </summary>
        /// <remarks><para>Connects
        /// without checking any auto connect setting. Connection management must be 
        /// set to autoconnect setting 'Manual'.</para></remarks>
        public int Connect(ConnectionType type)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = 0;
            // A Ras request is rejected before anything is sent to the core. Only NDIS connections
            // are ever requested.
            if (type == ConnectionType.Ras)
                // RAS is already disabled.
                return (int)WmIpcErrorCodes.CONNECTION_OPERATION_FAILED;

            // Ndis connect
            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONNECT_NDIS);

            return err;
        }

        /// <summary>
        /// Disconnects from the current connection
        /// </summary>
        /// <remarks><para>Disconnects without checking any auto connect setting. Auto
        /// connect setting may need to be set to 'Manual'.</para></remarks>
        public int Disconnect()
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = 0;
            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_DISCONNECT);

            // Statistics are stopped after the disconnect request whatever error it returned, so
            // the counters stop even if the core reported a failure.
            lock (statDataholder)
            {
                MbmDbg.Logg(Severity.Info, Block.API, "API.Disconnect", "SetStopCalculatingStatistics.");
                StringHelper.PrintInformation("API.Statistics.Disconnect.", "SetStopCalculatingStatistics", false, true, false);

                statDataholder.SetStopCalculatingStatistics();
            }
            return err;
        }


        /// <summary>
        /// Gets the connection status
        /// </summary>
        /// <remarks><para>Gets the latest connection status received, sync request.</para></remarks>
        public ConnectionState GetConnectionState(ref int err)
        {
            if (!m_isOpen)
            {
                // Not open
                err = (int)ApiErrorCode.APINotOpen;
                return ConnectionState.Disconnected;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_CONNECTION_STATE);
            ConnectionState cs = Converter.ArrayToConnectionState(payload);
            return cs;
        }

        /// <summary>
        /// Gets network statistics information
        /// </summary>
        /// <remarks><para>Gets network statistics information (latest reported status for Network Interface Counter), sync request.</para></remarks>
        public DataCount GetDataCounters(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return default(DataCount);
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_NETWORK_STATS);
            if (err != (int)ApiErrorCode.Ok)
            {
                return default(DataCount);
            }

            DataCount info = Converter.PayloadToDataCount(payload, ref err);
            return info;
        }

        /// <summary>
        /// Gets network statistics information
        /// </summary>
        /// <remarks><para>Gets network accumulative statistics information (Request GetAccumulativeStatistics from WmCore), sync request.</para></remarks>
        public AccumulativeStatistics GetAccumulativeStatistics(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return default(AccumulativeStatistics);
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_ACC_NETWORK_STATS);
            if (err != (int)ApiErrorCode.Ok)
            {
                return default(AccumulativeStatistics);
            }

            AccumulativeStatistics info = Converter.PayloadToAccumulativeStatistics(payload, ref err);
            return info;
        }

        /// <summary>
        /// Reset network accumulative statistics information
        /// </summary>
        /// <remarks><para>Reset network statistics information (latest reported status for Network Interface Counter), sync request.</para></remarks>
        public void ResetAccumulativeStatistics(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return;
            }

            // The synchronizer and the listeners are updated only after the core confirms the
            // reset with Ok. On failure the error is logged, and err passes the core's code back
            // to the caller.
            this.m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_RESET_ACC_NETWORK_STATS);
            if (err == (int)ApiErrorCode.Ok)
            {
                // timeSync exists only after statistics notification has been started once.
                // Without that, only the event and the flag below are updated.
                if (this.timeSync != null)
                {
                    this.timeSync.SetSyncAccumulateStatistics();
                }

                // Listeners immediately get a sample with the current session totals and all
                // accumulated values at 0. The flag set below zeroes the accumulated values in the
                // next thread sample too, which may still carry the totals from before the reset.
                SendConnectionStatistics(new ConnectionStatisticsEventArgs(statisticsByteTimeArgs.TxBytes, statisticsByteTimeArgs.RxBytes, statisticsByteTimeArgs.TxRate,
                                         statisticsByteTimeArgs.RxRate, statisticsByteTimeArgs.Milliseconds, 0, 0, 0, 0));

                resetAccumulateStatistics = true;
            }
            else
            {
                MbmDbg.Logg(Severity.Error, Block.GUI, "API.ResetAccumulativeStatistics", "Couldn't get accumulate statistics from WmCore. Error code: {0}", new object[] { err.ToString() });
            }
        }

        /// <summary>
        /// Sends the statistics information to the listeners
        /// </summary>
        /// <remarks><para>Sends the statistics information to the listeners.</para></remarks>
        private void SendConnectionStatistics(ConnectionStatisticsEventArgs args)
        {
            // With no subscriber, the sample is dropped and an error is logged. This method is
            // also called directly, so it does not check m_isOpen or toBeNotified.
            if (ConnectionStatisticsEvent != null)
            {
                ConnectionStatisticsEvent(this, args);
            }
            else
            {
                MbmDbg.Logg(Severity.Error, Block.API, "API.SendConnectionStatistics", "ConnectionStatisticsEvent is null. m_isOpen: {0}", new object[] { m_isOpen });
            }
        }

        /// <summary>
        /// Sets if Device should autoconnect after has been in sleep mode.
        /// </summary>
        /// <remarks><para>Sets if Device should autoconnect after sleep mode</para></remarks>
        public int SetAutoconnectAfterSleep(bool allowAutoConnectAfterSleep)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            byte[] pl = new byte[1];
            pl[0] = Converter.GetByteFromBool(allowAutoConnectAfterSleep);
            int err = 0;
            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONFIG_SET_ALLOW_AUTOCONNECT_AFTER_SLEEP, pl);

            return err;
        }

        /// <summary>
        /// Returns if Device should autoconnect after has been in sleep mode.
        /// </summary>
        /// <remarks><para>Returns if Device should autoconnect after sleep mode</para></remarks>
        public bool GetAutoconnectAfterSleep(ref int err)
        {
            if (!m_isOpen)
            {
                // Not open
                err = (int)ApiErrorCode.APINotOpen;
                return false;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONFIG_GET_ALLOW_AUTOCONNECT_AFTER_SLEEP);

            bool autoConnect = Converter.ArrayToUint(payload, 0) == 0 ? false : true;

            return autoConnect;
        }


        /// <summary>
        /// Gets the received signal strength.
        /// </summary>
        /// <remarks><para>Gets the received signal strength, sync request.</para></remarks>
        public int GetRssiBar(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return 0;
            }
            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_SYSTEM_INDICATORS);
            if (err != (int)ApiErrorCode.Ok)
            {
                return 0;
            }

            int rssi = Converter.PayloadToRssi(payload, ref err);

            return rssi;
        }

        /// <summary>
        /// Gets the IP address.
        /// </summary>
        /// <remarks><para>Gets the IP address of the device.</para></remarks>
        public string GetIPAddress(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return String.Empty;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_IP_ADDRESS);

            string ip = Converter.ArrayToASCIIString(payload);

            return ip;
        }


        /// <summary>
        /// Gets the DNS addresses.
        /// </summary>
        /// <remarks><para>Gets the DNS addresses of the device.</para></remarks>
        public int GetDNSAddress(ref string dns1, ref string dns2)
        {
            int err = 0;
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return err;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_DNS_ADDRESS);

            uint pos = 0;

            // Both DNS strings are read one after the other from the same payload, with pos moving
            // past the first one.
            dns1 = Converter.ArrayToASCIIString(payload, ref pos);
            dns2 = Converter.ArrayToASCIIString(payload, ref pos);

            return err;
        }

        /// <summary>
        /// Sets the DNS addresses.
        /// </summary>
        /// <remarks><para>Sets the DNS addresses of the device.</para></remarks>
        public int SetDNSAddress(string dns1, string dns2)
        {
            int err = 0;
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return err;
            }

            byte[] payload = Converter.ChangeDnsAddressesToPayload(dns1, dns2);

            this.m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SET_DNS_ADDRESS, payload);

            return err;
        }

        /// <summary>
        /// Gets the network status.
        /// </summary>
        /// <remarks><para>Gets the latest reported network status of the device, sync request.</para></remarks>
        public NetworkStatus GetNetworkStatus(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                NetworkStatus status = new NetworkStatus();
                status.hasService = false;
                return status;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_NETWORK_STATUS);
            NetworkStatus info = Converter.PayloadToNetworkStatus(payload);

            return info;
        }
        #endregion

        #region Network registration details
        /// <summary>
        /// Every field of the bytes-thread sample is cached, so the time thread and the disconnect
        /// path can reuse the latest totals and rates between byte updates.
        /// </summary>
        private void statBytesThread_StatisticsByte(ConnectionStatisticsEventArgs args)
        {
            statisticsByteTimeArgs.TxBytes = args.TxBytes;
            statisticsByteTimeArgs.RxBytes = args.RxBytes;
            statisticsByteTimeArgs.TxRate = args.TxRate;
            statisticsByteTimeArgs.RxRate = args.RxRate;
            statisticsByteTimeArgs.Milliseconds = args.Milliseconds;
            statisticsByteTimeArgs.AccumulateRxBytes = args.AccumulateRxBytes;
            statisticsByteTimeArgs.AccumulateTxBytes = args.AccumulateTxBytes;
            statisticsByteTimeArgs.AccumulateTime = args.AccumulateTime;

            StringHelper.PrintInformation("SendStatisticsData.Bytes", statisticsByteTimeArgs.ToLogString(), false);

            SendConnectionStatisticsEvent(args);
        }

        private void statTimeThread_StatisticsTime(StatisticsTimeArgs args)
        {
            ConnectionStatisticsEventArgs cse = null;

            // Send event
            if (args.FirstUpdate)
            {
                cse = new ConnectionStatisticsEventArgs(args.TxBytes, args.RxBytes,
                                                statisticsByteTimeArgs.TxRate, statisticsByteTimeArgs.RxRate, args.Milliseconds,
                                                args.AccumulateTxBytes, args.AccumulateRxBytes, args.AccumulateTime, 0);

                statisticsByteTimeArgs.RxBytes = args.RxBytes;
                statisticsByteTimeArgs.TxBytes = args.TxBytes;
            }
            else
            {
                cse = new ConnectionStatisticsEventArgs(statisticsByteTimeArgs.TxBytes, statisticsByteTimeArgs.RxBytes,
                                               statisticsByteTimeArgs.TxRate, statisticsByteTimeArgs.RxRate, args.Milliseconds,
                                               args.AccumulateTxBytes, args.AccumulateRxBytes, args.AccumulateTime, 0);
            }

            StringHelper.PrintInformation("SendStatisticsData.Time", statisticsByteTimeArgs.ToLogString(), false);

            // The cached elapsed time follows the time thread. A reset or disconnect sample built
            // afterwards therefore reports the latest known connection time.
            statisticsByteTimeArgs.Milliseconds = args.Milliseconds;

            SendConnectionStatisticsEvent(cse);
        }

        /// <summary>
        /// Sends statistics information
        /// </summary>
        /// <param name="args">Connection statistics information</param>
        private void SendConnectionStatisticsEvent(ConnectionStatisticsEventArgs args)
        {
            // If we just reset accumulate statistics the values should be zero but we
            // have missed the statistics from device. 
            if (resetAccumulateStatistics)
            {
                resetAccumulateStatistics = false;
                args.AccumulateRxBytes = 0;
                args.AccumulateTxBytes = 0;
                args.AccumulateTime = 0;
            }
            // Statistics samples are wrapped as a core event and sent through the dispatcher. They
            // are then delivered only while the client is open and ConnectionStatisticsEvent is
            // subscribed.
            CoreEventArgs cea = new CoreEventArgs(EventType.ConnectionStatisticsEvent, args);
            EventManager_CoreEvent(this, cea);
        }

        /// <summary>
        /// Eventhandler for event messages
        /// </summary>
        /// <param name="sender">The sender of the event message</param>
        /// <param name="e">The <see cref="MBM.CoreEventArgs">CoreEventArgs</see> for the event.</param>
        private void EventManager_CoreEvent(object sender, CoreEventArgs e)
        {
            if (e.EventType == EventType.ConnectionStatisticsEvent)
            {
                MbmDbg.Logg(Severity.Verbose, Block.API, "CalvalinWirelessDevice.EventManager_CoreEvent", e.EventType.ToString());
            }
            else
            {
                MbmDbg.Logg(Severity.Info, Block.API, "CalvalinWirelessDevice.EventManager_CoreEvent", e.EventType.ToString());
            }

            switch (e.EventType)
            {
                case EventType.DeviceInsertedEvent:
                    {
                        // Send event
                        DeviceInsertedEventArgs p = ((e.EventArgs as DeviceInsertedEventArgs));
                        OnCardInserted(this, p);
                    }
                    break;
                case EventType.DeviceCommunicatingEvent:
                    {
                        // Send event
                        DeviceCommunicatingEventArgs p = ((e.EventArgs as DeviceCommunicatingEventArgs));
                        OnCommunicating(this, p);
                    }
                    break;
                case EventType.ConnectionStatusEvent:
                    {
                        ConnectionStatusEventArgs p = (e.EventArgs as ConnectionStatusEventArgs);
                        OnConnectionStatusEvent(this, p);
                    }
                    break;
                case EventType.ConnectionStatisticsEvent:
                    {
                        ConnectionStatisticsEventArgs p = (e.EventArgs as ConnectionStatisticsEventArgs);
                        OnConnectionStatisticsEvent(this, p);
                    }
                    break;
                case EventType.SIMLockStatusEvent:
                    {
                        SIMLockStatusEventArgs p = (e.EventArgs as SIMLockStatusEventArgs);
                        OnSIMLockStatusEvent(this, p);
                    }
                    break;
                case EventType.SIMUnlockEvent:
                    {
                        SIMUnlockEventArgs p = (e.EventArgs as SIMUnlockEventArgs);
                        OnSIMUnlockEvent(this, p);
                    }
                    break;
                case EventType.SIMUnlockRetryEvent:
                    {
                        SIMUnlockRetryEventArgs p = (e.EventArgs as SIMUnlockRetryEventArgs);
                        OnSIMUnlockRetryEvent(this, p);
                    }
                    break;
                case EventType.FacilityLockEvent:
                    {
                        FacilityLockEventArgs p = (e.EventArgs as FacilityLockEventArgs);
                        OnFacilityLockEvent(this, p);
                    }
                    break;
                case EventType.RadioEvent:
                    {
                        RadioEventArgs p = ((e.EventArgs as RadioEventArgs));
                        OnRadioEvent(this, p);
                    }
                    break;
                case EventType.SignalStrengthEvent:
                    {
                        SignalStrengthEventArgs p = ((e.EventArgs as SignalStrengthEventArgs));
                        OnSignalStrengthEvent(this, p);
                    }
                    break;
                case EventType.NetworkStatusEvent:
                    {
                        NetworkStatusEventArgs p = (e.EventArgs as NetworkStatusEventArgs);
                        OnNetworkServiceEvent(this, p);
                    }
                    break;
                case EventType.PLMNsIdentifiedEvent:
                    {
                        PLMNsIdentifiedEventArgs p = (e.EventArgs as PLMNsIdentifiedEventArgs);
                        OnPLMNsIdentifiedEvent(this, p);
                    }
                    break;
                case EventType.PLMNSelectionModeEvent:
                    {
                        PLMNSelectionModeEventArgs p = (e.EventArgs as PLMNSelectionModeEventArgs);
                        OnPLMNSelectionModeEvent(this, p);
                    }
                    break;
                case EventType.GPSDeviceFoundEvent:
                    {
                        GPSDeviceFoundEventArgs p = (e.EventArgs as GPSDeviceFoundEventArgs);
                        OnGPSDeviceFoundEvent(this, p);
                    }
                    break;
                case EventType.GPSStatusEvent:
                    {
                        GPSStatusEventArgs p = (e.EventArgs as GPSStatusEventArgs);
                        OnGPSStatusEvent(this, p);
                    }
                    break;
                case EventType.GPSModeChangedEvent:
                    {
                        GPSModeChangedEventArgs p = (e.EventArgs as GPSModeChangedEventArgs);
                        OnGPSModeChangedEvent(this, p);
                    }
                    break;
                case EventType.SMSRecivedEvent:
                    {
                        SMSRecivedEventArgs p = (e.EventArgs as SMSRecivedEventArgs);
                        OnSMSRecivedEvent(this, p);
                    }
                    break;
                case EventType.SMSSentEvent:
                    {
                        SMSSentEventArgs p = (e.EventArgs as SMSSentEventArgs);
                        OnSmsSentEvent(this, p);
                    }
                    break;
                case EventType.SMSMemoryFullEvent:
                    {
                        SMSMemoryFullEventArgs p = (e.EventArgs as SMSMemoryFullEventArgs);
                        OnSMSMemoryFullEvent(this, p);
                    }
                    break;
                case EventType.ProfileStatusChangedEvent:
                    {
                        ProfileStatusChangedEventArgs p = (e.EventArgs as ProfileStatusChangedEventArgs);
                        OnProfileStatusChangedEvent(this, p);
                    }
                    break;
                case EventType.SMSRecivedDeliveryReportEvent:
                    {
                        SMSRecivedDeliveryReportEventArgs p = (e.EventArgs as SMSRecivedDeliveryReportEventArgs);
                        OnSMSRecivedDeliveryReportEvent(this, p);
                    }
                    break;
                case EventType.SMSRecivedClassZeroEvent:
                    {
                        SMSRecivedClassZeroEventArgs p = (e.EventArgs as SMSRecivedClassZeroEventArgs);
                        OnSMSRecivedClassZeroEvent(this, p);
                    }
                    break;
                case EventType.SMSRecivedPDUEvent:
                    {
                        SMSRecivedPDUEventArgs p = (e.EventArgs as SMSRecivedPDUEventArgs);
                        OnSMSRecivedPDUEvent(this, p);
                    }
                    break;
                case EventType.WirelessDisableStateChanged:
                    {
                        WirelessDisableStateChangedEventArgs p = (e.EventArgs as WirelessDisableStateChangedEventArgs);
                        OnWirelessDisableStateChangedEvent(this, p);
                    }
                    break;
                case EventType.GpsSuplNotify:
                    {
                        GPSSuplNotifyEventArgs p = (e.EventArgs as GPSSuplNotifyEventArgs);
                        OnGpsSuplNotifyEvent(this, p);
                    }
                    break;
                case EventType.GpsStateChangedEvent:
                    {
                        GPSStateChangedEventArgs p = (e.EventArgs as GPSStateChangedEventArgs);
                        OnGPSStateChangedEventArgsEvent(this, p);
                    }
                    break;
                case EventType.ManuellPLMNSelectionAllowedChanged:
                    {
                        ManuelPLMNSelectionAllowedChangedEventArgs p = (e.EventArgs as ManuelPLMNSelectionAllowedChangedEventArgs);
                        OnManuelPLMNSelectionAllowedChanged(this, p);
                    }
                    break;
                case EventType.SATUpdatedNotification:
                    {
                        SATUpdatedNotificationEventArgs p = (e.EventArgs as SATUpdatedNotificationEventArgs);
                        OnSATUpdatedNotificationEvent(this, p);
                    }
                    break;
                case EventType.CertificateUnknown:
                    {
                        CertificateUnknownEventArgs p = (e.EventArgs as CertificateUnknownEventArgs);
                        OnCertificateUnknownEvent(this, p);
                    }
                    break;
                case EventType.GenericUpdaterEvent:
                    {
                        GenericUpdaterEventArgs p = (e.EventArgs as GenericUpdaterEventArgs);
                        OnGenericUpdaterEvent(this, p);
                    }
                    break;
                case EventType.ProvisioningDocumentRecivedEvent:
                    {
                        ProvisioningDocumentRecivedEventArgs p = (e.EventArgs as ProvisioningDocumentRecivedEventArgs);
                        OnProvisioningDocumentRecivedEvent(this, p);
                    }
                    break;
                case EventType.GpsSuplConfigUpdatedEvent:
                    {
                        GpsSuplConfigUpdatedEventArgs p = (e.EventArgs as GpsSuplConfigUpdatedEventArgs);
                        OnGpsSuplConfigUpdatedEvent(this, p);
                    }
                    break;
                case EventType.ChannelUpdate:
                    {
                        ChannelUpdateEventArgs p = (e.EventArgs as ChannelUpdateEventArgs);
                        OnChannelUpdateEventArgs(this, p);
                    }
                    break;
            }
        }

        /// <summary>
        /// Decides if notification are on for a certain event.
        /// </summary>
        /// <param name="e">The event to decide for.</param>
        /// <returns>True if notification is running.</returns>
        private bool NotificationON(EventType e)
        {
            return toBeNotified.Contains(e);
        }

        /// <summary>
        /// Proprietary handler for sim card inserted. Decides if it's OK to return a Device Inserted
        /// event to the application based on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnCardInserted(object sender, DeviceInsertedEventArgs e)
        {
            // Events are forwarded only while the client is open, the type is in toBeNotified and
            // a handler exists. Otherwise they are dropped with a log entry.
            if (m_isOpen && NotificationON(EventType.DeviceInsertedEvent) && DeviceInsertedEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                MbmDbg.Logg(Severity.Info, Block.API, "WMCoreClient.OnDeviceInsertedEvent", "Send a DeviceInserted event, DeviceInserted: {2}", !(DeviceInsertedEvent == null), NotificationON(EventType.DeviceInsertedEvent), e.IsInserted);
                DeviceInsertedEvent(this, e);
            }
            else
            {
                MbmDbg.Logg(Severity.Info, Block.API, "WMCoreClient.OnDeviceInsertedEvent", "A DeviceInserted event was NOT sent, Eventhandler exist: {0}, Is Notification on {1}, DeviceInserted: {2}", !(DeviceInsertedEvent == null), NotificationON(EventType.DeviceInsertedEvent), e.IsInserted);
            }
        }

        /// <summary>
        /// Proprietary handler for Communication complete. Decides if it's OK to return a Communication complete
        /// event to the application based on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnCommunicating(object sender, DeviceCommunicatingEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.DeviceCommunicatingEvent) && DeviceCommunicatingEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                DeviceCommunicatingEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for SIMUnlock Event. Decides if it's OK to return a SIMunlock event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnSIMUnlockEvent(object sender, SIMUnlockEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.SIMUnlockEvent) && SIMUnlockStatusEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                SIMUnlockStatusEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for SIMUnlockRetry Event. Decides if it's OK to return a SIMunlockRetry event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnSIMUnlockRetryEvent(object sender, SIMUnlockRetryEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.SIMUnlockRetryEvent) && SIMUnlockRetryEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                SIMUnlockRetryEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for Radio State Change event. Decides if it's OK to return a Radio State Change
        /// event to the application based on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnRadioEvent(object sender, RadioEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.RadioEvent) && RadioEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                RadioEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for SignalStrength Event. Decides if it's OK to return a Signal Strength
        /// event to the application based on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnSignalStrengthEvent(object sender, SignalStrengthEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.SignalStrengthEvent) && SignalStrengthEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                SignalStrengthEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for Network Status Change event. Decides if it's OK to return a Network Status Change
        /// event to the application based on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnNetworkServiceEvent(Object sender, NetworkStatusEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.NetworkStatusEvent) && NetworkStatusEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                NetworkStatusEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for ConnectionState Change event. Decides if it's OK to return a ConnectionState Change
        /// event to the application based on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnConnectionStatusEvent(Object sender, ConnectionStatusEventArgs e)
        {
            // The connection status is raised to subscribers under the same statDataholder lock
            // that StartNotify, StopNotify and Disconnect take. This keeps a status callback from
            // running while those methods are halfway through changing the statistics start/stop
            // state.
            lock (statDataholder)
            {
                // Warning: event check for NULL and send must be interrupt safe.
                if (m_isOpen && NotificationON(EventType.ConnectionStatusEvent)
                    && ConnectionStatusEvent != null)
                {
                    // Module is running and the event type is registered. Send event.
                    ConnectionStatusEvent(this, e);
                }
            } // End of lock

            // The statistics are updated through an internal method here rather than through an event.
            EventToUpdateStatistics(e);
        }

        /// <summary>
        /// This runs on every connection status event, even when nobody receives
        /// ConnectionStatusEvent itself. It does nothing unless ConnectionStatisticsEvent is both
        /// in toBeNotified and has a handler. On Connected it starts the statistics and seeds the
        /// time synchronizer. On Disconnected it stops the statistics, clears HasSynchronize and
        /// sends one last sample with zero rates. Any other state changes nothing here.
        /// </summary>
        internal void EventToUpdateStatistics(ConnectionStatusEventArgs e)
        {
            lock (statDataholder)
            {
                // Warning: event check for NULL and send must be interrupt safe.
                if (m_isOpen && NotificationON(EventType.ConnectionStatisticsEvent)
                    && ConnectionStatisticsEvent != null)
                {
                    // Send conenction statistics signals if connected or not all together.
                    if (e.State == ConnectionState.Connected)
                    {
                        // Get time
                        DataCount data = GetConnectionTimeFromWMCore();
                        MbmDbg.Logg(Severity.Info, Block.API, "API.EventToUpdateStatistics", "Connected. SetStartCalculatingStatistics. SyncData: HasSynchronize: {3}. Rx={0}, Tx={1}, Time={2}", data.RxBytes, data.TxBytes, data.Milliseconds, this.timeSync.HasSynchronize);

                        StringHelper.PrintInformation("API.SyncData.OnConnectionStatusEvent.", string.Format("Rx: {0}, Tx: {1}, Time: {2}", data.RxBytes, data.TxBytes, data.Milliseconds), false);
                        StringHelper.PrintInformation("API.Statistics.OnConnectionStatusEvent.", "SetStartCalculatingStatistics", false, true, false);

                        // The order is fixed: start calculating, wait 300 ms, then allow GUI
                        // updates. This call blocks the event thread for those 300 ms while
                        // holding the statDataholder lock, so StartNotify, StopNotify and
                        // Disconnect wait as well.
                        statDataholder.SetStartCalculatingStatistics();
                        System.Threading.Thread.Sleep(300);
                        statDataholder.SetStartShowGui();

                        // The synchronizer is seeded only once per connection, with the counters
                        // read just above. If StartNotify already seeded it, those values are
                        // kept, and the cached byte and time arguments are not reset a second
                        // time.
                        if (!this.timeSync.HasSynchronize)
                        {
                            statisticsByteTimeArgs.ResetArgs();
                            this.timeSync.SetSyncEvent(data);
                        }
                    }
                    else if (e.State == ConnectionState.Disconnected)
                    {
                        MbmDbg.Logg(Severity.Info, Block.API, "API.EventToUpdateStatistics", "Disconnected. SetStopCalculatingStatistics.");
                        StringHelper.PrintInformation("API.Statistics.OnConnectionStatusEvent.", "SetStopCalculatingStatistics", false, true, false);

                        statDataholder.SetStopCalculatingStatistics();
                        // Clearing HasSynchronize means the next Connected event, or the next
                        // StartNotify, reseeds the synchronizer from fresh core counters instead
                        // of continuing from this session.
                        this.timeSync.HasSynchronize = false;

                        // The final sample keeps the last known byte totals and elapsed time but
                        // reports both rates as 0. The cached rates are then cleared as well, so a
                        // later time tick does not bring back the old rate.
                        ConnectionStatisticsEventArgs cse = new ConnectionStatisticsEventArgs(statisticsByteTimeArgs.TxBytes, statisticsByteTimeArgs.RxBytes,
                                               0, 0, statisticsByteTimeArgs.Milliseconds,
                                               statisticsByteTimeArgs.AccumulateTxBytes, statisticsByteTimeArgs.AccumulateRxBytes, statisticsByteTimeArgs.AccumulateTime, 0);

                        statisticsByteTimeArgs.TxRate = 0;
                        statisticsByteTimeArgs.RxRate = 0;

                        // This goes through SendConnectionStatisticsEvent, so a pending accumulate
                        // reset still zeroes the accumulated fields of this last sample.
                        SendConnectionStatisticsEvent(cse);
                    }
                }
            }
        }

        /// <summary>
        /// Proprietary handler for ConnectionState Change event. Decides if it's OK to return a ConnectionState Change
        /// event to the application based on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnConnectionStatisticsEvent(Object sender, ConnectionStatisticsEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.ConnectionStatisticsEvent) && ConnectionStatisticsEvent != null)
            {
                ConnectionStatisticsEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for SIMLockStatus Event. Decides if it's OK to return a SIMLockStatus event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnSIMLockStatusEvent(Object sender, SIMLockStatusEventArgs e)
        {
            // Update retries left
            if (e.Lock != LockType.Blocked && e.Lock != LockType.NoSim && e.Lock != LockType.Other)
            {
                UnlockResult unlockResult = GetPinInformation();
                SIMUnlockRetryEventArgs p = new SIMUnlockRetryEventArgs(unlockResult.error, unlockResult.pin, unlockResult.puk);
                OnSIMUnlockRetryEvent(this, p);

                // Update facility lock state
                if (e.Lock == LockType.Ready)
                {
                    int err = 0;
                    bool lockEnabled = GetSIMLock(SimUnlockType.Pin, ref err) == SimlockFacilityState.LockActive;
                    // Device supports, but doesn't remember this setting after reboot
                    lockEnabled = err == (UInt32)Errors.OPERATION_NOT_ALLOWED ? true : lockEnabled;
                    OnFacilityLockEvent(this, new FacilityLockEventArgs(err, lockEnabled, unlockResult.pin));
                }
            }

            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.SIMLockStatusEvent) && SIMLockStatusEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                SIMLockStatusEvent(this, e);
            }

            // Get IMSI if reported state READY
            if (e.Lock == LockType.Ready)
            {
                int err = 0;
                this.GetIMSI(ref err);
            }
        }

        /// <summary>
        /// Proprietary handler for FacilityLock Event. Decides if it's OK to return a FacilityLock event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnFacilityLockEvent(Object sender, FacilityLockEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.FacilityLockEvent) && FacilityLockEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                FacilityLockEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for available PLMNs Event. Decides if it's OK to return a PLMNsIdentified event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnPLMNsIdentifiedEvent(Object sender, PLMNsIdentifiedEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.PLMNsIdentifiedEvent) && PLMNsIdentifiedEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                PLMNsIdentifiedEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for PLMNSelectionMode Event. Decides if it's OK to return a PLMNSelectionMode event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnPLMNSelectionModeEvent(Object sender, PLMNSelectionModeEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.PLMNSelectionModeEvent) && PLMNSelectionModeEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                PLMNSelectionModeEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for GPS state changed Event. Decides if it's OK to return a GPSDeviceFound event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnGPSDeviceFoundEvent(Object sender, GPSDeviceFoundEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.GPSDeviceFoundEvent) && GPSDeviceFoundEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                GPSDeviceFoundEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for GPSStatus Event. Decides if it's OK to return a GPSStatus event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnGPSStatusEvent(Object sender, GPSStatusEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.GPSStatusEvent) && GPSStatusEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                GPSStatusEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for GPS Mode Changed Event. Decides if it's OK to return a GPSModeChanged event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnGPSModeChangedEvent(Object sender, GPSModeChangedEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.GPSModeChangedEvent) && GPSModeChangedEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                GPSModeChangedEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for SMSRecived Event. Decides if it's OK to return a SMSRecived event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnSMSRecivedEvent(Object sender, SMSRecivedEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.SMSRecivedEvent) && SMSRecivedEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                SMSRecivedEvent(this, e);
            }
        }

        /// <summary>
        /// This sends an asynchronous network-stats request and ignores the result; the counters
        /// come back through the core's events.
        /// </summary>
        private void OnDataCountTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            int err = 0;
            m_wmCore.SendAsyncRequest(ref err, CommandId.WM_CMD_GET_NETWORK_STATS);
        }

        /// <summary>
        /// Proprietary handler for ProfileStatusChanged Event. Decides if it's OK to return a ProfileStatusChanged event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnProfileStatusChangedEvent(Object sender, ProfileStatusChangedEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.ProfileStatusChangedEvent) && ProfileStatusChangedEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                ProfileStatusChangedEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for SMSMemoryFull Event. Decides if it's OK to return a SMSMemoryFull event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnSMSMemoryFullEvent(Object sender, SMSMemoryFullEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.SMSMemoryFullEvent) && SMSMemoryFullEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                SMSMemoryFullEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for SMSSent Event. Decides if it's OK to return a SMSSent event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnSmsSentEvent(Object sender, SMSSentEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.SMSSentEvent) && SMSSentEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                SMSSentEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for SMSRecivedClassZero Event. Decides if it's OK to return a SMSRecivedClassZero event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnSMSRecivedClassZeroEvent(Object sender, SMSRecivedClassZeroEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.SMSRecivedClassZeroEvent) && SMSRecivedClassZeroEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                SMSRecivedClassZeroEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for SMSRecivedDeliveryReport Event. Decides if it's OK to return a SMSRecivedDeliveryReport event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnSMSRecivedDeliveryReportEvent(Object sender, SMSRecivedDeliveryReportEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.SMSRecivedDeliveryReportEvent) && SMSRecivedDeliveryReportEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                SMSRecivedDeliveryReportEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for SMSRecivedPDUEvent Event. Decides if it's OK to return a OnSMSRecivedPDUEvent event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnSMSRecivedPDUEvent(Object sender, SMSRecivedPDUEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.SMSRecivedPDUEvent) && SMSRecivedPDUEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                SMSRecivedPDUEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for Wireless Disable State Changed Event. Decides if it's OK to return a Wireless Disable State Changed event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnWirelessDisableStateChangedEvent(Object sender, WirelessDisableStateChangedEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.WirelessDisableStateChanged) && WirelessDisableStateChangedEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                WirelessDisableStateChangedEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for GPSSuplNotify Event. Decides if it's OK to return a GPSSuplNotify event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnGpsSuplNotifyEvent(Object sender, GPSSuplNotifyEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.GpsSuplNotify) && GPSSuplNotifyEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                GPSSuplNotifyEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for GpsStateChanged Event. Decides if it's OK to return a GpsStateChanged event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnGPSStateChangedEventArgsEvent(Object sender, GPSStateChangedEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.GpsStateChangedEvent) && GPSStateChangedEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                GPSStateChangedEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for ManuelPLMNSelectionAllowedChanged Event. Decides if it's OK to return a ManuelPLMNSelectionAllowedChanged event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnManuelPLMNSelectionAllowedChanged(Object sender, ManuelPLMNSelectionAllowedChangedEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.ManuellPLMNSelectionAllowedChanged) && ManuelPLMNSelectionAllowedChangedEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                ManuelPLMNSelectionAllowedChangedEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for SATUpdatedNotification Event. Decides if it's OK to return a SATUpdatedNotification event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnSATUpdatedNotificationEvent(Object sender, SATUpdatedNotificationEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.SATUpdatedNotification) && SATUpdatedNotificationEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                SATUpdatedNotificationEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for CertificateUnknown Event. Decides if it's OK to return a CertificateUnknown event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnCertificateUnknownEvent(Object sender, CertificateUnknownEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.CertificateUnknown) && CertificateUnknownEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                CertificateUnknownEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for GenericUpdaterEvent Event. Decides if it's OK to return a GenericUpdaterEvent event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnGenericUpdaterEvent(Object sender, GenericUpdaterEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.

            try
            {
                MbmDbg.Logg(Severity.Info, Block.API, "VistaXPDevice.OnGenericUpdaterEvent", "GenericUpdateEventType = {0}", new object[] { e.Type });

                // The DNS and IP details are logged only. A cast or index failure is caught here,
                // so the event is still forwarded below.
                if (e.Type == GenericUpdaterEventType.DNSAddress || e.Type == GenericUpdaterEventType.DNSAddressChanged)
                {
                    string[] addresses = e.Data as string[];

                    MbmDbg.Logg(Severity.Info, Block.API, "VistaXPDevice.OnGenericUpdaterEvent", "DNS = {0}, DNS = {1}", new object[] { addresses[0], addresses[1] });
                }
                else if (e.Type == GenericUpdaterEventType.IPAddress || e.Type == GenericUpdaterEventType.IPAddressChanged)
                {
                    string ip = e.Data as string;
                    MbmDbg.Logg(Severity.Info, Block.API, "VistaXPDevice.OnGenericUpdaterEvent", "IP = {0}", new object[] { ip });
                }
            }
            catch (Exception ex)
            {
                MbmDbg.Logg(Severity.Info, Block.API, "VistaXPDevice.OnGenericUpdaterEvent", "Exception: Type = {0}, Message = {1}", new object[] { ex.GetType(), ex.Message });
            }

            if (m_isOpen && NotificationON(EventType.GenericUpdaterEvent) && GenericUpdaterEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                GenericUpdaterEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for ProvisioningDocumentRecived Event. Decides if it's OK to return a ProvisioningDocumentRecived event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnProvisioningDocumentRecivedEvent(Object sender, ProvisioningDocumentRecivedEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.ProvisioningDocumentRecivedEvent) && ProvisioningDocumentRecivedEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                ProvisioningDocumentRecivedEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for GpsSuplConfigUpdated Event. Decides if it's OK to return a GpsSuplConfigUpdated event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnGpsSuplConfigUpdatedEvent(Object sender, GpsSuplConfigUpdatedEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.GpsSuplConfigUpdatedEvent) && GpsSuplConfigUpdatedEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                GpsSuplConfigUpdatedEvent(this, e);
            }
        }

        /// <summary>
        /// Proprietary handler for ChannelUpdateEventArgs Event. Decides if it's OK to return a ChannelUpdate event to the application based 
        /// on the current state of the module.
        /// </summary>
        /// <param name="sender">event sender info</param>
        /// <param name="e">Information about the event</param>
        private void OnChannelUpdateEventArgs(WMCoreClient wMCoreClient, ChannelUpdateEventArgs e)
        {
            // Warning: event check for NULL and send must be interrupt safe.
            if (m_isOpen && NotificationON(EventType.ChannelUpdate) && ChannelUpdateEvent != null)
            {
                // Module is running and the event type is registered. Send event.
                ChannelUpdateEvent(this, e);
            }
        }
        #endregion

        #region SIM configuration
        /// <summary>
        /// Verifies SIM unlocking by pin or puk
        /// </summary>
        /// <remarks>Verifies SIM unlocking by pin,if unlock type is Pin and puk, if unlock type is Puk.</para></remarks>
        public int SIMVerify(SimUnlockType mode, string pin, string puk)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            // The unlock result is sent as two events, an unlock event and a retry-count event.
            // Both still depend on the subscription checks in their handlers.
            UnlockResult result = SIMVerifyEx(mode, pin, puk);
            // Update all events
            SIMUnlockEventArgs unlock = new SIMUnlockEventArgs(result.error);
            OnSIMUnlockEvent(this, unlock);
            SIMUnlockRetryEventArgs retry = new SIMUnlockRetryEventArgs(result.error, result.pin, result.puk);
            OnSIMUnlockRetryEvent(this, retry);

            return result.error;
        }

        /// <summary>
        ///  Verifies SIM unlocking by pin or puk. Returns puk and pin information
        /// </summary>
        public UnlockResult SIMVerifyEx(SimUnlockType mode, string pin, string puk)
        {
            if (!m_isOpen)
            {
                // Not open
                UnlockResult result = new UnlockResult();
                result.error = (int)ApiErrorCode.APINotOpen;
                result.pin = 0;
                result.puk = 0;
                return result;
            }

            byte[] payload = Converter.VerifyPinToPayload(mode, pin, puk);
            int err = 0;
            byte[] resultPayload = this.m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_UNLOCK_SIM, payload);
            UnlockResult resultAll = Converter.PayloadToUnlockResult(resultPayload);
            // The error field always takes the transport error of the request, whatever the parsed
            // payload said.
            resultAll.error = err;

            return resultAll;
        }

        /// <summary>
        /// Gets the SIM card state
        /// </summary>
        public LockType GetSIMLockState(ref int err)
        {
            if (!m_isOpen)
            {
                // Not open
                err = (int)ApiErrorCode.APINotOpen;
                return LockType.Unknown;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_SIMLOCK_STATE);
            LockType lockState = Converter.PayloadToLockType(payload, ref err);

            return lockState;
        }

        /// <summary>
        /// Enables or disables a facilyty sim lock type by pin
        /// </summary>
        public int SetSIMLock(SimUnlockType lockType, bool enableLock, string pin)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = 0;
            // The current facility state is read first. Enabling an already active lock, or
            // disabling an inactive one, sends no command to the core.
            bool lockEnabled = GetSIMLock(lockType, ref err) == SimlockFacilityState.LockActive;
            if (err != (int)ApiErrorCode.Ok)
                return err;

            byte[] payload = Converter.LockTypeAndPinToPayload(lockType, pin);

            // result stays null when no command was sent, and in that case it is passed to
            // PayloadToPinPukLeft as null.
            Byte[] result = null;

            // Check if lock is set for the facility type
            if (enableLock && !lockEnabled)
            {
                // Enable if not enabled
                result = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_ENABLE_SIMLOCK_FACILITY, payload);
            }
            else if (!enableLock)
            {
                // Disable if enabled
                if (lockEnabled)
                    result = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_DISABLE_SIMLOCK_FACILITY, payload);
            }

            Int32 pin1, puk1;
            Converter.PayloadToPinPukLeft(result, out pin1, out puk1);

            // The state is read back with a separate error variable, so this query cannot
            // overwrite the error of the enable or disable command that is returned.
            int currentErr = 0;
            // GetLockState is used here because lock will be disabled for queried setting after
            // a fast user replug
            lockEnabled = GetSIMLock(lockType, ref currentErr) == SimlockFacilityState.LockActive;

            // Update all events
            OnFacilityLockEvent(this, new FacilityLockEventArgs(err, lockEnabled, pin1));
            UnlockResult unlockResult = GetPinInformation();
            SIMUnlockRetryEventArgs retry = new SIMUnlockRetryEventArgs(unlockResult.error, unlockResult.pin, unlockResult.puk);
            OnSIMUnlockRetryEvent(this, retry);

            return err;
        }

        /// <summary>
        /// Gets the SIM facility state for a lock type
        /// </summary>
        public SimlockFacilityState GetSIMLock(SimUnlockType lockType, ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return SimlockFacilityState.LockNotAvailable;
            }

            byte[] simLockType = Converter.UintToArray((uint)lockType);

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_QUERY_SIMLOCK_FACILITY, simLockType);
            SimlockFacilityState lockState = Converter.QuerySimlockPayloadToSimlockFacilityState(payload);

            return lockState;
        }

        /// <summary>
        /// Sets the PIN in the modem. The PIN is sent in plain text.
        /// </summary>
        public int SetSIMPassword(string oldPIN, string newPin)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            byte[] payload = Converter.ChangeSimPasswordToPayload(oldPIN, newPin);

            int err = 0;
            byte[] result = this.m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CHANGE_SIM_PASSWORD, payload);

            // Get pin and puk left and send event if change
            Int32 pin, puk;
            Converter.PayloadToPinPukLeft(result, out pin, out puk);

            // Update all events
            int currentErr = 0;
            // GetLockState is used here because lock will be disabled for queried setting after
            // a fast user replug
            bool lockEnabled = GetSIMLock(SimUnlockType.Pin, ref currentErr) == SimlockFacilityState.LockActive;
            OnFacilityLockEvent(this, new FacilityLockEventArgs(err, lockEnabled, pin));
            UnlockResult unlockResult = GetPinInformation();
            SIMUnlockRetryEventArgs retry = new SIMUnlockRetryEventArgs(unlockResult.error, unlockResult.pin, unlockResult.puk);
            OnSIMUnlockRetryEvent(this, retry);

            return err;
        }

        /// <summary>
        /// Gets the PIN and PUK information from the modem. If the PIN or PUK is not available, the value 
        /// is -1. The PIN and PUK information is also present in the UnlockResult result after a SimVerify. 
        /// </summary>
        public UnlockResult GetPinInformation()
        {
            // Pin and puk stay at -1 only when the client is not open. Otherwise they are whatever
            // PayloadToPinPukLeft returns, even when err is not Ok.
            UnlockResult result = new UnlockResult();
            result.pin = -1;
            result.puk = -1;

            if (!m_isOpen)
            {
                // Not open
                result.error = (int)ApiErrorCode.APINotOpen;
                return result;
            }

            int err = 0;
            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_PIN_INFORMATION);

            int pin, puk;
            Converter.PayloadToPinPukLeft(payload, out pin, out puk);

            result.error = err;
            result.pin = pin;
            result.puk = puk;
            return result;
        }
        #endregion

        #region Profile management

        /// <summary>
        /// Switches the active profile used to connect to network.
        /// </summary>
        /// <remarks><para>The current profile will always be switched to the value of <paramref name="id">id</paramref>.</para>
        /// <para>In case unsupported settings are found, the method will return with an appropriate error code. In case a device
        /// is inserted after the API has been initialized, the method will try and switch profile upon insertion. The method will 
        /// return with an error code in case supported settings cannot be found. After a change of profile, no event messages will
        /// be issued in order to notify the application.</para></remarks>
        /// <param name="id">Profile identity. </param>
        /// <exception cref="ProfileNotFoundException">Profile identity not found</exception>
        /// <exception cref="OperationNotAllowedException">Profile change not allowed for current profile</exception>
        public int SetCurrentProfile(int id)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            byte[] idPayload = Converter.UintToArray((UInt32)id);

            int err = 0;
            this.m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PROFILE_SET_CURRENT, idPayload);

            return err;
        }

        /// <summary>
        /// Gets current profile
        /// </summary>
        /// <remarks>Will return with an error code in case unsupported settings are found.</remarks>
        public CurrentProfile GetCurrentProfile(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return new CurrentProfile();
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PROFILE_GET_CURRENT);
            if (err != (int)ApiErrorCode.Ok)
                return new CurrentProfile();

            CurrentProfile cp = Converter.PayloadToCurrentProfile(payload, ref err);

            return cp;
        }

        /// <summary>
        /// Adds a new network profile for the connection management.
        /// </summary>
        /// <remarks><para>Adds new connection profiles for connection management. Until a subsequent call
        /// to AddProfile is made, any call to <see cref="MBMAPI.GetProfileList"/> will contain the added 
        /// profile. Returns a unique identity on success; otherwise</para>
        /// <para>If configuring cid the ConnectionState event is resent to update UI.</para></remarks>
        public int AddProfile(Profile newProfile, ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return -1;
            }

            // Call WmCore to add profile
            newProfile.id = -1; // Add id for safety
            byte[] profilePayload = Converter.ProfileToPayload(newProfile);

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PROFILE_UPDATE, profilePayload);
            Int32 id = (Int32)Converter.ArrayToUint(payload, 0);

            return id;
        }

        /// <summary>
        /// Gets all available profiles.
        /// </summary>
        /// <remarks><para>Gets an <see cref="System.Collections.ArrayList">ArrayList</see> containing 
        /// profiles. </para></remarks>
        /// <example>No example available.</example>
        public ArrayList GetProfileList(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return new ArrayList();
            }

            // Get Profile list
            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PROFILE_GET_LIST);
            if (err != (int)ApiErrorCode.Ok)
                return new ArrayList();

            ArrayList profileList = Converter.PayloadToProfileList(payload, ref err);

            return profileList;
        }

        /// <summary>
        /// Modifies a profile.
        /// </summary>
        /// <remarks><para>Will perform a settings update without switching current settings. If 
        /// the profile is attached to the SIM in use then the setting will be read into cmpc
        /// ,which can be configured not to send any events(true arg in core.rc).
        /// Only profiles containing basic APN settings can be modified.</para></remarks>
        /// <exception cref="ProfileNotFoundException">Profile at index not found</exception>
        /// <exception cref="ProfileStorageException">APN does not fulfill storage requirements</exception>
        public int ModifyProfile(Profile modifiedProfile)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            // Call WmCore to update the profile
            byte[] profilePayload = Converter.ProfileToPayload(modifiedProfile);

            int err = 0;
            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PROFILE_UPDATE, profilePayload);
            // The returned id is parsed but not used. Only err reaches the caller.
            Int32 id = (Int32)Converter.ArrayToUint(payload, 0);

            return err;
        }

        /// <summary>
        /// Deletes a pre-existing profile from the connection management.
        /// </summary>
        /// <remarks><para>Deletes an existing profile. In case the profile being deleted is the current profile,
        /// the current profile will be switched with the <see cref="MBMAPI.SetCurrentProfile(int)">SetCurrentProfile</see> method.
        /// In the event that only one profile exists configured, the current profile will be equal to the default
        /// profile. As a minimum, one profile must always exist, or an appropriate error code will be returned
        /// when removing the last profile. A profile attached to a SIM will be reloaded if still available in SIM.</para></remarks>
        public int DeleteProfile(int id)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            // Call WmCore to delete selected profile
            byte[] idPayload = Converter.UintToArray((UInt32)id);

            int err = 0;
            this.m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PROFILE_DELETE, idPayload);

            return err;
        }

        #endregion

        #region PLMN network selection
        /// <summary>
        /// Set PLMN Selection mode. 
        /// </summary>
        /// <remarks>Changes the PLMN selection mode, this will affect on currently 
        /// connected or registered state.</para></remarks>
        public int SetPLMNSelectionMode(int mode, PLMNData data)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = 0;
            // If the mode and data cannot be encoded, the method returns before any event or
            // request. No Searching status is sent in that case.
            byte[] packetToWm = Converter.SetPlmnModeToPayload(mode, data, ref err);
            if (err != (int)ApiErrorCode.Ok)
                return err;

            // Send a NetworkServiceEvent with registration type "Searching" to notify API consumer of this change
            // try and send a lost signal event. Weak signal wont be send cause dissconnect was send
            if (mode == (int)PLMNMode.ManualOrManualAutomatic)
            {
                NetworkStatusEventArgs searchingNetStatus = new NetworkStatusEventArgs(0, false, ServiceType.None,
                                                             RegistrationType.Searching, String.Empty, String.Empty);
                OnNetworkServiceEvent(this, searchingNetStatus);
            }

            // Separate timeout on API for setplmn
            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SET_PLMNSEL_MODE, packetToWm, (int)MbmTimeOut.WM_SET_PLMN_TIMEOUT);

            // Update registering event in case of successful manual register
            PLMNSelectionModeEventArgs selectionModeArgs = new PLMNSelectionModeEventArgs(err, mode);
            OnPLMNSelectionModeEvent(this, selectionModeArgs);

            return err;
        }

        /// <summary>
        /// Gets the PLMN Selection Mode.
        /// </summary>
        /// <remarks>Requests the latest reported Network Registration state (latest received event message) 
        /// and returns if Automatic mode or Manual mode is used.</para></remarks>
        public int GetPLMNSelectionMode(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return 0;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_PLMNSEL_MODE);
            Int32 mode = (Int32)Converter.ArrayToUint(payload, 0);

            return mode;
        }

        /// <summary>
        /// Get Available Networks list
        /// </summary>
        /// <remarks> Sets the preferred PLMN mode and wait for response
        /// to identify available networks asynchronousely. </remarks>
        public int GetPLMNSelection()
        {
            if (!m_isOpen)
            {
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = 0;
            m_wmCore.SendAsyncRequest(ref err, CommandId.WM_CMD_REQUEST_PLMN_LIST);

            return err;
        }
        #endregion

        #region GPS Control
        /// <summary>
        /// Gets GPS port attribute
        /// </summary>
        /// <remarks><para>Returns the GPS port.</para></remarks>
        public int GetGPSPort(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return -1; // dummy value
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_GPS_COMPORT);

            Int32 port = (Int32)Converter.ArrayToUint(payload, 0);
            return port;
        }

        /// <summary>
        /// Activate or deactivates the GPS device, sets attributes to GPS_MODE and GPS_FIX_INTERVAL
        /// </summary>
        /// <remarks><para>Enables the GPS device and sets the GPS Mode and Interval attributes.</para></remarks>
        public int EnableGPS(GPSMode mode, int fixInterval)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = 0;
            byte[] payload = Converter.EnableGpsToArray(mode, fixInterval, ref err);
            if (err != (int)ApiErrorCode.Ok)
                return err;

            // GPS control is sent asynchronously. A zero err here means only that the request was
            // queued; the result arrives through the GPS events.
            m_wmCore.SendAsyncRequest(ref err, CommandId.WM_CMD_GPS_CONTROL, payload);

            return err;
        }

        /// <summary>
        /// Deactivates the GPS device
        /// </summary>
        /// <remarks><para>Disables the GPS.</para></remarks>
        public int DisableGPS()
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            // A payload of 0 is the disable form of the same GPS control command that EnableGPS
            // uses.
            byte[] payload = Converter.UintToArray(0);

            int err = 0;
            m_wmCore.SendAsyncRequest(ref err, CommandId.WM_CMD_GPS_CONTROL, payload);

            return err;
        }


        /// <summary>
        /// Sets GPS mode attribute
        /// </summary>
        /// <remarks><para>Sets the GPS Mode attribute.</para></remarks>
        public int SetGPSMode(GPSMode mode)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = 0;
            GpsState state = GetGpsState(ref err);
            if (err != (int)ApiErrorCode.Ok)
                return err;

            // The GPS is re-enabled only when the mode actually changes. The current fix interval
            // is kept.
            if (state.gpsMode != mode)
            {
                err = this.EnableGPS(mode, state.fixInterval);
            }

            return err;
        }

        /// <summary>
        /// Gets GPS mode attribute
        /// </summary>
        /// <remarks><para>Returns the GPS mode attribute.</para></remarks>
        public GPSMode GetGPSMode(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return GPSMode.Disabled; // dummy value
            }

            return this.GetGpsState(ref err).gpsMode;
        }

        /// <summary>
        /// Sets fixinterval attribute
        /// </summary>
        /// <remarks><para>Sets the GPS fix-interval of the GPS device. No reset is issued, so the device is still on.</para>
        /// <para>If the method returns <see cref="ErrorCodes.Ok">Ok</see> the operation was queued and the result of 
        /// the operation will be presented at the eventhandler specified in <see cref="VistaDevice.RegisterCallback(EventType, GPSAssistedDataEventhandler)"/>
        /// or <see cref=" VistaDevice.RegisterCallback(EventType, GPSPositionEventhandler)"/>.</para>
        /// <para>What event to reveice depends upon if GPS Mode is set in <see cref="VistaDevice.EnableGPS(GPSMode, int)"/>.</para></remarks>
        public int SetGPSFixInterval(int fixInterval)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = 0;
            GpsState state = GetGpsState(ref err);
            if (err != (int)ApiErrorCode.Ok)
                return err;

            // Re-enabling with the current mode applies the new interval, so an unchanged interval
            // sends nothing to the core.
            if (state.fixInterval != fixInterval)
            {
                err = this.EnableGPS(state.gpsMode, fixInterval);
            }

            return err;
        }

        /// <summary>
        /// Gets fixinterval attribute
        /// </summary>
        /// <remarks><para>Returns the GPS fix-interval.</para></remarks>
        public int GetGPSFixInterval(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return -1; // Dummy value
            }

            return this.GetGpsState(ref err).fixInterval;
        }

        /// <summary>
        /// Gets GPS state information
        /// </summary>
        public GpsState GetGpsState(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return new GpsState();
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_GPS_STATE);
            if (err != (int)ApiErrorCode.Ok)
                return new GpsState();

            GpsState state = Converter.PayloadToGpsState(payload, ref err);

            return state;
        }


        /// <summary>
        /// Gets GPS supl configuration
        /// </summary>
        public GpsSuplConfig GetGpsSuplConfig(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return new GpsSuplConfig();
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_GPS_SUPL_CONFIG);
            if (err != (int)ApiErrorCode.Ok)
                return new GpsSuplConfig();

            GpsSuplConfig gpsSuplConfig = Converter.PayloadToGpsSuplConfig(payload);

            return gpsSuplConfig;
        }

        /// <summary>
        /// Sets GPS supl configuration
        /// </summary>
        public int SetGpsSuplConfig(GpsSuplConfig config)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = 0;
            byte[] payload = Converter.GpsSuplConfigToArray(config);

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SET_GPS_SUPL_CONFIG, payload);

            return err;
        }

        /// <summary>
        /// Gets GPS support from host manufacturer
        /// </summary>
        public GpsSupport GetGpsSupport(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return new GpsSupport();
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_GPS_SUPPORT);

            GpsSupport gpsSupport = Converter.PayloadToGpsSupport(payload);

            return gpsSupport;
        }

        /// <summary>
        /// Verifies the SUPL Notification by giving answer to the GPS module
        /// </summary>
        public int VerifySuplNotification(int p_messageID, bool p_allow)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = 0;

            byte[] payload = Converter.GpsSuplNotifyAnswereToPayload(p_messageID, p_allow);

            // Send the answer to the gps device
            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GPS_SUPL_NOTIF_RESP, payload);

            return err;
        }

        /// <summary>
        /// Gets GPS auto sensing configuration
        /// </summary>
        public GpsAutoSensingConfig GetGpsAutoSensingConfig(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return new GpsAutoSensingConfig();
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_GPS_AUTOSENSING);
            if (err != (int)ApiErrorCode.Ok)
                return new GpsAutoSensingConfig();

            GpsAutoSensingConfig cfg = Converter.PayloadToGpsAutoSensingConfig(payload);

            return cfg;
        }

        /// <summary>
        /// Sets GPS auto sensing configuration
        /// </summary>
        public int SetGpsAutoSensingConfig(GpsAutoSensingConfig config)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = 0;
            byte[] payload = Converter.GpsAutoSensingConfigToPayload(config);

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SET_GPS_AUTOSENSING, payload);

            return err;
        }
        #endregion

        #region GPS Position
        /// <summary>
        /// Gets the latest gps position information reported from module
        /// </summary>
        /// <remarks><para>Gets latest reported status for GPS/Autosensing.</para></remarks>
        public Position GetGpsPosition(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return new Position();
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GPS_GET_POSITION);

            Position position = Converter.PayloadToPosition(payload);

            return position;
        }

        #endregion

        #region SMS handling
        /// <summary>
        /// Reads a SMS entry in the SMS storage.
        /// </summary>
        /// <remarks><para>The procedure returns a class containing a SMS message of the index given by 
        /// the <paramref name="index">index</paramref>.</para>
        /// <para>The <paramref name="index">index</paramref> to be read must contain a valid SMS message.</para></remarks>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        public SMSContent GetSMS(int index, ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return new SMSContent();
            }

            byte[] payload = Converter.SmsToKeyPayload(index);

            byte[] dataRespons = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_READ_MSG, payload);
            if (err != (int)ApiErrorCode.Ok)
            {
                return new SMSContent();
            }

            SMSContent msg = Converter.PayloadToSms(dataRespons);

            return msg;
        }

        /// <summary>
        /// Lists all SMS entries in the SMS storage.
        /// </summary>
        /// <remarks><para>The procedure returns all SMS messages in the SMS storage.</para>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        public List<SMSContent> GetSMSList(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return new List<SMSContent>();
            }

            // The value 4 is sent as the read parameter for reading all messages.
            byte[] readChannel = Converter.UintToArray(4);
            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_READ_ALL_MSG, readChannel, (int)MbmTimeOut.WM_SMS_READ_TIMEOUT);

            List<SMSContent> list = Converter.PayloadToSmsList(payload);

            return (List<SMSContent>)list;
        }

        /// <summary>
        /// Sends a SMS. The SMS is provided as a SMS content.
        /// </summary>
        /// <remarks><para>This procedure builds a SMS token of the specified <paramref name="sms">SMSContent</paramref>
        /// and starts the sending process. The operation is queued and the result of the operation is
        /// presented at the eventhandler specified in <see cref="MBMAPI.RegisterCallback(EventType, SMSSentEventhandler)"/>.</para>
        /// <para>The maximum supported size of the SMS is defined in the argument <paramref name="sms">SMSContent</paramref>.</para>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        /// <seealso cref="GetSMS(int)">GetSMS</seealso>
        public int SendSMS(SMSContent sms, ref int err)
        {

            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return -1;
            }

            byte[] payload = Converter.SmsToSendSavePayload(sms);
            // The asynchronous request's return value is passed straight back to the caller. The
            // send result itself arrives through SMSSentEvent.
            int time = m_wmCore.SendAsyncRequest(ref err, CommandId.WM_CMD_SMS_SEND_MSG, payload);

            int timingOut = time;
            return timingOut;
        }

        /// <summary>
        /// Sends a SMS at a specific position in the storage. The SMS is provided as a SMS content.
        /// </summary>
        /// <remarks><para>This procedure identifies the token at index <paramref name="index">index</paramref> 
        /// and start the sending process. </para></remarks>
        public int SendStoredSMS(int index, ref int err)
        {

            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return -1;
            }

            byte[] payload = Converter.SmsToKeyPayload(index);
            byte[] idPacket = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_SEND_STORED_MSG, payload);
            int id = (int)Converter.ArrayToUint(idPacket, 0);

            return id;
        }

        /// <summary>
        /// Stores a SMS token provided as a SMSContent.
        /// </summary>
        /// <remarks><para>This procedure builds a SMS token of the specified <paramref name="sms">SMSContent</paramref> 
        /// and writes it to the specified <paramref name="index">index</paramref> within the storage.</para>
        /// <para>The maximum supported size of the SMS is defined in the argument <paramref name="sms">SMSContent</paramref>.</para></remarks>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        /// <seealso cref="GetSMS(int)">GetSMS</seealso>
        public int SaveSMS(SMSContent sms, ref int err)
        {

            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return -1;
            }
            byte[] payload = Converter.SmsToSendSavePayload(sms);
            byte[] idPacket = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_SAVE_MSG, payload);
            int id = (int)Converter.ArrayToUint(idPacket, 0);
            return id;
        }

        /// <summary>
        /// Deletes a SMS at a specific position in the storage of the device.
        /// </summary>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        public int DeleteSMS(int index, ref int err)
        {

            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return 0;
            }

            byte[] payload = Converter.SmsDeleteToPayload(SMSDeleteParameter.Index, index);
            byte[] idPacket = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_DELETE_MSG, payload);

            int id = (int)Converter.ArrayToUint(idPacket, 0);
            return id;
        }

        /// <summary>
        /// Returns the status of the SMS storage. 
        /// </summary>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        public SMSStorageStatus GetSMSStorageStatus(ref int err)
        {

            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return new SMSStorageStatus();
            }
            byte[] payloadPacket = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_SMS_STORAGE_STATUS_MSG);
            SMSStorageStatus storageStatus = Converter.PayloadToSMSStorageStatus(payloadPacket);
            return storageStatus;
        }

        /// <summary>
        /// Returns the number of unread messages in the SMS storage 
        /// </summary>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        public SMSUnreadMsg GetNbrOfNewSMS(ref int err)
        {

            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return new SMSUnreadMsg();
            }

            byte[] payloadPacket = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_UNREAD_PDUS);
            SMSUnreadMsg unreadMsg = Converter.PayloadToSMSUnreadMsg(payloadPacket);

            return unreadMsg;
        }

        /// <summary>
        /// Gets the SMS config 
        /// </summary>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        public SMSConfig GetSMSConfig(ref int err)
        {

            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return new SMSConfig();
            }

            byte[] payloadPacket = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_GET_CONFIG);
            SMSConfig config = Converter.PayloadToSMSConfig(payloadPacket);

            return config;
        }

        /// <summary>
        /// Sets the SMS config 
        /// </summary>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        public int SetSMSConfig(SMSConfig smsConfig)
        {

            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }
            byte[] payload = Converter.SMSConfigToPayload(smsConfig);
            int err = 0;
            this.m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_SET_CONFIG, payload);

            return err;
        }

        /// <summary>
        /// Sets SMS config 
        /// </summary>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        public SMSConfig SetSMSDefaultConfig(ref int err)
        {

            // When not open, this returns an empty config and leaves err untouched, unlike the
            // other SMS getters.
            if (!m_isOpen)
            {
                // Not open
                return new SMSConfig();
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SET_DEFAULT_SMS_SETTINGS_MSG);
            SMSConfig config = Converter.PayloadToSMSConfig(payload);

            return config;
        }

        /// <summary>
        /// Sets the SMS mode 
        /// </summary>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        /// <remarks><para>Used to enable some unsolicited response commands contained in Enable.</para></remarks>
        public int SetSMSMode(SMSMode mode)
        {

            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            byte[] payload = Converter.UintToArray((uint)mode);

            int err = 0;
            this.m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_ENABLE, payload);

            return err;
        }

        /// <summary>
        /// Reads a SMS entry in the SMS storage in PDU format.
        /// </summary>
        /// <remarks><para>The procedure returns a class containing a SMS message of the index given by 
        /// the <paramref name="index">index</paramref>.</para>
        /// <para>The <paramref name="index">index</paramref> to be read must contain a valid SMS message.</para></remarks>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        public SMSPdu GetSMS_PDU(int index, ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return new SMSPdu();
            }

            byte[] payload = Converter.SmsToKeyPayload(index);
            byte[] dataRespons = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_READ_PDU, payload);
            if (err != (int)ApiErrorCode.Ok)
            {
                return new SMSPdu();
            }

            SMSPdu msg = Converter.PayloadToSMSPdu(dataRespons);

            return msg;
        }

        /// <summary>
        /// Reads all SMS entries in the SMS storage defined by parameter.
        /// </summary>
        /// <remarks><para>The procedure returns all SMS messages in the SMS storage.</para>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        public List<SMSPdu> GetSMSList_PDU(SMSReadParameter readParam, ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return new List<SMSPdu>();
            }

            byte[] payload = Converter.UintToArray((uint)readParam);

            byte[] dataRespons = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_READ_ALL_PDU, payload);

            List<SMSPdu> list = Converter.PayloadToSmsPduList(dataRespons);

            return list;
        }

        /// <summary>
        /// Sends a SMS in pdu format. The SMS is provided as a .
        /// </summary>
        /// <remarks><para>This procedure start the sending process. 
        /// The maximum supported size of the SMS is defined in parameter .</para>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        public int SendSMS_PDU(SMSPdu sms, ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return -1;
            }

            byte[] payload = Converter.PduToSendSavePayload(sms);
            byte[] dataRespons = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_SEND_PDU, payload);

            // Any response that is not exactly 4 bytes long is reported as SMS_INTERNAL_ERROR and
            // gives -1. This overrides whatever err the request set.
            if (dataRespons.Length != 4) // Error cause response... arcane
            {
                err = (int)WmCoreErrorCode.SMS_INTERNAL_ERROR;
                return -1;
            }

            int id = (int)Converter.ArrayToUint(dataRespons, 0);

            return id;
        }

        /// <summary>
        /// Sends a SMS message at a specific position in the storage. 
        /// </summary>
        /// <remarks><para>This procedure identifies the message at index <paramref name="index">index</paramref> 
        /// and tries to send it. </para></remarks>
        public int SendStoredSMS_PDU(int index, ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return -1;
            }

            byte[] payload = Converter.SmsToKeyPayload(index);
            byte[] dataRespons = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_SEND_STORED_PDU, payload);
            int msgReference = (int)Converter.ArrayToUint(dataRespons, 0);

            return msgReference;
        }

        /// <summary>
        /// Stores a SMS message on sim card
        /// </summary>
        /// <remarks><para>This procedure builds a SMS message of the specified  <paramref name="sms">SMS</paramref>
        ///  and writes it to the specified <paramref name="index">index</paramref> within the
        /// storage. unsolicited respons is used.</para></remarks>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        public int SaveSMS_PDU(SMSPdu sms, ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return -1;
            }

            byte[] payload = Converter.PduToSendSavePayload(sms);
            byte[] dataRespons = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_SAVE_PDU, payload);
            int msgReference = (int)Converter.ArrayToUint(dataRespons, 0);

            return msgReference;
        }

        /// <summary>
        /// Deletes a SMS with specified index 
        /// </summary>
        /// <remarks><para>Deletes a SMS with specified index </para></remarks>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        public int DeleteSMS_PDU(int index, ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return 0;
            }

            byte[] payload = Converter.SmsDeleteToPayload(SMSDeleteParameter.Index, index);
            byte[] dataRespons = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_DELETE_PDU, payload);
            int msgDelete = (int)Converter.ArrayToUint(dataRespons, 0);
            return msgDelete;
        }

        /// <summary>
        /// Deletes a SMS with specified delete parameter
        /// </summary>
        /// <remarks><para>Deletes a SMS with specified delete parameter.</para></remarks>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        public int DeleteSMS_PDU(SMSDeleteParameter deleteParam, ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return 0;
            }

            byte[] payload = Converter.SmsDeleteToPayload(deleteParam, 0);
            byte[] dataRespons = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_DELETE_PDU, payload);
            int msgDelete = (int)Converter.ArrayToUint(dataRespons, 0);
            return msgDelete;
        }

        /// <summary>
        /// Sets the PreferredSmsStorage
        /// </summary>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        /// <remarks><para>Sets the PreferredSmsStorage.</para></remarks>
        public int SetPreferredSmsStorage(SmsStorage mem1, SmsStorage mem2, SmsStorage mem3)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            byte[] payload = Converter.SetPreferredSmsStorageToPayload(mem1, mem2, mem3);

            int err = 0;
            this.m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_PREFERRED_STORAGE, payload);

            return err;
        }

        /// <summary>
        /// Gets SMS storage status 
        /// </summary>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        public SmsStorageStatusPdu GetSmsStorageStatus_PDU(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return new SmsStorageStatusPdu();
            }

            byte[] payloadPacket = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_SMS_STORAGE_STATUS_PDU);
            SmsStorageStatusPdu storageStatus = Converter.PayloadToSMSStorageStatusPdu(payloadPacket);

            return storageStatus;
        }

        /// <summary>
        /// Gets the Service Center number provided by the operator 
        /// </summary>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        public string GetSmsServiceCenterNumber(ref int err)
        {
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return string.Empty;
            }
            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_SERVICE_CENTER_NUMBER);
            string serviceCenterNumber = Converter.ArrayToASCIIString(payload);
            return serviceCenterNumber;
        }

        /// <summary>
        /// Gets the sms service set in device. 
        /// </summary>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        public SMSConnectionType GetSmsConnectionType(ref int err)
        {
            if (!m_isOpen)
            {
                // Not open
                err = (int)ApiErrorCode.APINotOpen;
                return SMSConnectionType.CSPrefered;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_SMS_SERVICE);

            SMSConnectionType smsConnectionType = (SMSConnectionType)Converter.ArrayToUint(payload, 0);

            return smsConnectionType;
        }

        /// <summary>
        /// Sets the sms service used in device. 
        /// </summary>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">SMS operation not allowed using the current profile</exception>
        public int SetSmsConnectionType(SMSConnectionType type)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            byte[] payload = Converter.UintToArray((uint)type);
            int err = 0;
            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SET_SMS_SERVICE, payload);
            return err;
        }
        #endregion

        #region PhoneBook

        /// <summary>
        /// Get all posts in phonebook on sim.
        /// </summary>
        /// <remarks><para>This procedure reads the phonebooks
        /// contact field at the specified <paramref name="index">index</paramref>.<para></remarks>
        /// <exception cref="PhoneBookOperationNotSupported">Operation not supported by the module.</exception>
        public System.Collections.Generic.List<PhoneBookPost> GetPhoneBook(ref int err)
        {
            // When not open, this returns null, not an empty list, so callers must check for null.
            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return null;
            }

            byte[] payload = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PB_READ_ALL, new byte[0], (int)MbmTimeOut.WM_PHONEBOOK_READ_ALL_TIMEOUT);
            System.Collections.Generic.List<PhoneBookPost> book = Converter.PayloadToPhoneBook(payload);

            return book;
        }

        /// <summary>
        /// Delete a post in phonebook on sim.
        /// </summary>
        /// <remarks><para>This procedure deletes the phonebooks
        /// contact field at the specified <paramref name="index">index</paramref>.<para></remarks>
        /// <exception cref="PhoneBookOperationNotSupported">Operation not supported by the module.</exception>
        public int DeletePostInPhoneBook(PhoneBookPost post)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = 0;
            byte[] indexPayload = Converter.UintToArray((UInt32)post.index);
            this.m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PB_DELETE_ENTRY, indexPayload);

            return err;
        }

        /// <summary>
        /// Save a new post to phonebook on sim.
        /// </summary>
        /// <remarks><para>This procedure writes the SMS token contained
        /// specified <paramref name="sms">SMS</paramref> to the specified <paramref name="index">index</paramref> within the
        /// phone book.<para>
        /// <exception cref="PhoneBookOperationNotSupported">Operation not supported by the module.</exception></remarks>
        public int SavePostToPhoneBook(PhoneBookPost post)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = 0;
            byte[] payload = Converter.PhoneBookToSavePayload(post);

            this.m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PB_WRITE_ENTRY, payload);

            return err;
        }

        /// <summary>
        /// Get storage status
        /// </summary>
        /// <remarks><para>This function returns the status of the phonebook. </para></remarks>
        /// <exception cref="PhoneBookOperationNotSupported">Operation not supported by the module.</exception>
        public PhoneBookStorageStatus GetPhoneBookStorageStatus(ref int err)
        {

            if (!m_isOpen)
            {
                err = (int)ApiErrorCode.APINotOpen;
                return new PhoneBookStorageStatus();
            }
            byte[] payloadPacket = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PB_GET_STOREINFO);
            PhoneBookStorageStatus storageStatus = Converter.PayloadToPhoneBookStorageStatus(payloadPacket);
            return storageStatus;
        }
        #endregion

        #region Certificate handling
        /// <summary>
        /// Send the Certificate user answer to server
        /// </summary>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">Operation not allowed using the current profile</exception>
        public int VerifyUnknownCertificate(int p_messageID, bool p_allow)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = 0;

            byte[] payload = Converter.CertificateUnknownAnswerToPayload(p_messageID, p_allow);

            // Send Certificate response to server
            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CERTIFICATE_UNKNOWN_RESP, payload);

            return err;
        }

        #endregion

        #region Provisioning Document Handling
        /// <summary>
        /// Send the Provisioning Document verification answer to server
        /// </summary>
        /// <exception cref="ProfileNotFoundException">No current profile found</exception>
        /// <exception cref="OperationNotAlllowedException">Operation not allowed using the current profile</exception>
        public int VerifyProvisioningDocument(int p_messageID, bool p_allow, string pin)
        {
            if (!m_isOpen)
            {
                // Not open
                return (int)ApiErrorCode.APINotOpen;
            }

            int err = 0;

            byte[] payload = Converter.VerifyProvisioningDocumentToPayload(p_messageID, p_allow, pin);

            // Send Provisioning Document response to server
            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PROVISIONING_DOCUMENT_RESP, payload);

            return err;
        }

        #endregion

        #region Asynchronous Methods
        /// <summary>
        /// Gets the number of bytes sent/received from the network 
        /// </summary>
        /// <remarks><para>Ask for connection time</para></remarks>
        private DataCount GetConnectionTimeFromWMCore()
        {
            int err = 0;
            // Any error is discarded, so a failed read gives a default DataCount, which callers
            // then use as the sync baseline.
            DataCount data = this.GetDataCounters(ref err);

            return data;
        }

        /// <summary>
        /// Gets the accumulative statistics from the network 
        /// </summary>
        /// <remarks><para>Ask for accumulative statistics</para></remarks>
        private AccumulativeStatistics GetAccumulativeStatisticsFromWmCore()
        {
            int err = 0;
            AccumulativeStatistics data = GetAccumulativeStatistics(ref err);

            return data;
        }

        #endregion
    }
}
#endregion
