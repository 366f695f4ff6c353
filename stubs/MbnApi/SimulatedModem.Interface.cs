// Stand-in for the interface object of Windows' Mobile Broadband API (IMbnInterface) and the part
// interfaces the library obtains from it by cast: signal, radio, registration, connection context
// and service activation. Answers come from the simulated modem's state (SimulatedModem.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace MbnApi
{
    public sealed partial class SimulatedModem : IMbnInterface, IMbnSignal, IMbnRadio, IMbnRegistration,
        IMbnConnectionContext, IMbnServiceActivation
    {
        // MBN_PROVIDER_STATE bits
        private const uint ProviderHome = 0x1, ProviderForbidden = 0x2, ProviderPreferred = 0x4,
                           ProviderVisible = 0x8, ProviderRegistered = 0x10;
        // 3GPP reject cause "PLMN not allowed"
        private const uint CausePlmnNotAllowed = 11;

        #region IMbnInterface

        string IMbnInterface.InterfaceID { get { return m_interfaceId; } }

        MBN_INTERFACE_CAPS IMbnInterface.GetInterfaceCapability()
        {
            lock (m_sync) return new MBN_INTERFACE_CAPS { deviceID = DeviceId, model = Model, firmwareInfo = FirmwareInfo };
        }

        IMbnSubscriberInformation IMbnInterface.GetSubscriberInformation()
        {
            lock (m_sync)
            {
                int status = SimStatus();
                if (status != S_OK) throw Error(status);
                return new SubscriberInformation(Imsi, Iccid, TelephoneNumbers.ToArray());
            }
        }

        MBN_READY_STATE IMbnInterface.GetReadyState()
        {
            lock (m_sync) return ReadyState;
        }

        bool IMbnInterface.InEmergencyMode()
        {
            // The simulated modem has no emergency-only mode.
            return false;
        }

        MBN_PROVIDER IMbnInterface.GetHomeProvider()
        {
            lock (m_sync)
            {
                int status = SimStatus();
                if (status != S_OK) throw Error(status);
                return new MBN_PROVIDER
                {
                    providerID = HomeProviderId,
                    providerName = HomeProviderName,
                    providerState = ProviderHome,
                    dataClass = DeviceDataClasses,
                };
            }
        }

        Array IMbnInterface.GetPreferredProviders()
        {
            lock (m_sync)
            {
                int status = SimStatus();
                if (status != S_OK) throw Error(status);
                return m_preferredProviders.ToArray();
            }
        }

        void IMbnInterface.SetPreferredProviders(Array preferredProviders, out uint requestID)
        {
            List<MBN_PROVIDER> providers = preferredProviders.Cast<MBN_PROVIDER>().ToList();
            Request(out requestID, id =>
            {
                int status;
                lock (m_sync)
                {
                    status = SimStatus();
                    if (status == S_OK) m_preferredProviders = providers;
                }
                Raise<IMbnInterfaceEvents>(s => s.OnSetPreferredProvidersComplete(this, id, status));
                if (status == S_OK) Raise<IMbnInterfaceEvents>(s => s.OnPreferredProvidersChange(this));
            });
        }

        Array IMbnInterface.GetVisibleProviders(out uint age)
        {
            lock (m_sync)
            {
                if (m_scanResult == null) throw Error(E_MBN_INVALID_CACHE);
                age = (uint)(DateTime.UtcNow - m_scanTime).TotalSeconds;
                return (MBN_PROVIDER[])m_scanResult.Clone();
            }
        }

        void IMbnInterface.ScanNetwork(out uint requestID)
        {
            Request(out requestID, id =>
            {
                int status = S_OK;
                lock (m_sync)
                {
                    if (!RadioOn) status = E_MBN_RADIO_POWER_OFF;
                    else
                    {
                        m_scanResult = Networks.Select(n => new MBN_PROVIDER
                        {
                            providerID = n.Id,
                            providerName = n.Name,
                            dataClass = n.DataClass & DeviceDataClasses,
                            providerState = ProviderVisible
                                | (n.Id == HomeProviderId ? ProviderHome : 0)
                                | (n.Forbidden ? ProviderForbidden : 0)
                                | (n == m_registeredNetwork ? ProviderRegistered : 0)
                                | (m_preferredProviders.Any(p => p.providerID == n.Id) ? ProviderPreferred : 0),
                        }).ToArray();
                        m_scanTime = DateTime.UtcNow;
                    }
                }
                Raise<IMbnInterfaceEvents>(s => s.OnScanNetworkComplete(this, id, status));
            });
        }

        #endregion

        #region IMbnSignal

        uint IMbnSignal.GetSignalStrength()
        {
            // 99 = MBN_RSSI_UNKNOWN
            lock (m_sync) return Registered ? Math.Min(SignalStrength, 30u) : 99u;
        }

        uint IMbnSignal.GetSignalError()
        {
            // 99 = MBN_ERROR_RATE_UNKNOWN; a registered modem reports the best bit error rate class.
            lock (m_sync) return Registered ? 0u : 99u;
        }

        #endregion

        #region IMbnRadio

        MBN_RADIO IMbnRadio.SoftwareRadioState
        {
            get { lock (m_sync) return SoftwareRadioOn ? MBN_RADIO.MBN_RADIO_ON : MBN_RADIO.MBN_RADIO_OFF; }
        }

        MBN_RADIO IMbnRadio.HardwareRadioState
        {
            get { lock (m_sync) return HardwareRadioOn ? MBN_RADIO.MBN_RADIO_ON : MBN_RADIO.MBN_RADIO_OFF; }
        }

        void IMbnRadio.SetSoftwareRadioState(MBN_RADIO radioState, out uint requestID)
        {
            Request(out requestID, id =>
            {
                List<Action> n = Apply(() => SoftwareRadioOn = radioState == MBN_RADIO.MBN_RADIO_ON);
                Raise<IMbnRadioEvents>(s => s.OnSetSoftwareRadioStateComplete(this, id, S_OK));
                Notify(n);
            });
        }

        #endregion

        #region IMbnRegistration

        MBN_REGISTER_STATE IMbnRegistration.GetRegisterState()
        {
            lock (m_sync) return m_registerState;
        }

        MBN_REGISTER_MODE IMbnRegistration.GetRegisterMode()
        {
            lock (m_sync) return m_registerMode;
        }

        string IMbnRegistration.GetProviderID()
        {
            lock (m_sync) return m_registeredNetwork == null ? string.Empty : m_registeredNetwork.Id;
        }

        string IMbnRegistration.GetProviderName()
        {
            lock (m_sync) return m_registeredNetwork == null ? string.Empty : m_registeredNetwork.Name;
        }

        string IMbnRegistration.GetRoamingText()
        {
            // The simulated networks send no roaming text.
            return string.Empty;
        }

        uint IMbnRegistration.GetAvailableDataClasses()
        {
            lock (m_sync)
                return m_registeredNetwork == null ? m_enabledDataClasses : m_registeredNetwork.DataClass & m_enabledDataClasses;
        }

        uint IMbnRegistration.GetCurrentDataClass()
        {
            lock (m_sync)
            {
                if (m_registeredNetwork == null) return 0;
                // The best class both sides allow: the highest bit of the common mask.
                uint common = m_registeredNetwork.DataClass & m_enabledDataClasses;
                uint best = 0;
                for (uint bit = 1; bit != 0 && bit <= common; bit <<= 1)
                    if ((common & bit) != 0) best = bit;
                return best;
            }
        }

        uint IMbnRegistration.GetRegistrationNetworkError()
        {
            lock (m_sync) return m_registerState == MBN_REGISTER_STATE.MBN_REGISTER_STATE_DENIED ? CausePlmnNotAllowed : 0;
        }

        uint IMbnRegistration.GetPacketAttachNetworkError()
        {
            // Packet attach follows registration and never fails on the simulated networks.
            return 0;
        }

        /// <summary>
        /// Automatic picks the home network, else any allowed one; manual stays on providerID.
        /// A dataClass of 0 keeps the enabled data classes, else they become dataClass.
        /// </summary>
        void IMbnRegistration.SetRegisterMode(MBN_REGISTER_MODE registerMode, string providerID, uint dataClass, out uint requestID)
        {
            Request(out requestID, id =>
            {
                int status = S_OK;
                List<Action> n = new List<Action>();
                lock (m_sync)
                {
                    if (SimStatus() != S_OK) status = SimStatus();
                    else if (!RadioOn) status = E_MBN_RADIO_POWER_OFF;
                    else if (registerMode == MBN_REGISTER_MODE.MBN_REGISTER_MODE_NONE) status = E_INVALIDARG;
                    else if (dataClass != 0 && (dataClass & DeviceDataClasses) == 0) status = E_MBN_DATA_CLASS_NOT_AVAILABLE;
                    else if (registerMode == MBN_REGISTER_MODE.MBN_REGISTER_MODE_MANUAL && !Networks.Any(x => x.Id == providerID))
                        status = E_MBN_PROVIDER_NOT_VISIBLE;
                    else
                    {
                        n = Apply(() =>
                        {
                            m_registerMode = registerMode;
                            m_manualProviderId = registerMode == MBN_REGISTER_MODE.MBN_REGISTER_MODE_MANUAL ? providerID : null;
                            if (dataClass != 0) m_enabledDataClasses = dataClass & DeviceDataClasses;
                        });
                        if (m_registerState == MBN_REGISTER_STATE.MBN_REGISTER_STATE_DENIED) status = E_MBN_NOT_REGISTERED;
                        else if (!Registered) status = E_MBN_PROVIDER_NOT_VISIBLE;
                    }
                }
                Raise<IMbnRegistrationEvents>(s => s.OnSetRegisterModeComplete(this, id, status));
                Notify(n);
            });
        }

        #endregion

        #region IMbnConnectionContext

        Array IMbnConnectionContext.GetProvisionedContexts()
        {
            lock (m_sync) return m_provisionedContexts.ToArray();
        }

        /// <summary>
        /// The providerID argument is never read here, so each context is added to one shared list
        /// whatever the provider; the Windows call takes it as the provider the context is
        /// provisioned for.
        /// </summary>
        void IMbnConnectionContext.SetProvisionedContext(MBN_CONTEXT provisionedContexts, string providerID, out uint requestID)
        {
            Request(out requestID, id =>
            {
                int status;
                lock (m_sync)
                {
                    status = SimStatus();
                    if (status == S_OK) m_provisionedContexts.Add(provisionedContexts);
                }
                Raise<IMbnConnectionContextEvents>(s => s.OnSetProvisionedContextComplete(this, id, status));
                if (status == S_OK) Raise<IMbnConnectionContextEvents>(s => s.OnProvisionedContextListChange(this));
            });
        }

        #endregion

        #region IMbnServiceActivation

        void IMbnServiceActivation.Activate(Array vendorSpecificData, out uint requestID)
        {
            // The simulated network needs no service activation: it succeeds once the SIM is usable
            // and hands back no vendor data.
            Request(out requestID, id =>
            {
                int status;
                lock (m_sync) status = SimStatus();
                // The vendorSpecificData passed in is never read, and the network error reported
                // is always 0, whereas the Windows call sends the data to the device and can
                // report the network's error.
                Raise<IMbnServiceActivationEvents>(s => s.OnActivationComplete(this, new byte[0], id, status, 0));
            });
        }

        #endregion

        private sealed class SubscriberInformation : IMbnSubscriberInformation
        {
            private readonly string[] m_numbers;

            internal SubscriberInformation(string subscriberId, string iccid, string[] numbers)
            {
                SubscriberID = subscriberId;
                SimIccID = iccid;
                m_numbers = numbers;
            }

            public string SubscriberID { get; private set; }
            public string SimIccID { get; private set; }
            public Array TelephoneNumbers { get { return (string[])m_numbers.Clone(); } }
        }
    }
}
