// Stand-in for Interop.MbnApi.dll, the COM interop assembly of Windows' Mobile Broadband API
// (mbnapi.idl imported by tlbimp). It declares only the interfaces, members, enums and structs the
// library uses, in the shapes tlbimp gives them ([out, retval] as return value, ULONG request IDs
// as "out uint", SAFEARRAY as System.Array, HRESULT status as int). Behind them sits the simulated
// modem of SimulatedModem*.cs; failures are reported as COMException carrying the HRESULT, as the
// real interop does.
using System;
using System.Runtime.InteropServices;

namespace MbnApi
{
    #region Connection points (tlbimp imports these into the interop namespace; cookies are uint)

    /// <summary>
    /// Only Advise and Unadvise are declared in this stub; the COM IConnectionPoint interface also
    /// has GetConnectionInterface, GetConnectionPointContainer and EnumConnections.
    /// </summary>
    public interface IConnectionPoint
    {
        void Advise(object pUnkSink, out uint pdwCookie);
        void Unadvise(uint dwCookie);
    }

    /// <summary>
    /// Only FindConnectionPoint is declared in this stub; the COM IConnectionPointContainer
    /// interface also has EnumConnectionPoints.
    /// </summary>
    public interface IConnectionPointContainer
    {
        void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP);
    }

    #endregion

    #region Enums (values of mbnapi.h; all int-based as tlbimp makes them)

    public enum MBN_PIN_TYPE
    {
        MBN_PIN_TYPE_NONE = 0,
        MBN_PIN_TYPE_CUSTOM = 1,
        MBN_PIN_TYPE_PIN1 = 2,
        MBN_PIN_TYPE_PIN2 = 3,
        MBN_PIN_TYPE_DEVICE_SIM_PIN = 4,
        MBN_PIN_TYPE_DEVICE_FIRST_SIM_PIN = 5,
        MBN_PIN_TYPE_NETWORK_PIN = 6,
        MBN_PIN_TYPE_NETWORK_SUBSET_PIN = 7,
        MBN_PIN_TYPE_SVC_PROVIDER_PIN = 8,
        MBN_PIN_TYPE_CORPORATE_PIN = 9,
        MBN_PIN_TYPE_SUBSIDY_LOCK = 10,
    }

    public enum MBN_PIN_STATE
    {
        MBN_PIN_STATE_NONE = 0,
        MBN_PIN_STATE_ENTER = 1,
        MBN_PIN_STATE_UNBLOCK = 2,
    }

    public enum MBN_PIN_MODE
    {
        MBN_PIN_MODE_ENABLED = 1,
        MBN_PIN_MODE_DISABLED = 2,
    }

    public enum MBN_RADIO
    {
        MBN_RADIO_OFF = 0,
        MBN_RADIO_ON = 1,
    }

    public enum MBN_READY_STATE
    {
        MBN_READY_STATE_OFF = 0,
        MBN_READY_STATE_INITIALIZED = 1,
        MBN_READY_STATE_SIM_NOT_INSERTED = 2,
        MBN_READY_STATE_BAD_SIM = 3,
        MBN_READY_STATE_FAILURE = 4,
        MBN_READY_STATE_NOT_ACTIVATED = 5,
        MBN_READY_STATE_DEVICE_LOCKED = 6,
        MBN_READY_STATE_DEVICE_BLOCKED = 7,
    }

    public enum MBN_REGISTER_STATE
    {
        MBN_REGISTER_STATE_NONE = 0,
        MBN_REGISTER_STATE_DEREGISTERED = 1,
        MBN_REGISTER_STATE_SEARCHING = 2,
        MBN_REGISTER_STATE_HOME = 3,
        MBN_REGISTER_STATE_ROAMING = 4,
        MBN_REGISTER_STATE_PARTNER = 5,
        MBN_REGISTER_STATE_DENIED = 6,
    }

    public enum MBN_REGISTER_MODE
    {
        MBN_REGISTER_MODE_NONE = 0,
        MBN_REGISTER_MODE_AUTOMATIC = 1,
        MBN_REGISTER_MODE_MANUAL = 2,
    }

    public enum MBN_ACTIVATION_STATE
    {
        MBN_ACTIVATION_STATE_NONE = 0,
        MBN_ACTIVATION_STATE_ACTIVATED = 1,
        MBN_ACTIVATION_STATE_ACTIVATING = 2,
        MBN_ACTIVATION_STATE_DEACTIVATED = 3,
        MBN_ACTIVATION_STATE_DEACTIVATING = 4,
    }

    public enum MBN_CONNECTION_MODE
    {
        MBN_CONNECTION_MODE_PROFILE = 0,
        MBN_CONNECTION_MODE_TMP_PROFILE = 1,
    }

    public enum MBN_VOICE_CALL_STATE
    {
        MBN_VOICE_CALL_STATE_NONE = 0,
        MBN_VOICE_CALL_STATE_IN_PROGRESS = 1,
        MBN_VOICE_CALL_STATE_HANGUP = 2,
    }

    /// <summary>
    /// The whole list is declared because Converter.FindHighestPowerOfTwo walks every value of
    /// Enum.GetValues in ascending order and unboxes each with (int): without the values above
    /// HSUPA it would run past the end for any mask of several 2G/3G classes.
    /// </summary>
    public enum MBN_DATA_CLASS
    {
        MBN_DATA_CLASS_NONE = 0,
        MBN_DATA_CLASS_GPRS = 0x1,
        MBN_DATA_CLASS_EDGE = 0x2,
        MBN_DATA_CLASS_UMTS = 0x4,
        MBN_DATA_CLASS_HSDPA = 0x8,
        MBN_DATA_CLASS_HSUPA = 0x10,
        MBN_DATA_CLASS_1XRTT = 0x10000,
        MBN_DATA_CLASS_1XEVDO = 0x20000,
        MBN_DATA_CLASS_1XEVDO_REVA = 0x40000,
        MBN_DATA_CLASS_1XEVDV = 0x80000,
        MBN_DATA_CLASS_3XRTT = 0x100000,
        MBN_DATA_CLASS_1XEVDO_REVB = 0x200000,
        MBN_DATA_CLASS_UMB = 0x400000,
        MBN_DATA_CLASS_CUSTOM = unchecked((int)0x80000000),
    }

    public enum MBN_SMS_FORMAT
    {
        MBN_SMS_FORMAT_NONE = 0,
        MBN_SMS_FORMAT_PDU = 1,
        MBN_SMS_FORMAT_TEXT = 2,
    }

    public enum MBN_SMS_FLAG
    {
        MBN_SMS_FLAG_ALL = 0,
        MBN_SMS_FLAG_INDEX = 1,
        MBN_SMS_FLAG_NEW = 2,
        MBN_SMS_FLAG_OLD = 3,
        MBN_SMS_FLAG_SENT = 4,
        MBN_SMS_FLAG_DRAFT = 5,
    }

    /// <summary>Bits of MBN_SMS_STATUS_INFO.flag (the header reuses the MBN_SMS_FLAG_ prefix).</summary>
    public enum MBN_SMS_STATUS_FLAG
    {
        MBN_SMS_FLAG_NONE = 0,
        MBN_SMS_FLAG_MESSAGE_STORE_FULL = 1,
        MBN_SMS_FLAG_NEW_MESSAGE = 2,
    }

    public enum MBN_MSG_STATUS
    {
        MBN_MSG_STATUS_NEW = 0,
        MBN_MSG_STATUS_OLD = 1,
        MBN_MSG_STATUS_DRAFT = 2,
        MBN_MSG_STATUS_SENT = 3,
    }

    #endregion

    #region Structs (only the fields the library reads or writes)

    /// <summary>
    /// Only three fields are kept here; the real MBN_INTERFACE_CAPS also carries the cellular,
    /// voice and data classes, the band classes, the SMS and control capabilities and the
    /// manufacturer.
    /// </summary>
    public struct MBN_INTERFACE_CAPS
    {
        public string deviceID;
        public string model;
        public string firmwareInfo;
    }

    public struct MBN_PROVIDER
    {
        public string providerID;
        /// <summary>MBN_PROVIDER_STATE bits: HOME 1, FORBIDDEN 2, PREFERRED 4, VISIBLE 8, REGISTERED 0x10.</summary>
        public uint providerState;
        public string providerName;
        public uint dataClass;
    }

    public struct MBN_PIN_INFO
    {
        public MBN_PIN_STATE pinState;
        public MBN_PIN_TYPE pinType;
        public uint attemptsRemaining;
    }

    public struct MBN_SMS_FILTER
    {
        public MBN_SMS_FLAG flag;
        public uint messageIndex;
    }

    public struct MBN_SMS_STATUS_INFO
    {
        /// <summary>MBN_SMS_STATUS_FLAG bits.</summary>
        public uint flag;
        public uint messageIndex;
    }

    /// <summary>A provisioned context; the library only stores and passes it on.</summary>
    public struct MBN_CONTEXT
    {
    }

    #endregion

    #region Request interfaces

    /// <summary>
    /// There is no GetInterface here; the real IMbnInterfaceManager can also look up one interface
    /// by its ID.
    /// </summary>
    public interface IMbnInterfaceManager
    {
        Array GetInterfaces();
    }

    /// <summary>
    /// There is no GetConnection here; the real IMbnConnectionManager can also look up one
    /// connection by its ID.
    /// </summary>
    public interface IMbnConnectionManager
    {
        Array GetConnections();
    }

    /// <summary>
    /// There is no GetConnectionProfile here; the real manager can also fetch one profile by
    /// interface and name.
    /// </summary>
    public interface IMbnConnectionProfileManager
    {
        Array GetConnectionProfiles(IMbnInterface mbnInterface);
        void CreateConnectionProfile(string xmlProfile);
    }

    public interface IMbnConnectionProfile
    {
        string GetProfileXmlData();
        void UpdateProfile(string strProfile);
        void Delete();
    }

    public interface IMbnSubscriberInformation
    {
        string SubscriberID { get; }
        string SimIccID { get; }
        Array TelephoneNumbers { get; }
    }

    /// <summary>
    /// There is no GetConnection here; the real IMbnInterface also hands out its connection
    /// directly.
    /// </summary>
    public interface IMbnInterface
    {
        string InterfaceID { get; }
        MBN_INTERFACE_CAPS GetInterfaceCapability();
        IMbnSubscriberInformation GetSubscriberInformation();
        MBN_READY_STATE GetReadyState();
        bool InEmergencyMode();
        MBN_PROVIDER GetHomeProvider();
        Array GetPreferredProviders();
        void SetPreferredProviders(Array preferredProviders, out uint requestID);
        Array GetVisibleProviders(out uint age);
        void ScanNetwork(out uint requestID);
    }

    public interface IMbnConnection
    {
        string ConnectionID { get; }
        string InterfaceID { get; }
        void Connect(MBN_CONNECTION_MODE connectionMode, string strProfile, out uint requestID);
        void Disconnect(out uint requestID);
        void GetConnectionState(out MBN_ACTIVATION_STATE ConnectionState, out string ProfileName);
        MBN_VOICE_CALL_STATE GetVoiceCallState();
        uint GetActivationNetworkError();
    }

    public interface IMbnConnectionContext
    {
        Array GetProvisionedContexts();
        void SetProvisionedContext(MBN_CONTEXT provisionedContexts, string providerID, out uint requestID);
    }

    /// <summary>
    /// There is no GetPinList here; the real IMbnPinManager also lists every PIN the device
    /// supports.
    /// </summary>
    public interface IMbnPinManager
    {
        IMbnPin GetPin(MBN_PIN_TYPE pinType);
        void GetPinState(out uint requestID);
    }

    /// <summary>
    /// The real IMbnPin also exposes PinType, PinFormat, PinLengthMin, PinLengthMax and
    /// GetPinManager, which this stub does not declare.
    /// </summary>
    public interface IMbnPin
    {
        MBN_PIN_MODE PinMode { get; }
        void Enable(string pin, out uint requestID);
        void Disable(string pin, out uint requestID);
        void Enter(string pin, out uint requestID);
        void Change(string pin, string newPin, out uint requestID);
        void Unblock(string puk, string newPin, out uint requestID);
    }

    public interface IMbnRadio
    {
        MBN_RADIO SoftwareRadioState { get; }
        MBN_RADIO HardwareRadioState { get; }
        void SetSoftwareRadioState(MBN_RADIO radioState, out uint requestID);
    }

    public interface IMbnRegistration
    {
        MBN_REGISTER_STATE GetRegisterState();
        MBN_REGISTER_MODE GetRegisterMode();
        string GetProviderID();
        string GetProviderName();
        string GetRoamingText();
        uint GetAvailableDataClasses();
        uint GetCurrentDataClass();
        uint GetRegistrationNetworkError();
        uint GetPacketAttachNetworkError();
        void SetRegisterMode(MBN_REGISTER_MODE registerMode, string providerID, uint dataClass, out uint requestID);
    }

    public interface IMbnSignal
    {
        uint GetSignalStrength();
        uint GetSignalError();
    }

    /// <summary>
    /// The real IMbnSms also has SmsSendCdma and SmsSendCdmaPdu for CDMA devices, which this stub
    /// does not declare.
    /// </summary>
    public interface IMbnSms
    {
        IMbnSmsConfiguration GetSmsConfiguration();
        void SetSmsConfiguration(IMbnSmsConfiguration smsConfiguration, out uint requestID);
        void SmsSendPdu(string pduData, byte size, out uint requestID);
        void SmsRead(ref MBN_SMS_FILTER smsFilter, MBN_SMS_FORMAT smsFormat, out uint requestID);
        void SmsDelete(ref MBN_SMS_FILTER smsFilter, out uint requestID);
        void GetSmsStatus(out MBN_SMS_STATUS_INFO smsStatusInfo);
    }

    /// <summary>
    /// The real IMbnSmsConfiguration also has CdmaShortMsgSize and SmsFormat properties, which this
    /// stub does not declare.
    /// </summary>
    public interface IMbnSmsConfiguration
    {
        string ServiceCenterAddress { get; set; }
        uint MaxMessageIndex { get; }
    }

    /// <summary>tlbimp folds the case of "index" and "status"; the library reads them in lower case.</summary>
    public interface IMbnSmsReadMsgPdu
    {
        uint index { get; }
        MBN_MSG_STATUS status { get; }
        string PduData { get; }
    }

    public interface IMbnServiceActivation
    {
        void Activate(Array vendorSpecificData, out uint requestID);
    }

    public interface IMbnVendorSpecificOperation
    {
        void SetVendorSpecific(Array vendorSpecificData, out uint requestID);
    }

    #endregion

    #region Event (sink) interfaces, implemented by the library and called by the simulated modem

    // The library finds each connection point by typeof(event interface).GUID. Mono reports an empty
    // GUID for an interface without [Guid], so each carries a fixed IID of this stand-in (made up
    // here; not the operating system's IIDs).

    [Guid("5A2C7DE6-8EC1-4335-82E4-3E4FB45C769B")]
    public interface IMbnInterfaceManagerEvents
    {
        void OnInterfaceArrival(IMbnInterface newInterface);
        void OnInterfaceRemoval(IMbnInterface oldInterface);
    }

    [Guid("A696ED1A-D2B1-4B9B-BC8F-34F07B37EEC4")]
    public interface IMbnConnectionManagerEvents
    {
        void OnConnectionArrival(IMbnConnection newConnection);
        void OnConnectionRemoval(IMbnConnection oldConnection);
    }

    [Guid("DB6AC6A7-BBA5-4A82-A7F1-8CF14C650B71")]
    public interface IMbnInterfaceEvents
    {
        void OnInterfaceCapabilityAvailable(IMbnInterface newInterface);
        void OnSubscriberInformationChange(IMbnInterface newInterface);
        void OnReadyStateChange(IMbnInterface newInterface);
        void OnEmergencyModeChange(IMbnInterface newInterface);
        void OnHomeProviderAvailable(IMbnInterface newInterface);
        void OnPreferredProvidersChange(IMbnInterface newInterface);
        void OnSetPreferredProvidersComplete(IMbnInterface newInterface, uint requestID, int status);
        void OnScanNetworkComplete(IMbnInterface newInterface, uint requestID, int status);
    }

    [Guid("2637FB74-5FBC-4CEC-92B7-D60200BBDF72")]
    public interface IMbnConnectionEvents
    {
        void OnConnectComplete(IMbnConnection newConnection, uint requestID, int status);
        void OnDisconnectComplete(IMbnConnection newConnection, uint requestID, int status);
        void OnConnectStateChange(IMbnConnection newConnection);
        void OnVoiceCallStateChange(IMbnConnection newConnection);
    }

    [Guid("DC09CDED-9A15-4990-AE91-3042E0E1D725")]
    public interface IMbnConnectionContextEvents
    {
        void OnProvisionedContextListChange(IMbnConnectionContext newInterface);
        void OnSetProvisionedContextComplete(IMbnConnectionContext newInterface, uint requestID, int status);
    }

    [Guid("351A222A-49EB-4729-96A0-5B15EC16F854")]
    public interface IMbnPinManagerEvents
    {
        void OnPinListAvailable(IMbnPinManager pinManager);
        void OnGetPinStateComplete(IMbnPinManager pinManager, MBN_PIN_INFO pinInfo, uint requestID, int status);
    }

    [Guid("346C8851-6B09-4A96-860B-88679DBC8A69")]
    public interface IMbnPinEvents
    {
        void OnEnableComplete(IMbnPin pin, ref MBN_PIN_INFO pinInfo, uint requestID, int status);
        void OnDisableComplete(IMbnPin pin, ref MBN_PIN_INFO pinInfo, uint requestID, int status);
        void OnEnterComplete(IMbnPin pin, ref MBN_PIN_INFO pinInfo, uint requestID, int status);
        void OnChangeComplete(IMbnPin pin, ref MBN_PIN_INFO pinInfo, uint requestID, int status);
        void OnUnblockComplete(IMbnPin pin, ref MBN_PIN_INFO pinInfo, uint requestID, int status);
    }

    [Guid("B566D0EB-BB2B-4551-9DC6-862E6058D2B2")]
    public interface IMbnRadioEvents
    {
        void OnRadioStateChange(IMbnRadio newInterface);
        void OnSetSoftwareRadioStateComplete(IMbnRadio newInterface, uint requestID, int status);
    }

    [Guid("05E1834E-35DA-41F7-850D-826034FFF94A")]
    public interface IMbnRegistrationEvents
    {
        void OnRegisterModeAvailable(IMbnRegistration newInterface);
        void OnRegisterStateChange(IMbnRegistration newInterface);
        void OnPacketServiceStateChange(IMbnRegistration newInterface);
        void OnSetRegisterModeComplete(IMbnRegistration newInterface, uint requestID, int status);
    }

    [Guid("35698910-93DE-462B-928F-97EDD88F0AF9")]
    public interface IMbnSignalEvents
    {
        void OnSignalStateChange(IMbnSignal newInterface);
    }

    [Guid("33055055-8597-4FDB-8BD5-22D0FF59E4D2")]
    public interface IMbnSmsEvents
    {
        void OnSmsConfigurationChange(IMbnSms sms);
        void OnSetSmsConfigurationComplete(IMbnSms sms, uint requestID, int status);
        void OnSmsSendComplete(IMbnSms sms, uint requestID, int status);
        void OnSmsReadComplete(IMbnSms sms, MBN_SMS_FORMAT smsFormat, Array readMsgs, bool moreMsgs, uint requestID, int status);
        void OnSmsNewClass0Message(IMbnSms sms, MBN_SMS_FORMAT smsFormat, Array readMsgs);
        void OnSmsDeleteComplete(IMbnSms sms, uint requestID, int status);
        void OnSmsStatusChange(IMbnSms sms);
    }

    [Guid("9F5F6CC2-0278-46E4-930B-2F3490D2386A")]
    public interface IMbnServiceActivationEvents
    {
        void OnActivationComplete(IMbnServiceActivation serviceActivation, Array vendorSpecificData, uint requestID, int status, uint networkError);
    }

    [Guid("94A90B3D-DDB1-4F97-B0A6-7EF7066774DB")]
    public interface IMbnVendorSpecificEvents
    {
        void OnEventNotification(IMbnVendorSpecificOperation vendorOperation, Array vendorSpecificData);
        void OnSetVendorSpecificComplete(IMbnVendorSpecificOperation vendorOperation, Array vendorSpecificData, uint requestID);
    }

    [Guid("93C4141B-9930-4714-99AA-7AFD2B454FDA")]
    public interface IMbnConnectionProfileManagerEvents
    {
        void OnConnectionProfileArrival(IMbnConnectionProfile newConnectionProfile);
        void OnConnectionProfileRemoval(IMbnConnectionProfile oldConnectionProfile);
    }

    [Guid("A2B6688B-8C13-4D55-8CA1-EEA94D8C28FC")]
    public interface IMbnConnectionProfileEvents
    {
        void OnProfileUpdate(IMbnConnectionProfile newProfile);
    }

    #endregion
}
