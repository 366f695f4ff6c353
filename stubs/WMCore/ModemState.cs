// Stand-in for the WMCore service (the Windows service the library's WMCore back end talks to
// over loopback TCP). This file: the state of the simulated modem behind it, its settings
// ("key=value", from the command line or a settings file) and the values derived from it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Calvalin.MBM;
using Calvalin.Mbm.Internal;

namespace WMCore
{
    /// <summary>
    /// A network the simulated modem can see.
    /// </summary>
    public class Network
    {
        public string Code;
        public string Name;
    }

    /// <summary>
    /// A stored short message. Text messages and PDU messages are kept as they were stored: the
    /// text commands read the text ones, the PDU commands the PDU ones; the storage counts hold
    /// both.
    /// </summary>
    public class StoredSms
    {
        public int Index;
        /// <summary>ModemState.StorageMe or ModemState.StorageSim.</summary>
        public uint Storage;
        /// <summary>3GPP status: 0 received unread, 1 received read, 2 stored unsent, 3 stored sent.</summary>
        public uint Status;
        public string Phone;
        public string Text;
        public string Pdu;
        /// <summary>TPDU length of a PDU message, as given when it was stored or sent.</summary>
        public int PduSize;
        public bool IsPdu;
    }

    /// <summary>
    /// The simulated modem. Tests may set the fields before the service starts, or while it runs
    /// (under a lock on this object) and then call WMCoreService.ReportStatus().
    /// </summary>
    public class ModemState
    {
        public const uint StorageMe = 0x40000000;
        public const uint StorageSim = 0x80000000;

        #region Identity
        public string Imei = "356938035643809";
        public string Imsi = "001010123456789";
        public string Iccid = "8900101234567890123";
        public string Msisdn = "+46700000001";
        public string Manufacturer = "Simulated Modems";
        public string DeviceType = "Simulated Modem";
        public string HardwareVersion = "HW-1.0";
        public string DriverVersion = "1.0.0.0";
        public string FirmwareVersion = "R1A001";
        public string FirmwareBuildDate = "2010-01-01";
        public string Customization = "Default";
        public string FirmwareProduct = "SIM-MOD-1";
        public string NetworkCustomization = "Default";
        public int MncLength = 2;
        #endregion

        #region Module and radio
        public bool ModuleAvailable = true;
        /// <summary>RADIO_STATE: 1 on (3G preferred), 4 off, 5 2G only, 6 3G only.</summary>
        public uint Radio = (uint)RADIO_STATE.RADIO_FULL_FUNCTIONALITY;
        public uint AutoRadio = (uint)RADIO_STATE.RADIO_FULL_FUNCTIONALITY;
        public bool AutoConnect;
        public bool AutoConnectAfterSleep;
        public bool KeepRadioInSleep;
        public bool KeepRadioInShutdown;
        /// <summary>0 not activated, 1 activated (radio blocked), 2 unknown.</summary>
        public uint WirelessDisable;
        public List<FrequencyBand> Bands = new List<FrequencyBand>
        {
            new FrequencyBand { type = FrequencyBands.Wcdma1, isEnabled = true },
            new FrequencyBand { type = FrequencyBands.Wcdma8, isEnabled = true },
            new FrequencyBand { type = FrequencyBands.GsmEgsm900, isEnabled = true },
            new FrequencyBand { type = FrequencyBands.GsmDcs1800, isEnabled = true },
        };
        #endregion

        #region Network
        public string OperatorName = "Test Network";
        /// <summary>Networks other than the home network (which the IMSI gives).</summary>
        public List<Network> OtherNetworks = new List<Network>();
        public bool ManualSelection;
        public string SelectedCode = "";
        public bool ManualSelectionAllowed = true;
        public int RssiBars = 4;
        public int RssiInterval;
        public int RssiLevel;
        public string CellId = "0001A2B3";
        public string Lac = "1A2B";
        #endregion

