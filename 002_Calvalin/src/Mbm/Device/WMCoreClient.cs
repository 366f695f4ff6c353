using System;
using Calvalin.MBM;
using Calvalin.Mbm.Internal;

namespace Calvalin.Mbm.Device
{
    internal class WMCoreClient : IDevice
    {
        private Mbm.MbmThreadening.StatisticsTimeThread statTimeThread;

        private Mbm.MbmThreadening.StatisticsBytesThread statBytesThread;

        private Events.StatisticsByteTimeArgs statisticsByteTimeArgs;

        private Connection.StatisticsDataHolder statDataholder;

        /// <summary>
        /// Variable that hold if the statistic threads is running.
        /// </summary>
        private bool m_isStatThreadsRunning;

        /// <summary>
        /// to follow up if we need to is supposed to send accumulate statistics event
        /// </summary>
        private bool resetAccumulateStatistics = false;

        private IModuleUpgrade mModuleUpgrade;

        #region Private Properties
        /// <summary>
        /// Holds the opened status of the device client
        /// </summary>
        private bool m_isOpen
        {
            // The open state is not stored here. It always reflects the connection object, so a
            // connection closed elsewhere is seen at once by every check.
            get
            {
                return m_wmCore.IsOpen;
            }
        }
        #endregion

        #region MemberData
        private Connection.WMCoreConnection m_wmCore = null;
        private System.Collections.Generic.List<EventType> toBeNotified;
        #endregion

        #region Events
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
        private event RegistrationTypeChangedEventhandler PSRegistrationTypeChangedEvent;
        private event RegistrationTypeChangedEventhandler CSRegistrationTypeChangedEvent;
        private event SIMLockStatusEventhandler SIMLockStatusEvent;
        private event SIMUnlockEventhandler SIMUnlockStatusEvent;
        private event FacilityLockEventhandler FacilityLockEvent;
        private event SIMUnlockRetryEventhandler SIMUnlockRetryEvent;
        private event SIMInsertedEventhandler SIMInsertedEvent;
        private event ProfileStatusChangedEventhandler ProfileStatusChangedEvent;
        private event GPSDeviceFoundEventhandler GPSDeviceFoundEvent;
        private event GPSStatusEventhandler GPSStatusEvent;
        private event GPSModeChangedEventhandler GPSModeChangedEvent;
        private event GPSSuplNotifyEventhandler GPSSuplNotifyEvent;
        private event GPSStateChangedEventhandler GPSStateChangedEvent;
        private event GpsSuplConfigUpdatedEventhandler GpsSuplConfigUpdatedEvent;
        private event AssistedGpsDataEventhandler AssistedGpsDataEvent;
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

        #region IDevice Implementation

        public WMCoreClient()
        {
            toBeNotified = new System.Collections.Generic.List<EventType>();

            m_wmCore = new Connection.WMCoreConnection();
            // All modem indications arrive through this one dispatcher. The per-event subscription
            // list and handler null checks in the On... methods decide what reaches callers.
            m_wmCore.EventHandler.CoreEvent += new CoreEventhandler(EventManager_CoreEvent);

            m_isStatThreadsRunning = false;

            statisticsByteTimeArgs = new Events.StatisticsByteTimeArgs();

            statDataholder = new Connection.StatisticsDataHolder();

            // The module upgrade object shares this client's connection instance, so it sees the
            // same open or closed state.
            mModuleUpgrade = new ModuleUpgrade(m_wmCore);
        }

        private void InitStatisticsThreads()
        {
            if (m_isStatThreadsRunning == false)
            {
                // The accumulated totals are read once when the threads are created and seeded
                // into the holder. If the handle is closed at that moment, the read returns an
                // empty AccumulativeStatistics and the seed is zero.
                AccumulativeStatistics accTemp = GetAccumulativeStatisticsFromWmCore();
                statDataholder.SetAccumulativeStatistics(accTemp);

                timeSync = new Connection.ConnectionTimeSynchronizer();
                statTimeThread = new Mbm.MbmThreadening.StatisticsTimeThread(statDataholder, timeSync);
                statTimeThread.StatisticsTime += new global::Calvalin.Mbm.MbmThreadening.StatisticsTimeThread.OnStatisticsTime(statTimeThread_StatisticsTime);

                statBytesThread = new Mbm.MbmThreadening.StatisticsBytesThread(statDataholder);
                statBytesThread.StatisticsByte += new global::Calvalin.Mbm.MbmThreadening.StatisticsBytesThread.OnStatisticsByte(statBytesThread_StatisticsByte);

                // The bytes thread can also raise core events. It is wired to the same dispatcher
                // as the connection, so its events are filtered like modem events.
                statBytesThread.CoreEvent += new CoreEventhandler(EventManager_CoreEvent);

                // The flag is set only after both threads exist and are wired.
                // StopStatisticsThreads relies on it to decide whether to unhook handlers.
                m_isStatThreadsRunning = true;
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~WMCoreClient()
        {
            // The finalizer performs the same teardown as Dispose. Calling both repeats Close and
            // stops the threads a second time; the flag check makes the second stop a no-op.
            Close();
            StopStatisticsThreads();
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            // The connection is closed before the threads are stopped. A statistics tick that
            // arrives in between sees m_isOpen false, and its dispatch is dropped.
            Close();
            StopStatisticsThreads();
        }

        public IModuleUpgrade ModuleUpgrade
        {
            get { return mModuleUpgrade; }
        }

        /// <summary>
        /// Opens the WMCore connection.
        /// </summary>
        /// <returns>0 if successful</returns>
        public int Open()
        {
            // A second Open without Close is rejected, and the status report is not sent again.
            if (m_isOpen == true) return (int)Errors.API_ALREADY_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "API version: 7.2.3.0");

            if (m_wmCore.OpenWMCoreConnection() == false)
            {
                MbmFramework.Debug.Log(Debug.Severity.Error, "Open WmCore connection (open API) Failed");
                return (int)Errors.ERROR_COULD_NOT_OPEN_CONNECTION;
            }

            int err = 0;
            // Right after opening, a status report is requested so the current device state
            // arrives as events. Its error is ignored, and Open still returns 0.
            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_REQUEST_STATUS_REPORT);

            MbmFramework.Debug.Log(Debug.Severity.Info, "Open WmCore connection (open API)");

            return 0;
        }

        /// <summary>
        /// Sends a request to receive the status data of the devices.
        /// The resulting indications are send via device event.
        /// </summary>
        /// <returns>0 if successful </returns>
        /// \ingroup general
        public int RequestStatusReport()
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            int err = 0;
            // The request error is discarded. This method returns 0 whenever the handle is open.
            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_REQUEST_STATUS_REPORT);

