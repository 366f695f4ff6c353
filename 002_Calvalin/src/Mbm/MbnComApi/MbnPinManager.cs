/*
 * Wraps a mobile broadband PIN manager COM interface and exposes PIN state and PIN operations to
 * the rest of the program. The constructor subscribes this object to pin manager events through a
 * connection point. SetInterface or a pin-list callback then fetches one pin interface per
 * MBN_PIN_TYPE into a shared MbnPin helper. UpdatePinState sends an asynchronous request and
 * blocks until the callback for the same request ID arrives or ten seconds pass. The PIN
 * operations first select the pin type on the helper, then copy its latest pin info into the cache
 * that backs PinType, PinState and AttemptsRemaining.
 */
using System;
using System.Threading;
using MbnApi;
using MbmFramework;
using Debug = Calvalin.Mbm.Debug;

namespace Calvalin.Mbm.MbnComApi
{
    /// <summary>
    /// Handles all PIN operations
    /// </summary>
    internal class MbnPinManager : IDisposable, IMbnPinManagerEvents
    {
        /// <summary>
        /// The COM pin manager in use; SetInterface, OnPinListAvailable and every
        /// OnGetPinStateComplete callback replace it.
        /// </summary>
        private IMbnPinManager m_pinManager;
        private IConnectionPoint m_connectionPoint;
        /// <summary>
        /// Cookie returned by Advise in the constructor; Dispose passes it to Unadvise to detach
        /// this sink.
        /// </summary>
        private UInt32 m_sinkNbr;
        /// <summary>
        /// OnGetPinStateComplete sets this only when the completing request ID matches
        /// m_requestIDResponse; UpdatePinState resets it and waits on it.
        /// </summary>
        private AutoResetEvent m_waitForGetPinState;
        /// <summary>
        /// Request ID returned by the last GetPinState call; incoming completions are compared
        /// against it.
        /// </summary>
        private UInt32 m_requestIDResponse;
        private MbnPin m_pin;
        /// <summary>
        /// Cached pin info read by PinType, PinState and AttemptsRemaining; completions and every
        /// PIN operation except GetPinMode overwrite it.
        /// </summary>
        private MBN_PIN_INFO m_lastPinInfo;
        /// <summary>
        /// Serializes UpdatePinState so only one GetPinState request at a time owns
        /// m_requestIDResponse and the wait handle.
        /// </summary>
        private Object m_lock;

        /// <summary>
        /// The last looked at Error value
        /// </summary>
        public int LastError { get; set; }

        /// <summary>
        /// Property for pinType
        /// </summary>
        public MBN_PIN_TYPE PinType
        {
            get { return m_lastPinInfo.pinType; }
        }

        /// <summary>
        /// Property for pinState
        /// </summary>
        public MBN_PIN_STATE PinState
        {
            get { return m_lastPinInfo.pinState; }
        }

        /// <summary>
        /// Property for attemptsRemaining
        /// </summary>
        public uint AttemptsRemaining
        {
            get { return m_lastPinInfo.attemptsRemaining; }
        }

        /// <summary>
        /// Occurs when a MbnEvents event gets triggered
        /// </summary>
        internal event MbnEventHandler MbnEvent;
        private void OnMbnEvent(MbnEvents e)
        {
            if (MbnEvent != null)
                MbnEvent(e);
        }

        /// <summary>
        /// Occurs when a CoreEvent event gets triggered
        /// </summary>
        internal event Calvalin.MBM.CoreEventhandler CoreEvent;
        private void OnCoreEvent(Calvalin.MBM.EventType p_eventType, EventArgs p_eventArgs)
        {
            if (CoreEvent != null)
                CoreEvent(this, new Calvalin.MBM.CoreEventArgs(p_eventType, p_eventArgs));
        }

        /// <summary>
        /// Forwards events raised by the MbnPin helper to this class's CoreEvent subscribers and
        /// keeps the helper's sender instead of substituting this object.
        /// </summary>
        private void OnMbnPinCoreEvent(object sender, MBM.CoreEventArgs e)
        {
            if (CoreEvent != null)
                CoreEvent(sender, e);
        }

        /// <summary>
        /// Constructor for the class 
        /// </summary>
        public MbnPinManager()
        {
            // The event interface's GUID selects the connection point that delivers
            // IMbnPinManagerEvents callbacks to this object.
            Guid GUID_PinEvent = typeof(IMbnPinManagerEvents).GUID;
            MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref GUID_PinEvent, out m_connectionPoint);
            // Once advised, this object can receive OnGetPinStateComplete and OnPinListAvailable,
            // and each of those callbacks supplies its own IMbnPinManager.
            m_connectionPoint.Advise(this, out m_sinkNbr);
            m_waitForGetPinState = new AutoResetEvent(false);