        #region SIM
        public bool SimInserted = true;
        public string Pin = "1234";
        public string Puk = "12345678";
        /// <summary>The PIN facility (SIM lock type 1): a PIN is asked for at power-up.</summary>
        public bool PinEnabled = true;
        public int PinLeft = 3;
        public int PukLeft = 10;
        /// <summary>SIMLOCK_STATE of the inserted SIM; set by PowerUp() from the fields above.</summary>
        public uint SimState;
        #endregion

        #region Connection
        /// <summary>CONNECTION_STATE: 0 not connected, 1 connected, 2 connecting, 3 acquiring IP.</summary>
        public uint Connection;
        public string IpAddress = "";
        public string Dns1Override;
        public string Dns2Override;
        public DateTime ConnectedSince;
        /// <summary>Session traffic grows with connected time at these rates.</summary>
        public uint RxBytesPerSecond = 2000;
        public uint TxBytesPerSecond = 500;
        public uint AccRxBytes;
        public uint AccTxBytes;
        public uint AccMilliseconds;
        /// <summary>Raw WMCore code of the last connection failure or drop; 0 after a normal disconnect.</summary>
        public uint LastCause;
        public int ConnectCount;
        #endregion

        #region Profiles
        public List<Profile> Profiles = new List<Profile>();
        public int CurrentProfileId = -1;
        public int NextProfileId = 1;
        #endregion

        #region SMS
        public List<StoredSms> Messages = new List<StoredSms>();
        public int SmsCapacityMe = 50;
        public int SmsCapacitySim = 20;
        public uint Mem1 = StorageSim;
        public uint Mem2 = StorageSim;
        public uint Mem3 = StorageSim;
        public uint SmsMode;
        public uint SmsService = (uint)SMSConnectionType.PSPrefered;
        public SMSConfig SmsConfig;
        public string DefaultServiceCenter = "+46700000000";
        public int NextMessageReference;
        #endregion

        #region Phonebook
        public SortedDictionary<int, PhoneBookPost> PhoneBook = new SortedDictionary<int, PhoneBookPost>();
        public int PhoneBookCapacity = 100;
        #endregion

        #region GPS
        public int GpsPort = 3;
        /// <summary>0 disabled, 1 standalone, 2 LTO, 3 SUPL.</summary>
        public uint GpsMode;
        public uint GpsFix = 1;
        /// <summary>0 off, 1 searching, 2 locked.</summary>
        public uint GpsStatus;
        public uint GpsTemperature;
        public uint GpsAgps;
        public GpsSuplConfig Supl;
        public GpsAutoSensingConfig AutoSensing;
        public bool AssistanceDataEvent;
        public bool AllowAssistanceDataDownload;
        public double Latitude = 59.3293;
        public double Longitude = 18.0686;
        public uint Altitude = 28;
        public List<int> PendingSuplNotifications = new List<int>();
        public int NextNotificationId = 1;
        #endregion

        #region Upgrade
        /// <summary>MODULE_UPGRADE_TYPE; 6 = no upgrade needed.</summary>
        public uint UpgradeType = (uint)MODULE_UPGRADE_TYPE.NO_UPGRADE_NEEDED;
        /// <summary>MODULE_UPDATE_STATE_TYPE.</summary>
        public uint UpgradeState = (uint)MODULE_UPDATE_STATE_TYPE.STATE_UPDATED;
        public string UpgradeTarget = "";
        #endregion

        public ModemState()
        {
            ResetSmsConfig();
            PowerUp();
        }

        /// <summary>
        /// Reads settings: each argument is either "key=value" or the path of a file holding
        /// "key=value" lines ('#' starts a comment line). Keys are listed in Set.
        /// </summary>
        public void Load(IEnumerable<string> args)
        {
            foreach (string arg in args)
            {
                if (arg.Contains("="))
                {
                    Set(arg);
                    continue;
                }
                foreach (string line in File.ReadAllLines(arg))
                {
                    string trimmed = line.Trim();
                    if (trimmed.Length > 0 && !trimmed.StartsWith("#"))
                    {
                        Set(trimmed);
                    }
                }
            }
            ResetSmsConfig();
            PowerUp();
        }

