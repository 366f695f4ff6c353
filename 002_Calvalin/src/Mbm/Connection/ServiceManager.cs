/*
 * Wraps a single WMCoreClient and forwards nearly every call to it unchanged: open, close, reset
 * and dispose, notification control, callback registration, and the GPS, phone book, statistics,
 * radio, device-info, frequency-band and signal-reporting settings. Getters return the value and
 * pass the status back through a ref int; setters return the status as an int. Its only logic of
 * its own is turning the core's manual-PLMN-allowed change into CoreEvent, wired up in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using Calvalin.Mbm.Device;
using Calvalin.Mbm.Converter;
using Calvalin.Mbm.Internal;
using Calvalin.MBM;

namespace Calvalin.Mbm.Connection
{
  class ServiceManager
  {
      /// <summary>
      /// Created once in the constructor and never replaced, so every member of this class shares
      /// this one client.
      /// </summary>
      private WMCoreClient m_wmcore;
      /// <summary>
      /// Raised only for ManuellPLMNSelectionAllowedChanged, through the constructor's
      /// registration, with this ServiceManager as sender rather than the WMCoreClient.
      /// </summary>
      internal event CoreEventhandler CoreEvent;

      private void OnCoreEvent(EventType p_eventType, EventArgs p_eventArgs)
      {
          // Reading the event into a local first means a handler removed between the null check
          // and the call cannot leave a null delegate to invoke.
          var handler = CoreEvent;
          if (handler != null)
          {
              // Wrapping the core's arguments with their EventType lets one CoreEvent handler tell
              // event kinds apart by the type field.
              handler(this, new CoreEventArgs(p_eventType, p_eventArgs));
          }
      }

      public ServiceManager()
    {
      // The lambda drops the core's sender and forwards only the event args, which OnCoreEvent
      // rewraps.
      m_wmcore = new WMCoreClient();
      // Only WMCore reports whether manual network selection is allowed; it reaches the client through CoreEvent.
      m_wmcore.RegisterCallback(EventType.ManuellPLMNSelectionAllowedChanged, new ManuelPLMNSelectionAllowedChangedEventhandler((sender, e) => OnCoreEvent(EventType.ManuellPLMNSelectionAllowedChanged, e)));
    }

    /// <summary>
    /// The class declares no IDisposable, so a using block will not call this; callers must call it
    /// explicitly.
    /// </summary>
    public void Dispose()
    {
      m_wmcore.Dispose();
    }

    internal void Open()
    {
      m_wmcore.Open();
    }

    internal void Close()
    {
      m_wmcore.Close();
    }

    /// <summary>
    /// The int returned is the core's status code, passed back unchanged.
    /// </summary>
    public int Reset()
    {
      return m_wmcore.Reset();
    }

    /// <summary>
    /// Forwards the event type as given; nothing here checks it or whether a callback is registered
    /// for it.
    /// </summary>
    public int StartNotify(EventType e)
    {
      return m_wmcore.StartNotify(e);
    }

    public int StopNotify(EventType e)
    {
      return m_wmcore.StopNotify(e);
    }

    /// <summary>
    /// Each handler delegate type has its own overload, so the compiler selects the matching
    /// WMCoreClient overload. Nothing here checks that EventType e agrees with the handler type.
    /// </summary>
    public int RegisterCallback(EventType e, ConnectionStatisticsEventhandler handler)
    {
        return m_wmcore.RegisterCallback(e, handler);
    }

    public int RegisterCallback(EventType e, CertificateUnknownEventhandler handler)
    {
        return m_wmcore.RegisterCallback(e, handler);
    }

    public int RegisterCallback(EventType e, GPSSuplNotifyEventhandler handler)
    {
        return m_wmcore.RegisterCallback(e, handler);
    }

    public int RegisterCallback(EventType e, GPSStateChangedEventhandler handler)
    {
        return m_wmcore.RegisterCallback(e, handler);
    }

    public int RegisterCallback(EventType e, GPSDeviceFoundEventhandler handler)
    {
        return m_wmcore.RegisterCallback(e, handler);
    }

    public int RegisterCallback(EventType e, GPSStatusEventhandler handler)
    {
        return m_wmcore.RegisterCallback(e, handler);
    }

    public int RegisterCallback(EventType e, GPSModeChangedEventhandler handler)
    {
        return m_wmcore.RegisterCallback(e, handler);
    }

    public int RegisterCallback(EventType e, GenericUpdaterEventhandler handler)
    {
        return m_wmcore.RegisterCallback(e, handler);
    }

    public int RegisterCallback(EventType e, ProvisioningDocumentRecivedEventhandler handler)
    {
        return m_wmcore.RegisterCallback(e, handler);
    }

    public int RegisterCallback(EventType e, GpsSuplConfigUpdatedEventhandler handler)
    {
        return m_wmcore.RegisterCallback(e, handler);
    }

    public int RegisterCallback(EventType e, DeviceInsertedEventhandler handler)
    {
        return m_wmcore.RegisterCallback(e, handler);
    }

    /// <summary>
    /// Unlike its neighbors this overload is internal, so only code in this assembly can register
    /// DeviceCommunicating handlers; its deregistration counterpart is internal too.
    /// </summary>
    internal int RegisterCallback(EventType e, DeviceCommunicatingEventhandler handler)
    {
        return m_wmcore.RegisterCallback(e, handler);
    }

    public int RegisterCallback(EventType e, ChannelUpdateEventHandler handler)
    {
        return m_wmcore.RegisterCallback(e, handler);
    }

    public int RegisterCallback(EventType e, SIMInsertedEventhandler handler)
    {
        return m_wmcore.RegisterCallback(e, handler);    
    }

    public int RegisterCallback(EventType e, RegistrationTypeChangedEventhandler handler)
    {
        return m_wmcore.RegisterCallback(e, handler);        
    }

    public int RegisterCallback(EventType e, AssistedGpsDataEventhandler handler)
    {
        return m_wmcore.RegisterCallback(e, handler);    
    }

    #region DeregisterCallback
    /// <summary>
    /// This set mirrors the RegisterCallback overloads one for one, including the internal
    /// DeviceCommunicating pair.
    /// </summary>
    internal int DeregisterCallback(EventType e, DeviceCommunicatingEventhandler handler)
    {
        return m_wmcore.DeregisterCallback(e, handler);
    }

    public int DeregisterCallback(EventType e, ConnectionStatisticsEventhandler handler)
    {
      return m_wmcore.DeregisterCallback(e, handler);
    }

    public int DeregisterCallback(EventType e, CertificateUnknownEventhandler handler)
    {
      return m_wmcore.DeregisterCallback(e, handler);
    }

    public int DeregisterCallback(EventType e, GPSSuplNotifyEventhandler handler)
    {
      return m_wmcore.DeregisterCallback(e, handler);
    }

    public int DeregisterCallback(EventType e, GPSStateChangedEventhandler handler)
    {
      return m_wmcore.DeregisterCallback(e, handler);
    }

    public int DeregisterCallback(EventType e, GPSDeviceFoundEventhandler handler)
    {
        return m_wmcore.DeregisterCallback(e, handler);
    }

    public int DeregisterCallback(EventType e, GPSStatusEventhandler handler)
    {
      return m_wmcore.DeregisterCallback(e, handler);
    }

    public int DeregisterCallback(EventType e, GPSModeChangedEventhandler handler)
    {
      return m_wmcore.DeregisterCallback(e, handler);
    }

    public int DeregisterCallback(EventType e, GenericUpdaterEventhandler handler)
    {
      return m_wmcore.DeregisterCallback(e, handler);
    }

    public int DeregisterCallback(EventType e, ProvisioningDocumentRecivedEventhandler handler)
    {
      return m_wmcore.DeregisterCallback(e, handler);
    }

    public int DeregisterCallback(EventType e, GpsSuplConfigUpdatedEventhandler handler)
    {
      return m_wmcore.DeregisterCallback(e, handler);
    }

    public int DeregisterCallback(EventType e, DeviceInsertedEventhandler handler)
    {
      return m_wmcore.DeregisterCallback(e, handler);
    }

    public int DeregisterCallback(EventType e, ChannelUpdateEventHandler handler)
    {
        return m_wmcore.DeregisterCallback(e, handler);
    }

    public int DeregisterCallback(EventType e, RegistrationTypeChangedEventhandler handler)
    {
        return m_wmcore.DeregisterCallback(e, handler);
    }

    public int DeregisterCallback(EventType e, SIMInsertedEventhandler handler)
    {
        return m_wmcore.DeregisterCallback(e, handler);
    }

    public int DeregisterCallback(EventType e, AssistedGpsDataEventhandler handler)
    {
        return m_wmcore.DeregisterCallback(e, handler);
    }
    #endregion DeregisterCallback

    /// <summary>
    /// Because err is passed by ref, the caller's variable must be definitely assigned before the
    /// call. The core reports the status through it, while the return value carries the result.
    /// </summary>
    public Diagnosis GetDiagnosis(ref int err)
    {
      return m_wmcore.GetDiagnosis(ref err);
    }

    /// <summary>
    /// The timeout and command string go to the core untouched; this wrapper adds no formatting or
    /// limits.
    /// </summary>
    internal string SendAtCommand(int timeout, string atCommand, ref int err)
    {
      return m_wmcore.SendAtCommand(timeout, atCommand, ref err);
    }

    public int GetGPSPort(ref int err)
    {
        return m_wmcore.GetGPSPort(ref err);
    }

    /// <summary>
    /// Sets mode and fix interval in one call; SetGPSMode and SetGPSFixInterval change them one at
    /// a time.
    /// </summary>
    public int EnableGPS(GPSMode mode, int fixInterval)
    {
      return m_wmcore.EnableGPS(mode, fixInterval);
    }

    public int DisableGPS()
    {
      return m_wmcore.DisableGPS();
    }

    public int SetGPSMode(GPSMode mode)
    {
      return m_wmcore.SetGPSMode(mode);
    }

    public GPSMode GetGPSMode(ref int err)
    {
      return m_wmcore.GetGPSMode(ref err);
    }

    public int SetGPSFixInterval(int fixInterval)
    {
      return m_wmcore.SetGPSFixInterval(fixInterval);
    }

    public int GetGPSFixInterval(ref int err)
    {
        return m_wmcore.GetGPSFixInterval(ref err);
    }

    public GpsState GetGpsState(ref int err)
    {
        return m_wmcore.GetGpsState(ref err);

    }

    public GpsSuplConfig GetGpsSuplConfig(ref int err)
    {
        return m_wmcore.GetGpsSuplConfig(ref err);
    }

    public int SetGpsSuplConfig(GpsSuplConfig config)
    {
        return m_wmcore.SetGpsSuplConfig(config);
    }

    public GpsSupport GetGpsSupport(ref int err)
    {
        return m_wmcore.GetGpsSupport(ref err);
    }

    public int EnableAssistedGpsDataEvent()
    {
        return m_wmcore.EnableAssistedGpsDataEvent();
    }

    public int DisableAssistedGpsDataEvent()
    {
        return m_wmcore.DisableAssistedGpsDataEvent();
    }

    public AssistedGpsDataEventState GetAssistedGpsDataEventState(ref int err)
    {
        return m_wmcore.GetAssistedGpsDataEventState(ref err);
    }

    public int AllowAssistedGpsDataDownload(bool allow)
    {
        return m_wmcore.AllowAssistedGpsDataDownload(allow);
    }

    /// <summary>
    /// Passes the message ID and the allow flag straight to the core, which decides what they refer
    /// to.
    /// </summary>
    public int VerifySuplNotification(int p_messageID, bool p_allow)
    {
        return m_wmcore.VerifySuplNotification(p_messageID, p_allow);
    }

    public GpsAutoSensingConfig GetGpsAutoSensingConfig(ref int err)
    {
        return m_wmcore.GetGpsAutoSensingConfig(ref err);
    }

    public int SetGpsAutoSensingConfig(GpsAutoSensingConfig config)
    {
        return m_wmcore.SetGpsAutoSensingConfig(config);
    }

    public Position GetGpsPosition(ref int err)
    {
        return m_wmcore.GetGpsPosition(ref err);
    }

    public List<PhoneBookPost> GetPhoneBook(ref int err)
    {
      return m_wmcore.GetPhoneBook(ref err);
    }

    public int DeletePostInPhoneBook(PhoneBookPost post)
    {
      return m_wmcore.DeletePostInPhoneBook(post);
    }

    public int SavePostToPhoneBook(PhoneBookPost post)
    {
      return m_wmcore.SavePostToPhoneBook(post);
    }

    public PhoneBookStorageStatus GetPhoneBookStorageStatus(ref int err)
    {
      return m_wmcore.GetPhoneBookStorageStatus(ref err);
    }

    public AccumulativeStatistics GetAccumulativeStatistics(ref int err)
    {
      return m_wmcore.GetAccumulativeStatistics(ref err);
    }

    /// <summary>
    /// Unlike the other setters this one returns void, so its status is available only through err.
    /// </summary>
    public void ResetAccumulativeStatistics(ref int err)
    {
      m_wmcore.ResetAccumulativeStatistics(ref err);
    }

    public DataCount GetDataCounters(ref int err)
    {

      return m_wmcore.GetDataCounters(ref err);
    }

    /// <summary>
    /// Internal, so connection status changes from inside the assembly can be handed to the core's
    /// statistics without the public surface exposing it.
    /// </summary>
    internal void  EventToUpdateStatistics(ConnectionStatusEventArgs e)
    {
        m_wmcore.EventToUpdateStatistics(e);
    }

    public bool GetAutoconnectAfterSleep(ref int err)
    {
      return m_wmcore.GetAutoconnectAfterSleep(ref err);
    }

    public int SetAutoconnectAfterSleep(bool allowAutoConnectAfterSleep)
    {
      return m_wmcore.SetAutoconnectAfterSleep(allowAutoConnectAfterSleep);
    }

    public bool GetAutoconnect(ref int err)
    {
      return m_wmcore.GetAutoConnect(ref err);
    }

    public int SetAutoconnect(bool turnOn)
    {
      return m_wmcore.SetAutoConnect(turnOn);
    }

    /// <summary>
    /// Without a RadioMode argument the choice of mode is left to the core overload; the overload
    /// below passes one explicitly.
    /// </summary>
    public int SetAutoRadioState(bool turnOn)
    {
      return m_wmcore.SetAutoRadioState(turnOn);
    }
    public int SetAutoRadioState(bool turnOn, RadioMode radioMode)
    {
      return m_wmcore.SetAutoRadioState(turnOn, radioMode);
    }

    public bool GetAutoRadioState(ref int err)
    {
        return m_wmcore.GetAutoRadioState(ref err);
    }

    public int SetSleepRadioState(bool turnOn)
    {
      return m_wmcore.SetSleepRadioState(turnOn);
    }

    /// <summary>
    /// Same pairing as SetAutoRadioState: one overload with and one without an explicit RadioMode.
    /// </summary>
    public int SetSleepRadioState(bool turnOn, RadioMode radioMode)
    {
      return m_wmcore.SetSleepRadioState(turnOn, radioMode);
    }

    public bool GetSleepRadioState(ref int err)
    {
      return m_wmcore.GetSleepRadioState(ref err);
    }

    /// <summary>
    /// Gives a one-off reading of the same setting whose changes arrive through CoreEvent.
    /// </summary>
    public bool GetIsManualPLMNSelectionModeAllowed(ref int err)
    {
      return m_wmcore.GetIsManualPLMNSelectionModeAllowed(ref err);
    }

    public int SetShutdownRadioState(bool keepRadioState)
    {
      return m_wmcore.SetShutdownRadioState(keepRadioState);
    }

    public bool GetShutdownRadioState(ref int err)
    {
      return m_wmcore.GetShutdownRadioState(ref err);
    }

    /// <summary>
    /// Both addresses are forwarded as strings; any parsing or validation happens in the core.
    /// </summary>
    public int SetDnsAddress(string dns1, string dns2)
    {
      return m_wmcore.SetDNSAddress(dns1, dns2);
    }

    public string GetDriverVersion(ref int err)
    {
      return m_wmcore.GetDriverVersion(ref err);
    }

    public string GetHardwareVersion(ref int err)
    {
      return m_wmcore.GetHardwareVersion(ref err);
    }

    public string GetFirmwareCustomization(ref int err)
    {
      return m_wmcore.GetFirmwareCustomization(ref err);
    }

    public string GetMSISDN(ref int err)
    {
      return m_wmcore.GetMSISDN(ref err);
    }

    public string GetCellID(ref int err)
    {
      return m_wmcore.GetCellID(ref err);
    }

    public string GetLocationAreaCode(ref int err)
    {
      return m_wmcore.GetLocationAreaCode(ref err);
    }

    /// <summary>
    /// Breaks the ref-err pattern: the results come back as out parameters, which the callee must
    /// assign, and the status is the return value.
    /// </summary>
    public int GetChannelInfo(out FrequencyBands frequencyBand, out uint channelCenter)
    {
        return m_wmcore.GetChannelInfo(out frequencyBand, out channelCenter);
    }
    
    public string GetFirmwareProduct(ref int err)
    {
      return m_wmcore.GetFirmwareProduct(ref err);
    }

    public string GetNetworkCustomizationVersion(ref int err)
    {
      return m_wmcore.GetNetworkCustomizationVersion(ref err);
    }

    public string GetCurrentNetworkSetting(ref int err)
    {
        return m_wmcore.GetCurrentNetworkSetting(ref err);
    }

    public RegistrationType GetPSRegistrationType(ref int err)
    {
      return m_wmcore.GetPSRegistrationType(ref err);
    }

    public RegistrationType GetCSRegistrationType(ref int err)
    {
      return m_wmcore.GetCSRegistrationType(ref err);
    }

    public string GetDeviceManufacturer(ref int err)
    {
      return m_wmcore.GetDeviceManufacturer(ref err);
    }

    internal string GetOperatorDisplayString(ref int err)
    {
        return m_wmcore.GetOperatorDisplayString(ref err);
    }

    public int VerifyUnknownCertificate(int p_messageID, bool p_allow)
    {
      return m_wmcore.VerifyUnknownCertificate(p_messageID, p_allow);
    }

    public int VerifyProvisioningDocument(int p_messageID, bool p_allow, string pin)
    {
      return m_wmcore.VerifyProvisioningDocument(p_messageID, p_allow, pin);
    }

    public int SetFrequencyBands(List<FrequencyBand> frequencyBands)
    {
        return m_wmcore.SetFrequencyBands(frequencyBands);
    }

    public List<FrequencyBand> GetFrequencyBands(ref int err)
    {
        return m_wmcore.GetFrequencyBands(ref err);
    }

    public int SetSignalStrengthReporting(int interval, int level)
    {
        return m_wmcore.SetSignalStrengthReporting(interval, level);
    }

    /// <summary>
    /// interval and level are passed by ref and filled in by the core; the returned int is the
    /// status.
    /// </summary>
    public int GetSignalStrengthReporting(ref int interval, ref int level)
    {
        return m_wmcore.GetSignalStrengthReporting(ref interval, ref level);
    }

      /// <summary>
      /// Returns the core's object on every read rather than a copy kept here, so callers act
      /// directly on the client's upgrade interface.
      /// </summary>
      public IModuleUpgrade ModuleUpgrade
      {
          get { return m_wmcore.ModuleUpgrade; }
      }
  }
}
