/*
 * Declares the callback shapes and event kinds for mobile broadband notifications: one delegate
 * receives only an event kind, and the other also receives an object array of parameters.
 */
namespace Calvalin.MBM.Win7Client
{
    internal delegate void MbnEventHandler(MbnEvents e);
    /// <summary>
    /// Parameters arrive as untyped objects, so a handler must cast each element itself.
    /// </summary>
    internal delegate void MbnSmsEventHandler(MbnEvents e, object[] param);

    /// <summary>
    /// Members carry implicit values from zero in declaration order, so inserting a member shifts
    /// every later value.
    /// </summary>
    internal enum MbnEvents
    {
        OnInterfaceArrival,
        OnInterfaceRemoval,
        OnEmergencyModeChange,
        OnHomeProviderAvailable,
        OnInterfaceCapabilityAvailable,
        OnPreferredProvidersChange,
        OnReadyStateChange,
        OnScanNetworkComplete,
        OnSetPreferredProvidersComplete,
        OnSubscriberInformationChange,
        OnSignalStateChange,
        OnRadioStateChange,
        OnSetSoftwareRadioStateComplete,
        OnGetPinStateComplete,
        OnPinListAvailable,
        OnPacketServiceStateChange,
        OnRegisterModeAvailable,
        OnRegisterStateChange,
        OnSetRegisterModeComplete,
        OnProvisionedContextListChange,
        OnSetProvisionedContextComplete,
        OnConnectionArrival,
        OnConnectionRemoval,
        OnConnectComplete,
        OnConnectStateChange,
        OnDisconnectComplete,
        OnVoiceCallStateChange,
        OnEventNotification,
        OnSetVendorSpecificComplete,
        OnActivationComplete,
        OnSetSmsConfigurationComplete,
        OnSmsConfigurationChange,
        OnSmsDeleteComplete,
        OnSmsNewClass0Message,
        OnSmsReadComplete,
        OnSmsSendComplete,
        OnSmsStatusChange
    }
}