        private void Set(string setting)
        {
            int eq = setting.IndexOf('=');
            string key = setting.Substring(0, eq).Trim().ToLowerInvariant();
            string value = setting.Substring(eq + 1).Trim();
            switch (key)
            {
                case "imei": Imei = value; break;
                case "imsi": Imsi = value; break;
                case "iccid": Iccid = value; break;
                case "msisdn": Msisdn = value; break;
                case "manufacturer": Manufacturer = value; break;
                case "devicetype": DeviceType = value; break;
                case "hardware": HardwareVersion = value; break;
                case "driver": DriverVersion = value; break;
                case "firmware": FirmwareVersion = value; break;
                case "builddate": FirmwareBuildDate = value; break;
                case "mnclength": MncLength = int.Parse(value); break;
                case "operator": OperatorName = value; break;
                case "networks":
                    // code:name;code:name
                    foreach (string entry in value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] parts = entry.Split(':');
                        OtherNetworks.Add(new Network { Code = parts[0].Trim(), Name = parts[1].Trim() });
                    }
                    break;
                case "pin": Pin = value; break;
                case "puk": Puk = value; break;
                case "pinlock": PinEnabled = ParseBool(value); break;
                case "sim": SimInserted = ParseBool(value); break;
                case "radio": Radio = AutoRadio = ParseRadio(value); break;
                case "wdisable": WirelessDisable = ParseBool(value) ? 1u : 0u; break;
                case "rssi": RssiBars = int.Parse(value); break;
                case "cellid": CellId = value; break;
                case "lac": Lac = value; break;
                case "smsc": DefaultServiceCenter = value; break;
                case "latitude": Latitude = double.Parse(value, CultureInfo.InvariantCulture); break;
                case "longitude": Longitude = double.Parse(value, CultureInfo.InvariantCulture); break;
                case "apn":
                    // One profile with this APN, made the current one.
                    Profile profile = new Profile { id = NextProfileId++, profileName = "Internet", apn = value };
                    Profiles.Add(profile);
                    CurrentProfileId = profile.id;
                    break;
                default:
                    throw new ArgumentException("Unknown setting: " + key);
            }
        }

        private static bool ParseBool(string value)
        {
            switch (value.ToLowerInvariant())
            {
                case "1": case "on": case "yes": case "true": case "present": return true;
                case "0": case "off": case "no": case "false": case "absent": return false;
                default: throw new ArgumentException("Not an on/off value: " + value);
            }
        }

        private static uint ParseRadio(string value)
        {
            switch (value.ToLowerInvariant())
            {
                case "on": return (uint)RADIO_STATE.RADIO_FULL_FUNCTIONALITY;
                case "off": return (uint)RADIO_STATE.RADIO_INACTIVE;
                case "2g": return (uint)RADIO_STATE.RADIO_2G_ONLY;
                case "3g": return (uint)RADIO_STATE.RADIO_3G_ONLY;
                default: throw new ArgumentException("radio is on, off, 2g or 3g: " + value);
            }
        }

        /// <summary>
        /// The module starting: the SIM asks for its PIN again (if the PIN facility is on) and no
        /// connection is up.
        /// </summary>
        public void PowerUp()
        {
            if (PukLeft <= 0)
                SimState = (uint)SIMLOCK_STATE.SIM_BLOCKED;
            else if (PinLeft <= 0)
                SimState = (uint)SIMLOCK_STATE.SIM_PUK_LOCKED;
            else if (PinEnabled)
                SimState = (uint)SIMLOCK_STATE.SIM_PIN_LOCKED;
            else
                SimState = (uint)SIMLOCK_STATE.SIM_READY;
            Connection = (uint)CONNECTION_STATE.NOT_CONNECTED;
            IpAddress = "";
        }

        public void ResetSmsConfig()
        {
            SmsConfig = new SMSConfig
            {
                serviceCenter = DefaultServiceCenter,
                validityPeriod = SMSValidityPeriod.OneWeek,
                deliveryReport = false,
                requestReply = false,
                connectionType = SMSConnectionType.PSPrefered,
            };
        }

        #region Derived values
        public bool RadioOn
        {
            get { return Radio == 1 || Radio == 5 || Radio == 6; }
        }

        public bool SimReady
        {
            get { return SimInserted && SimState == (uint)SIMLOCK_STATE.SIM_READY; }
        }

