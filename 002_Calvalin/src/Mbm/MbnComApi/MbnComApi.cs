/*
 * Numbers the events the MBN layer reports, from 0x00 to 0x24 with no gaps, and declares two
 * callback shapes for them. MbnEventHandler receives only the event. MbnSmsEventHandler also
 * receives an object array with that event's data.
 */
namespace Calvalin.Mbm.MbnComApi
{
    internal enum MbnEvents
    {
        // Microsoft defined events
        OnInterfaceArrival = 0x0000,
        OnInterfaceRemoval = 0x0001,
        OnEmergencyModeChange = 0x0002,
        OnHomeProviderAvailable = 0x0003,
        OnInterfaceCapabilityAvailable = 0x0004,
        OnPreferredProvidersChange = 0x0005,
        OnReadyStateChange = 0x0006,
        OnScanNetworkComplete = 0x0007,
        OnSetPreferredProvidersComplete = 0x0008,
        OnSubscriberInformationChange = 0x0009,
        OnSignalStateChange = 0x000a,
        OnRadioStateChange = 0x000b,
        OnSetSoftwareRadioStateComplete = 0x000c,
        OnGetPinStateComplete = 0x000d,
        OnPinListAvailable = 0x000e,
        OnPacketServiceStateChange = 0x000f,
        OnRegisterModeAvailable = 0x0010,
        OnRegisterStateChange = 0x0011,
        OnSetRegisterModeComplete = 0x0012,
        OnProvisionedContextListChange = 0x0013,
        OnSetProvisionedContextComplete = 0x0014,
        OnConnectionArrival = 0x0015,
        OnConnectionRemoval = 0x0016,
        OnConnectComplete = 0x0017,
        OnConnectStateChange = 0x0018,
        OnDisconnectComplete = 0x0019,
        OnVoiceCallStateChange = 0x001a,
        OnEventNotification = 0x001b,
        OnSetVendorSpecificComplete = 0x001c,
        OnActivationComplete = 0x001d,
        OnSetSmsConfigurationComplete = 0x001e,
        OnSmsConfigurationChange = 0x001f,
        /// <summary>
        /// Members 0x20 to 0x24 are the SMS events. Each value is set explicitly, so reordering
        /// members here would not renumber them.
        /// </summary>
        OnSmsDeleteComplete = 0x0020,
        OnSmsNewClass0Message = 0x0021,
        OnSmsReadComplete = 0x0022,
        OnSmsSendComplete = 0x0023,
        OnSmsStatusChange = 0x0024,
    }

    /// <summary>
    /// The array's element types are not fixed here, so the code that raises an event and its
    /// handler must agree on the count and order of elements for each event.
    /// </summary>
    internal delegate void MbnSmsEventHandler(MbnEvents e, object[] param);
    internal delegate void MbnEventHandler(MbnEvents e);
}
