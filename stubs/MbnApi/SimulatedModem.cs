// Stand-in for the mobile-broadband device that Windows' Mobile Broadband API talks to: one
// simulated modem with a SIM, networks, a data connection, an SMS store and connection profiles.
// The interface object the interface manager hands out is this object; it implements every part
// interface the library casts to (SimulatedModem.*.cs). Requests return at once with a request ID;
// their work and completion run later, in order, on the modem's own thread, which then calls the
// sinks advised on every connection point, as the OS service does.
//
// Tests reach the state through SimulatedModem.Instance: Reset() restores the defaults below and
// detaches every sink advised so far (a fresh modem for the next client); the properties may be set
// directly before a client is created, and later through Update(), which also sends the
// notifications the change causes (radio, ready state, registration, signal, connection,
// arrival/removal). Flush() waits until the notifications sent so far have been delivered.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace MbnApi
{
    public sealed partial class SimulatedModem
    {
        #region HRESULTs the modem reports

        internal const int S_OK = 0;
        internal const int E_INVALIDARG = unchecked((int)0x80070057);
        internal const int ERROR_ALREADY_EXISTS = unchecked((int)0x800700B7);
        internal const int ERROR_NOT_FOUND = unchecked((int)0x80070490);
        internal const int E_MBN_CONTEXT_NOT_ACTIVATED = unchecked((int)0x80548201);
        internal const int E_MBN_BAD_SIM = unchecked((int)0x80548202);
        internal const int E_MBN_DATA_CLASS_NOT_AVAILABLE = unchecked((int)0x80548203);
        internal const int E_MBN_INVALID_ACCESS_STRING = unchecked((int)0x80548204);
        internal const int E_MBN_MAX_ACTIVATED_CONTEXTS = unchecked((int)0x80548205);
        internal const int E_MBN_PROVIDER_NOT_VISIBLE = unchecked((int)0x80548207);
        internal const int E_MBN_RADIO_POWER_OFF = unchecked((int)0x80548208);
        internal const int E_MBN_SIM_NOT_INSERTED = unchecked((int)0x8054820A);
        internal const int E_MBN_INVALID_CACHE = unchecked((int)0x8054820C);
        internal const int E_MBN_NOT_REGISTERED = unchecked((int)0x8054820D);
        internal const int E_MBN_PIN_NOT_SUPPORTED = unchecked((int)0x8054820F);
        internal const int E_MBN_PIN_REQUIRED = unchecked((int)0x80548210);
        internal const int E_MBN_PIN_DISABLED = unchecked((int)0x80548211);
        internal const int E_MBN_FAILURE = unchecked((int)0x80548212);
        internal const int E_MBN_INVALID_PROFILE = unchecked((int)0x80548218);
        internal const int E_MBN_DEFAULT_PROFILE_EXIST = unchecked((int)0x80548219);
        internal const int E_MBN_SMS_INVALID_MEMORY_INDEX = unchecked((int)0x80548222);
        internal const int E_MBN_SMS_FORMAT_NOT_SUPPORTED = unchecked((int)0x80548227);

        internal static COMException Error(int hresult)
        {
            return new COMException("Simulated modem: 0x" + hresult.ToString("X8"), hresult);
        }

        #endregion

        public static SimulatedModem Instance { get; } = new SimulatedModem();

        private readonly object m_sync = new object();
        private readonly Queue<Action> m_queue = new Queue<Action>();
        private readonly List<ConnectionPoint> m_points = new List<ConnectionPoint>();
        private int m_lastRequestId;

        private SimulatedModem()
        {
            Thread thread = new Thread(Dispatch) { IsBackground = true, Name = "SimulatedModem" };
            thread.Start();
            Reset();
        }

        #region State tests set up (defaults in Reset)

        /// <summary>Whether the device is plugged in; change it through Update to send arrival/removal.</summary>
        public bool Present { get; set; }
        public string DeviceId { get; set; }
        public string Model { get; set; }
        public string FirmwareInfo { get; set; }
        /// <summary>MBN_DATA_CLASS bits the device supports.</summary>
        public uint DeviceDataClasses { get; set; }
        /// <summary>The wireless-disable switch: false keeps the radio off whatever the software state.</summary>
        public bool HardwareRadioOn { get; set; }
        public bool SoftwareRadioOn { get; set; }
        /// <summary>Received signal, 0-30 (the modem reports 99, unknown, while not registered).</summary>
        public uint SignalStrength { get; set; }

        public bool SimInserted { get; set; }
        public string Imsi { get; set; }
        /// <summary>Digits of the mobile network code in the IMSI (2 or 3).</summary>
        public int MncLength { get; set; }
        public string Iccid { get; set; }
        public List<string> TelephoneNumbers { get; set; }
        public string HomeProviderName { get; set; }
        /// <summary>MCC+MNC of the SIM's home network, taken from the IMSI.</summary>
        public string HomeProviderId { get { return Imsi.Substring(0, 3 + MncLength); } }
        /// <summary>The SIM's PINs and the device's facility locks, by type; other types are not supported.</summary>
        public Dictionary<MBN_PIN_TYPE, SimulatedPin> Pins { get; set; }

        /// <summary>The networks in range; the one whose Id is HomeProviderId is the home network.</summary>
        public List<SimulatedNetwork> Networks { get; set; }
        /// <summary>Access point names the network accepts; empty means any non-empty one.</summary>
        public List<string> AcceptedAccessStrings { get; set; }

        public string ServiceCenterAddress { get; set; }
        /// <summary>Size of the SMS store; indices run from 1 to this.</summary>
        public uint MaxMessageIndex { get; set; }
        public List<SimulatedSms> SmsStore { get; set; }
        /// <summary>Every PDU sent with SmsSendPdu, as given (SMSC part included).</summary>
        public List<string> SentPdus { get; set; }

        #endregion

        #region State the modem keeps

        private readonly string m_interfaceId = "{5B1D2B54-6C1A-4E55-9B4B-53494D4D4F44}";
        private MBN_REGISTER_MODE m_registerMode;
        private string m_manualProviderId;
        private uint m_enabledDataClasses;
        private MBN_REGISTER_STATE m_registerState;
        private SimulatedNetwork m_registeredNetwork;
        private MBN_PROVIDER[] m_scanResult;
        private DateTime m_scanTime;
        private List<MBN_PROVIDER> m_preferredProviders;
        private List<MBN_CONTEXT> m_provisionedContexts;
        private MBN_ACTIVATION_STATE m_activationState;
        private string m_activeProfileXml;
        private string m_activeProfileName;
        private uint m_activationNetworkError;
        private uint m_lastNewSmsIndex;
        private List<StoredProfile> m_profiles;

        internal SimulatedConnection Connection { get; private set; }

        /// <summary>The profile XML of the active connection, or null.</summary>
        public string ActiveProfileXml { get { lock (m_sync) return m_activeProfileXml; } }

        /// <summary>The XML of every stored connection profile.</summary>
        public string[] ProfileXmls { get { lock (m_sync) return m_profiles.Select(p => p.Xml).ToArray(); } }

        #endregion

        /// <summary>
        /// A fresh modem: default state, no queued work, and every sink advised so far detached
        /// (a client created before Reset no longer hears from the modem).
        /// </summary>
        public void Reset()
        {
            lock (m_queue) m_queue.Clear();
            lock (m_points) m_points.Clear();
            lock (m_sync)
            {
                Present = true;
                DeviceId = "354000000000001";
                Model = "SIM-MODEM-1";
                FirmwareInfo = "R1A001";
                DeviceDataClasses = (uint)(MBN_DATA_CLASS.MBN_DATA_CLASS_GPRS | MBN_DATA_CLASS.MBN_DATA_CLASS_EDGE |
                    MBN_DATA_CLASS.MBN_DATA_CLASS_UMTS | MBN_DATA_CLASS.MBN_DATA_CLASS_HSDPA | MBN_DATA_CLASS.MBN_DATA_CLASS_HSUPA);
                HardwareRadioOn = true;
                SoftwareRadioOn = true;
                SignalStrength = 20;

                SimInserted = true;
                Imsi = "240019876543210";
                MncLength = 2;
                Iccid = "89460100000000000019";
                TelephoneNumbers = new List<string> { "+46700000001" };
                HomeProviderName = "Simulated Net";
                Pins = new Dictionary<MBN_PIN_TYPE, SimulatedPin>
                {
                    { MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1, new SimulatedPin(MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1, "1234", "12345678") },
                    { MBN_PIN_TYPE.MBN_PIN_TYPE_NETWORK_PIN, new SimulatedPin(MBN_PIN_TYPE.MBN_PIN_TYPE_NETWORK_PIN, "001122334455667", null) },
                };

                Networks = new List<SimulatedNetwork>
                {
                    new SimulatedNetwork(HomeProviderId, HomeProviderName, DeviceDataClasses),
                    new SimulatedNetwork("24008", "Neighbour Net", DeviceDataClasses),
                };
                AcceptedAccessStrings = new List<string>();

                ServiceCenterAddress = "+46700000000";
                MaxMessageIndex = 20;
                SmsStore = new List<SimulatedSms>();
                SentPdus = new List<string>();

                m_registerMode = MBN_REGISTER_MODE.MBN_REGISTER_MODE_AUTOMATIC;
                m_manualProviderId = null;
                m_enabledDataClasses = DeviceDataClasses;
                m_scanResult = null;
                m_preferredProviders = new List<MBN_PROVIDER>();
                m_provisionedContexts = new List<MBN_CONTEXT>();
                m_activationState = MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_DEACTIVATED;
                m_activeProfileXml = null;
                m_activeProfileName = null;
                m_activationNetworkError = 0;
                m_lastNewSmsIndex = 0;
                m_profiles = new List<StoredProfile>();
                Connection = new SimulatedConnection(this);
                Derive();
            }
        }

        /// <summary>
        /// Changes the state as a test says (e.g. m => m.SignalStrength = 25, m => m.Present = false)
        /// and sends the notifications that change causes.
        /// </summary>
        public void Update(Action<SimulatedModem> change)
        {
            List<Action> notifications = Apply(() => change(this));
            Post(() => Notify(notifications));
        }

        /// <summary>
        /// Waits until the modem has done the work queued so far and sent its notifications (for
        /// a test that must not act before the client heard of an earlier change).
        /// </summary>
        public void Flush()
        {
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                Post(() => done.Set());
                if (!done.WaitOne(10000))
                    throw new TimeoutException("The simulated modem did not finish its work");
            }
        }

        #region Derived state

        private bool RadioOn { get { return HardwareRadioOn && SoftwareRadioOn; } }

        private SimulatedPin PendingPin()
        {
            return Pins.Values.Where(p => p.Pending).OrderBy(p => p.Type).FirstOrDefault();
        }

        private MBN_READY_STATE ReadyState
        {
            get
            {
                if (!SimInserted) return MBN_READY_STATE.MBN_READY_STATE_SIM_NOT_INSERTED;
                SimulatedPin pin = PendingPin();
                if (pin == null) return MBN_READY_STATE.MBN_READY_STATE_INITIALIZED;
                if (!pin.Blocked) return MBN_READY_STATE.MBN_READY_STATE_DEVICE_LOCKED;
                return pin.Puk != null && pin.PukAttemptsLeft == 0
                    ? MBN_READY_STATE.MBN_READY_STATE_BAD_SIM
                    : MBN_READY_STATE.MBN_READY_STATE_DEVICE_BLOCKED;
            }
        }

        /// <summary>0 when the SIM can be used, else the HRESULT that says why not.</summary>
        private int SimStatus()
        {
            switch (ReadyState)
            {
                case MBN_READY_STATE.MBN_READY_STATE_INITIALIZED: return S_OK;
                case MBN_READY_STATE.MBN_READY_STATE_SIM_NOT_INSERTED: return E_MBN_SIM_NOT_INSERTED;
                case MBN_READY_STATE.MBN_READY_STATE_BAD_SIM: return E_MBN_BAD_SIM;
                default: return E_MBN_PIN_REQUIRED;
            }
        }

        private bool Registered
        {
            get
            {
                return m_registerState == MBN_REGISTER_STATE.MBN_REGISTER_STATE_HOME ||
                       m_registerState == MBN_REGISTER_STATE.MBN_REGISTER_STATE_ROAMING;
            }
        }

        private bool Usable(SimulatedNetwork network)
        {
            return (network.DataClass & m_enabledDataClasses) != 0;
        }

        /// <summary>Registration and the connection follow from radio, SIM, register mode and networks.</summary>
        private void Derive()
        {
            SimulatedNetwork network = null;
            MBN_REGISTER_STATE state;
            if (!Present || !RadioOn || ReadyState != MBN_READY_STATE.MBN_READY_STATE_INITIALIZED)
            {
                state = MBN_REGISTER_STATE.MBN_REGISTER_STATE_DEREGISTERED;
            }
            else if (m_registerMode == MBN_REGISTER_MODE.MBN_REGISTER_MODE_MANUAL)
            {
                network = Networks.FirstOrDefault(n => n.Id == m_manualProviderId && Usable(n));
                if (network == null) state = MBN_REGISTER_STATE.MBN_REGISTER_STATE_DEREGISTERED;
                else if (network.Forbidden) { state = MBN_REGISTER_STATE.MBN_REGISTER_STATE_DENIED; network = null; }
                else state = network.Id == HomeProviderId ? MBN_REGISTER_STATE.MBN_REGISTER_STATE_HOME : MBN_REGISTER_STATE.MBN_REGISTER_STATE_ROAMING;
            }
            else
            {
                List<SimulatedNetwork> candidates = Networks.Where(n => !n.Forbidden && Usable(n)).ToList();
                network = candidates.FirstOrDefault(n => n.Id == HomeProviderId) ?? candidates.FirstOrDefault();
                if (network == null) state = MBN_REGISTER_STATE.MBN_REGISTER_STATE_SEARCHING;
                else state = network.Id == HomeProviderId ? MBN_REGISTER_STATE.MBN_REGISTER_STATE_HOME : MBN_REGISTER_STATE.MBN_REGISTER_STATE_ROAMING;
            }
            m_registerState = state;
            m_registeredNetwork = network;

            // Losing the network ends the data connection.
            if (!Registered && (m_activationState == MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_ACTIVATED ||
                                m_activationState == MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_ACTIVATING))
            {
                m_activationState = MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_DEACTIVATED;
                m_activeProfileXml = null;
                m_activeProfileName = null;
            }
        }

        private struct Snapshot
        {
            internal bool Present, HardwareRadio, SoftwareRadio;
            internal MBN_READY_STATE Ready;
            internal MBN_REGISTER_STATE Register;
            internal SimulatedNetwork Network;
            internal MBN_ACTIVATION_STATE Activation;
            internal uint Signal;
        }

        private Snapshot Take()
        {
            return new Snapshot
            {
                Present = Present,
                HardwareRadio = HardwareRadioOn,
                SoftwareRadio = SoftwareRadioOn,
                Ready = ReadyState,
                Register = m_registerState,
                Network = m_registeredNetwork,
                Activation = m_activationState,
                Signal = ((IMbnSignal)this).GetSignalStrength(),
            };
        }

        /// <summary>
        /// Runs a change under the lock, re-derives registration and connection, and returns the
        /// notifications the change causes (to be sent with Notify, outside the lock). When the
        /// caller reports the connection's new state itself (a connect/disconnect completion),
        /// connectionReported leaves the state-change notification out.
        /// </summary>
        private List<Action> Apply(Action change, bool connectionReported = false)
        {
            Snapshot before, after;
            lock (m_sync)
            {
                before = Take();
                change();
                Derive();
                after = Take();
            }

            List<Action> n = new List<Action>();
            if (before.Present != after.Present)
            {
                if (after.Present)
                {
                    n.Add(() => Raise<IMbnInterfaceManagerEvents>(s => s.OnInterfaceArrival(this)));
                    n.Add(() => Raise<IMbnConnectionManagerEvents>(s => s.OnConnectionArrival(Connection)));
                    n.Add(() => Raise<IMbnInterfaceEvents>(s => s.OnInterfaceCapabilityAvailable(this)));
                }
                else
                {
                    // The interface goes first, so whoever reacts to the connection's removal
                    // already finds no device.
                    n.Add(() => Raise<IMbnInterfaceManagerEvents>(s => s.OnInterfaceRemoval(this)));
                    n.Add(() => Raise<IMbnConnectionManagerEvents>(s => s.OnConnectionRemoval(Connection)));
                    return n;
                }
            }
            // Either switch changing is a radio state change, even while the other keeps the radio off.
            if (before.HardwareRadio != after.HardwareRadio || before.SoftwareRadio != after.SoftwareRadio)
                n.Add(() => Raise<IMbnRadioEvents>(s => s.OnRadioStateChange(this)));
            if (before.Ready != after.Ready)
            {
                n.Add(() => Raise<IMbnInterfaceEvents>(s => s.OnReadyStateChange(this)));
                if (after.Ready == MBN_READY_STATE.MBN_READY_STATE_INITIALIZED)
                    n.Add(() => Raise<IMbnInterfaceEvents>(s => s.OnSubscriberInformationChange(this)));
            }
            if (before.Register != after.Register || before.Network != after.Network)
                n.Add(() => Raise<IMbnRegistrationEvents>(s => s.OnRegisterStateChange(this)));
            if (before.Activation != after.Activation && !connectionReported)
                n.Add(() => Raise<IMbnConnectionEvents>(s => s.OnConnectStateChange(Connection)));
            if (before.Signal != after.Signal)
                n.Add(() => Raise<IMbnSignalEvents>(s => s.OnSignalStateChange(this)));
            return n;
        }

        private static void Notify(List<Action> notifications)
        {
            foreach (Action a in notifications) a();
        }

        #endregion

        #region Requests, the modem thread and the sinks

        internal void Attach(IEnumerable<ConnectionPoint> points)
        {
            lock (m_points) m_points.AddRange(points);
        }

        /// <summary>
        /// Gives the request its ID (written to the caller's out argument before anything can
        /// complete) and queues its work for the modem thread.
        /// </summary>
        private void Request(out uint requestID, Action<uint> work)
        {
            uint id = (uint)Interlocked.Increment(ref m_lastRequestId);
            requestID = id;
            Post(() => work(id));
        }

        private void Post(Action work)
        {
            lock (m_queue)
            {
                m_queue.Enqueue(work);
                Monitor.Pulse(m_queue);
            }
        }

        private void Dispatch()
        {
            while (true)
            {
                Action work;
                lock (m_queue)
                {
                    while (m_queue.Count == 0) Monitor.Wait(m_queue);
                    work = m_queue.Dequeue();
                }
                try { work(); }
                catch (Exception e) { Trace.WriteLine("SimulatedModem: " + e); }
            }
        }

        /// <summary>Calls every sink advised for T on any connection point of any manager object.</summary>
        private void Raise<T>(Action<T> call) where T : class
        {
            ConnectionPoint[] points;
            lock (m_points) points = m_points.Where(p => p.EventInterface == typeof(T)).ToArray();
            foreach (ConnectionPoint point in points)
            {
                foreach (object sink in point.Sinks())
                {
                    try { call((T)sink); }
                    catch (Exception e) { Trace.WriteLine("SimulatedModem: sink " + typeof(T).Name + " threw " + e); }
                }
            }
        }

        #endregion
    }

    /// <summary>A network in range of the modem.</summary>
    public sealed class SimulatedNetwork
    {
        public SimulatedNetwork(string id, string name, uint dataClass)
        {
            Id = id;
            Name = name;
            DataClass = dataClass;
        }

        /// <summary>MCC+MNC.</summary>
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>MBN_DATA_CLASS bits the network offers.</summary>
        public uint DataClass { get; set; }
        /// <summary>The network refuses this SIM (registration is denied).</summary>
        public bool Forbidden { get; set; }
    }
}