            return 0;
        }

        /// <summary>
        /// Closes the WMCore connection
        /// </summary>
        public void Close()
        {
            MbmFramework.Debug.Log(Debug.Severity.Info, "Closing WmCore connection (closing API)");
            m_wmCore.CloseWMCoreConnection();
        }

        #region ConnectionStatistics

        /// <summary>
        /// Stops the statistics threads
        /// </summary>
        private void StopStatisticsThreads()
        {
            // The handlers are unhooked before stopping, so a tick that lands during Stop or Join
            // does not reach this client. Join waits until each thread has actually ended before
            // the flag is cleared.
            if (m_isStatThreadsRunning)
            {
                if (statTimeThread != null)
                {
                    statTimeThread.StatisticsTime -= new global::Calvalin.Mbm.MbmThreadening.StatisticsTimeThread.OnStatisticsTime(statTimeThread_StatisticsTime);
                    if (statTimeThread.IsAlive())
                    {
                        statTimeThread.Stop();
                        statTimeThread.Join();
                    }

                }

                if (statBytesThread != null)
                {
                    statBytesThread.StatisticsByte -= new global::Calvalin.Mbm.MbmThreadening.StatisticsBytesThread.OnStatisticsByte(statBytesThread_StatisticsByte);
                    if (statBytesThread.IsAlive())
                    {
                        statBytesThread.Stop();
                        statBytesThread.Join();
                    }

                }

            }

            // The flag is cleared even if the threads were never started, so a later statistics
            // subscription creates fresh threads.
            m_isStatThreadsRunning = false;
            
        }

        #endregion

        /// <summary>
        /// This function tries to recover the device from faulty states.
        /// Supported states include:
        /// - Modem does not answer on AT commands
        /// - Modem does not respond on connect requests
        /// </summary>
        /// <returns>0 if successful. </returns>
        /// \ingroup general
        public int Reset()
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            int err = 0;
            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_RESET);

            return err;
        }

        /// <summary>
        /// Setup to receive device events of the specific type.<br>
        /// Only one type of event at the time can be subscribed to.
        /// </summary>
        /// <param name="DeviceEventType e">Type of device event</param>
        /// <returns>0 if successful</returns>
        public int StartNotify(EventType e)
        {
            // A repeated StartNotify for an event already in the list does nothing, including for
            // statistics. Threads and baseline are therefore never reset by duplicate calls.
            if (toBeNotified.Contains(e) == false)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", e);
                toBeNotified.Add(e);

                if (e == EventType.ConnectionStatisticsEvent)
                {
                    // StartNotify, StopNotify, Disconnect and connection status handling all
                    // serialize on statDataholder. Keep any new statistics state changes under
                    // this same lock.
                    lock (statDataholder)
                    {
                        MbmFramework.Text.String.PrintInformation("API.Statistics.StartNotify.", "SetStartCalculatingStatistics", false, true, false);

                        // The statistics threads are created lazily on the first statistics
                        // subscription only. InitStatisticsThreads is a no-op while they are
                        // already running.
                        InitStatisticsThreads();

                        // timeSync is assigned inside InitStatisticsThreads, so it must not be
                        // read before that call.
                        MbmFramework.Debug.Log(Debug.Severity.Info, "ConnectionStatisticsEvent. HasSynchronize: {0}", timeSync.HasSynchronize);

                        // Outside the Windows 7 API path, nothing is started while the modem
                        // reports Disconnected or Unknown. The later Connected indication in
                        // EventToUpdateStatistics performs the start instead.
                        if (MbmFramework.Registry.IsWinSevenApi == false)
                        {
                            int err = 0;
                            ConnectionState state = GetConnectionState(ref err);
                            // The event type is already in toBeNotified at this point. An early
                            // return still leaves the subscription active, so the Connected
                            // indication will start the statistics.
                            if ((state == ConnectionState.Disconnected) || (state == ConnectionState.Unkonown))
                            {
                                return (int)Errors.NO_ERROR;
                            }
                        }

                        // First subscription in this connection: take a baseline from the modem
                        // counters and reset the cached args before handing it to the
                        // synchronizer. If the baseline already exists, only the GUI display is
                        // switched on.
                        if (timeSync.HasSynchronize == false)
                        {
                            DataCount dc = GetConnectionTimeFromWMCore();
                            MbmFramework.Text.String.PrintInformation("API.SyncData.StartNotify.", "Rx: " + dc.RxBytes.ToString() + ", Tx: " + dc.TxBytes.ToString() + ", Time: " + dc.Milliseconds.ToString(), false, false, false);
                            statDataholder.SetStartCalculatingStatistics();

                            // The cached byte, time and rate values are reset before the new
                            // baseline is set. Otherwise the next tick could mix numbers from a
                            // previous connection with the new baseline.
                            statisticsByteTimeArgs.ResetArgs();
                            timeSync.SetSyncEvent(dc);
                        }
                        else
                        {
                            // Already synchronized, for example after a StopNotify and StartNotify
                            // in one connection. Calculation keeps its baseline and only display
                            // resumes.
                            statDataholder.SetStartShowGui();
                        }
                    }
                }
            }

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Stops to receive device events.<br>
        /// Device events are disabled by default.
        /// </summary>
        /// <returns>0 if successful</returns>
        public int StopNotify(EventType e)
        {
            // Unlike StartNotify, this requires an open connection. A StopNotify after Close
            // returns API_NOT_OPEN and leaves the event in toBeNotified.
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            if (toBeNotified.Contains(e))
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", e);
                toBeNotified.Remove(e);
            }

            // Calculation is stopped for statistics even if the event was not in the list. The
            // threads themselves keep running until Dispose or the finalizer.
            if (e == EventType.ConnectionStatisticsEvent)
            {
                lock (statDataholder)
                {
                    MbmFramework.Debug.Log(Debug.Severity.Info, "ConnectionStatisticsEvent. SetStopCalculatingStatistics.");
                    statDataholder.SetStopCalculatingStatistics();
                }
            }

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Registers the callback function for the specified <em>DeviceInsertedEvent</em>.
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup eventhandling
        public int RegisterCallback(EventType e, DeviceInsertedEventhandler handler)
        {
            // Registration works with the handle open or closed. Deregistration below requires an
            // open handle.
            DeviceInsertedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Registers the callback function for the specified <em>DeviceCommunicatingEvent</em>.
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup eventhandling
        public int RegisterCallback(EventType e, DeviceCommunicatingEventhandler handler)
        {
            DeviceCommunicatingEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Registers the callback function for the specified <em>RadioEvent</em>.
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup networkinfoindications
        public int RegisterCallback(EventType e, RadioEventhandler handler)
        {
            RadioEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Registers the callback function for the specified <em>ConnectionStatusEvent</em>.
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup connectionstatusindications
        public int RegisterCallback(EventType e, ConnectionStatusEventhandler handler)
        {
            ConnectionStatusEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, ConnectionStatisticsEventhandler handler)
        {
            ConnectionStatisticsEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Registers the callback function for the specified <em>SignalStrengthEvent</em>.
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup signalstrengthindications
        public int RegisterCallback(EventType e, SignalStrengthEventhandler handler)
        {
            SignalStrengthEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Registers the callback function for the specified <em>NetworkServiceEvent</em>.
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup networkinfoindications
        public int RegisterCallback(EventType e, NetworkStatusEventhandler handler)
        {
            NetworkStatusEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Registers the callback function for the specified <em>RegistrationTypeChangedEvent</em>.
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup networkinfoindications
        public int RegisterCallback(EventType e, RegistrationTypeChangedEventhandler handler)
        {
            // Registration changes share one handler type, so the event type picks the PS or CS
            // event. Any other type is rejected.
            if (e == EventType.PSRegistrationTypeChangedEvent)
            {
                PSRegistrationTypeChangedEvent += handler;
            }
            else if (e == EventType.CSRegistrationTypeChangedEvent)
            {
                CSRegistrationTypeChangedEvent += handler;
            }
            else
            {
                return (int)Errors.INVALID_PARAMETER;
            }

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Registers the callback function for the specified <em>SIMLockStatusEvent</em>.
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup simpinpukindications
        public int RegisterCallback(EventType e, SIMLockStatusEventhandler handler)
        {
            SIMLockStatusEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, SIMUnlockEventhandler handler)
        {
            SIMUnlockStatusEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, SIMUnlockRetryEventhandler handler)
        {
            SIMUnlockRetryEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, FacilityLockEventhandler handler)
        {
            FacilityLockEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Registers the callback function for the specified <em>PLMNsIdentifiedEvent</em>.
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup networkselectionindications
        public int RegisterCallback(EventType e, PLMNSIdentifiedEventhandler handler)
        {
            PLMNsIdentifiedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Registers the callback function for the specified <em>PLMNSelectionModeEvent</em>.
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup networkselectionindications
        public int RegisterCallback(EventType e, PLMNSelectionModeEventhandler handler)
        {
            PLMNSelectionModeEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Registers the callback function for the specified <em>GPSDeviceFoundEvent</em>.
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup gpsindications
        public int RegisterCallback(EventType e, GPSDeviceFoundEventhandler handler)
        {
            GPSDeviceFoundEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Registers the callback function for the specified <em>GPSStatusEvent</em>.
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup gpsindications
        public int RegisterCallback(EventType e, GPSStatusEventhandler handler)
        {
            GPSStatusEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Registers the callback function for the specified <em>GPSModeChangedEvent</em>.
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup gpsindications
        public int RegisterCallback(EventType e, GPSModeChangedEventhandler handler)
        {
            GPSModeChangedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Registers the callback function for the specified <em>SMSRecivedEvent</em>.
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup smsindications
        public int RegisterCallback(EventType e, SMSRecivedEventhandler handler)
        {
            SMSRecivedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Registers the callback function for the specified <em>SMSSentEvent</em>.
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup smsindications
        public int RegisterCallback(EventType e, SMSSentEventhandler handler)
        {
            SMSSentEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, SMSMemoryFullEventhandler handler)
        {
            SMSMemoryFullEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, ProfileStatusChangedEventhandler handler)
        {
            ProfileStatusChangedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, SMSRecivedDeliveryReportEventhandler handler)
        {
            SMSRecivedDeliveryReportEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, SMSRecivedClassZeroEventhandler handler)
        {
            SMSRecivedClassZeroEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, SMSRecivedPDUEventhandler handler)
        {
            SMSRecivedPDUEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, WirelessDisableStateChangedEventhandler handler)
        {
            WirelessDisableStateChangedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, GPSSuplNotifyEventhandler handler)
        {
            GPSSuplNotifyEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, GPSStateChangedEventhandler handler)
        {
            GPSStateChangedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, ManuelPLMNSelectionAllowedChangedEventhandler handler)
        {
            ManuelPLMNSelectionAllowedChangedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, SATUpdatedNotificationEventhandler handler)
        {
            SATUpdatedNotificationEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, CertificateUnknownEventhandler handler)
        {
            CertificateUnknownEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, GenericUpdaterEventhandler handler)
        {
            GenericUpdaterEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, ProvisioningDocumentRecivedEventhandler handler)
        {
            ProvisioningDocumentRecivedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, GpsSuplConfigUpdatedEventhandler handler)
        {
            GpsSuplConfigUpdatedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, ChannelUpdateEventHandler handler)
        {
            ChannelUpdateEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, SIMInsertedEventhandler handler)
        {
            SIMInsertedEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        public int RegisterCallback(EventType e, AssistedGpsDataEventhandler handler)
        {
            AssistedGpsDataEvent += handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Removes a registered callback function of the specified <em>DeviceInsertedEvent.</em>
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup eventhandling
        public int DeregisterCallback(EventType e, DeviceInsertedEventhandler handler)
        {
            // Deregistering on a closed handle is refused and leaves the handler attached.
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            DeviceInsertedEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Removes a registered callback function of the specified <em>DeviceCommunicatingEvent.</em>
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup eventhandling
        public int DeregisterCallback(EventType e, DeviceCommunicatingEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            DeviceCommunicatingEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Removes a registered callback function of the specified <em>RadioEvent.</em>
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup networkinfoindications
        public int DeregisterCallback(EventType e, RadioEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            RadioEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Removes a registered callback function of the specified <em>ConnectionStatusEvent.</em>
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup connectionstatusindications
        public int DeregisterCallback(EventType e, ConnectionStatusEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            ConnectionStatusEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Removes a registered callback function of the specified <em>ConnectionStatisticsEvent.</em>
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup connectionstatusindications
        public int DeregisterCallback(EventType e, ConnectionStatisticsEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            ConnectionStatisticsEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Removes a registered callback function of the specified <em>SignalStrengthEvent.</em>
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup signalstrengthindications
        public int DeregisterCallback(EventType e, SignalStrengthEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            SignalStrengthEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Removes a registered callback function of the specified <em>NetworkServiceEvent.</em>
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup networkinfoindications
        public int DeregisterCallback(EventType e, NetworkStatusEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            NetworkStatusEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Removes a registered callback function of the specified <em>RegistrationTypeChangedEvent.</em>
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup networkinfoindications
        public int DeregisterCallback(EventType e, RegistrationTypeChangedEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            // As in registration, only the PS and CS types are accepted. Any other type removes
            // nothing.
            if (e == EventType.PSRegistrationTypeChangedEvent)
            {
                PSRegistrationTypeChangedEvent -= handler;
            }
            else if (e == EventType.CSRegistrationTypeChangedEvent)
            {
                CSRegistrationTypeChangedEvent -= handler;
            }
            else
            {
                return (int)Errors.INVALID_PARAMETER;
            }

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Removes a registered callback function of the specified <em>SIMLockStatusEvent.</em>
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup simpinpukindications
        public int DeregisterCallback(EventType e, SIMLockStatusEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            SIMLockStatusEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, SIMUnlockEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            SIMUnlockStatusEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, SIMUnlockRetryEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            SIMUnlockRetryEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, FacilityLockEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            FacilityLockEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Removes a registered callback function of the specified <em>PLMNsIdentifiedEvent.</em>
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup networkselectionindications
        public int DeregisterCallback(EventType e, PLMNSIdentifiedEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            PLMNsIdentifiedEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Removes a registered callback function of the specified <em>PLMNSelectionModeEvent.</em>
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup networkselectionindications
        public int DeregisterCallback(EventType e, PLMNSelectionModeEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            PLMNSelectionModeEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Removes a registered callback function of the specified <em>GPSDeviceFoundEvent.</em>
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup gpsindications
        public int DeregisterCallback(EventType e, GPSDeviceFoundEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            GPSDeviceFoundEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Removes a registered callback function of the specified <em>GPSStatusEvent.</em>
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup gpsindications
        public int DeregisterCallback(EventType e, GPSStatusEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            GPSStatusEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Removes a registered callback function of the specified <em>GPSModeChangedEvent.</em>
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup gpsindications
        public int DeregisterCallback(EventType e, GPSModeChangedEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            GPSModeChangedEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Removes a registered callback function of the specified <em>SMSRecivedEvent.</em>
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup gpsindications
        public int DeregisterCallback(EventType e, SMSRecivedEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            SMSRecivedEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Removes a registered callback function of the specified <em>SMSSentEvent.</em>
        /// </summary>
        /// <param name="handler">Pointer to the callback function</param>
        /// \ingroup smsindications
        public int DeregisterCallback(EventType e, SMSSentEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            SMSSentEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, SMSMemoryFullEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            SMSMemoryFullEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, ProfileStatusChangedEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            ProfileStatusChangedEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, SMSRecivedDeliveryReportEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            SMSRecivedDeliveryReportEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, SMSRecivedClassZeroEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            SMSRecivedClassZeroEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, SMSRecivedPDUEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            SMSRecivedPDUEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, WirelessDisableStateChangedEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            WirelessDisableStateChangedEvent -= handler;

            return (int)Errors.NO_ERROR;
        }


        public int DeregisterCallback(EventType e, GPSSuplNotifyEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            GPSSuplNotifyEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, GPSStateChangedEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            GPSStateChangedEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, ManuelPLMNSelectionAllowedChangedEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            ManuelPLMNSelectionAllowedChangedEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, SATUpdatedNotificationEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            SATUpdatedNotificationEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, CertificateUnknownEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            CertificateUnknownEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, GenericUpdaterEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            GenericUpdaterEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, ProvisioningDocumentRecivedEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            ProvisioningDocumentRecivedEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, GpsSuplConfigUpdatedEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            GpsSuplConfigUpdatedEvent -= handler;

            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, ChannelUpdateEventHandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            ChannelUpdateEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, SIMInsertedEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            SIMInsertedEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        public int DeregisterCallback(EventType e, AssistedGpsDataEventhandler handler)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            AssistedGpsDataEvent -= handler;
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Returns the current setting of the Wireless Disable.
        /// </summary>
        /// <param name="err">Output is nonzero if failed (see the enumerated Errors for expected error codes)</param>
        /// <returns> State of wireless disable</returns>
        public WirelessDisableState GetWirelessDisableState(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return WirelessDisableState.WirelessDisableUnknown;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_W_DISABLE_STATE);

            // The first 32-bit word of the reply holds the state value.
            WirelessDisableState result = (WirelessDisableState)(int)Converter.ConverterXP.ArrayToUint(buffer, 0);
            MbmFramework.Debug.Log(Debug.Severity.Info, "WirelessDisableState: {0}", result);
            return result;
        }

        /// <summary>
        /// Returns the manual network selection option status.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// Boolean stating if manual network selection is allowed
        ///</returns>
        public bool GetIsManualPLMNSelectionModeAllowed(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                // On a closed handle, manual selection is reported as allowed, together with
                // API_NOT_OPEN.
                return true;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_IS_MANUAL_SELECTION_MODE_ALLOWED);

            uint value = Converter.ConverterXP.ArrayToUint(buffer, 0);
            // Any nonzero word means allowed.
            bool isAllowed = (value == 0) ? false : true;

            MbmFramework.Debug.Log(Debug.Severity.Info, "allowed: {0}", isAllowed);
            return isAllowed;
        }
        #endregion IDevice Members


        #region IDevice Public AT Command Implementation

        /// <summary>
        /// Sends a custom AT command.
        /// </summary>
        /// <param name="timeout">
        /// Timeout time in seconds. The AT command(s) may be sent to the modem over several ports
        /// (including but not restricted to the application port) in order to find the right one.
        /// This timeout is per port that the AT command is sent to during execution.
        /// If 0: default timeout time which is set to an appropriate value by the WmCore is used.
        /// </param>
        /// <param name="atCommand">The AT command that should be sent.</param>
        /// <param name="err">The out parameter that is set if an error occurs.</param>
        /// <returns></returns>
        public string SendAtCommand(int timeout, string atCommand, ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return String.Empty;
            }
            byte[] payload = Converter.ConverterXP.SendAtCommandToPayload(timeout, atCommand);

            uint result = 0;
            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CUSTOM_AT_COMMAND, payload, ref result);
            // The modem reports AT error codes in the result word as a marker plus the number. The
            // 0xf000 check is done before 0xe000, because a value carrying 0xf000 also matches the
            // 0xe000 mask. Example: result 0xf00a gives "+CME ERROR: 10".
            if ((result & 0xf000) == 0xf000)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "Send: {0}, CME ERROR: {1}", atCommand, result & ~0xf000u);
                return "+CME ERROR: " + (result & ~0xf000u);
            }

            // Example: result 0xe1f4 masks to 500, giving "+CMS ERROR: 500".
            if ((result & 0xe000) == 0xe000)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "Send: {0}, CMS ERROR: {1}", atCommand, result & ~0xe000u);
                return "+CMS ERROR: " + (result & ~0xe000u);
            }

            // Only when neither error marker is set is the buffer decoded as the textual response.
            string response = Converter.ConverterXP.ArrayToASCIIString(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "Send: {0}, response: {1}", atCommand, response);
            return response;
        }

        #endregion IDevice Members

        #region IDevice Public Implementation

        #region IDevice Public Implementation - Device

        /// <summary>
        /// Convert the numeric Error code to a descriptive message.
        /// </summary>
        /// <param name="error">Numeric error code value.</param>
        /// <param name="err">
        /// Error received if the issue is not an Errors value
        /// or an overflow occurs,
        /// For internted 0
        /// INVALID_PARAMETER specifies not a valid error code in Errors
        /// INTEGER_OVERFLOW 32 bit value is not a valid integer value,
        /// NO_ERROR for valid input parameters (mismatch between input and error)
        /// </param>
        /// <returns>String of the mobile broadband error</returns>
        /// \ingroup general
        public string GetErrorMessage(int error, ref int err)
        {
            try
            {
                // Enum.IsDefined checks the exact integer against the Errors values. Combinations
                // or unknown codes return an empty string with INVALID_PARAMETER, not a numeric
                // text.
                if (Enum.IsDefined(typeof(Errors), error))
                {
                    err = (int)Errors.NO_ERROR;
                    string result = ((Errors)error).ToString();
                    MbmFramework.Debug.Log(Debug.Severity.Info, "Error message: {0}", result);
                    return result;
                }
                else
                {
                    MbmFramework.Debug.Log(Debug.Severity.Info, Errors.INVALID_PARAMETER.ToString());
                    err = (int)Errors.INVALID_PARAMETER;
                    return "";
                }
            }
            catch (SystemException ex)
            {
                MbmFramework.Debug.LogException(ex, Errors.INVALID_PARAMETER.ToString());
                err = (int)Errors.INVALID_PARAMETER;
                return "";
            }
        }

        /// <summary>
        /// Get a description of the modem(trademark).
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// Description of the modem type, eg F3507g, MBX310, MBM800, H5321gw, N5U21 F5521gw etc
        /// </returns>
        /// \ingroup general
        public string GetDeviceType(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_DEVICETYPE);

            string result = Converter.ConverterXP.ArrayToASCIIString(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "Device type: {0}", result);
            return result;
        }

        /// <summary>
        /// Returns the modem(trademark) hardware version.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>Modem(trademark) hardware version</returns>
        /// \ingroup general
        public string GetHardwareVersion(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_HARDWARE_VERSION);

            string result = Converter.ConverterXP.ArrayToASCIIString(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "Hardware version: {0}", result);
            return result;
        }

        /// <summary>
        /// Returns the modem(trademark) driver version.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>Modem(trademark) driver version</returns>
        /// \ingroup general
        public string GetDriverVersion(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_DRIVER_VERSION);

            string result = Converter.ConverterXP.ArrayToASCIIString(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "Driver version: {0}", result);
            return result;
        }

        /// <summary>
        /// Returns the modem(trademark) firmware version in string format.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// Modem(trademark) firmware version as a string.
        /// Firmware version format is XX.XX.XXYY_ZZZ.
        /// </returns>
        /// \ingroup general
        public string GetFirmwareVersion(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_FIRMWARE_VERSION);
            // The payload is only parsed when the request succeeded. An error returns an empty
            // string without calling the converter.
            if (err != 0) { return "";}

            string result = Converter.ConverterXP.PayloadToFirmwareVersion(buffer, ref err);

            MbmFramework.Debug.Log(Debug.Severity.Info, "FW version: {0}", result);
            return result;
        }

        /// <summary>
        /// Returns the modem(trademark) firmware customization in string format.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// Modem(trademark) firmware customization as a string.
        /// </returns>
        /// \ingroup general
        public string GetFirmwareCustomization(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_CUSTOMIZATION_VERSION);
            if (err != 0) { return ""; }

            string result = Converter.ConverterXP.ArrayToASCIIString(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "FW customization: {0}", result);

            // A customization string containing "Page:" is reformatted as "prefix (page) conf".
            // The page is the first four characters after the marker, and conf is the last five.
            // Example: "ABC Page:1234xyz56789" becomes "ABC (1234) 56789".
            if (result.Contains("Page:"))
            {
                // Splitting on the marker yields at least two parts whenever Contains is true. Any
                // further occurrences of "Page:" end up in later parts, which are ignored.
                string[] strArray = result.Split(new string[]{"Page:"}, StringSplitOptions.None);

                // Tails of seven characters or fewer are too short for the page and conf slices,
                // so they are kept whole after the prefix.
                if (strArray[1].Length > 7)
                {
                    string page = strArray[1].Substring(0, 4);
                    string conf = strArray[1].Substring(strArray[1].Length - 5);
                    result = strArray[0].Trim() + " (" + page.Trim() + ") " + conf.Trim();
                }
                else
                {
                    result = strArray[0].Trim() + " " + strArray[1].Trim();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the modem(trademark) firmware build date in string format.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// Modem(trademark) firmware build date as a string.
        /// </returns>
        /// \ingroup general
        public string GetFirmwareBuildDate(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }

            // The build date is decoded from the same payload as the firmware version. There is no
            // separate modem command for it.
            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_FIRMWARE_VERSION);
            if (err != 0) { return ""; }

            string result = Converter.ConverterXP.PayloadToFirmwareBuildDate(buffer, ref err);

            MbmFramework.Debug.Log(Debug.Severity.Info, "FW build date: {0}", result);
            return result;
        }

        /// <summary>
        /// Returns the modem(trademark) International Mobile Equipment Identity (IMEI) number.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// A string representing the International Mobile Equipment Identity (IMEI) number,
        /// value of 0 if no modem(trademark) found
        /// </returns>
        /// \ingroup general
        public string GetIMEI(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_IMEI);

            string result = Converter.ConverterXP.ArrayToASCIIString(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "IMEI: {0}", result);
            return result;
        }

        /// <summary>
        /// The last IMSI read is kept process-wide. GetIMSI refreshes it, and a SIM reaching Ready
        /// triggers GetIMSI in OnSIMLockStatusEvent.
        /// </summary>
        static string cashedImsi = null;
        internal static string Imsi
        {
            get { return cashedImsi; }
        }

        /// <summary>
        /// Returns the modem(trademark) International Mobile Subscriber Identity (IMSI) number.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// A string representing the International Mobile Subscriber Identity (IMSI) number,
        /// value of 0 if no modem(trademark) found
        /// </returns>
        /// \ingroup general
        public string GetIMSI(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_IMSI);

            string result = Converter.ConverterXP.ArrayToASCIIString(buffer);
            MbmFramework.Debug.Log(Debug.Severity.Info, "IMSI: {0}", result);
            // The cache is overwritten even when the request failed, in which case it holds
            // whatever text the converter produced for the failed buffer.
            cashedImsi = result;
            return result;
        }

        /// <summary>
        /// Returns the modem(trademark) Integrated Circuit Card Id(ICCID) number.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// A string representing the Integrated Circuit Card Identification(ICCID) number,
        /// value of 0 if no modem(trademark) found
        /// </returns>
        /// \ingroup general
        public string GetICCID(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_ICCID);

            string result = Converter.ConverterXP.ArrayToASCIIString(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "ICCID: {0}", result);
            return result;
        }

        /// <summary>
        /// Returns Cell Id
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// Cell Id number, value of 0 if no modem(trademark) found
        /// </returns>
        /// \ingroup general
        public string GetCellID(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_CELLID);

            string result = Converter.ConverterXP.ArrayToASCIIString(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "Cell id: {0}", result);
            return result;
        }

        /// <summary>
        /// Returns Location Area Code
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// Location Area Code, value of 0 if no modem(trademark) found
        /// </returns>
        /// \ingroup general
        public string GetLocationAreaCode(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_LAC);

            string result = Converter.ConverterXP.ArrayToASCIIString(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "Location area code: {0}", result);
            return result;
        }

        /// <summary>
        /// Returns Mobile Country Code
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// Mobile Country Code, value of 0 if no modem(trademark) found
        /// </returns>
        /// \ingroup general
        public int GetMCC(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return -1;
            }

            // The MCC is derived from the IMSI, so it needs the SIM to be readable.
            byte[] bufferImsi = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_IMSI);
            if (err != 0) { return -1; }

            int result = Converter.ConverterXP.PayloadToMobileCountryCode(bufferImsi, ref err);

            MbmFramework.Debug.Log(Debug.Severity.Info, "MCC: {0}", result);
            return result;
        }

        /// <summary>
        /// Returns Mobile Network Code
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// Mobile Country Code, value of 0 if does not exist (2 or 3-digit code depending on MNC Length Info)
        /// </returns>
        /// \ingroup general
        public int GetMNC(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return -1;
            }

            byte[] bufferImsi = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_IMSI);
            if (err != 0) { return -1; }

            // Both the IMSI and the MNC length are needed to split the network code. Either
            // request failing returns -1 without calling the converter.
            byte[] bufferMnc = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_MNC_LENGTH);
            if (err != 0) { return -1; }

            int result = Converter.ConverterXP.PayloadToMobileNetworkCode(bufferImsi, bufferMnc, ref err);

            MbmFramework.Debug.Log(Debug.Severity.Info, "MNC: {0}", result);
            return result;
        }

        /// <summary>
        /// Returns Mobile Numeric Code length
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// Mobile Network Code length, value of 0 if not available
        /// </returns>
        /// \ingroup general
        public int GetMNCLength(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return -1;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_MNC_LENGTH);

            // The length is the raw first reply word.
            int result = (int)Converter.ConverterXP.ArrayToUint(buffer, 0);

            MbmFramework.Debug.Log(Debug.Severity.Info, "MNC length: {0}", result);
            return result;
        }

        /// <summary>
        /// Returns the modem(trademark) Mobile Station ISDN (MSISDN) number.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// A string representing the subscriber number as an integer number
        /// value[0-9] separated with "," , MAX length is 25
        /// </returns>
        /// \ingroup networkinfo
        public string GetMSISDN(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_MSISDN);

            string result = Converter.ConverterXP.ArrayToASCIIString(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "MSISDN: {0}", result);
            return result;
        }

        /// <summary>
        /// Returns the modem (trademark) current network operator display string.<br>
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// Currently registered network operator display string, value of
        /// empty string if no network provider found
        /// </returns>
        /// \ingroup networkinfo
        public string GetOperatorDisplayString(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }

            string result = String.Empty;

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_OPERATOR_DISPLAYSTRING_W);
            // The wide-character display string is tried first. On any error the ASCII command is
            // used, and err then holds that second request's result.
            if (err != 0)
            {
                buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_OPERATOR_DISPLAYSTRING);
                result = Converter.ConverterXP.ArrayToASCIIString(buffer);
            }
            else
            {
                uint index = 0;
                // The wide payload is decoded from offset 0 through the index cursor.
                result = Converter.ConverterXP.ArrayToUnicodeString(buffer, ref index);
            }

            MbmFramework.Debug.Log(Debug.Severity.Info, "Operator display string: {0}", result);
            return result;
        }

        /// <summary>
        /// Get the modem(trademark) diagnosis status.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// Value based on what state the modem(trademark) is in
        /// </returns>
        public Diagnosis GetDiagnosis(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new Diagnosis();
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_GET_DIAGNOSIS);
            Diagnosis result = Converter.ConverterXP.PayloadToDiagnosis(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(result));
            return result;
        }

        /// <summary>
        /// Returns the frequency band and the channel code for the current channel.
        /// </summary>
        /// <param name="frequencyBand">
        /// frequencyBand get the current frequency band
        /// </param>
        /// <param name="channelCenter">
        /// channelCenter get the channel number
        /// </param>
        /// <returns>
        /// Returns 0 for success value nonzero if failed see the enumerated Errors for expected error codes, 
        /// true for success
        /// </returns>
        /// \ingroup networkinfo
        public int GetChannelInfo(out FrequencyBands frequencyBand, out uint channelCenter)
        {
            if (m_isOpen == false)
            {
                // The band and channel outputs are placeholders on a closed handle. Only the
                // return code tells the caller they are not real.
                frequencyBand = FrequencyBands.GsmDcs1800;
                channelCenter = 0;
                return (int)Errors.API_NOT_OPEN;
            }

            int err = 0;

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_CHANNEL_INFO);

            // The payload is two 32-bit words: band at offset 0 and channel centre at offset 4.
            frequencyBand = (FrequencyBands)(int)Converter.ConverterXP.ArrayToUint(buffer, 0);
            channelCenter = Converter.ConverterXP.ArrayToUint(buffer, 4);
            MbmFramework.Debug.Log(Debug.Severity.Info, "Frequency band: {0}, Channel center: {1}", frequencyBand, channelCenter);
            return err;
        }
        #endregion IDevice Public Implementation

        #region IDevice Public Implementation - Settings

        /// <summary>
        /// Gets the firmware product from the modem.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>A string with the firmware product, empty string if the get request failed.
        /// </returns>
        public string GetFirmwareProduct(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return string.Empty;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_FIRMWARE_PRODUCT);
            string result = Converter.ConverterXP.ArrayToASCIIString(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "FW product: {0}", result);
            return result;
        }

        /// <summary>
        /// Returns the modem(trademark) Network Customization version.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// A string with the Network Customization Version, empty string if the get request failed.
        /// </returns>
        /// <remarks>Not all modems support Network Customization versions. However, the API will not throw an error if the get request was faulty.
        /// Instead the return string will be empty.</remarks>
        public string GetNetworkCustomizationVersion(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return string.Empty;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_NETWORK_CUSTOMIZATION_VERSION);

            string result = Converter.ConverterXP.ArrayToASCIIString(buffer);
            MbmFramework.Debug.Log(Debug.Severity.Info, "Network Customization Version: {0}", result);
            return result;
        }

        /// <summary>
        /// Returns the modem(trademark) Current Network Setting.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// A string with the Current Network Setting, empty string if the get request failed.
        /// </returns>
        public string GetCurrentNetworkSetting(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return string.Empty;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_CURRENT_NETWORK_SETTING);

            string result = Converter.ConverterXP.ArrayToASCIIString(buffer);
            MbmFramework.Debug.Log(Debug.Severity.Info, "Current network setting: {0}", result);
            return result;
        }

        /// <summary>
        /// Gets the manufacturer for the device
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes).
        /// </param>
        /// <returns>String with the manufacturer name.
        /// Empty string if the get request failed.</returns>
        public string GetDeviceManufacturer(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return string.Empty;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_DEVICE_MANUFACTURER);
            string result = Converter.ConverterXP.ArrayToASCIIString(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "Device manufacturer: {0}", result);

            return result;
        }

        /// <summary>
        /// Returns the API version.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>VersionNumber with the API version number</returns>
        public VersionNumber GetAPIVersion(ref int err)
        {
            // The version here must match the one logged in Open.
            string version = "7.2.3.0";
            string[] array = version.Split(new char[] { '.' }, 4);

            VersionNumber result;
            if (array.Length != 4)
            {
                err = (int)Errors.BUFFER_TOO_SHORT;
                result.MajorVersion = 0;
                result.MinorVersion = 0;
                result.BuildNumber = 0;
                result.Revision = 0;
            }
            else
            {
                err = (int)Errors.NO_ERROR;
                result.MajorVersion = UInt32.Parse(array[0]);
                result.MinorVersion = UInt32.Parse(array[1]);
                result.BuildNumber = UInt32.Parse(array[2]);
                result.Revision = UInt32.Parse(array[3]);
            }

            return result;
        }

        /// <summary>
        /// Switches the radio in your device ON or OFF with the 3G preference radio mode setting.<br>
        /// Use this feature if you have limited data transfer or for other reasons if you don't want
        /// to operate over the mobile network.<br>
        /// Additional settings for storing the state of the radio are available.<br>
        /// </summary>
        /// <param name="turnOn">TRUE turn on the radio, FALSE turn off the radio.</param>
        /// <remarks>Error will be returned if the device is not powered or if the reset is in progress or if it is connected.</remarks>
        /// <returns>
        /// Returns 0 for success used instead of WMGetError. 
        /// if failure use WMGetError() for a detailed description of the problem
        /// </returns>
        /// \ingroup general
        public int SetRadioState(bool turnOn)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            // The single-argument overload always uses ThreeGPreferred as the radio mode.
            int err = SetRadioState(turnOn, RadioMode.ThreeGPreferred);

            return err;
        }

        /// <summary>
        /// Switches the radio in your device ON or OFF.
        /// </summary>
        /// <param name="turnOn">TRUE turn on the radio, FALSE turn off the radio.</param>
        /// <param name="radioMode">
        /// GSM2G Enables GSM 2G only, WCDMA3G Enables WCDMA 3G only,
        /// ThreeGPreferred Enables dual mode radio with 3G preferred,
        /// TwoGPreferred Enables dual mode radio with 2G preferred
        /// </param>
        /// <remarks>Error will be returned if the device is not powered or if the reset is in progress or if it is connected.</remarks>
        /// <returns>
        /// The function returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        public int SetRadioState(bool turnOn, RadioMode radioMode)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "Turn on: {0}, RadioMode: {1}", turnOn, radioMode);

            byte[] payload = Converter.ConverterXP.RadioModeToPayload(radioMode, turnOn);

            int err = 0;

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SET_RADIO_STATE, payload);

            return err;
        }

        /// <summary>
        /// Check if the radio in your device is ON or OFF.<br>
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// TRUE if radio is ON, FALSE if radio is OFF
        /// </returns>
        /// \ingroup general
        public bool GetRadioState(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return false;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_RADIO_STATE);

            Internal.RADIO_STATE result = (Internal.RADIO_STATE)(int)Converter.ConverterXP.ArrayToUint(buffer, 0);
            // Any radio state other than the three listed, such as a low-power or off state,
            // counts as radio off.
            bool isRadioON = result == Internal.RADIO_STATE.RADIO_FULL_FUNCTIONALITY ||
                            result == Internal.RADIO_STATE.RADIO_2G_ONLY ||
                            result == Internal.RADIO_STATE.RADIO_3G_ONLY;

            MbmFramework.Debug.Log(Debug.Severity.Info, "isRadioOn: {0}, RADIO_STATE: {1}", isRadioON, result);
            return isRadioON;
        }

        /// <summary>
        /// Sets the radio access technology.
        /// </summary>
        /// <param name="rat">Radio AccessTechnology to set</param>
        /// <returns>Nonzero if failed (see the enumerated Errors for expected error codes)</returns>
        /// \ingroup networkselectionindications
        public int SetRadioMode(RadioMode rat)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            // Changing the radio mode always turns the radio on with it.
            int err = SetRadioState(true, rat);

            return err;
        }

        /// <summary>
        /// Returns the selected radio mode.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// The selected radio mode (GSM2G, WCDMA3G, ThreeGPreferred, TwoGPreferred).
        /// By default, ThreeGPreferred is returned in err case</returns>
        public RadioMode GetRadioMode(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return RadioMode.ThreeGPreferred;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_RADIO_STATE);
            // ThreeGPreferred is returned both on a closed handle and on a request error, so it
            // does not by itself show a real mode.
            if (err != 0) { return RadioMode.ThreeGPreferred; }

            RadioMode result = Converter.ConverterXP.PayloadToRadioMode(buffer, ref err);
            MbmFramework.Debug.Log(Debug.Severity.Info, "RadioMode: {0}", result);
            return result;
        }

        /// <summary>
        /// Switches the radio in your device ON or OFF with the 3G preference radio mode setting.<br>
        /// Use this feature if you have limited data transfer or for other reasons if you don't want
        /// to operate over the mobile network.<br>
        /// Additional settings for storing the state of the radio are available.<br>
        /// </summary>
        /// <param name="turnOn">TRUE turn on the radio, FALSE turn off the radio.</param>
        /// <remarks>Error will be returned if the device is not powered or if the reset is in progress or if it is connected.</remarks>
        /// <returns>
        /// Returns 0 for success used instead of WMGetError. 
        /// if failure use WMGetError() for a detailed description of the problem
        /// </returns>
        /// \ingroup general
        public int SetAutoRadioState(bool turnOn)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            int err = SetAutoRadioState(turnOn, RadioMode.ThreeGPreferred);

            return err;
        }

        /// <summary>
        /// Switches the radio in your device ON or OFF.
        /// </summary>
        /// <param name="turnOn">TRUE turn on the radio, FALSE turn off the radio.</param>
        /// <param name="radioMode">
        /// GSM2G Enables GSM 2G only, WCDMA3G Enables WCDMA 3G only,
        /// ThreeGPreferred Enables dual mode radio with 3G preferred,
        /// TwoGPreferred Enables dual mode radio with 2G preferred
        /// </param>
        /// <remarks>Error will be returned if the device is not powered or if the reset is in progress or if it is connected.</remarks>
        /// <returns>
        /// The function returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        public int SetAutoRadioState(bool turnOn, RadioMode radioMode)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            byte[] payload = Converter.ConverterXP.RadioModeToPayload(radioMode, turnOn);

            int err = 0;

            // The payload has the same layout as SetRadioState, but it goes to the auto-radio
            // config command, so it changes the startup setting and not the live radio.
            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONFIG_SET_AUTORADIO, payload);

            MbmFramework.Debug.Log(Debug.Severity.Info, "turnOn: {0}, RadioMode: {1}", turnOn, radioMode);
            return err;
        }

        /// <summary>
        /// Check if the automatically turn on radio during startup.<br>
        /// of the modem(trademark) is TRUE or FALSE
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// TRUE if turn on radio during startup, FALSE if no turn on radio during startup
        /// </returns>
        public bool GetAutoRadioState(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return false;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONFIG_GET_AUTORADIO);

            Internal.RADIO_STATE result = (Internal.RADIO_STATE)(int)Converter.ConverterXP.ArrayToUint(buffer, 0);
            bool isRadioON = result == Internal.RADIO_STATE.RADIO_FULL_FUNCTIONALITY ||
                            result == Internal.RADIO_STATE.RADIO_2G_ONLY ||
                            result == Internal.RADIO_STATE.RADIO_3G_ONLY;

            MbmFramework.Debug.Log(Debug.Severity.Info, "isRadioOn: {0}, RADIO_STATE: {1}", isRadioON, result);
            return isRadioON;
        }

        /// <summary>
        /// Set the automatically connect to network.<br>
        /// If turnOn is true, that means if the device is connected to network, the modem(trademark) will connect to network automatically
        /// after the device is stopped charging.
        /// </summary>
        /// <param name="turnOn">
        /// TRUE turn on the automatically connect to network, FALSE turn off the automatically connect to network.
        /// </param>
        /// <returns>
        /// The function returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        public int SetAutoConnect(bool turnOn)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "turnOn: {0}", turnOn);

            // Boolean config values are sent as a 32-bit word, 1 or 0.
            byte[] payload = Converter.ConverterXP.UintToArray(turnOn ? 1u : 0);

            int err = 0;

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONFIG_SET_AUTOCONNECT, payload);

            return err;
        }

        /// <summary>
        /// Check if the automatically connect to network is TRUE or FALSE.<br>
        /// that means the modem(trademark) Whether auto connect to network after the modem(trademark) startup
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// TRUE if turn automatically connect to network, FALSE if no automatically connect to network
        /// </returns>
        public bool GetAutoConnect(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return false;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONFIG_GET_AUTOCONNECT);

            // Any nonzero reply word reads as enabled.
            bool result = Converter.ConverterXP.ArrayToUint(buffer, 0) == 0 ? false : true;

            MbmFramework.Debug.Log(Debug.Severity.Info, "autoConnect: {0}", result);
            return result;
        }

        /// <summary>
        /// Switches to turn Radio On Or Off when The PC or USB slot enter sleep and wakeup again.<br>
        /// Use this feature if you want to save battery power when the PC or USB slot enter sleep and wakeup again.<br>
        /// </summary>
        /// <param name="turnOn">TRUE turn on the radio, FALSE turn off the radio.</param>
        /// <remarks>Error will be returned if the device is not powered or if the reset is in progress or if it is connected.</remarks>
        /// <returns>
        /// The function returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        public int SetSleepRadioState(bool turnOn)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            int err = SetSleepRadioState(turnOn, RadioMode.ThreeGPreferred);

            return err;
        }

        /// <summary>
        /// Switches to turn Radio On Or Off when The PC or USB slot enter sleep and wakeup again.
        /// </summary>
        /// <param name="turnOn">TRUE turn on the radio, FALSE turn off the radio.</param>
        /// <param name="radioMode">
        /// GSM2G Enables GSM 2G only, WCDMA3G Enables WCDMA 3G only,
        /// ThreeGPreferred Enables dual mode radio with 3G preferred,
        /// TwoGPreferred Enables dual mode radio with 2G preferred
        /// </param>
        /// <remarks>Error will be returned if the device is not powered or if the reset is in progress or if it is connected.</remarks>
        /// <returns>
        /// The function returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        public int SetSleepRadioState(bool turnOn, RadioMode radioMode)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "turnOn: {0}, RadioMode: {1}", turnOn, radioMode);
            // radioMode is logged but not part of the payload. Only the on or off flag is sent.
            byte[] payload = Converter.ConverterXP.UintToArray(turnOn ? 1u : 0);

            int err = 0;

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONFIG_SET_KEEP_RADIOSTATE_DURING_SLEEP, payload);

            return err;
        }

        /// <summary>
        /// Check if the Radio On Or Off when The PC or USB slot enter sleep and wakeup again value is TRUE or FALSE.<br>
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// TRUE if turn on radio, FALSE if turn off radio
        /// </returns>
        public bool GetSleepRadioState(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return false;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONFIG_GET_KEEP_RADIOSTATE_DURING_SLEEP);

            // The reply is read as a radio state, so only the three full-function or
            // single-technology states count as on.
            Internal.RADIO_STATE result = (Internal.RADIO_STATE)(int)Converter.ConverterXP.ArrayToUint(buffer, 0);
            bool isRadioON = result == Internal.RADIO_STATE.RADIO_FULL_FUNCTIONALITY ||
                            result == Internal.RADIO_STATE.RADIO_2G_ONLY ||
                            result == Internal.RADIO_STATE.RADIO_3G_ONLY;

            MbmFramework.Debug.Log(Debug.Severity.Info, "isRadioOn: {0}, RADIO_STATE: {1}", isRadioON, result);
            return isRadioON;
        }

        /// <summary>
        /// Sets frequency bands
        /// </summary>
        /// <param name="frequencyBands">A list of FrequencyBand structures with the
        /// requested frequency bands</param>
        /// <returns>
        /// The function returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        public int SetFrequencyBands(System.Collections.Generic.List<FrequencyBand> frequencyBands)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            foreach (FrequencyBand fb in frequencyBands)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(fb));
            }

            byte[] payload = Converter.ConverterXP.FrequencyBandsToPayload(frequencyBands);

            int err = 0;

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SET_FREQUENCY_BANDS, payload);

            return err;
        }

        /// <summary>
        /// Gets current frequency bands
        /// </summary>
        ///<param name="err">Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>A List of FrequencyBand structures with the current frequency bands
        /// </returns>
        public System.Collections.Generic.List<FrequencyBand> GetFrequencyBands(ref int err)
        {
            System.Collections.Generic.List<FrequencyBand> result = new System.Collections.Generic.List<FrequencyBand>();
            if (m_isOpen == false) 
            {
                err = (int)Errors.API_NOT_OPEN;
                return result;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_FREQUENCY_BANDS);

            result = Converter.ConverterXP.PayloadToFrequencyBands(buffer);

            foreach (FrequencyBand fb in result)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(fb));
            }
            return result;
        }

        /// <summary>
        /// Sets the auto connect mode. The auto connect mode specifies the automatic dial up behavior.
        /// </summary>
        /// <param name="connectionMode">The Automatic connection settings</param>
        /// <returns>
        /// Error nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        public int SetAutoConnectionMode(ConnectionMode connectionMode)
        {
            // This client has no auto connection mode support. The call is logged and always
            // rejected.
            MbmFramework.Debug.Log(Debug.Severity.Info, "ConnectionMode: {0}", connectionMode);
            return (int)Errors.FUNCTION_NOT_SUPPORTED;
        }

        /// <summary>
        /// Gets the current autoconnection mode.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>Current autoconnect mode</returns>
        public ConnectionMode GetAutoConnectionMode(ref int err)
        {
            // The result is always Manual together with FUNCTION_NOT_SUPPORTED.
            err = (int)Errors.FUNCTION_NOT_SUPPORTED;
            ConnectionMode result = ConnectionMode.Manual;
            MbmFramework.Debug.Log(Debug.Severity.Info, "ConnectionMode: {0}", result);
            return result;
        }
        #endregion IDevice Public Implementation - Settings

        #region IDevice Public Implementation - Network

        /// <summary>
        /// Starts mobile broadband connection establishment.
        /// </summary>
        /// <param name="type">
        /// Specifies which connection types that should be tried.
        /// </param>
        /// <returns>
        /// Returns 0 for success used instead of WMGetError.
        /// if failure use WMGetError() for a detailed description of the problem.
        /// </returns>
        /// \ingroup dataservices
        public int Connect(ConnectionType type)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "ConnectionType: {0}", type);

            // Dial-up (RAS) connections are refused on this path. Every other type is sent as an
            // NDIS connect.
            if (type == ConnectionType.Ras)
            {
                return (int)Errors.ATTEMPT_SCRIPT_DIALOUT_MODEM_EFAILED;
            }

            int err = 0;
            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONNECT_NDIS);

            return err;
        }

        /// <summary>
        /// Ends an active mobile broadband connection.
        /// </summary>
        /// <returns>
        /// Returns 0 for success used instead of WMGetError.
        /// If failure use WMGetError() for a detailed description of the problem.
        /// </returns>
        /// \ingroup dataservices
        public int Disconnect()
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            int err = 0;
            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_DISCONNECT);

            // After a disconnect request, calculation stops regardless of the request result. This
            // holds whether or not a Disconnected indication follows.
            lock (statDataholder)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "SetStopCalculatingStatistics.");
                statDataholder.SetStopCalculatingStatistics();
            }

            return err;
        }

        /// <summary>
        /// Returns the disconnect cause
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>Disconnect cause</returns>
        /// \ingroup dataservices
        public int GetActivationNetworkError(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return -1;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_DISCONNECT_CAUSE);
            // -1 marks a failed read, so it is distinct from a real cause value of 0.
            if (err != 0) { return -1; }

            // The disconnect cause is the raw first reply word.
            int result = (int)Converter.ConverterXP.ArrayToUint(buffer, 0);

            MbmFramework.Debug.Log(Debug.Severity.Info, "Activation network error: {0}", result);
            return result;
        }

        /// <summary>
        /// Gets the current connection state.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>Current connection state</returns>
        /// \ingroup dataservices
        public ConnectionState GetConnectionState(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return ConnectionState.Disconnected;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_CONNECTION_STATE);

            ConnectionState result = Converter.ConverterXP.ArrayToConnectionState(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "ConnectionState: {0}", result);
            return result;
        }

        /// <summary>
        /// Gets the DataCount structure informing about sent and received bytes since modem was initiated.
        /// </summary>
        /// <param name="err">Output is nonzero if failed (see the enumerated Errors for expected error codes)</param>
        /// <returns>The received and sent bytes still not committed and the total sent and recived bytes since the modem was initiated</returns>
        /// \ingroup dataservices
        public DataCount GetDataCounters(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new DataCount();
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_NETWORK_STATS);
            if (err != 0) { return new DataCount(); }

            DataCount result = Converter.ConverterXP.PayloadToDataCount(buffer, ref err);

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(result));
            return result;
        }

        /// <summary>
        /// Gets the accumulated time and data count.
        /// </summary>
        /// <param name="err">Output is nonzero if failed (see the enumerated Errors for expected error codes)</param>
        /// <returns>The accumulated time and data count</returns>
        public AccumulativeStatistics GetAccumulativeStatistics(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new AccumulativeStatistics();
            }
    
            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_ACC_NETWORK_STATS);
            if (err != 0) { return new AccumulativeStatistics(); }

            AccumulativeStatistics result = Converter.ConverterXP.PayloadToAccumulativeStatistics(buffer, ref err);

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(result));
            return result;
        }

        /// <summary>
        /// Resets all of the accumulated data counters.
        /// </summary>
        /// <param name="err">Output is nonzero if failed (see the enumerated Errors for expected error codes)</param>
        public void ResetAccumulativeStatistics(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return;
            }

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_RESET_ACC_NETWORK_STATS);

            // The local reset is done only when the modem confirmed it. On failure the accumulated
            // values shown keep their old totals.
            if (err == (int)Errors.NO_ERROR)
            {
                // timeSync is still null if statistics were never subscribed. In that case only
                // the event below and the reset flag record the reset.
                if (timeSync != null)
                {
                    timeSync.SetSyncAccumulateStatistics();
                }

                // Subscribers get an immediate sample with the current session values and all
                // accumulated fields zero, without waiting for the next thread tick.
                SendConnectionStatistics(new ConnectionStatisticsEventArgs(statisticsByteTimeArgs.TxBytes,
                                                                           statisticsByteTimeArgs.RxBytes,
                                                                           statisticsByteTimeArgs.TxRate,
                                                                           statisticsByteTimeArgs.RxRate,
                                                                           statisticsByteTimeArgs.Milliseconds,
                                                                           0,
                                                                           0,
                                                                           0,
                                                                           0));

                // The flag is set after the immediate send, so the next thread sample is zeroed as
                // well. This covers a sample that was computed before the reset took effect.
                resetAccumulateStatistics = true;
            }
            else
            {
                MbmFramework.Debug.Log(Debug.Severity.Warning, "Couldn't get accumulate statistics from WmCore. Error code: {0}", err.ToString());
            }
        }

        private void SendConnectionStatistics(ConnectionStatisticsEventArgs args)
        {
            // Only the handler is checked here, not the subscription or open state. This direct
            // send reaches handlers even without StartNotify.
            if (ConnectionStatisticsEvent != null)
            {
                ConnectionStatisticsEvent(this, args);
            }
            else
            {
                MbmFramework.Debug.Log(Debug.Severity.Warning, "ConnectionStatisticsEvent is null. m_isOpen: {0}", m_isOpen);
            }
        }

        /// <summary>
        /// Allows or disallows the device to automatically reconnect to
        /// the Network after it has resumed from sleep mode
        /// </summary>
        /// <param name="allowAutoConnectAfterSleep">Boolean stating if auto connect after sleep should be allowed</param>
        /// <returns>
        /// Returns 0 for success used instead of WMGetError.
        /// if failure use WMGetError() for a detailed description of the problem
        /// </returns>
        /// \ingroup general
        public int SetAutoconnectAfterSleep(bool allowAutoConnectAfterSleep)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "allowAutoConnectAfterSleep: {0}", allowAutoConnectAfterSleep);

            // This setting is sent as a single byte. The other boolean config commands send a
            // 32-bit word.
            byte[] payload = new byte[1];
            payload[0] = Converter.ConverterXP.GetByteFromBool(allowAutoConnectAfterSleep);

            int err = 0;

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONFIG_SET_ALLOW_AUTOCONNECT_AFTER_SLEEP, payload);

            return err;
        }

        /// <summary>
        /// Shows if the device will automatically reconnect to the Network after it has resumed from sleep mode
        /// </summary>
        /// <returns>
        /// A boolean stating if the device is allowed to automatically
        /// reconnect to the Network when resuming from sleep.
        /// </returns>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        public bool GetAutoconnectAfterSleep(ref int err)
        {
            if (m_isOpen == false) 
            {
                err = (int)Errors.API_NOT_OPEN;
                return false;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONFIG_GET_ALLOW_AUTOCONNECT_AFTER_SLEEP);

            bool result = Converter.ConverterXP.ArrayToUint(buffer, 0) == 0 ? false : true;

            MbmFramework.Debug.Log(Debug.Severity.Info, "autoConnect: {0}", result);
            return result;
        }
        #endregion IDevice Public Implementation - Network

        #region IDevice Public Implementation - Signal Strength

        /// <summary>
        /// Get the Received Signal Strength Indication (RSSI) from the modem(trademark).
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>Received Signal Strength Indication (RSSI)</returns>
        public int GetRssiBar(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return 0;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_SYSTEM_INDICATORS);
            // An RSSI of 0 is returned both on error and for a real zero reading. Check err to
            // tell them apart.
            if (err != 0) { return 0; }

            int result = Converter.ConverterXP.PayloadToRssi(buffer, ref err);

            MbmFramework.Debug.Log(Debug.Severity.Info, "RSSI: {0}", result);
            return result;
        }
        #endregion IDevice Public Implementation - Signal Strength

        #region IDevice Public Implementation - DNS enable/disable configuration

        /// <summary>
        /// Gets the connection IP address. 
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>true for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// IP addresses or empty "" if no connection
        /// </returns>
        public string GetIPAddress(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return string.Empty;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_IP_ADDRESS);

            string result = Converter.ConverterXP.ArrayToASCIIString(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "IP address: {0}", result);
            return result;
        }

        /// <summary>
        /// Gets the DNS Address
        /// </summary>
        /// <param name="dns1">Receives the first DNS address or empty ""</param>
        /// <param name="dns2">Receives the second DNS address or empty ""</param>
        /// <returns>Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)</returns>
        public int GetDNSAddress(ref string dns1, ref string dns2)
        {
            int err = (int)Errors.NO_ERROR;
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return err;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_DNS_ADDRESS);

            uint index = 0;
            // The two DNS strings are consecutive in the payload. The shared index advances past
            // the first before the second is read.
            dns1 = Converter.ConverterXP.ArrayToASCIIString(buffer, ref index);
            dns2 = Converter.ConverterXP.ArrayToASCIIString(buffer, ref index);

            MbmFramework.Debug.Log(Debug.Severity.Info, "DNS1: {0}, DNS2: {1}", dns1, dns2);
            return err;
        }

        /// <summary>
        /// Changes the device DNS addresses. 
        /// </summary>
        /// <param name="dns1">The first DNS address or empty ""</param>
        /// <param name="dns2">The second DNS address or empty ""</param>
        /// <returns>Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)</returns>
        public int SetDNSAddress(string dns1, string dns2)
        {
            int err = (int)Errors.NO_ERROR;
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return err;
            }

            MbmFramework.Debug.Log(Debug.Severity.Info, "DNS1: {0}, DNS2: {1}", dns1, dns2);

            byte[] payload = Converter.ConverterXP.ChangeDnsAddressesToPayload(dns1, dns2);

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SET_DNS_ADDRESS, payload);
            return err;
        }
        #endregion

        #region IDevice Public Implementation - Registration Handling


        /// <summary>
        /// Gets the network service indicators
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>The NetworkStatus structure with the network service indications</returns>
        /// \ingroup networkinfo
        public NetworkStatus GetNetworkStatus(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                // hasService is set to false explicitly, so a closed handle reads as no service.
                return new NetworkStatus { hasService = false };
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_NETWORK_STATUS);

            NetworkStatus result = Converter.ConverterXP.PayloadToNetworkStatus(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(result));
            return result;
        }

        /// <summary>
        /// Returns the current PS registration indication
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>Current PS registration indication</returns>
        /// <remarks>The PS registration state is not to be confused with the PS connection state.</remarks>
        public RegistrationType GetPSRegistrationType(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return RegistrationType.Unknown;
            }

            // PS and CS registration come from the same modem reply. Each getter decodes its own
            // part.
            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_REGISTRATION_STATE);

            RegistrationType result = Converter.ConverterXP.PayloadToPSRegistrationType(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "PS regType: {0}", result);
            return result;
        }

        /// <summary>
        /// Returns the current CS registration indication
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>Current CS registration indication</returns>
        public RegistrationType GetCSRegistrationType(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return RegistrationType.Unknown;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_REGISTRATION_STATE);

            RegistrationType result = Converter.ConverterXP.PayloadToCSRegistrationType(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "CS regType: {0}", result);
            return result;
        }
        #endregion IDevice Public Implementation - Registration Handling

        #region IDevice Public Implementation - Network Selection

        /// <summary>
        /// Sets the network selection mode
        /// </summary>
        /// <param name="mode">Automatic (0), Manual (1)</param>
        /// <param name="data">
        /// PLMNData structure containing the Manual PLMN data and the radio to register on.
        /// PLMNs can be received with GetPLMNSelection(), don’t care value for automatic
        /// PLMN selection is -1
        /// </param>
        /// <remarks>WARNING: This function is a blocking-call. Calling this function will block the thread
        /// and will not return until the host have received a response from the Wireless WAN Module.</remarks>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        /// \ingroup networkselectionrequests
        public int SetPLMNSelectionMode(int mode, PLMNData data)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "Mode: {0}, {1}", mode, MbmFramework.Text.String.StructMembersToString(data));

            int err = 0;

            // The payload is validated before anything is sent. A converter error returns at once,
            // and no PLMNSelectionModeEvent is raised.
            byte[] payload = Converter.ConverterXP.SetPlmnModeToPayload(mode, data, ref err);
            if (err != (int)Errors.NO_ERROR) { return err; }

            // Network selection can take minutes, so this request uses a 180000 ms (3 minute)
            // timeout.
            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SET_PLMNSEL_MODE, payload, 180000);

            // The selection mode event is raised locally with the request result, whether it
            // succeeded or failed.
            PLMNSelectionModeEventArgs args = new PLMNSelectionModeEventArgs(err, mode);
            OnPLMNSelectionModeEvent(this, args);

            return err;
        }

        /// <summary>
        /// Gets the current network selection mode
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>Network selection mode</returns>
        /// \ingroup networkinfo
        public int GetPLMNSelectionMode(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return 0;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_PLMNSEL_MODE);

            // The selection mode is the raw first reply word.
            int result = (int)Converter.ConverterXP.ArrayToUint(buffer, 0);
            MbmFramework.Debug.Log(Debug.Severity.Info, "mode: {0}", result);
            return result;
        }

        /// <summary>
        /// Generates a list of available PLMNS, an event is used to get the return of the list.
        /// </summary>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// Subscribe on the PLMNsIdentified event to get the list of available PLMNs.
        /// The list will be returned with the PLMNSIdentified event.
        /// </returns>
        /// \ingroup networkselectionrequests
        public int GetPLMNSelection()
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            int err = 0;

            // The list comes back asynchronously through PLMNsIdentifiedEvent. The return only
            // reports whether the request was queued.
            m_wmCore.SendAsyncRequest(ref err, CommandId.WM_CMD_REQUEST_PLMN_LIST);

            return err;
        }
        #endregion IDevice Public Implementation - Network Selection

        #region IDevice Public Implementation - Signal Strength

        /// <summary>
        /// Activation of signal strength reporting.<br>
        /// If the reporting interval is set the modem(trademark) will send rssi change (bar) to event GetRssiBar <br>
        /// Setting the interval time to 0 disables the fetching of signal strength reporting.
        /// </summary>
        /// <param name="interval">Interval specifies the accuracy in seconds for the measured signal strength, 0-600 seconds </param>
        /// <param name="level">Level specifies a threshold for the signal strength in which the device is supposed to report
        /// a change in signal strength,0-9 according to the values according to the signal strength reporting rssi bar </param>
        /// <remarks>Error will be returned if the device is not powered or if the reset is in progress</remarks>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        /// \ingroup signalstrengthrequests
        public int SetSignalStrengthReporting(int interval, int level)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "interval: {0}, level: {1}", interval, level);

            int err = 0;

            byte[] payload = Converter.ConverterXP.SignalStrengthReportingToPayload(interval, level);
            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SET_RSSI_REPORTING, payload);

            return err;
        }

        /// <summary>
        /// Gets Signal Strength Reporting ( see SetSignalStrengthReporting)
        /// </summary>
        /// <param name="interval">Interval specifies the accuracy in seconds for the measured signal strength, 0-600 seconds</param>
        /// <param name="level">Level specifies a threshold for the signal strength in which the device is supposed to report
        /// a change in signal strength,0-9 according to the values according to the signal strength reporting rssi bar</param>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        /// \ingroup signalstrengthrequests
        public int GetSignalStrengthReporting(ref int interval, ref int level)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            int err = 0;

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_RSSI_REPORTING);

            // Reply layout: interval at offset 0 and level at offset 4, each a 32-bit word.
            interval = (int)Converter.ConverterXP.ArrayToUint(buffer, 0);
            level = (int)Converter.ConverterXP.ArrayToUint(buffer, 4);

            MbmFramework.Debug.Log(Debug.Severity.Info, "interval: {0}, level: {1}", interval, level);

            return err;
        }
        #endregion IDevice Public Implementation - Signal Strength

        #region IDevice Public Implementation - SIM/Pin/Puk Handling
        /// <summary>
        /// Enters the specified Personal Identity number to unlock the SIM card.
        /// </summary>
        /// <param name="mode">
        /// Specifies which lock data the pin code is ment for,
        /// CustomizationCommand, Domain, existing simlock, only the pin card is handled by the function.
        /// </param>
        /// <param name="pin">Personal Identity number (PIN1).</param>
        /// <param name="puk">Not used, set to "".</param>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes).
        /// </returns>
        public int SIMVerify(SimUnlockType mode, string pin, string puk)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            UnlockResult unlockStruct = SIMVerifyEx(mode, pin, puk);

            // A verify raises both the unlock result event and the retry counters event, in that
            // order, before returning.
            SIMUnlockEventArgs args = new SIMUnlockEventArgs(unlockStruct.error);
            OnSIMUnlockEvent(this, args);

            SIMUnlockRetryEventArgs retryArgs = new SIMUnlockRetryEventArgs(unlockStruct.error, unlockStruct.pin, unlockStruct.puk);
            OnSIMUnlockRetryEvent(this, retryArgs);

            return unlockStruct.error;
        }

        /// <summary>
        /// Enters the specified Personal Identity number to unlock the SIM card integer type returned.
        /// </summary>
        /// <param name="mode">
        /// Specifies which lock data the pin code is ment for,
        /// CustomizationCommand, Domain, existing simlock, only the pin card is handled by the function.
        /// </param>
        /// <param name="pin">Personal Identity number (PIN1).</param>
        /// <param name="puk">Not used, set to "".</param>
        /// <returns>
        /// Structure UnlockResult with errors and number of pin and puk retries left.
        /// </returns>
        public UnlockResult SIMVerifyEx(SimUnlockType mode, string pin, string puk)
        {
            if (m_isOpen == false)
            {
                UnlockResult result;
                result.error = (int)Errors.API_NOT_OPEN;
                result.pin = 0;
                result.puk = 0;

                return result;
            }

            byte[] payload = Converter.ConverterXP.VerifyPinToPayload(mode, pin, puk);

            int err = 0;

            uint result1 = 0;
            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_UNLOCK_SIM, payload, ref result1);

            UnlockResult unlockStruct = Converter.ConverterXP.PayloadToUnlockResult(buffer);
            // The error is taken from the command result word and mapped to the API error code. It
            // replaces any error value the payload decoder produced. A nonzero err from the
            // transport takes precedence over the result word.
            unlockStruct.error = (int)Converter.ConverterXP.WMCoreErrorToAPIError((Internal.WMCoreErrors)(int)result1);
            if (err != 0) { unlockStruct.error = err; }
            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(unlockStruct));
            return unlockStruct;
        }

        /// <summary>
        /// Verifies if the SIM is locked, blocked or ready.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// The state of the SIM card
        /// </returns>
        public LockType GetSIMLockState(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return LockType.Unknown;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_SIMLOCK_STATE);

            LockType result = Converter.ConverterXP.PayloadToLockType(buffer, ref err);

            MbmFramework.Debug.Log(Debug.Severity.Info, "LockType: {0}", result);
            return result;
        }

        /// <summary>
        /// Sets the SIM lock to enabled or disabled.
        /// </summary>
        /// <param name="lockType">The SimUnlockType for Simlock that should be enabled or disabled.</param>
        /// <param name="enableLock">True if Simlock is supposed to be enabled and False if it is suposed to be disabled.</param>
        /// <param name="pin">Pin code</param>
        /// <returns>Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes).</returns>
        public int SetSIMLock(SimUnlockType lockType, bool enableLock, string pin)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "SimUnlockType: {0}, enableLock: {1}", lockType, enableLock);

            int err = 0;

            // The current lock state is read first. The enable or disable command is only sent
            // when it would change that state.
            bool isLocked = GetSIMLock(lockType, ref err) == SimlockFacilityState.LockActive;
            if (err != (int)Errors.NO_ERROR) { return err; }

            byte[] payload = Converter.ConverterXP.LockTypeAndPinToPayload(lockType, pin);

            byte[] buffer = null;
            // Enabling an active lock or disabling an inactive one sends nothing. buffer stays
            // null and err keeps the result of the state query.
            if (enableLock && isLocked == false)
            {
                buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_ENABLE_SIMLOCK_FACILITY, payload);
            }
            else if (enableLock == false)
            {
                if (isLocked)
                {
                    buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_DISABLE_SIMLOCK_FACILITY, payload);
                }
            }

            int pin2;
            int puk2;
            // The retry counters are decoded from the command reply, and this also runs when no
            // command was sent and buffer is null.
            Converter.ConverterXP.PayloadToPinPukLeft(buffer, out pin2, out puk2);

            int tempErr = 0;
            // The lock state is read again after the change, so the facility event reports the
            // actual resulting state. A failure of this re-read is kept separate and does not
            // override err.
            isLocked = GetSIMLock(lockType, ref tempErr) == SimlockFacilityState.LockActive;
            FacilityLockEventArgs args = new FacilityLockEventArgs(err, isLocked, pin2);
            OnFacilityLockEvent(this, args);

            // The retry counters are refreshed with a separate query, so the retry event reflects
            // the modem's counts after the attempt.
            UnlockResult unlockResult = GetPinInformation();
            SIMUnlockRetryEventArgs retryArgs = new SIMUnlockRetryEventArgs(unlockResult.error,
                                                                            unlockResult.pin,
                                                                            unlockResult.puk);
            OnSIMUnlockRetryEvent(this, retryArgs);
            return err;
        }

        /// <summary>
        /// Returns the state of the SIM lock
        /// </summary>
        /// <param name="lockType">The SimUnlockType that should be queried.</param>
        /// <param name="err">Output is nonzero if failed (see the enumerated Errors for expected error codes)</param>
        /// <returns>Returns the SimlockFacilityState for the Simlock</returns>
        public SimlockFacilityState GetSIMLock(SimUnlockType lockType, ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return SimlockFacilityState.LockNotAvailable;
            }

            // The lock type's numeric value is sent as the query key.
            byte[] payload = Converter.ConverterXP.UintToArray((uint)lockType);

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_QUERY_SIMLOCK_FACILITY, payload);

            SimlockFacilityState result = Converter.ConverterXP.QuerySimlockPayloadToSimlockFacilityState(buffer);
            MbmFramework.Debug.Log(Debug.Severity.Info, "SimlockFacilityState: {0}", result);
            return result;
        }

        /// <summary>
        /// Sets a new pin code for the SIM.
        /// </summary>
        /// <param name="oldPIN">Old Pin to be replaced. 4 - 8 decimal digits</param>
        /// <param name="newPin">New Pin to replace oldCode. 4 - 8 decimal digits</param>
        /// <returns>Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes).</returns>
        public int SetSIMPassword(string oldPIN, string newPin)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            byte[] payload = Converter.ConverterXP.ChangeSimPasswordToPayload(oldPIN, newPin);
            int err = 0;

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CHANGE_SIM_PASSWORD, payload);

            int pin;
            int puk;
            Converter.ConverterXP.PayloadToPinPukLeft(buffer, out pin, out puk);

            int tempErr = 0;
            // Only the PIN lock is queried here, because a password change only concerns the SIM
            // PIN.
            bool isLocked = GetSIMLock(SimUnlockType.Pin, ref tempErr) == SimlockFacilityState.LockActive;
            FacilityLockEventArgs args = new FacilityLockEventArgs(err, isLocked, pin);
            OnFacilityLockEvent(this, args);

            UnlockResult unlockResult = GetPinInformation();
            SIMUnlockRetryEventArgs retryArgs = new SIMUnlockRetryEventArgs(unlockResult.error,
                                                                            unlockResult.pin,
                                                                            unlockResult.puk);
            OnSIMUnlockRetryEvent(this, retryArgs);

            return err;
        }

        /// <summary>
        /// Returns the current unlock information
        /// </summary>
        /// <returns>The UnlockResult structure contains the errors and number of pin and puk retries left</returns>
        public UnlockResult GetPinInformation()
        {
            UnlockResult result = new UnlockResult();
            // -1 retries marks "unknown" in the result returned for a closed handle.
            result.pin = -1;
            result.puk = -1;

            if (m_isOpen == false)
            {
                result.error = (int)Errors.API_NOT_OPEN;
                return result;
            }

            int err = 0;

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_PIN_INFORMATION);
            int pin;
            int puk;
            Converter.ConverterXP.PayloadToPinPukLeft(buffer, out pin, out puk);

            result.error = err;
            result.pin = pin;
            result.puk = puk;

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(result));

            return result;
        }
        #endregion IDevice Public Implementation - SIM/Pin/Puk Handling

        #region IDevice Public Implementation - Profile handling

        /// <summary>
        /// Sets current profile, this profile will be used next time you connect
        /// </summary>
        /// <param name="id">Profile id to set as current profile</param>
        /// <returns>
        /// Error nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        /// \ingroup setprofileconnectionprofilerequest
        public int SetCurrentProfile(int id)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "id: {0}", id);
            // The id is sent as its unsigned 32-bit pattern, so a negative id becomes a large
            // value.
            byte[] payload = Converter.ConverterXP.UintToArray((uint)id);

            int err = 0;

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PROFILE_SET_CURRENT, payload);

            return err;
        }

        /// <summary>
        /// Gets the current profile or the profile you was using the last time you connected
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// CurrentProfile structure containing the current profile and a
        /// boolean to indicate that it is the last connect profile
        /// </returns>
        /// \ingroup getprofileconnectionprofilerequests
        public CurrentProfile GetCurrentProfile(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new CurrentProfile();
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PROFILE_GET_CURRENT);
            if (err != 0) { return new CurrentProfile(); }

            CurrentProfile result = Converter.ConverterXP.PayloadToCurrentProfile(buffer, ref err);

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(result));
            return result;
        }

        /// <summary>
        /// Add profile to modem(trademark) database
        /// </summary>
        /// <param name="newProfile">Profile to be added</param>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>ProfileId of the added profile</returns>
        public int AddProfile(MBM.Profile newProfile, ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return -1;
            }

            // The id is forced to -1 so that the profile update command creates a new entry. The
            // new id is read from the reply. The caller's Profile may see this change if Profile
            // is a reference type.
            newProfile.id = -1;
            byte[] payload = Converter.ConverterXP.ProfileToPayload(newProfile);

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PROFILE_UPDATE, payload);

            // The created profile id is the first 32-bit word of the reply.
            int profileId = (int)Converter.ConverterXP.ArrayToUint(buffer, 0);

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}, id: {1}", MbmFramework.Text.String.StructMembersToString(newProfile), profileId);

            return profileId;
        }

        /// <summary>
        /// Returns all profiles as an array of Profiles structures
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>ArrayList of Profile Structures</returns>
        public System.Collections.ArrayList GetProfileList(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new System.Collections.ArrayList();
            }

            bool isExtendedProfile = true;
            
            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PROFILE_GET_EXTENDED_LIST);
            // Only "not supported" triggers the fallback to the basic profile list. Any other
            // error on the extended list returns an empty list.
            if (err == (int)Errors.FUNCTION_NOT_SUPPORTED)
            {
                isExtendedProfile = false;
                buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PROFILE_GET_LIST);
            }
            if (err != 0) { return new System.Collections.ArrayList(); }

            // The flag tells the converter which of the two list layouts the buffer uses.
            System.Collections.ArrayList result = Converter.ConverterXP.PayloadToProfileList(buffer, ref err, isExtendedProfile);

            return result;
        }

        /// <summary>
        /// Modify profile in the modem(trademark) database
        /// </summary>
        /// <param name="modifiedProfile">Profile with the modified data</param>
        /// <returns>
        /// Error nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        public int ModifyProfile(MBM.Profile modifiedProfile)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(modifiedProfile));

            byte[] payload = Converter.ConverterXP.ProfileToPayload(modifiedProfile);

            int err = 0;

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PROFILE_UPDATE, payload);

            // The reply word is read and discarded. The return value is just the request error.
            Converter.ConverterXP.ArrayToUint(buffer, 0);

            return err;
        }

        /// <summary>
        /// Deletes a profile from the modem(trademark) database
        /// </summary>
        /// <param name="id">
        /// Profile id to delete
        /// </param>
        /// <returns>
        /// Error nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        public int DeleteProfile(int id)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "id: {0}", id);

            byte[] payload = Converter.ConverterXP.UintToArray((uint)id);

            int err = 0;

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PROFILE_DELETE, payload);

            return err;
        }

        /// <summary>
        /// Opens a list of profiles from a file
        /// </summary>
        /// <param name="path">Path to file containing the profiles to import</param>
        /// <param name="alreadyExistingProfiles">
        /// A comma separated list of all profiles that already existed with the
        /// same name that were not changed/imported
        /// </param>
        /// <param name="overwrittenProfiles">
        /// A comma separated list of profiles that already existed but were overwritten
        /// </param>
        /// <returns>Error nonzero if failed (see the enumerated Errors for expected error codes)</returns>
        public int OpenImportedProfileList(string path, ref string alreadyExistingProfiles, ref string overwrittenProfiles)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            int err = 0;

            // The import path goes to the modem service as a Unicode string, so paths with
            // non-ASCII characters are preserved.
            byte[] payload = Converter.ConverterXP.StringToUnicodePayload(path);

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PROFILE_IMPORT_LIST, payload);

            uint index = 0;
            // The two comma-separated name lists follow each other in the reply, read through one
            // shared index.
            alreadyExistingProfiles = Converter.ConverterXP.ArrayToASCIIString(buffer, ref index);
            overwrittenProfiles = Converter.ConverterXP.ArrayToASCIIString(buffer, ref index);

            return err;
        }
        #endregion IDevice Public Implementation - Profile handling

        #region IDevice Public Implementation - IGPS handling
        /// <summary>
        /// Gets GPS port.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>GPS Port-number, value 0-9 if no port found</returns>
        public int GetGPSPort(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return -1;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_GPS_COMPORT);

            // The port number is the first reply word, and -1 marks a closed handle.
            int result = (int)Converter.ConverterXP.ArrayToUint(buffer, 0);
            MbmFramework.Debug.Log(Debug.Severity.Info, "port: {0}", result);
            return result;
        }
       
        /// <summary>
        /// Activates the modem(trademark) integrated GPS.
        /// </summary>
        /// <param name="mode">GPSMode selection, Standalone(0x02), Mobile Assisted(0x04), Mobile Based(0x08)</param>
        /// <param name="fixInterval">The interval at which position updates should occur <br>
        ///                   0 - single fix, 1-3600 continuous tracking session completing 1 fix /fixInterval seconds.</param>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        /// \ingroup gpsrequests
        public int EnableGPS(GPSMode mode, int fixInterval)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "GPSMode: {0}, fixInterval: {1}", mode, fixInterval);

            int err = 0;

            // Mode and fix interval are validated by the converter. An invalid combination returns
            // its error without sending anything.
            byte[] payload = Converter.ConverterXP.EnableGpsToArray(mode, fixInterval, ref err);
            if (err != (int)Errors.NO_ERROR) { return err; }

            // GPS control is asynchronous. The outcome arrives later through the GPS state and
            // status events.
            m_wmCore.SendAsyncRequest(ref err, CommandId.WM_CMD_GPS_CONTROL, payload);

            return err;
        }

        /// <summary>
        /// Deactivates the modem(trademark) integrated GPS.
        /// </summary>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        /// \ingroup gpsrequests
        public int DisableGPS()
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            // A zero control word turns the GPS off.
            byte[] payload = Converter.ConverterXP.UintToArray(0);

            int err = 0;

            m_wmCore.SendAsyncRequest(ref err, CommandId.WM_CMD_GPS_CONTROL, payload);

            return err;
        }

        /// <summary>
        /// Sets the mode for the integrated GPS. If the mode does not match the requested mode the
        /// GPS will restart with the new mode.
        /// </summary>
        /// <param name="mode">Mode selection (Disabled, Standalone, Mobile Assisted, Mobile Based)</param>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        /// \ingroup gpsrequests
        public int SetGPSMode(GPSMode mode)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            int err = 0;

            GpsState state = GetGpsState(ref err);
            if (err != (int)Errors.NO_ERROR) return err;

            // Changing the mode restarts the GPS with the current fix interval. An unchanged mode
            // sends nothing.
            if (state.gpsMode != mode)
            {
                err = EnableGPS(mode, state.fixInterval);
            }

            return err;
        }

        /// <summary>
        /// Returns the GPS working mode
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>GPS working mode</returns>
        /// \ingroup gpsinfo
        public GPSMode GetGPSMode(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return GPSMode.Disabled;
            }

            // Mode and fix interval are both read from one GPS state query.
            return GetGpsState(ref err).gpsMode;
        }

        /// <summary>
        /// Sets the fix interval for the integrated GPS. If the fix interval does not match the requested fix interval the
        /// GPS will restart with the new fix interval.
        /// </summary>
        /// <param name="fixInterval">The interval at which position updates should occur <br>
        ///                   0 - single fix, 1-3600 continuous tracking session completing 1 fix /fixInterval seconds.</param>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        /// \ingroup gpsrequests
        public int SetGPSFixInterval(int fixInterval)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            int err = 0;

            GpsState state = GetGpsState(ref err);
            if (err != (int)Errors.NO_ERROR) return err;

            // Changing the interval re-enables the GPS with its current mode. An unchanged
            // interval sends nothing.
            if (state.fixInterval != fixInterval)
            {
                err = EnableGPS(state.gpsMode, fixInterval);
            }

            return err;
        }

        /// <summary>
        /// Returns the GPS fix interval
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>GPS Fix Interval in seconds</returns>
        /// \ingroup getgpsinfoinfo
        public int GetGPSFixInterval(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return -1;
            }

            return GetGpsState(ref err).fixInterval;
        }

        /// <indication>Gets the state of the GPS</indication>
        /// <param name="err">Output is nonzero if failed (see the enumerated Errors for expected error codes)</param>
        /// <returns>Returns GpsState indicating the GPS state</returns>
        public GpsState GetGpsState(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new GpsState();
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_GPS_STATE);
            // On a transport error the payload is not decoded, and a default state is returned.
            if (err != (int)Errors.NO_ERROR) { return new GpsState(); }

            GpsState result = Converter.ConverterXP.PayloadToGpsState(buffer, ref err);
            
            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(result));
            return result;
        }

        /// <summary>
        /// Gets the configuration for GPS assited support
        /// </summary>
        /// <indication>Reads the current GPS assisted issistance parameters</indication>
        /// <param name="err">Output is nonzero if failed (see the enumerated Errors for expected error codes)</param>
        /// <returns>A GpsSuplConfig structure with the configuration</returns>
        public GpsSuplConfig GetGpsSuplConfig(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new GpsSuplConfig();
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_GPS_SUPL_CONFIG);
            if (err != (int)Errors.NO_ERROR) { return new GpsSuplConfig(); }

            GpsSuplConfig result = Converter.ConverterXP.PayloadToGpsSuplConfig(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(result));
            return result;
        }

        /// <summary>
        /// Sets the configuration for GSP assisted GPS support
        /// </summary>
        /// <indication>Updates the configuration of GPS assisted GPS support</indication>
        /// <param name="config">The configuration for GPS assisted support</param>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        public int SetGpsSuplConfig(GpsSuplConfig config)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(config));

            int err = 0;

            byte[] payload = Converter.ConverterXP.GpsSuplConfigToArray(config);

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SET_GPS_SUPL_CONFIG, payload);

            return err;
        }

        /// <summary>
        /// Gets the current hardware GPS support. Not all hardware is supposed to support all different GPSModes.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>A GPSSupport object containing a list with supported modes</returns>
        public GpsSupport GetGpsSupport(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new GpsSupport();
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_GPS_SUPPORT);

            GpsSupport result = Converter.ConverterXP.PayloadToGpsSupport(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(result));
            return result;
        }

        /// <summary>
        /// Send a verification on a server request for connection
        /// </summary>
        /// <indication><br>
        /// Module dependent! Not supported on U2300.<br>
        /// Sends a GpsSuplNotification verification</indication>
        /// <param name="p_messageID">
        /// ID of the corresponding gpsnotification
        /// </param>
        /// <param name="p_allow">
        /// Allow (true) or deny (false) the connection
        /// </param>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        /// \ingroup gpsrequests
        public int VerifySuplNotification(int p_messageID, bool p_allow)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            int err = 0;

            byte[] payload = Converter.ConverterXP.GpsSuplNotifyAnswereToPayload(p_messageID, p_allow);

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GPS_SUPL_NOTIF_RESP, payload);

            MbmFramework.Debug.Log(Debug.Severity.Info, "messageID: {0}, allow: {1}, error: {2}", p_messageID, p_allow, err);
            return err;
        }

        /// <summary>
        /// Get configuration for the GPS autosensing.
        /// </summary>
        /// <returns>Returns GpsAutoSensingConfig structure with all configuration values.</returns>
        public GpsAutoSensingConfig GetGpsAutoSensingConfig(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new GpsAutoSensingConfig();
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_GPS_AUTOSENSING);
            if (err != (int)Errors.NO_ERROR) { return new GpsAutoSensingConfig(); }

            GpsAutoSensingConfig result = Converter.ConverterXP.PayloadToGpsAutoSensingConfig(buffer);
            
            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(result));
            return result;
        }

        /// <summary>
        /// Set configuration for the GPS autosensing.
        /// </summary>
        /// <param name="config">A GpsAutoSensingConfig structure with all configuration values.</param>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        public int SetGpsAutoSensingConfig(GpsAutoSensingConfig config)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(config));

            int err = 0;

            byte[] payload = Converter.ConverterXP.GpsAutoSensingConfigToPayload(config);

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SET_GPS_AUTOSENSING, payload);

            return err;
        }

        /// <summary>
        /// Requests a position fix from the GPS. Depending on the GPS configuration and the statute the GPS might or might not
        /// return a coherent position.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>Returns a Position structure containing the position</returns>
        public Position GetGpsPosition(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new Position();
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GPS_GET_POSITION);

            Position result = Converter.ConverterXP.PayloadToPosition(buffer);
            
            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(result));
            return result;
        }

        /// <summary>
        /// Enable asssisted GPS event
        /// </summary>
        /// <indication>
        /// Enables the GPS assisted data request and the GPS assistance data needed event
        /// </indication>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        /// \ingroup gpsrequests
        public int EnableAssistedGpsDataEvent()
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            int err = 0;

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GPS_ENABLE_ASSISTANCE_DATA_EVENT);

            return err;
        }

        /// <summary>
        /// Disable assisted gps event
        /// </summary>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        /// \ingroup gpsrequests
        public int DisableAssistedGpsDataEvent()
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            int err = 0;

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GPS_DISABLE_ASSISTANCE_DATA_EVENT);

            return err;
        }

        /// <indication>
        /// Read the GPS assitance data state
        /// </indication>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// Returns AssistedGpsDataEventState state
        /// </returns>
        public AssistedGpsDataEventState GetAssistedGpsDataEventState(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return AssistedGpsDataEventState.Disabled;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GPS_GET_ASSISTANCE_DATA_EVENT_STATE);

            // The state comes back as the first 32-bit word.
            AssistedGpsDataEventState result = (AssistedGpsDataEventState)(int)Converter.ConverterXP.ArrayToUint(buffer, 0);
            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", result);
            return result;
        }

        /// <summary>
        /// Allows the assisted GPS data server to communicate with the module.
        /// </summary>
        /// <param name="allow">Allow(true) or Deny (false) the assisted GPS data server to communicate with the module.</param>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        /// \ingroup gpsrequests
        public int AllowAssistedGpsDataDownload(bool allow)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            int err = 0;

            byte[] payload = Converter.ConverterXP.UintToArray(allow ? 1u : 0);

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GPS_ALLOW_ASSISTANCE_DATA_DOWNLOAD, payload);

            MbmFramework.Debug.Log(Debug.Severity.Info, "allow: {0}, error: {1}", allow, err);
            return err;
        }
        #endregion IDevice Public Implementation - IGPS handling

        #region IDevice Public Implementation - SMS
        /// <summary>
        /// Get short message stored in specified index.
        /// </summary>
        /// <param name="index">>Index number in the message storage, between first and last index in the storage</param>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        public SMSContent GetSMS(int index, ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new SMSContent();
            }

            byte[] payload = Converter.ConverterXP.SmsToKeyPayload(index);

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_READ_MSG, payload);
            if (err != (int)Errors.NO_ERROR) { return new SMSContent(); }

            SMSContent result = Converter.ConverterXP.PayloadToSms(buffer);
            
            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(result));
            return result;
        }

        /// <summary>
        /// Get list of all saved shortMessages in the storage
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        public System.Collections.Generic.List<SMSContent> GetSMSList(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new System.Collections.Generic.List<SMSContent>();
            }

            // The read-all command is sent with a parameter of 4. The message list can be large,
            // so this request uses a 60000 ms (one minute) timeout.
            byte[] payload = Converter.ConverterXP.UintToArray(4);

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_READ_ALL_MSG,payload, 60000);
                          
            System.Collections.Generic.List<SMSContent> result = Converter.ConverterXP.PayloadToSmsList(buffer);

            foreach (SMSContent content in result)
            {
               MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(content));
            }

            return result;
        }

        /// <summary>
        /// Sends a short message
        /// </summary>
        /// <param name="sms">Short message to send</param>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        public int SendSMS(SMSContent sms, ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return -1;
            }

            byte[] payload = Converter.ConverterXP.SmsToSendSavePayload(sms);

            // SMS send is asynchronous. The returned value is the delivery reference of the queued
            // request, and the final outcome comes through SMSSentEvent.
            int deliveryReference = m_wmCore.SendAsyncRequest(ref err, CommandId.WM_CMD_SMS_SEND_MSG, payload);

            int i = deliveryReference;
            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}, delivery reference: {1}", MbmFramework.Text.String.StructMembersToString(sms), i);
            return i;
        }

        /// <summary>
        /// Send a stored short message
        /// </summary>
        /// <param name="index">Index of the stored short message that should be sent</param>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        public int SendStoredSMS(int index, ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return -1;
            }

            byte[] payload = Converter.ConverterXP.SmsToKeyPayload(index);

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_SEND_STORED_MSG, payload);

            // The message reference is the first word of the reply.
            int messageRef = (int)Converter.ConverterXP.ArrayToUint(buffer, 0);
            MbmFramework.Debug.Log(Debug.Severity.Info, "Index: {0}, messageReference: {1}", index, messageRef);
            return messageRef;
        }

        /// <summary>
        /// Save short message
        /// </summary>
        /// <param name="sms">Message that should be saved</param>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        public int SaveSMS(SMSContent sms, ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return -1;
            }

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(sms));

            byte[] payload = Converter.ConverterXP.SmsToSendSavePayload(sms);

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_SAVE_MSG, payload);

            // The reply word is returned as the storage result of the save.
            int m = (int)Converter.ConverterXP.ArrayToUint(buffer, 0);
            return m;
        }

        /// <summary>
        /// Delete stored short message
        /// </summary>
        /// <param name="index">Index of shortmessage in storage that should be deleted</param>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>Message with status nonzero if failed (see the enumerated Errors for expected error codes)</returns>
        public int DeleteSMS(int index, ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return 0;
            }

            MbmFramework.Debug.Log(Debug.Severity.Info, "Index: {0}", index);

            // A single message is deleted by index. The bulk overload passes 0 as the index
            // together with its delete parameter.
            byte[] payload = Converter.ConverterXP.SmsDeleteToPayload(SMSDeleteParameter.Index, index);

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_DELETE_MSG, payload);

            // The reply word is returned as the delete status, separate from err.
            int returnStatus = (int)Converter.ConverterXP.ArrayToUint(buffer, 0);
            return returnStatus;
        }

        /// <summary>
        /// Check status for short message storage, total available storage and used storage
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        public SMSStorageStatus GetSMSStorageStatus(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new SMSStorageStatus();
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_SMS_STORAGE_STATUS_MSG);

            SMSStorageStatus result = Converter.ConverterXP.PayloadToSMSStorageStatus(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(result));
            return result;
        }

        /// <summary>
        /// Gets the number of unread messages
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        public SMSUnreadMsg GetNbrOfNewSMS(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new SMSUnreadMsg();
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_UNREAD_PDUS);

            SMSUnreadMsg result = Converter.ConverterXP.PayloadToSMSUnreadMsg(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(result));
            return result;
        }

        /// <summary>
        /// Gets the short message configuration
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>A structure with the sms configuration</returns>
        public SMSConfig GetSMSConfig(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new SMSConfig();
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_GET_CONFIG);

            SMSConfig result = Converter.ConverterXP.PayloadToSMSConfig(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(result));
            return result;
        }

        /// <summary>
        /// Sets the short message configuration
        /// </summary>
        /// <param name="smsConfig">The short message configuration</param>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        public int SetSMSConfig(SMSConfig smsConfig)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(smsConfig));

            byte[] payload = Converter.ConverterXP.SMSConfigToPayload(smsConfig);

            int err = 0;

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_SET_CONFIG, payload);

            return err;
        }

         /// <summary>
        /// Sets the short message configuration to default
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>A structure with the sms configuration</returns>
        public SMSConfig SetSMSDefaultConfig(ref int err)
        {
            // Unlike the other getters, a closed handle returns a default config without setting
            // err.
            if (m_isOpen == false)
            {
                return new SMSConfig();
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SET_DEFAULT_SMS_SETTINGS_MSG);

            SMSConfig result = Converter.ConverterXP.PayloadToSMSConfig(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(result));
            return result;
        }

        /// <summary>
        /// Sets the SMS mode
        /// </summary>
        /// <indication>Enables or disables SMS usage</indication>
        /// <param name="mode">Off, On, Read only</param>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        public int SetSMSMode(SMSMode mode)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "SMSMode: {0}", mode);

            byte[] payload = Converter.ConverterXP.UintToArray((uint)mode);

            int err = 0;

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_ENABLE, payload);

            return err;
        }

        /// <summary>
        /// Get short message in PDU format stored in specified index.
        /// </summary>
        /// <param name="index">Index number in the message storage, between first and last index in the storage,
        /// integer type value unsigned e.g. 1, 2, 3 ..., </param>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        public SMSPdu GetSMS_PDU(int index, ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new SMSPdu();
            }

            byte[] payload = Converter.ConverterXP.SmsToKeyPayload(index);

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_READ_PDU, payload);
            if (err != (int)Errors.NO_ERROR) { return new SMSPdu(); }

            SMSPdu result = Converter.ConverterXP.PayloadToSMSPdu(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}, index: {1}", MbmFramework.Text.String.StructMembersToString(result), index);
            return result;
        }

        /// <summary>
        /// Get list of all short messages in PDU format in the storage specified by read param.
        /// </summary>
        /// <param name="readParam">SMSReadParameter specifying the sms readincoming messages, unread messages,
        /// read messages or sent messages</param>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        public System.Collections.Generic.List<SMSPdu> GetSMSList_PDU(SMSReadParameter readParam, ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new System.Collections.Generic.List<SMSPdu>();
            }

            byte[] payload = Converter.ConverterXP.UintToArray((uint)readParam);

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_READ_ALL_PDU, payload);

            System.Collections.Generic.List<SMSPdu> result = Converter.ConverterXP.PayloadToSmsPduList(buffer);
            foreach (SMSPdu content in result)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(content));
            }

            return result;
        }

        /// <summary>
        /// Sends a short message in PDU format
        /// </summary>
        /// <param name="sms">Short message to send</param>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes),
        /// PDUNotSupported 2004 if Password (PIN) required or No service 2101, No reply 2102, or Network busy 2103
        /// </param>
        public int SendSMS_PDU(SMSPdu sms, ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return -1;
            }

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(sms));

            byte[] payload = Converter.ConverterXP.PduToSendSavePayload(sms);

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_SEND_PDU, payload);

            // The send reply must be exactly one 32-bit message reference. Any other length is
            // reported as INTEGER_OVERFLOW with -1.
            if (buffer.Length != 4)
            {
                err = (int)Errors.INTEGER_OVERFLOW;
                return -1;
            }

            int result = (int)Converter.ConverterXP.ArrayToUint(buffer, 0);
            return result;
        }

        /// <summary>
        /// Send a stored short message in PDU alternative
        /// </summary>
        /// <param name="index">Index of the stored short message that should be sent</param>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes),
        /// PDUNotSupported 2004 if Password (PIN) required <br>
        /// NoServiceService 2101, NoReplyService 2102, or NetworkBusyNetwork 2103 errors will be returned
        /// </param>
        public int SendStoredSMS_PDU(int index, ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return -1;
            }

            byte[] payload = Converter.ConverterXP.SmsToKeyPayload(index);

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_SEND_STORED_PDU, payload);

            int messageRef = (int)Converter.ConverterXP.ArrayToUint(buffer, 0);
            MbmFramework.Debug.Log(Debug.Severity.Info, "Index: {0}, messageReference: {1}", index, messageRef);
            return messageRef;
        }

        /// <summary>
        /// Save short message
        /// </summary>
        /// <param name="sms">Message that should be saved in PDU format</param>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        public int SaveSMS_PDU(SMSPdu sms, ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return -1;
            }

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(sms));

            byte[] payload = Converter.ConverterXP.PduToSendSavePayload(sms);

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_SAVE_PDU, payload);

            int m = (int)Converter.ConverterXP.ArrayToUint(buffer, 0);
            return m;
        }

        /// <summary>
        /// Delete stored short message
        /// </summary>
        /// <param name="index">Index of shortmessage in storage that should be deleted,
        /// integer type value unsigned e.g. 1, 2, 3 ..., </param>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>Message with status nonzero if failed (see the enumerated Errors for expected error codes)</returns>
        public int DeleteSMS_PDU(int index, ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return 0;
            }

            MbmFramework.Debug.Log(Debug.Severity.Info, "Index: {0}", index);

            byte[] payload = Converter.ConverterXP.SmsDeleteToPayload(SMSDeleteParameter.Index, index);

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_DELETE_PDU, payload);

            int returnStatus = (int)Converter.ConverterXP.ArrayToUint(buffer, 0);
            return returnStatus;
        }

        /// <summary>
        /// Delete stored short messages
        /// </summary>
        /// <param name="deleteParam">Specifies which messages to delete,
        /// DeleteRead read SMS messages and sent mobile originated SMS messages
        /// DeleteAll all messages</param>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>Message with status nonzero if failed (see the enumerated Errors for expected error codes)</returns>
        public int DeleteSMS_PDU(SMSDeleteParameter deleteParam, ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return 0;
            }

            MbmFramework.Debug.Log(Debug.Severity.Info, "SMSDeleteParameter: {0}", deleteParam);

            // Bulk delete selects the messages by parameter, with index 0.
            byte[] payload = Converter.ConverterXP.SmsDeleteToPayload(deleteParam, 0);

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_DELETE_PDU, payload);

            int returnStatus = (int)Converter.ConverterXP.ArrayToUint(buffer, 0);
            return returnStatus;
        }

        /// <summary>
        /// Set preferred short message storage sequence
        /// </summary>
        /// <returns>Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)</returns>
        public int SetPreferredSmsStorage(SmsStorage mem1, SmsStorage mem2, SmsStorage mem3)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "Storage1: {0}, Storage2: {1}, Storage3: {2}", mem1, mem2, mem3);

            byte[] payload = Converter.ConverterXP.SetPreferredSmsStorageToPayload(mem1, mem2, mem3);

            int err = 0;

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SMS_PREFERRED_STORAGE, payload);

            return err;
        }

        /// <summary>
        /// Check short message storage status, total available storage and used storage
        /// Check stop alert (maximum amount of stored SMS), message received since last check
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>Five integers specifying total, used and status of the storage </returns>
        public SmsStorageStatusPdu GetSmsStorageStatus_PDU(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new SmsStorageStatusPdu();
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_SMS_STORAGE_STATUS_PDU);

            SmsStorageStatusPdu result = Converter.ConverterXP.PayloadToSMSStorageStatusPdu(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(result));
            return result;
        }

        /// <summary>
        /// Get default Service Center Number
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        public string GetSmsServiceCenterNumber(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return string.Empty;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_SERVICE_CENTER_NUMBER);

            string result = Converter.ConverterXP.ArrayToASCIIString(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "Number: {0}", result);
            return result;
        }

        /// <summary>
        /// Returns the sms connection type
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>SMSConnectionType SMSConnectionTypeCSPrefered,
        /// SMSConnectionTypePSPrefered,SMSConnectionTypeCSOnly and SMSConnectionTypePSOnly</returns>
        public SMSConnectionType GetSmsConnectionType(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return SMSConnectionType.CSPrefered;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_GET_SMS_SERVICE);

            // The reply word is cast straight to the enum. Unknown values pass through unchecked.
            SMSConnectionType result = (SMSConnectionType)(int)Converter.ConverterXP.ArrayToUint(buffer, 0);
            
            MbmFramework.Debug.Log(Debug.Severity.Info, "SMSConnectionType: {0}", result);
            return result;
        }

        /// <summary>
        /// Sets what connection that should be used to deliver sms's
        /// </summary>
        /// <param name="type">The connection type that should be used to deliver sm1s</param>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        public int SetSmsConnectionType(SMSConnectionType type)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "SMSConnectionType: {0}", type);

            // The connection type is sent as its numeric enum value.
            byte[] type1 = Converter.ConverterXP.UintToArray((uint)type);

            int err = 0;
            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_SET_SMS_SERVICE, type1);

            return err;
        }
        #endregion IDevice Public Implementation - SMS

        #region IDevice Public Implementation - Phonebook
        /// <summary>
        /// Get the phone book from module.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>
        /// Phone book in a list of strings
        /// </returns>
        public System.Collections.Generic.List<PhoneBookPost> GetPhoneBook(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                // A closed handle returns null instead of an empty list, so callers must check for
                // null here.
                return null;
            }

            // Reading the whole phonebook can be slow, so an empty payload is sent with a 300000
            // ms (five minute) timeout.
            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PB_READ_ALL, new byte[0], 300000);

            System.Collections.Generic.List<PhoneBookPost> result = Converter.ConverterXP.PayloadToPhoneBook(buffer);

            foreach (PhoneBookPost post in result)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(post));
            }

            return result;
        }

        /// <summary>
        /// Delete post in phonebook.
        /// </summary>
        /// <param name="post">
        /// PhoneBookPost info.
        /// </param>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        public int DeletePostInPhoneBook(PhoneBookPost post)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(post));

            int err = 0;

            // Phonebook entries are deleted by their storage index only. The other fields of the
            // post are only logged.
            byte[] payload = Converter.ConverterXP.UintToArray((uint)post.index);

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PB_DELETE_ENTRY, payload);

            return err;
        }

        /// <summary>
        /// Save number in phonebook.
        /// </summary>
        /// <param name="post"></param>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        public int SavePostToPhoneBook(PhoneBookPost post)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(post));

            int err = 0;

            byte[] payload = Converter.ConverterXP.PhoneBookToSavePayload(post);

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PB_WRITE_ENTRY, payload);

            return err;
        }

        /// <summary>
        /// Check status for stored phone book numbers, total available storage and used storage
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>Four integers specifying total and used of the storage </returns>
        public PhoneBookStorageStatus GetPhoneBookStorageStatus(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new PhoneBookStorageStatus();
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PB_GET_STOREINFO);

            PhoneBookStorageStatus result = Converter.ConverterXP.PayloadToPhoneBookStorageStatus(buffer);

            MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.StructMembersToString(result));
            return result;
        }
        #endregion IDevice Public Implementation - Phonebook


        #region IDevice Public Implementation - Secure Software Update

        /// <summary>
        /// Verifies the Admin/Operator in SSheadset
        /// </summary>
        /// <indication>
        /// Verifies certificate when it has been reported as unknown
        /// </indication>
        /// <param name="p_messageID">
        /// ID of MessageRecived
        /// </param>
        /// <param name="p_allow">
        /// Allow (true) or deny (false) the recived certificate
        /// </param>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        /// \ingroup ssrequests
        public int VerifyUnknownCertificate(int p_messageID, bool p_allow)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            int err = 0;

            byte[] payload = Converter.ConverterXP.CertificateUnknownAnswerToPayload(p_messageID, p_allow);

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CERTIFICATE_UNKNOWN_RESP, payload);

            MbmFramework.Debug.Log(Debug.Severity.Info, "messageID: {0}, allow: {1}, error: {2}", p_messageID, p_allow, err);
            return err;
        }
        /// <summary>
        /// Verifies the load of provisioning document
        /// </summary>
        /// <indication>
        /// Verifies the recived provisioning document and lets the module know if the document is secured or not.
        /// If the document is secured a correct pin code must be provided.
        /// </indication>
        /// <param name="p_messageID">
        /// ID of MessageRecived
        /// </param>
        /// <param name="p_allow">
        /// Load document 1/Don't load document 0
        /// </param>
        /// <param name="pin">
        /// If document is secured this field must contain a correct pin code.
        /// </param>
        /// <returns>
        /// Returns 0 for success nonzero if failed (see the enumerated Errors for expected error codes)
        /// </returns>
        public int VerifyProvisioningDocument(int p_messageID, bool p_allow, string pin)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            int err = 0;

            byte[] payload = Converter.ConverterXP.VerifyProvisioningDocumentToPayload(p_messageID, p_allow, pin);

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_PROVISIONING_DOCUMENT_RESP, payload);

            MbmFramework.Debug.Log(Debug.Severity.Info, "messageID: {0}, allow: {1}, error: {2}", p_messageID, p_allow, err);
            return err;
        }

        #endregion
        #region IDevice Public Implementation - Shutdown WirelessWAN State

        /// <summary>
        /// Sets the radio state at device shutdown.
        /// </summary>
        ///<param name="keepRadioState">
        /// TRUE the radio state at shut down, FALSE knowledge of the radio state is discarded and the radio is switched off.
        ///</param>
        /// <remarks>Error will be returned if the device is not powered or if the reset is in progress.</remarks>
        /// <returns>Nonzero if failed (see the enumerated Errors for expected error codes)</returns>
        public int SetShutdownRadioState(bool keepRadioState)
        {
            if (m_isOpen == false) return (int)Errors.API_NOT_OPEN;

            MbmFramework.Debug.Log(Debug.Severity.Info, "keepRadioState: {0}", keepRadioState);

            // 1 keeps the radio state across shutdown and 0 discards it.
            byte[] payload = Converter.ConverterXP.UintToArray(keepRadioState ? 1u : 0);

            int err = 0;

            m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONFIG_SET_KEEP_RADIOSTATE_DURING_SHUTDOWN, payload);

            return err;
        }

        /// <summary>
        /// Check to see what radio state is stored at device shutdown.
        /// </summary>
        /// <param name="err">
        /// Output is nonzero if failed (see the enumerated Errors for expected error codes)
        /// </param>
        /// <returns>TRUE the radio state at shut down, FALSE knowledge of the radio state is discarded and the radio is switched off.</returns>
        public bool GetShutdownRadioState(ref int err)
        {
            if (m_isOpen == false)
            {
                err = (int)Errors.API_NOT_OPEN;
                return false;
            }

            byte[] buffer = m_wmCore.SendSyncRequest(ref err, CommandId.WM_CMD_CONFIG_GET_KEEP_RADIOSTATE_DURING_SHUTDOWN);

            // Any nonzero reply word means the radio state is kept.
            bool result = Converter.ConverterXP.ArrayToUint(buffer, 0) == 0 ? false : true;

            MbmFramework.Debug.Log(Debug.Severity.Info, "keepRadioState: {0}", result);
            return result;
        }
        #endregion IDevice Public Implementation - Shutdown WirelessWAN State

        #endregion IDevice Public Implementation

        private DataCount GetConnectionTimeFromWMCore()
        {
            int err = 0;
            // The error is discarded. A failed read gives an empty DataCount, which then serves as
            // the baseline.
            DataCount dataCount = GetDataCounters(ref err);

            return dataCount;
        }

        private AccumulativeStatistics GetAccumulativeStatisticsFromWmCore()
        {
            int err = 0;
            // The error is discarded, so a failed read seeds zero accumulated totals.
            AccumulativeStatistics accStat = GetAccumulativeStatistics(ref err);

            return accStat;
        }

        /// <summary>
        /// Called from the bytes thread. The cached args keep the latest byte counts and rates so
        /// that time ticks, a disconnect and a reset can report them without a new modem query.
        /// </summary>
        void statBytesThread_StatisticsByte(ConnectionStatisticsEventArgs args)
        {
            statisticsByteTimeArgs.TxBytes = args.TxBytes;
            statisticsByteTimeArgs.RxBytes = args.RxBytes;
            statisticsByteTimeArgs.TxRate = args.TxRate;
            statisticsByteTimeArgs.RxRate = args.RxRate;
            statisticsByteTimeArgs.Milliseconds = args.Milliseconds;
            statisticsByteTimeArgs.AccumulateRxBytes = args.AccumulateRxBytes;
            statisticsByteTimeArgs.AccumulateTxBytes = args.AccumulateTxBytes;
            statisticsByteTimeArgs.AccumulateTime = args.AccumulateTime;
            MbmFramework.Text.String.PrintInformation("SendStatisticsData.Bytes", statisticsByteTimeArgs.ToLogString(), false, false, false);
            SendConnectionStatisticsEvent(args);
        }

        /// <summary>
        /// Called from the time thread. Only the first tick of a connection takes its byte counts
        /// from the time thread. Later ticks reuse the counts and rates last cached from the bytes
        /// thread, so time and bytes in one event can come from different samples.
        /// </summary>
        void statTimeThread_StatisticsTime(Events.StatisticsTimeArgs args)
        {
            ConnectionStatisticsEventArgs valueToSend = null;
            
            if (args.FirstUpdate)
            {
                valueToSend = new ConnectionStatisticsEventArgs(
                    args.TxBytes,
                    args.RxBytes,
                    statisticsByteTimeArgs.TxRate,
                    statisticsByteTimeArgs.RxRate,
                    args.Milliseconds,
                    args.AccumulateTxBytes,
                    args.AccumulateRxBytes,
                    args.AccumulateTime,
                    0);
                // The first time-thread counts become the cache. The bytes thread overwrites them
                // on its next sample.
                statisticsByteTimeArgs.RxBytes = args.RxBytes;
                statisticsByteTimeArgs.TxBytes = args.TxBytes;
            }
            else
            {
                valueToSend = new ConnectionStatisticsEventArgs(
                    statisticsByteTimeArgs.TxBytes,
                    statisticsByteTimeArgs.RxBytes,
                    statisticsByteTimeArgs.TxRate,
                    statisticsByteTimeArgs.RxRate,
                    args.Milliseconds,
                    args.AccumulateTxBytes,
                    args.AccumulateRxBytes,
                    args.AccumulateTime,
                    0);
            }
            MbmFramework.Text.String.PrintInformation("SendStatisticsData.Time", statisticsByteTimeArgs.ToLogString(), false, false, false);
            // The elapsed time is cached after logging, so the log line shows the previous tick's
            // time next to the cached counters.
            statisticsByteTimeArgs.Milliseconds = args.Milliseconds;
            SendConnectionStatisticsEvent(valueToSend);
        }

        private void SendConnectionStatisticsEvent(ConnectionStatisticsEventArgs args)
        {
            // A reset of the accumulated counters applies to exactly one outgoing statistics
            // event. The flag is consumed here, so only the next sample after the reset carries
            // zero totals. Later samples carry the values the threads compute from the
            // resynchronized baseline.
            if (resetAccumulateStatistics)
            {
                resetAccumulateStatistics = false;
                args.AccumulateRxBytes = 0;
                args.AccumulateTxBytes = 0;
                args.AccumulateTime = 0;
            }

            // Statistics samples go through the same dispatcher as modem events, so the
            // subscription and handler checks in OnConnectionStatisticsEvent apply to them too.
            CoreEventArgs coreEvent = new CoreEventArgs(EventType.ConnectionStatisticsEvent, args);
            EventManager_CoreEvent(this, coreEvent);
        }

        
        #region MemberEventProcessing

        private Connection.ConnectionTimeSynchronizer timeSync;

        private void EventManager_CoreEvent(object sender, CoreEventArgs e)
        {
            // Statistics events are logged at Detailed severity only, since they arrive
            // continuously. All other events are logged at Info.
            if (e.EventType == EventType.ConnectionStatisticsEvent)
            {
                MbmFramework.Debug.Log(Debug.Severity.Detailed, e.EventType.ToString());
            }
            else
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, e.EventType.ToString());
            }

            // Event types without a case here are ignored. A new EventType needs a case, a
            // forwarder and a handler field to reach callers.
            switch (e.EventType)
            {
                case EventType.DeviceInsertedEvent:
                    // The payload is cast with as. A payload of the wrong type reaches the
                    // forwarder as null.
                    DeviceInsertedEventArgs dEvent = e.EventArgs as DeviceInsertedEventArgs;
                    OnCardInserted(this, dEvent);
                    break;

                case EventType.DeviceCommunicatingEvent:
                    DeviceCommunicatingEventArgs cEvent = e.EventArgs as DeviceCommunicatingEventArgs;
                    OnCommunicating(this, cEvent);
                    break;

                case EventType.ConnectionStatusEvent:
                    ConnectionStatusEventArgs csEvent = e.EventArgs as ConnectionStatusEventArgs;
                    OnConnectionStatusEvent(this, csEvent);
                    break;

                case EventType.ConnectionStatisticsEvent:
                    ConnectionStatisticsEventArgs csvEvent = e.EventArgs as ConnectionStatisticsEventArgs;
                    OnConnectionStatisticsEvent(this, csvEvent);
                    break;

                case EventType.SIMLockStatusEvent:
                    SIMLockStatusEventArgs sslsEvent = e.EventArgs as SIMLockStatusEventArgs;
                    OnSIMLockStatusEvent(this, sslsEvent);
                    break;

                case EventType.SIMUnlockEvent:
                    SIMUnlockEventArgs s2EventHndling = e.EventArgs as SIMUnlockEventArgs;
                    OnSIMUnlockEvent(this, s2EventHndling);
                    break;

                case EventType.SIMUnlockRetryEvent:
                    SIMUnlockRetryEventArgs sura = e.EventArgs as SIMUnlockRetryEventArgs;
                    OnSIMUnlockRetryEvent(this, sura);
                    break;

                case EventType.FacilityLockEvent:
                    FacilityLockEventArgs fslsEvent = e.EventArgs as FacilityLockEventArgs;
                    OnFacilityLockEvent(this, fslsEvent);
                    break;

                case EventType.RadioEvent:
                    RadioEventArgs rEvent = e.EventArgs as RadioEventArgs;
                    OnRadioEvent(this, rEvent);
                    break;

                case EventType.SignalStrengthEvent:
                    SignalStrengthEventArgs ssEvent = e.EventArgs as SignalStrengthEventArgs;
                    OnSignalStrengthEvent(this, ssEvent);
                    break;

                case EventType.NetworkStatusEvent:
                    NetworkStatusEventArgs nsEvent = e.EventArgs as NetworkStatusEventArgs;
                    OnNetworkServiceEvent(this, nsEvent);
                    break;

                case EventType.PSRegistrationTypeChangedEvent:
                    RegistrationTypeChangedEventArgs rtcEvent = e.EventArgs as RegistrationTypeChangedEventArgs;
                    OnPSRegistrationTypeChangedEvent(this, rtcEvent);
                    break;

                case EventType.CSRegistrationTypeChangedEvent:
                    RegistrationTypeChangedEventArgs rtcEvent2 = e.EventArgs as RegistrationTypeChangedEventArgs;
                    OnCSRegistrationTypeChangedEvent(this, rtcEvent2);
                    break;

                case EventType.PLMNsIdentifiedEvent:
                    PLMNsIdentifiedEventArgs pidEvent = e.EventArgs as PLMNsIdentifiedEventArgs;
                    OnPLMNsIdentifiedEvent(this, pidEvent);
                    break;

                case EventType.PLMNSelectionModeEvent:
                    PLMNSelectionModeEventArgs selEvent = e.EventArgs as PLMNSelectionModeEventArgs;
                    OnPLMNSelectionModeEvent(this, selEvent);
                    break;

                case EventType.GPSDeviceFoundEvent:
                    GPSDeviceFoundEventArgs gpsdfEvent = e.EventArgs as GPSDeviceFoundEventArgs;
                    OnGPSDeviceFoundEvent(this, gpsdfEvent);
                    break;

                case EventType.GPSStatusEvent:
                    GPSStatusEventArgs gpssEvent = e.EventArgs as GPSStatusEventArgs;
                    OnGPSStatusEvent(this, gpssEvent);
                    break;

                case EventType.GPSModeChangedEvent:
                    GPSModeChangedEventArgs gpsmcEvent = e.EventArgs as GPSModeChangedEventArgs;
                    OnGPSModeChangedEvent(this, gpsmcEvent);
                    break;

                case EventType.SMSRecivedEvent:
                    SMSRecivedEventArgs smsReciveEvent = e.EventArgs as SMSRecivedEventArgs;
                    OnSMSRecivedEvent(this, smsReciveEvent);
                    break;

                case EventType.SMSSentEvent:
                    SMSSentEventArgs smsSendEvent = e.EventArgs as SMSSentEventArgs;
                    OnSmsSentEvent(this, smsSendEvent);
                    break;

                case EventType.SMSMemoryFullEvent:
                    SMSMemoryFullEventArgs smsFull = e.EventArgs as SMSMemoryFullEventArgs;
                    OnSMSMemoryFullEvent(this, smsFull);
                    break;

                case EventType.ProfileStatusChangedEvent:
                    ProfileStatusChangedEventArgs csStatusEvent = e.EventArgs as ProfileStatusChangedEventArgs;
                    OnProfileStatusChangedEvent(this, csStatusEvent);
                    break;

                case EventType.SMSRecivedDeliveryReportEvent:
                    SMSRecivedDeliveryReportEventArgs smsDev = e.EventArgs as SMSRecivedDeliveryReportEventArgs;
                    OnSMSRecivedDeliveryReportEvent(this, smsDev);
                    break;

                case EventType.SMSRecivedClassZeroEvent:
                    SMSRecivedClassZeroEventArgs smsClassZeroEvent = e.EventArgs as SMSRecivedClassZeroEventArgs;
                    OnSMSRecivedClassZeroEvent(this, smsClassZeroEvent);
                    break;

                case EventType.SMSRecivedPDUEvent:
                    SMSRecivedPDUEventArgs sms = e.EventArgs as SMSRecivedPDUEventArgs;
                    OnSMSRecivedPDUEvent(this, sms);
                    break;

                case EventType.WirelessDisableStateChanged:
                    WirelessDisableStateChangedEventArgs wdscEvent = e.EventArgs as WirelessDisableStateChangedEventArgs;
                    OnWirelessDisableStateChangedEvent(this, wdscEvent);
                    break;

                case EventType.GpsSuplNotify:
                    GPSSuplNotifyEventArgs gssneEvent = e.EventArgs as GPSSuplNotifyEventArgs;
                    OnGpsSuplNotifyEvent(this, gssneEvent);
                    break;

                case EventType.GpsStateChangedEvent:
                    GPSStateChangedEventArgs gpsscEvent = e.EventArgs as GPSStateChangedEventArgs;
                    OnGPSStateChangedEventArgsEvent(this, gpsscEvent);
                    break;

                case EventType.ManuellPLMNSelectionAllowedChanged:
                    ManuelPLMNSelectionAllowedChangedEventArgs manuelEvent = e.EventArgs as ManuelPLMNSelectionAllowedChangedEventArgs;
                    OnManuelPLMNSelectionAllowedChanged(this, manuelEvent);
                    break;

                case EventType.SATUpdatedNotification:
                    SATUpdatedNotificationEventArgs satEvent = e.EventArgs as SATUpdatedNotificationEventArgs;
                    OnSATUpdatedNotificationEvent(this, satEvent);
                    break;

                case EventType.CertificateUnknown:
                    CertificateUnknownEventArgs certunkownevent = e.EventArgs as CertificateUnknownEventArgs;
                    OnCertificateUnknownEvent(this, certunkownevent);
                    break;

                case EventType.GenericUpdaterEvent:
                    GenericUpdaterEventArgs guEvent = e.EventArgs as GenericUpdaterEventArgs;
                    OnGenericUpdaterEvent(this, guEvent);
                    break;

                case EventType.ProvisioningDocumentRecivedEvent:
                    ProvisioningDocumentRecivedEventArgs prodoc = e.EventArgs as ProvisioningDocumentRecivedEventArgs;
                    OnProvisioningDocumentRecivedEvent(this, prodoc);
                    break;

                case EventType.GpsSuplConfigUpdatedEvent:
                    GpsSuplConfigUpdatedEventArgs gssce = e.EventArgs as GpsSuplConfigUpdatedEventArgs;
                    OnGpsSuplConfigUpdatedEvent(this, gssce);
                    break;

                case EventType.ChannelUpdate:
                    ChannelUpdateEventArgs chue = e.EventArgs as ChannelUpdateEventArgs;
                    OnChannelUpdateEventArgs(this, chue);
                    break;
                case EventType.SIMInsertedEvent:
                    SIMInsertedEventArgs siminsert = e.EventArgs as SIMInsertedEventArgs;
                    OnSIMInsertedEvent(this, siminsert);
                    break;
                case EventType.AssistedGpsDataEvent:
                    AssistedGpsDataEventArgs assist = e.EventArgs as AssistedGpsDataEventArgs;
                    OnAssistedGpsDataEvent(this, assist);
                    break;
            }
        }

        private bool NotificationON(EventType e)
        {
            // This is a linear search of the subscription list. The list only ever holds each type
            // once, because StartNotify skips duplicates.
            return toBeNotified.Contains(e);
        }
        #endregion MemberEventProcessing

        #region EventHandling
        #region CoreEventHandling
        //EventHandling towards source core;
        private void OnCardInserted(object sender, DeviceInsertedEventArgs e)
        {
            // Every forwarder needs three things: an open handle, a StartNotify subscription for
            // the type, and a registered handler. Registering a handler alone delivers nothing.
            if (m_isOpen && NotificationON(EventType.DeviceInsertedEvent) && DeviceInsertedEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                DeviceInsertedEvent(this, e);
            }
            else
            {
                // Only the device inserted forwarder logs a dropped event, with the reason fields,
                // to help trace missing insert notifications.
                MbmFramework.Debug.Log(Debug.Severity.Info, "A DeviceInserted event was NOT sent, Eventhandler exist: {0}, Is Notification on {1}, DeviceInserted: {2}",
                    DeviceInsertedEvent != null, NotificationON(EventType.DeviceInsertedEvent), e.IsInserted);
            }
        }

        private void OnCommunicating(object sender, DeviceCommunicatingEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.DeviceCommunicatingEvent) && DeviceCommunicatingEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                DeviceCommunicatingEvent(this, e);
            }
        }

        private void OnSIMUnlockEvent(object sender, SIMUnlockEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SIMUnlockEvent) && SIMUnlockStatusEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SIMUnlockStatusEvent(this, e);
            }
        }

        private void OnSIMUnlockRetryEvent(object sender, SIMUnlockRetryEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SIMUnlockRetryEvent) && SIMUnlockRetryEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SIMUnlockRetryEvent(this, e);
            }
        }

        private void OnRadioEvent(object sender, RadioEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.RadioEvent) && RadioEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                RadioEvent(this, e);
            }
        }

        private void OnSignalStrengthEvent(object sender, SignalStrengthEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SignalStrengthEvent) && SignalStrengthEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SignalStrengthEvent(this, e);
            }
        }

        private void OnNetworkServiceEvent(object sender, NetworkStatusEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.NetworkStatusEvent) && NetworkStatusEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                NetworkStatusEvent(this, e);
            }
        }

        private void OnPSRegistrationTypeChangedEvent(object sender, RegistrationTypeChangedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.PSRegistrationTypeChangedEvent) && PSRegistrationTypeChangedEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                PSRegistrationTypeChangedEvent(this, e);
            }
        }

        private void OnCSRegistrationTypeChangedEvent(object sender, RegistrationTypeChangedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.CSRegistrationTypeChangedEvent) && CSRegistrationTypeChangedEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                CSRegistrationTypeChangedEvent(this, e);
            }
        }

        void OnConnectionStatusEvent(object sender, ConnectionStatusEventArgs e)
        {
            //Need to lock through the function in order for event to be synchronized.
            lock (statDataholder)
            {
                if (m_isOpen && NotificationON(EventType.ConnectionStatusEvent) && ConnectionStatusEvent != null)
                {
                    MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                    ConnectionStatusEvent(this, e);
                }
            }

            // The statistics update runs even when nobody subscribed to ConnectionStatusEvent,
            // because it has its own subscription check.
            EventToUpdateStatistics(e);
        }

        internal void EventToUpdateStatistics(ConnectionStatusEventArgs e)
        {
            //Need to lock through the function in order for event to be synchronized.
            lock (statDataholder)
            {
                // Statistics are only driven while someone has both subscribed through StartNotify
                // and registered a handler. Without that, connection state changes leave the data
                // holder untouched.
                if (m_isOpen && NotificationON(EventType.ConnectionStatisticsEvent) && ConnectionStatisticsEvent != null)
                {
                    if (e.State == ConnectionState.Connected)
                    {
                        DataCount dataCount = GetConnectionTimeFromWMCore();
                        
                        MbmFramework.Debug.Log(Debug.Severity.Info, "Connected. SetStartCalculatingStatistics. SyncData: HasSynchronize: {3}. Rx={0}, Tx={1}, Time={2}", 
                            dataCount.RxBytes, dataCount.TxBytes, dataCount.Milliseconds, timeSync.HasSynchronize);

                        statDataholder.SetStartCalculatingStatistics();
                        // The pause between starting the calculation and showing it in the GUI
                        // gives the statistics threads time to take their first sample, so the
                        // first figure shown is not a stale or zero one. The statDataholder lock
                        // is held during the wait, so the statistics threads and other callers
                        // that lock it wait too.
                        System.Threading.Thread.Sleep(300);
                        statDataholder.SetStartShowGui();

						// The baseline counters are taken only once per connection. HasSynchronize
						// is cleared again on disconnect, so a repeated Connected indication in
						// the same session does not restart the byte and time counts.
						if (timeSync.HasSynchronize == false)
                        {
                            statisticsByteTimeArgs.ResetArgs();
                            timeSync.SetSyncEvent(dataCount);
                        }

                    }
                    else if ((e.State == ConnectionState.Disconnected) || (e.State == ConnectionState.Unkonown))
                    {
                        MbmFramework.Debug.Log(Debug.Severity.Info, "Disconnected. SetStopCalculatingStatistics.");
                        statDataholder.SetStopCalculatingStatistics();

						// Clearing the flag here makes the next Connected indication resynchronize
						// the time and byte baseline from the modem counters.
						timeSync.HasSynchronize = false;

                        ConnectionStatisticsEventArgs newConnectionStatisticsEvent;

						// On disconnect the last known byte counts, elapsed time and accumulated
						// totals are sent once more with both rates forced to zero. This keeps the
						// final view frozen instead of showing the last nonzero rate.
						newConnectionStatisticsEvent = new ConnectionStatisticsEventArgs(
                                                 statisticsByteTimeArgs.TxBytes,
                                                 statisticsByteTimeArgs.RxBytes,
                                                 0,
                                                 0,
                                                 statisticsByteTimeArgs.Milliseconds,
                                                 statisticsByteTimeArgs.AccumulateTxBytes,
                                                 statisticsByteTimeArgs.AccumulateRxBytes,
                                                 statisticsByteTimeArgs.AccumulateTime,
                                                 0); //errorBitmask

						// The cached rates are zeroed after the event args are built. A later time
						// tick then reports zero throughput instead of reusing the rate from
						// before the disconnect.
						statisticsByteTimeArgs.TxRate = 0;
						statisticsByteTimeArgs.RxRate = 0;

                        SendConnectionStatisticsEvent(newConnectionStatisticsEvent);
                    }
                }
            }
        }

        void OnConnectionStatisticsEvent(object sender, ConnectionStatisticsEventArgs e)
        {
            // Statistics samples are forwarded without logging, because they arrive every tick.
            if (m_isOpen && NotificationON(EventType.ConnectionStatisticsEvent) && ConnectionStatisticsEvent != null)
            {
                ConnectionStatisticsEvent(this, e);
            }
        }

        private void OnSIMLockStatusEvent(object sender, SIMLockStatusEventArgs e)
        {
            // For SIM states that can still be unlocked or are ready, the retry counters are
            // pushed first. Blocked, missing or other SIMs skip this, because the counters are not
            // useful there.
            if (e.Lock != LockType.Blocked && e.Lock != LockType.NoSim && e.Lock != LockType.Other)
            {
                // Reading the PIN information issues a synchronous modem request while this event
                // is being handled.
                UnlockResult unlockResult = GetPinInformation();
                SIMUnlockRetryEventArgs retryArgs = new SIMUnlockRetryEventArgs(unlockResult.error,
                                                                                unlockResult.pin,
                                                                                unlockResult.puk);
                OnSIMUnlockRetryEvent(this, retryArgs);

                if (e.Lock == LockType.Ready)
                {
                    int error = 0;
                    bool isLocked = GetSIMLock(SimUnlockType.Pin, ref error) == SimlockFacilityState.LockActive;
                    // When the device reports an API/device mismatch for the PIN lock query, the
                    // PIN lock is treated as active.
                    isLocked = error == (int)Errors.MISMATCH_API_CALL_DEVICE ? true : isLocked;

                    OnFacilityLockEvent(this, new FacilityLockEventArgs(error, isLocked, unlockResult.pin));
                }
            }

            // The lock status event itself is sent after the derived retry and facility events, so
            // subscribers receive the counters before the state.
            if (m_isOpen && NotificationON(EventType.SIMLockStatusEvent) && SIMLockStatusEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SIMLockStatusEvent(this, e);
            }

            // Reaching Ready refreshes the cached IMSI, so Imsi is current once the SIM is
            // unlocked.
            if (e.Lock == LockType.Ready)
            {
                int err = 0;
                GetIMSI(ref err);
            }
        }

        private void OnFacilityLockEvent(object sender, FacilityLockEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.FacilityLockEvent) && FacilityLockEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                FacilityLockEvent(this, e);
            }
        }

        private void OnPLMNsIdentifiedEvent(object sender, PLMNsIdentifiedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.PLMNsIdentifiedEvent) && PLMNsIdentifiedEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                PLMNsIdentifiedEvent(this, e);
            }
        }

        private void OnPLMNSelectionModeEvent(object sender, PLMNSelectionModeEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.PLMNSelectionModeEvent) && PLMNSelectionModeEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                PLMNSelectionModeEvent(this, e);
            }
        }

        private void OnGPSDeviceFoundEvent(object sender, GPSDeviceFoundEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.GPSDeviceFoundEvent) && GPSDeviceFoundEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                GPSDeviceFoundEvent(this, e);
            }
        }

        private void OnGPSStatusEvent(object sender, GPSStatusEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.GPSStatusEvent) && GPSStatusEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                GPSStatusEvent(this, e);
            }
        }

        private void OnGPSModeChangedEvent(object sender, GPSModeChangedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.GPSModeChangedEvent) && GPSModeChangedEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                GPSModeChangedEvent(this, e);
            }
        }

        private void OnSMSRecivedEvent(object sender, SMSRecivedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SMSRecivedEvent) && SMSRecivedEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SMSRecivedEvent(this, e);
            }
        }

        /// <summary>
        /// Requests new network counters asynchronously. The reply arrives through the core event
        /// path, not as a return value.
        /// </summary>
        private void OnDataCountTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            int err = 0;
            m_wmCore.SendAsyncRequest(ref err, CommandId.WM_CMD_GET_NETWORK_STATS);
        }

        private void OnProfileStatusChangedEvent(object sender, ProfileStatusChangedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.ProfileStatusChangedEvent) && ProfileStatusChangedEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                ProfileStatusChangedEvent(this, e);
            }
        }

        private void OnSMSMemoryFullEvent(object sender, SMSMemoryFullEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SMSMemoryFullEvent) && SMSMemoryFullEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SMSMemoryFullEvent(this, e);
            }
        }

        private void OnSmsSentEvent(object sender, SMSSentEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SMSSentEvent) && SMSSentEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SMSSentEvent(this, e);
            }
        }

        private void OnSMSRecivedClassZeroEvent(object sender, SMSRecivedClassZeroEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SMSRecivedClassZeroEvent) && SMSRecivedClassZeroEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SMSRecivedClassZeroEvent(this, e);
            }
        }

        private void OnSMSRecivedDeliveryReportEvent(object sender, SMSRecivedDeliveryReportEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SMSRecivedDeliveryReportEvent) && SMSRecivedDeliveryReportEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SMSRecivedDeliveryReportEvent(this, e);
            }
        }

        private void OnSMSRecivedPDUEvent(object sender, SMSRecivedPDUEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SMSRecivedPDUEvent) && SMSRecivedPDUEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SMSRecivedPDUEvent(this, e);
            }
        }

        private void OnWirelessDisableStateChangedEvent(object sender, WirelessDisableStateChangedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.WirelessDisableStateChanged) && WirelessDisableStateChangedEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                WirelessDisableStateChangedEvent(this, e);
            }
        }

        private void OnGpsSuplNotifyEvent(object sender, GPSSuplNotifyEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.GpsSuplNotify) && GPSSuplNotifyEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                GPSSuplNotifyEvent(this, e);
            }
        }

        private void OnGPSStateChangedEventArgsEvent(object sender, GPSStateChangedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.GpsStateChangedEvent) && GPSStateChangedEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                GPSStateChangedEvent(this, e);
            }
        }

        private void OnManuelPLMNSelectionAllowedChanged(object sender, ManuelPLMNSelectionAllowedChangedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.ManuellPLMNSelectionAllowedChanged) && ManuelPLMNSelectionAllowedChangedEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                ManuelPLMNSelectionAllowedChangedEvent(this, e);
            }
        }

        private void OnSATUpdatedNotificationEvent(object sender, SATUpdatedNotificationEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SATUpdatedNotification) && SATUpdatedNotificationEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SATUpdatedNotificationEvent(this, e);
            }
        }

        private void OnCertificateUnknownEvent(object sender, CertificateUnknownEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.CertificateUnknown) && CertificateUnknownEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));

                CertificateUnknownEvent(this, e);
            }
        }

        private void OnGenericUpdaterEvent(object sender, GenericUpdaterEventArgs e)
        {
           // The address payload is only logged, and failures in that logging are caught, so a
           // malformed payload never stops forwarding. For DNS events the payload is expected to
           // be a string array of at least two entries.
           try 
	        { 
                MbmFramework.Debug.Log(Debug.Severity.Info, "GenericUpdateEventType = {0}", e.Type);
                if (e.Type == GenericUpdaterEventType.DNSAddress || e.Type == GenericUpdaterEventType.DNSAddressChanged)
                {
                    string[] addr = e.Data as string[];
                    MbmFramework.Debug.Log(Debug.Severity.Info, "DNS = {0}, DNS = {1}", addr[0], addr[1]);
                }
                else if (e.Type == GenericUpdaterEventType.IPAddress || e.Type == GenericUpdaterEventType.IPAddressChanged)
                {
                    string addr = e.Data as string;
                    MbmFramework.Debug.Log(Debug.Severity.Info, "IP = {0}", addr);
                }
	        }
	        catch (Exception ex) 
	        { 
                MbmFramework.Debug.Log(Debug.Severity.Info, "Exception: Type = {0}, Message = {1}", ex.GetType(), ex.Message);
	        }

            if (m_isOpen && NotificationON(EventType.GenericUpdaterEvent) && GenericUpdaterEvent != null)
            {
                GenericUpdaterEvent(this, e);
            }
        }

        private void OnProvisioningDocumentRecivedEvent(object sender, ProvisioningDocumentRecivedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.ProvisioningDocumentRecivedEvent) && ProvisioningDocumentRecivedEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));

                ProvisioningDocumentRecivedEvent(this, e);
            }
        }

        private void OnGpsSuplConfigUpdatedEvent(object sender, GpsSuplConfigUpdatedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.GpsSuplConfigUpdatedEvent) && GpsSuplConfigUpdatedEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                GpsSuplConfigUpdatedEvent(this, e);
            }
        }

        /// <summary>
        /// The ChannelUpdate forwarder follows the same three checks as every other forwarder.
        /// </summary>
        private void OnChannelUpdateEventArgs(WMCoreClient wMCoreClient, ChannelUpdateEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.ChannelUpdate) && ChannelUpdateEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));

                ChannelUpdateEvent(this, e);
            }
        }

        private void OnSIMInsertedEvent(object sender, SIMInsertedEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.SIMInsertedEvent) && SIMInsertedEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                SIMInsertedEvent(this, e);
            }
        }
        
        private void OnAssistedGpsDataEvent(object sender, AssistedGpsDataEventArgs e)
        {
            if (m_isOpen && NotificationON(EventType.AssistedGpsDataEvent) && AssistedGpsDataEvent != null)
            {
                MbmFramework.Debug.Log(Debug.Severity.Info, "{0}", MbmFramework.Text.String.PropertiesToString(e));
                AssistedGpsDataEvent(this, e);
            }
        }

        #endregion CoreEventHandling
        #endregion EventHandling
    }
}
