/*
 * Declares what an application can do with a mobile broadband module: lifecycle, event
 * subscription, device and network queries, radio, connection, SIM, profiles, GPS, SMS, phone book
 * and, through ModuleUpgrade, firmware upgrade. Two result styles run side by side. Queries such
 * as GetIMEI return their data and pass a second int back through ref int err. Commands such as
 * Connect take no err and return an int. Events are keyed by EventType: RegisterCallback and
 * DeregisterCallback attach or detach typed handlers, while StartNotify and StopNotify take the
 * EventType alone.
 */
using System.Collections;
using System.Collections.Generic;

namespace Calvalin.MBM
{
    /// <summary>
    /// Interface to a mobile broadband module.
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// Open, Close and Dispose are plain members here. IDevice does not extend IDisposable, so
        /// a variable typed as IDevice cannot go in a using statement, and Dispose has to be called
        /// explicitly.
        /// </summary>
        int Open();
        void Close();
        void Dispose();
        int RequestStatusReport();
        int Reset();
        /// <summary>
        /// These take only an EventType and no handler, so they work per event kind, while
        /// RegisterCallback and DeregisterCallback below work per handler.
        /// </summary>
        int StartNotify(EventType e);
        int StopNotify(EventType e);

        /// <summary>
        /// Each overload pairs an EventType with one delegate type, but the compiler checks only
        /// the delegate type and never whether the EventType matches it, so RadioEvent with a
        /// SignalStrengthEventhandler compiles. A lambda with untyped parameters is ambiguous here
        /// unless its body binds for just one argument type; a method group or typed parameters
        /// avoids that.
        /// </summary>
        int RegisterCallback(EventType e, DeviceInsertedEventhandler handler);
        int RegisterCallback(EventType e, DeviceCommunicatingEventhandler handler);
        int RegisterCallback(EventType e, RadioEventhandler handler);
        int RegisterCallback(EventType e, ConnectionStatusEventhandler handler);
        int RegisterCallback(EventType e, ConnectionStatisticsEventhandler handler);
        int RegisterCallback(EventType e, SignalStrengthEventhandler handler);
        int RegisterCallback(EventType e, NetworkStatusEventhandler handler);
        /// <summary>
        /// There is one RegistrationTypeChangedEventhandler overload, while EventType has both
        /// PSRegistrationTypeChangedEvent and CSRegistrationTypeChangedEvent, so at this interface
        /// only the EventType argument tells the two apart.
        /// </summary>
        int RegisterCallback(EventType e, RegistrationTypeChangedEventhandler handler);
        int RegisterCallback(EventType e, SIMLockStatusEventhandler handler);
        int RegisterCallback(EventType e, SIMUnlockEventhandler handler);
        int RegisterCallback(EventType e, SIMUnlockRetryEventhandler handler);
        int RegisterCallback(EventType e, FacilityLockEventhandler handler);
        int RegisterCallback(EventType e, PLMNSIdentifiedEventhandler handler);
        int RegisterCallback(EventType e, PLMNSelectionModeEventhandler handler);
        int RegisterCallback(EventType e, GPSDeviceFoundEventhandler handler);
        int RegisterCallback(EventType e, GPSStatusEventhandler handler);
        int RegisterCallback(EventType e, GPSModeChangedEventhandler handler);
        int RegisterCallback(EventType e, SMSRecivedEventhandler handler);
        int RegisterCallback(EventType e, SMSSentEventhandler handler);
        int RegisterCallback(EventType e, SMSMemoryFullEventhandler handler);
        int RegisterCallback(EventType e, ProfileStatusChangedEventhandler handler);
        int RegisterCallback(EventType e, SMSRecivedDeliveryReportEventhandler handler);
        int RegisterCallback(EventType e, SMSRecivedClassZeroEventhandler handler);
        int RegisterCallback(EventType e, SMSRecivedPDUEventhandler handler);
        int RegisterCallback(EventType e, WirelessDisableStateChangedEventhandler handler);
        int RegisterCallback(EventType e, GPSSuplNotifyEventhandler handler);
        int RegisterCallback(EventType e, GPSStateChangedEventhandler handler);
        int RegisterCallback(EventType e, ManuelPLMNSelectionAllowedChangedEventhandler handler);
        int RegisterCallback(EventType e, SATUpdatedNotificationEventhandler handler);
        int RegisterCallback(EventType e, CertificateUnknownEventhandler handler);
        int RegisterCallback(EventType e, GenericUpdaterEventhandler handler);
        int RegisterCallback(EventType e, ProvisioningDocumentRecivedEventhandler handler);
        int RegisterCallback(EventType e, GpsSuplConfigUpdatedEventhandler handler);
        int RegisterCallback(EventType e, ChannelUpdateEventHandler handler);
        int RegisterCallback(EventType e, SIMInsertedEventhandler handler);
        int RegisterCallback(EventType e, AssistedGpsDataEventhandler handler);