            m_pin = new MbnPin();
            // Hooks the helper's core events so they surface through this class's CoreEvent.
            m_pin.CoreEvent += OnMbnPinCoreEvent;

            m_lock = new Object();

            MbmFramework.Debug.Log(Debug.Severity.TRACE, "MbnPinManager Created");
        }

        /// <summary>
        /// Sets a the interface for IMbnPinManager
        /// </summary>
        /// <param name="p_pinManager">The interface</param>
        public void SetInterface(IMbnPinManager p_pinManager)
        {
            MbmFramework.Debug.Log(Debug.Severity.TRACE, "SetInterface Started");
            UpdateInterface(p_pinManager);
            // LoggInterface logs only cached fields, so the pin state logged here is whatever an
            // earlier operation or completion stored.
            LoggInterface("MbnPinManager.SetInterface", "SetInterface Done");

        }

        /// <summary>
        /// Updates the interface for IMbnPinManager
        /// </summary>
        /// <param name="p_pinManager">The interface</param>
        void UpdateInterface(IMbnPinManager p_pinManager)
        {
            m_pinManager = p_pinManager;
            // Re-fetching every pin object whenever a new manager arrives keeps the helper's
            // per-type interfaces tied to the current manager.
            UpdatePinObjects();
        }

        /// <summary>
        /// Updates the device pin state
        /// </summary>
        public void UpdatePinState()
        {
            // Holding the lock across both the send and the wait stops a second caller from
            // resetting the event or replacing the request ID mid-wait.
            lock (m_lock)
            {

                try
                {
                    MbmFramework.Debug.Log(Debug.Severity.TRACE, "Send GetPinState");
                    // Reset clears a signal left by an earlier request whose completion arrived
                    // after its waiter had given up, so the wait below ends only for this request.
                    m_waitForGetPinState.Reset();
                    // The out parameter stores the ID that OnGetPinStateComplete must match; that
                    // callback can run on another thread.
                    m_pinManager.GetPinState(out m_requestIDResponse);
                    MbmFramework.Debug.Log(Debug.Severity.TRACE, "Sent GetPinState, ReqId: {0}", m_requestIDResponse);
                }

                catch (System.Runtime.InteropServices.COMException e)
                {
                    MbmFramework.Debug.Log(Debug.Severity.ERROR, "COMException: " + e.Message);
                    MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete GetPinState, Error: {0}", (MbnErrors)(uint)e.ErrorCode);
                    LastError = e.ErrorCode;
                    return;
                }
                catch (NullReferenceException e)
                {
                    MbmFramework.Debug.Log(Debug.Severity.ERROR, "NullReferenceException: " + e.Message);
                    MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete GetPinState, Error: {0}", MbnErrors.NO_INTERFACE);
                    // A null m_pinManager ends up here; Int32.MaxValue is the value this class
                    // uses for a missing interface, as the paired NO_INTERFACE log shows.
                    LastError = Int32.MaxValue;
                    return;
                }

                // WaitOne returns true when signalled, so timedOut is false only when ten seconds
                // (1000 * 10 ms) pass without a matching completion.
                bool timedOut = m_waitForGetPinState.WaitOne(1000 * 10);
                if (!timedOut)
                {
                    MbmFramework.Debug.Log(Debug.Severity.ERROR, "Timeout");
                    MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete GetPinState, Error: {0}", MbnErrors.TIMEOUT_INTERFACE);
                    // Int32.MaxValue - 1 marks a timeout and matches the TIMEOUT_INTERFACE log; on
                    // success, LastError keeps the status the callback stored.
                    LastError = Int32.MaxValue - 1;
                }
                else
                {
                    MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete GetPinState, Error: {0}", MbnErrors.S_OK);

                }
            }
        }

