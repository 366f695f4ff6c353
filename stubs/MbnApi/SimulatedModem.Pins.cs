// Stand-in for the PIN part of Windows' Mobile Broadband API (IMbnPinManager, IMbnPin): the
// simulated modem's SIM PIN with its PUK and the device's facility locks, with attempts counted.
// A PIN that is enabled and not entered since power-on, or one with no attempts left, keeps the
// device locked (DEVICE_LOCKED), resp. blocked (DEVICE_BLOCKED; BAD_SIM once the PUK is used up).
using System;
using System.Collections.Generic;
using System.Linq;

namespace MbnApi
{
    public sealed partial class SimulatedModem : IMbnPinManager
    {
        private enum PinOperation { Enable, Disable, Enter, Change, Unblock }

        IMbnPin IMbnPinManager.GetPin(MBN_PIN_TYPE pinType)
        {
            SimulatedPin pin;
            lock (m_sync)
                if (Pins.TryGetValue(pinType, out pin)) return pin.Com;
            throw Error(E_MBN_PIN_NOT_SUPPORTED);
        }

        /// <summary>Completes with the PIN the device waits for (NONE when it waits for none).</summary>
        void IMbnPinManager.GetPinState(out uint requestID)
        {
            Request(out requestID, id =>
            {
                int status = S_OK;
                MBN_PIN_INFO info = new MBN_PIN_INFO { pinState = MBN_PIN_STATE.MBN_PIN_STATE_NONE, pinType = MBN_PIN_TYPE.MBN_PIN_TYPE_NONE };
                lock (m_sync)
                {
                    SimulatedPin pending = PendingPin();
                    if (!SimInserted) status = E_MBN_SIM_NOT_INSERTED;
                    else if (pending != null) info = PinInfo(pending, false);
                }
                Raise<IMbnPinManagerEvents>(s => s.OnGetPinStateComplete(this, info, id, status));
            });
        }

        /// <summary>
        /// The state of one PIN after an operation: UNBLOCK (attempts = PUK attempts) when blocked,
        /// ENTER when the code given was wrong or the PIN is still awaited, else NONE.
        /// </summary>
        private static MBN_PIN_INFO PinInfo(SimulatedPin pin, bool wrongCode)
        {
            if (pin.Blocked)
                return new MBN_PIN_INFO { pinState = MBN_PIN_STATE.MBN_PIN_STATE_UNBLOCK, pinType = pin.Type, attemptsRemaining = pin.PukAttemptsLeft };
            return new MBN_PIN_INFO
            {
                pinState = wrongCode || pin.Pending ? MBN_PIN_STATE.MBN_PIN_STATE_ENTER : MBN_PIN_STATE.MBN_PIN_STATE_NONE,
                pinType = pin.Type,
                attemptsRemaining = pin.AttemptsLeft,
            };
        }

        /// <summary>Checks a code, counting a wrong one; a right one restores the attempts.</summary>
        private static int Check(SimulatedPin pin, string code)
        {
            if (pin.Blocked) return E_MBN_FAILURE;
            if (code != pin.Code)
            {
                pin.AttemptsLeft--;
                return E_MBN_FAILURE;
            }
            pin.AttemptsLeft = pin.MaxAttempts;
            pin.Entered = true;
            return S_OK;
        }

        private static bool ValidNewCode(string code)
        {
            return code != null && code.Length >= 4 && code.Length <= 16 && code.All(char.IsDigit);
        }

        private static int Execute(SimulatedPin pin, PinOperation operation, string code, string newCode)
        {
            switch (operation)
            {
                case PinOperation.Enter:
                    if (!pin.Enabled && !pin.Blocked) return E_MBN_PIN_DISABLED;
                    return Check(pin, code);

                case PinOperation.Enable:
                case PinOperation.Disable:
                    if (pin.Blocked) return E_MBN_FAILURE;
                    if (pin.Pending) return E_MBN_PIN_REQUIRED;
                    int checkedCode = Check(pin, code);
                    if (checkedCode == S_OK) pin.Enabled = operation == PinOperation.Enable;
                    return checkedCode;

                case PinOperation.Change:
                    if (pin.Blocked) return E_MBN_FAILURE;
                    if (!pin.Enabled) return E_MBN_PIN_DISABLED;
                    if (pin.Pending) return E_MBN_PIN_REQUIRED;
                    if (!ValidNewCode(newCode)) return E_INVALIDARG;
                    int checkedOld = Check(pin, code);
                    if (checkedOld == S_OK) pin.Code = newCode;
                    return checkedOld;

                default: // Unblock: code is the PUK
                    if (pin.Puk == null) return E_MBN_PIN_NOT_SUPPORTED;
                    if (!pin.Blocked) return E_MBN_FAILURE;
                    if (pin.PukAttemptsLeft == 0) return E_MBN_BAD_SIM;
                    if (!ValidNewCode(newCode)) return E_INVALIDARG;
                    if (code != pin.Puk)
                    {
                        pin.PukAttemptsLeft--;
                        return E_MBN_FAILURE;
                    }
                    pin.Code = newCode;
                    pin.AttemptsLeft = pin.MaxAttempts;
                    pin.PukAttemptsLeft = pin.PukMaxAttempts;
                    pin.Enabled = true;
                    pin.Entered = true;
                    return S_OK;
            }
        }