        /// <summary>
        /// Deregistration lists the same 36 delegate types in the same order as registration, so a
        /// handler goes back through the overload matching the type it was registered with, along
        /// with the same EventType.
        /// </summary>
        int DeregisterCallback(EventType e, DeviceInsertedEventhandler handler);
        int DeregisterCallback(EventType e, DeviceCommunicatingEventhandler handler);
        int DeregisterCallback(EventType e, RadioEventhandler handler);
        int DeregisterCallback(EventType e, ConnectionStatusEventhandler handler);
        int DeregisterCallback(EventType e, ConnectionStatisticsEventhandler handler);
        int DeregisterCallback(EventType e, SignalStrengthEventhandler handler);
        int DeregisterCallback(EventType e, NetworkStatusEventhandler handler);
        int DeregisterCallback(EventType e, RegistrationTypeChangedEventhandler handler);
        int DeregisterCallback(EventType e, SIMLockStatusEventhandler handler);
        int DeregisterCallback(EventType e, SIMUnlockEventhandler handler);
        int DeregisterCallback(EventType e, SIMUnlockRetryEventhandler handler);
        int DeregisterCallback(EventType e, FacilityLockEventhandler handler);
        int DeregisterCallback(EventType e, PLMNSIdentifiedEventhandler handler);
        int DeregisterCallback(EventType e, PLMNSelectionModeEventhandler handler);
        int DeregisterCallback(EventType e, GPSDeviceFoundEventhandler handler);
        int DeregisterCallback(EventType e, GPSStatusEventhandler handler);
        int DeregisterCallback(EventType e, GPSModeChangedEventhandler handler);
        int DeregisterCallback(EventType e, SMSRecivedEventhandler handler);
        int DeregisterCallback(EventType e, SMSSentEventhandler handler);
        int DeregisterCallback(EventType e, SMSMemoryFullEventhandler handler);
        int DeregisterCallback(EventType e, ProfileStatusChangedEventhandler handler);
        int DeregisterCallback(EventType e, SMSRecivedDeliveryReportEventhandler handler);
        int DeregisterCallback(EventType e, SMSRecivedClassZeroEventhandler handler);
        int DeregisterCallback(EventType e, SMSRecivedPDUEventhandler handler);
        int DeregisterCallback(EventType e, WirelessDisableStateChangedEventhandler handler);
        int DeregisterCallback(EventType e, GPSSuplNotifyEventhandler handler);
        int DeregisterCallback(EventType e, GPSStateChangedEventhandler handler);
        int DeregisterCallback(EventType e, ManuelPLMNSelectionAllowedChangedEventhandler handler);
        int DeregisterCallback(EventType e, SATUpdatedNotificationEventhandler handler);
        int DeregisterCallback(EventType e, CertificateUnknownEventhandler handler);
        int DeregisterCallback(EventType e, GenericUpdaterEventhandler handler);
        int DeregisterCallback(EventType e, ProvisioningDocumentRecivedEventhandler handler);
        int DeregisterCallback(EventType e, GpsSuplConfigUpdatedEventhandler handler);
        int DeregisterCallback(EventType e, ChannelUpdateEventHandler handler);
        int DeregisterCallback(EventType e, SIMInsertedEventhandler handler);
        int DeregisterCallback(EventType e, AssistedGpsDataEventhandler handler);

        /// <summary>
        /// In this group the value is returned directly and a second int comes back through err.
        /// Because err is ref, the caller must assign it before the call, and after the call it
        /// holds whatever the implementation wrote.
        /// </summary>
        WirelessDisableState GetWirelessDisableState(ref int err);
        bool GetIsManualPLMNSelectionModeAllowed(ref int err);
        string SendAtCommand(int timeout, string atCommand, ref int err);
        /// <summary>
        /// Two ints with separate roles: error is the code to look up, and err receives the status
        /// of this lookup itself.
        /// </summary>
        string GetErrorMessage(int error, ref int err);
        string GetDeviceType(ref int err);
        string GetHardwareVersion(ref int err);
        string GetDriverVersion(ref int err);
        string GetFirmwareVersion(ref int err);
        string GetFirmwareCustomization(ref int err);
        string GetFirmwareBuildDate(ref int err);
        string GetIMEI(ref int err);
        string GetIMSI(ref int err);
        string GetICCID(ref int err);
        string GetCellID(ref int err);
        string GetLocationAreaCode(ref int err);
        /// <summary>
        /// The MNC comes back as an int, so leading zeros are lost: 01 and 1 both return 1.
        /// GetMNCLength returns its own int alongside.
        /// </summary>
        int GetMCC(ref int err);
        int GetMNC(ref int err);
        int GetMNCLength(ref int err);
        string GetMSISDN(ref int err);
        string GetOperatorDisplayString(ref int err);
        Diagnosis GetDiagnosis(ref int err);
        /// <summary>
        /// Unlike its neighbours, this returns an int and delivers both results through out
        /// parameters. The implementation must assign these on every normal return, so the caller
        /// need not initialize them.
        /// </summary>
        int GetChannelInfo(out FrequencyBands frequencyBand, out uint channelCenter);
        string GetFirmwareProduct(ref int err);
        string GetNetworkCustomizationVersion(ref int err);
        string GetCurrentNetworkSetting(ref int err);
        string GetDeviceManufacturer(ref int err);
        VersionNumber GetAPIVersion(ref int err);