        /// <summary>
        /// Calls Enter function on Pin type
        /// </summary>
        /// <param name="type">MBN_PIN_TYPE</param>
        /// <param name="pin">PIN</param>
        /// <returns>error code</returns>
        internal int Enter(MBN_PIN_TYPE type, String pin)
        {
            MbmFramework.Debug.Log(Debug.Severity.TRACE, "Send, type: {0}", type);

            // Selects which of the helper's per-type pin interfaces the next call uses;
            // HasInterface then reports whether that type was obtained.
            UpdatePinInterface(type);
            if (!m_pin.HasInterface)
            {
                MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete, Error: {0}", MbnErrors.NO_INTERFACE);
                // Returns without touching LastError or the cached pin info.
                return Int32.MaxValue;
            }

            int err = m_pin.Enter(pin);
            // Copies the helper's pin info so the cached properties reflect the outcome of this
            // call.
            m_lastPinInfo = m_pin.LastPinInfo;
            LastError = err;

            // Casting through uint reinterprets a negative status code so it can be logged by its
            // MbnErrors name.
            MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete, Error: {0}", (MbnErrors)(uint)LastError);
            return err;
        }

        /// <summary>
        /// Calls Enable function on Pin type
        /// </summary>
        /// <param name="type">MBN_PIN_TYPE</param>
        /// <param name="pin">PIN</param>
        /// <returns>error code</returns>
        internal int Enable(MBN_PIN_TYPE type, String pin)
        {
            MbmFramework.Debug.Log(Debug.Severity.TRACE, "Send, type: {0}", type);

            UpdatePinInterface(type);
            if (!m_pin.HasInterface)
            {
                MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete, Error: {0}", MbnErrors.NO_INTERFACE);
                return Int32.MaxValue;
            }

            int err = m_pin.Enable(pin);
            m_lastPinInfo = m_pin.LastPinInfo;

            MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete, Error: {0}", (MbnErrors)(uint)err);
            return err;
        }

        /// <summary>
        /// Calls Disable function on Pin type
        /// </summary>
        /// <param name="type">MBN_PIN_TYPE</param>
        /// <param name="pin">PIN</param>
        /// <returns>error code</returns>
        internal int Disable(MBN_PIN_TYPE type, String pin)
        {
            MbmFramework.Debug.Log(Debug.Severity.TRACE, "Send, type: {0}", type);

            UpdatePinInterface(type);
            if (!m_pin.HasInterface)
            {
                MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete, Error: {0}", MbnErrors.NO_INTERFACE);
                return Int32.MaxValue;
            }

            int err = m_pin.Disable(pin);
            m_lastPinInfo = m_pin.LastPinInfo;
            LastError = err;

            MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete, Error: {0}", (MbnErrors)(uint)err);
            return err;
        }

        /// <summary>
        /// Calls Change function on Pin type
        /// </summary>
        /// <param name="type">MBN_PIN_TYPE</param>
        /// <param name="oldPin">Old PIN</param>
        /// <param name="newPin">new PIN</param>
        /// <returns>error code</returns>
        internal int Change(MBN_PIN_TYPE type, String oldPin, String newPin)
        {
            MbmFramework.Debug.Log(Debug.Severity.TRACE, "Send, type: {0}", type);

            UpdatePinInterface(type);
            if (!m_pin.HasInterface)
            {
                MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete, Error: {0}", MbnErrors.NO_INTERFACE);
                return Int32.MaxValue;
            }

            int err = m_pin.Change(oldPin, newPin);
            m_lastPinInfo = m_pin.LastPinInfo;
            LastError = err;

            MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete, Error: {0}", (MbnErrors)(uint)err);
            return err;
        }

        /// <summary>
        /// Calls Unblock function on Pin type
        /// </summary>
        /// <param name="type">MBN_PIN_TYPE</param>
        /// <param name="puk">PUK</param>
        /// <param name="newPin">new PIN</param>
        /// <returns>error code</returns>
        internal int Unblock(MBN_PIN_TYPE type, String puk, String newPin)
        {
            MbmFramework.Debug.Log(Debug.Severity.TRACE, "Send, type: {0}", type);

            UpdatePinInterface(type);
            if (!m_pin.HasInterface)
            {
                MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete, Error: {0}", MbnErrors.NO_INTERFACE);
                return Int32.MaxValue;
            }

            int err = m_pin.Unblock(puk, newPin);
            m_lastPinInfo = m_pin.LastPinInfo;
            LastError = err;

            MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete, Error: {0}", (MbnErrors)(uint)err);
            return err;
        }