        /// <summary>SIMLOCK_STATE as reported: not inserted while the SIM is out.</summary>
        public uint SimLockState
        {
            get { return SimInserted ? SimState : (uint)SIMLOCK_STATE.SIM_NOT_INSERTED; }
        }

        /// <summary>MCC and MNC of the IMSI.</summary>
        public string HomeCode
        {
            get { return Imsi.Length >= 3 + MncLength ? Imsi.Substring(0, 3 + MncLength) : Imsi; }
        }

        public List<Network> Networks
        {
            get
            {
                List<Network> all = new List<Network> { new Network { Code = HomeCode, Name = OperatorName } };
                all.AddRange(OtherNetworks);
                return all;
            }
        }

        /// <summary>The network the modem tries to register on: the home network in automatic
        /// mode, the chosen one in manual mode (null if it cannot be seen).</summary>
        public Network SelectedNetwork
        {
            get
            {
                string code = ManualSelection ? SelectedCode : HomeCode;
                return Networks.Find(n => n.Code == code);
            }
        }

        /// <summary>REG_STATE from radio, W_DISABLE, SIM and the selected network.</summary>
        public uint Registration
        {
            get
            {
                if (!ModuleAvailable || !RadioOn || WirelessDisable == 1 || !SimReady)
                    return (uint)REG_STATE.REG_NOT_REGISTERED;
                Network selected = SelectedNetwork;
                if (selected == null)
                    return (uint)REG_STATE.REG_DENIED;
                return selected.Code == HomeCode ? (uint)REG_STATE.REG_REGISTERED_HOME : (uint)REG_STATE.REG_ROAMING;
            }
        }

        public bool Registered
        {
            get { return Registration == (uint)REG_STATE.REG_REGISTERED_HOME || Registration == (uint)REG_STATE.REG_ROAMING; }
        }

        /// <summary>SERVICE_TYPE: EDGE on 2G only, HSDPA otherwise, none when not registered.</summary>
        public uint Service
        {
            get
            {
                if (!Registered)
                    return (uint)SERVICE_TYPE.SERVICE_UNKNOWN;
                return Radio == (uint)RADIO_STATE.RADIO_2G_ONLY ? (uint)SERVICE_TYPE.SERVICE_EGPRS : (uint)SERVICE_TYPE.SERVICE_HSDPA;
            }
        }

        public int SignalBars
        {
            get { return Registered ? RssiBars : 0; }
        }

        public Profile? CurrentProfile
        {
            get
            {
                int index = Profiles.FindIndex(p => p.id == CurrentProfileId);
                return index < 0 ? (Profile?)null : Profiles[index];
            }
        }

        public uint SessionMilliseconds
        {
            get { return Connection == (uint)CONNECTION_STATE.CONNECTED ? (uint)(DateTime.Now - ConnectedSince).TotalMilliseconds : 0; }
        }

        /// <summary>
        /// The bytes a session of the given length carried at the given rate. Take the length
        /// once (SessionMilliseconds) for all counters of one answer, so they agree.
        /// </summary>
        public static uint SessionBytes(uint milliseconds, uint bytesPerSecond)
        {
            return (uint)((ulong)milliseconds * bytesPerSecond / 1000);
        }

        public string Dns1
        {
            get { return Dns1Override ?? ProfileDns(true); }
        }

        public string Dns2
        {
            get { return Dns2Override ?? ProfileDns(false); }
        }

        private string ProfileDns(bool first)
        {
            if (Connection != (uint)CONNECTION_STATE.CONNECTED)
                return "";
            Profile? profile = CurrentProfile;
            string dns = profile.HasValue ? (first ? profile.Value.dns1 : profile.Value.dns2) : null;
            return string.IsNullOrEmpty(dns) ? (first ? "10.64.255.1" : "10.64.255.2") : dns;
        }

        public int FreeSmsSlots(uint storage)
        {
            int capacity = storage == StorageMe ? SmsCapacityMe : SmsCapacitySim;
            return capacity - Messages.FindAll(m => m.Storage == storage).Count;
        }
        #endregion
    }
}