        /// <summary>
        /// Three radio settings come as overload pairs, with and without a RadioMode:
        /// SetRadioState, SetAutoRadioState and SetSleepRadioState. SetShutdownRadioState has only
        /// the single form.
        /// </summary>
        int SetRadioState(bool turnOn);
        int SetRadioState(bool turnOn, RadioMode radioMode);
        bool GetRadioState(ref int err);
        int SetRadioMode(RadioMode rat);
        RadioMode GetRadioMode(ref int err);
        int SetAutoRadioState(bool turnOn);
        int SetAutoRadioState(bool turnOn, RadioMode radioMode);
        bool GetAutoRadioState(ref int err);
        bool GetShutdownRadioState(ref int err);
        int SetShutdownRadioState(bool keepRadioState);
        int SetAutoConnect(bool turnOn);
        bool GetAutoConnect(ref int err);
        int SetSleepRadioState(bool turnOn);
        int SetSleepRadioState(bool turnOn, RadioMode radioMode);
        bool GetSleepRadioState(ref int err);
        int SetAutoconnectAfterSleep(bool allowAutoConnectAfterSleep);
        bool GetAutoconnectAfterSleep(ref int err);
        /// <summary>
        /// Each FrequencyBand entry pairs a FrequencyBands value with isEnabled, so the list states
        /// for each band whether it is on. GetFrequencyBands returns the same shape.
        /// </summary>
        int SetFrequencyBands(List<FrequencyBand> frequencyBands);
        List<FrequencyBand> GetFrequencyBands(ref int err);

        int SetAutoConnectionMode(ConnectionMode connectionMode);
        ConnectionMode GetAutoConnectionMode(ref int err);
        int Connect(ConnectionType type);
        int Disconnect();
        ConnectionState GetConnectionState(ref int err);
        int GetActivationNetworkError(ref int err);
        DataCount GetDataCounters(ref int err);
        AccumulativeStatistics GetAccumulativeStatistics(ref int err);
        /// <summary>
        /// Returns void, so err is this call's only result.
        /// </summary>
        void ResetAccumulativeStatistics(ref int err);
        int GetRssiBar(ref int err);
        string GetIPAddress(ref int err);
        /// <summary>
        /// Both addresses travel through ref strings, so dns1 and dns2 must be assigned before the
        /// call, for example to null. The int return is the only other result.
        /// </summary>
        int GetDNSAddress(ref string dns1, ref string dns2);
        int SetDNSAddress(string dns1, string dns2);

        NetworkStatus GetNetworkStatus(ref int err);
        RegistrationType GetPSRegistrationType(ref int err);
        RegistrationType GetCSRegistrationType(ref int err);
        /// <summary>
        /// mode is a bare int, and PLMNData carries networkCode as a string and rat as an int.
        /// </summary>
        int SetPLMNSelectionMode(int mode, PLMNData data);
        int GetPLMNSelectionMode(ref int err);
        int GetPLMNSelection();
        int SetSignalStrengthReporting(int interval, int level);
        /// <summary>
        /// interval and level are ref, mirroring the two ints SetSignalStrengthReporting takes, so
        /// both must be assigned before the call.
        /// </summary>
        int GetSignalStrengthReporting(ref int interval, ref int level);

        /// <summary>
        /// SIMVerify and SIMVerifyEx take the same arguments, but the Ex form returns an
        /// UnlockResult instead of an int. Both pin and puk are passed on every call, whatever the
        /// mode.
        /// </summary>
        int SIMVerify(SimUnlockType mode, string pin, string puk);
        UnlockResult SIMVerifyEx(SimUnlockType mode, string pin, string puk);
        LockType GetSIMLockState(ref int err);
        int SetSIMLock(SimUnlockType lockType, bool enableLock, string pin);
        SimlockFacilityState GetSIMLock(SimUnlockType lockType, ref int err);
        int SetSIMPassword(string oldPIN, string newPin);
        UnlockResult GetPinInformation();