        private void RequestPin(SimulatedPin pin, PinOperation operation, string code, string newCode, out uint requestID)
        {
            Request(out requestID, id =>
            {
                int status = S_OK;
                MBN_PIN_INFO info = new MBN_PIN_INFO();
                List<Action> n = Apply(() =>
                {
                    status = SimInserted ? Execute(pin, operation, code, newCode) : E_MBN_SIM_NOT_INSERTED;
                    info = PinInfo(pin, status == E_MBN_FAILURE);
                });
                Raise<IMbnPinEvents>(s =>
                {
                    MBN_PIN_INFO i = info;
                    switch (operation)
                    {
                        case PinOperation.Enable: s.OnEnableComplete(pin.Com, ref i, id, status); break;
                        case PinOperation.Disable: s.OnDisableComplete(pin.Com, ref i, id, status); break;
                        case PinOperation.Enter: s.OnEnterComplete(pin.Com, ref i, id, status); break;
                        case PinOperation.Change: s.OnChangeComplete(pin.Com, ref i, id, status); break;
                        default: s.OnUnblockComplete(pin.Com, ref i, id, status); break;
                    }
                });
                Notify(n);
            });
        }

        /// <summary>The IMbnPin object handed out for one SimulatedPin.</summary>
        internal sealed class PinObject : IMbnPin
        {
            private readonly SimulatedPin m_pin;

            internal PinObject(SimulatedPin pin)
            {
                m_pin = pin;
            }

            private static SimulatedModem Modem { get { return Instance; } }

            public MBN_PIN_MODE PinMode
            {
                get { lock (Modem.m_sync) return m_pin.Enabled ? MBN_PIN_MODE.MBN_PIN_MODE_ENABLED : MBN_PIN_MODE.MBN_PIN_MODE_DISABLED; }
            }

            public void Enable(string pin, out uint requestID) { Modem.RequestPin(m_pin, PinOperation.Enable, pin, null, out requestID); }
            public void Disable(string pin, out uint requestID) { Modem.RequestPin(m_pin, PinOperation.Disable, pin, null, out requestID); }
            public void Enter(string pin, out uint requestID) { Modem.RequestPin(m_pin, PinOperation.Enter, pin, null, out requestID); }
            public void Change(string pin, string newPin, out uint requestID) { Modem.RequestPin(m_pin, PinOperation.Change, pin, newPin, out requestID); }
            public void Unblock(string puk, string newPin, out uint requestID) { Modem.RequestPin(m_pin, PinOperation.Unblock, puk, newPin, out requestID); }
        }
    }

    /// <summary>
    /// A SIM PIN (with its PUK) or a facility lock (no PUK). Defaults: 3 attempts, 10 for the PUK,
    /// disabled, not entered.
    /// </summary>
    public sealed class SimulatedPin
    {
        public SimulatedPin(MBN_PIN_TYPE type, string code, string puk)
        {
            Type = type;
            Code = code;
            Puk = puk;
            MaxAttempts = AttemptsLeft = 3;
            PukMaxAttempts = PukAttemptsLeft = puk == null ? 0u : 10u;
            Com = new SimulatedModem.PinObject(this);
        }

        public MBN_PIN_TYPE Type { get; private set; }
        public string Code { get; set; }
        /// <summary>The unblocking key, or null when this lock cannot be unblocked.</summary>
        public string Puk { get; set; }
        /// <summary>Asked for at power-on (the PIN "lock" is on).</summary>
        public bool Enabled { get; set; }
        /// <summary>Entered correctly since power-on.</summary>
        public bool Entered { get; set; }
        public uint MaxAttempts { get; set; }
        public uint AttemptsLeft { get; set; }
        public uint PukMaxAttempts { get; set; }
        public uint PukAttemptsLeft { get; set; }

        public bool Blocked { get { return AttemptsLeft == 0; } }
        /// <summary>The device waits for this code (or for its PUK) before it can be used.</summary>
        internal bool Pending { get { return Blocked || (Enabled && !Entered); } }

        internal IMbnPin Com { get; private set; }
    }
}