        /// <summary>
        /// Gets the PIN Mode
        /// </summary>
        /// <param name="type">PIN TYPE</param>
        /// <returns>MBN_PIN_MODE</returns>
        internal MBN_PIN_MODE GetPinMode(MBN_PIN_TYPE type, ref int err)
        {
            MbmFramework.Debug.Log(Debug.Severity.TRACE, "Send, type: {0}", type);

            UpdatePinInterface(type);
            if (!m_pin.HasInterface)
            {
                MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete, res: {0}, Error: {1}", MBN_PIN_MODE.MBN_PIN_MODE_ENABLED, MbnErrors.NO_INTERFACE);
                // With no interface, the method reports MBN_PIN_MODE_ENABLED and sets err to
                // Int32.MaxValue, so callers must check err before trusting the mode.
                err = Int32.MaxValue;
                return MBN_PIN_MODE.MBN_PIN_MODE_ENABLED;
            }

            // The helper fills err; this path leaves LastError and the cached pin info unchanged.
            MBN_PIN_MODE res = m_pin.GetPinMode(ref err);

            MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete, res: {0}, Error: {1}", res, (MbnErrors)(uint)err);
            return res;
        }

        /// <summary>
        /// Updates the pin interface
        /// </summary>
        /// <param name="type"></param>
        void UpdatePinInterface(MBN_PIN_TYPE type)
        {
            m_pin.UpdateCurrentInterface(type);
        }

        /// <summary>
        /// Updates the pin interface objects
        /// </summary>
        void UpdatePinObjects()
        {
            // Walks every MBN_PIN_TYPE value and hands the helper one interface per type, which is
            // null wherever the fetch failed.
            foreach (MBN_PIN_TYPE type in Enum.GetValues(typeof(MBN_PIN_TYPE)))
            {
                IMbnPin pin = null;
                try
                {
                    pin = m_pinManager.GetPin(type);
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    // On a COM failure the pin stays null; LastError keeps only the most recent
                    // failure and is not cleared when later types succeed.
                    LastError = e.ErrorCode;
                }
                catch (NullReferenceException)
                {
                    // This branch runs when no manager has been set.
                    LastError = Int32.MaxValue;
                    pin = null;
                }

                // Called for every type, including failed ones whose pin is null.
                m_pin.SetInterface(pin, type);
            }

        }

        private void LoggInterface(String Function, String text)
        {
            // Reads only cached fields, so logging neither changes LastError nor queries the
            // device.
            MbmFramework.Debug.Log(Debug.Severity.TRACE, "{0}, AttemptsRemaining: {1},LastError: {2},PinState: {3},PinType: {4}",
                text, AttemptsRemaining, (MbnErrors)(uint)LastError, PinState, PinType);
        }

        #region IDisposable Members

        /// <summary>
        /// Implements the IDisposable interface
        /// </summary>
        public void Dispose()
        {
            // Unadvise needs the cookie from the constructor's Advise, which detaches this object
            // as an event sink.
            m_connectionPoint.Unadvise(m_sinkNbr);
            m_pin.Dispose();
            MbmFramework.Debug.Log(Debug.Severity.TRACE, "MbnPinManager Dispose");
        }

        #endregion
        #region PinManager Callbacks

        /// <summary>
        /// OnGetPinStateComplete response
        /// </summary>
        /// <param name="pinManager">The new active interface</param>
        /// <param name="pinInfo">The PIN info</param>
        /// <param name="requestID">The request ID</param>
        /// <param name="status">The error code</param>
        public void OnGetPinStateComplete(IMbnPinManager pinManager, MBN_PIN_INFO pinInfo, UInt32 requestID, int status)
        {
            // Every completion replaces the manager, the cached info and LastError, even a
            // completion for a request nobody is waiting on.
            m_pinManager = pinManager;
            m_lastPinInfo = pinInfo;
            LastError = status;

            LoggInterface("MbnPinManager.OnGetPinStateComplete","OnGetPinStateComplete");
            MbmFramework.Debug.Log(Debug.Severity.TRACE, "OnGetPinStateComplete: ReqID: {0}, status: {1}",
                requestID, (MbnErrors)(uint)status);

            // Only the completion for the outstanding request releases UpdatePinState; other
            // completions still update state and raise the event below.
            if (m_requestIDResponse == requestID)
            {
                m_waitForGetPinState.Set();
            }

            OnMbnEvent(MbnEvents.OnGetPinStateComplete);
        }

        /// <summary>
        /// Triggers when pin list is available.
        /// </summary>
        /// <param name="pinManager"></param>
        public void OnPinListAvailable(IMbnPinManager pinManager)
        {
            MbmFramework.Debug.Log(Debug.Severity.TRACE, "OnPinListAvailable Recived");

            // A new pin list triggers a re-fetch of all per-type pin interfaces from the supplied
            // manager.
            UpdateInterface(pinManager);

            LoggInterface("MbnPinManager.OnPinListAvailable","OnPinListAvailable Handled");

            OnMbnEvent(MbnEvents.OnPinListAvailable);
        }

        #endregion
    }
}