        int SetCurrentProfile(int id);
        CurrentProfile GetCurrentProfile(ref int err);
        int AddProfile(Profile newProfile, ref int err);
        /// <summary>
        /// ArrayList is untyped, so each element comes back as object and must be cast. A wrong
        /// cast fails at run time with InvalidCastException.
        /// </summary>
        ArrayList GetProfileList(ref int err);
        int ModifyProfile(Profile modifiedProfile);
        int DeleteProfile(int id);
        /// <summary>
        /// Besides the int return, two ref strings can be written by the call, and as ref arguments
        /// they must be assigned beforehand.
        /// </summary>
        int OpenImportedProfileList(string path, ref string alreadyExistingProfiles, ref string overwrittenProfiles);

        int GetGPSPort(ref int err);
        /// <summary>
        /// EnableGPS takes a mode and a fix interval together, while SetGPSMode and
        /// SetGPSFixInterval below take each on its own.
        /// </summary>
        int EnableGPS(GPSMode mode, int fixInterval);
        int DisableGPS();
        int SetGPSMode(GPSMode mode);
        GPSMode GetGPSMode(ref int err);
        int SetGPSFixInterval(int fixInterval);
        int GetGPSFixInterval(ref int err);
        GpsState GetGpsState(ref int err);
        GpsSuplConfig GetGpsSuplConfig(ref int err);
        int SetGpsSuplConfig(GpsSuplConfig config);
        GpsSupport GetGpsSupport(ref int err);
        GpsAutoSensingConfig GetGpsAutoSensingConfig(ref int err);
        int SetGpsAutoSensingConfig(GpsAutoSensingConfig config);
        /// <summary>
        /// These three answer a message by messageID with an allow flag, and
        /// VerifyProvisioningDocument also takes a pin.
        /// </summary>
        int VerifySuplNotification(int messageID, bool allow);
        int VerifyUnknownCertificate(int messageID, bool allow);
        int VerifyProvisioningDocument(int messageID, bool allow, string pin);
        Position GetGpsPosition(ref int err);
        int EnableAssistedGpsDataEvent();
        int DisableAssistedGpsDataEvent();
        AssistedGpsDataEventState GetAssistedGpsDataEventState(ref int err);
        int AllowAssistedGpsDataDownload(bool allow);

        /// <summary>
        /// SMS calls come in two parallel sets, one using SMSContent and a _PDU set using SMSPdu,
        /// each with get, list, send, send-stored, save and delete.
        /// </summary>
        SMSContent GetSMS(int index, ref int err);
        List<SMSContent> GetSMSList(ref int err);
        int SendSMS(SMSContent sms, ref int err);
        int SendStoredSMS(int index, ref int err);
        int SaveSMS(SMSContent sms, ref int err);
        int DeleteSMS(int index, ref int err);
        SMSStorageStatus GetSMSStorageStatus(ref int err);
        SMSUnreadMsg GetNbrOfNewSMS(ref int err);
        SMSConfig GetSMSConfig(ref int err);
        int SetSMSConfig(SMSConfig smsConfig);
        SMSConfig SetSMSDefaultConfig(ref int err);
        int SetSMSMode(SMSMode mode);
        SMSPdu GetSMS_PDU(int index, ref int err);
        /// <summary>
        /// Only the PDU list takes a SMSReadParameter, while GetSMSList takes none.
        /// </summary>
        List<SMSPdu> GetSMSList_PDU(SMSReadParameter readParam, ref int err);
        int SendSMS_PDU(SMSPdu sms, ref int err);
        int SendStoredSMS_PDU(int index, ref int err);
        int SaveSMS_PDU(SMSPdu sms, ref int err);
        int DeleteSMS_PDU(int index, ref int err);
        /// <summary>
        /// This overload of the index form takes an SMSDeleteParameter instead of an index.
        /// </summary>
        int DeleteSMS_PDU(SMSDeleteParameter deleteParam, ref int err);
        int SetPreferredSmsStorage(SmsStorage mem1, SmsStorage mem2, SmsStorage mem3);
        SmsStorageStatusPdu GetSmsStorageStatus_PDU(ref int err);
        string GetSmsServiceCenterNumber(ref int err);
        SMSConnectionType GetSmsConnectionType(ref int err);
        int SetSmsConnectionType(SMSConnectionType type);

        List<PhoneBookPost> GetPhoneBook(ref int err);
        int DeletePostInPhoneBook(PhoneBookPost post);
        int SavePostToPhoneBook(PhoneBookPost post);
        PhoneBookStorageStatus GetPhoneBookStorageStatus(ref int err);

        /// <summary>
        /// Get-only: upgrade calls and upgrade events are reached through the returned
        /// IModuleUpgrade.
        /// </summary>
        IModuleUpgrade ModuleUpgrade { get; }
    }
}
