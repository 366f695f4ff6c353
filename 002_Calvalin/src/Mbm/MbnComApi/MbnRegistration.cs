/*
 * Wraps a mobile broadband registration COM interface. It exposes registration state, provider
 * details, data classes and network error values, and turns the asynchronous SetRegisterMode into
 * a blocking call. The constructor registers this object for registration events, and every
 * callback replaces the stored interface before raising MbnEvent. SetRegisterMode spaces calls at
 * least five seconds apart, waits up to 300 seconds for the completion carrying its request ID,
 * pauses two more seconds, and then rechecks RegisterState before returning the callback's status.
 * Every property getter overwrites LastError, so reading any of them, including through
 * LoggInterface, changes what LastError reports.
 */
using System;
using System.Threading;
using MbnApi;
using MbmFramework;
using Debug = Calvalin.Mbm.Debug;

namespace Calvalin.Mbm.MbnComApi
{
    /// <summary>
    /// Represents inteface to the IMbnRegistrationEvents interface
    /// </summary>
    internal class MbnRegistration : IDisposable, IMbnRegistrationEvents
    {
        /// <summary>
        /// SetInterface and each registration callback replace this; while it is null, the getters
        /// return their fallback values.
        /// </summary>
        private IMbnRegistration m_registration;

        private IConnectionPoint m_connectionPoint;
        private UInt32 m_sinkNbr;
        /// <summary>
        /// OnSetRegisterModeComplete sets this for the matching request; SetRegisterMode resets it
        /// and waits on it.
        /// </summary>
        private AutoResetEvent m_waitForSetRegisterMode;

        /// <summary>
        /// Zero while no SetRegisterMode request is pending; otherwise the ID that the completion
        /// must match.
        /// </summary>
        private uint m_setRegisterModeRequestID;
        /// <summary>
        /// Status from the matching completion; SetRegisterMode returns it unless a timeout or a
        /// deregistered state takes precedence.
        /// </summary>
        private int m_setRegisterModeErrorCode;

        /// <summary>
        /// Starts at construction time, so a SetRegisterMode call within five seconds of creating
        /// the object is also delayed.
        /// </summary>
        DateTime lastRegisterModeUpdateTime = DateTime.Now;

        /// <summary>
        /// The last looked at Error value
        /// </summary>
        public int LastError { get; set; }

        /// <summary>
        /// Get RegisterState value
        /// </summary>
        public MBN_REGISTER_STATE RegisterState
        {
            get
            {
                // The enum getters fall back to 0 and the string getters to an empty string; only
                // LastError tells a real value from a fallback.
                MBN_REGISTER_STATE res = (MBN_REGISTER_STATE)0;
                if (m_registration == null)
                {
                    LastError = Int32.MaxValue;
                    return res;
                }

                try
                {
                    res = m_registration.GetRegisterState();
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    LastError = e.ErrorCode;
                }
                return res;
            }
        }

        /// <summary>
        /// Get RegisterMode value
        /// </summary>
        public MBN_REGISTER_MODE RegisterMode
        {
            get
            {
                MBN_REGISTER_MODE res = (MBN_REGISTER_MODE) 0;
                if (m_registration == null)
                {
                    LastError = Int32.MaxValue;
                    return res;
                }

                try
                {
                    res = m_registration.GetRegisterMode();
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    LastError = e.ErrorCode;
                }
                return res;
            }
        }

        /// <summary>
        /// Get ProviderID value
        /// </summary>
        public String ProviderID
        {
            get
            {
                String res = String.Empty;
                if (m_registration == null)
                {
                    LastError = Int32.MaxValue;
                    return res;
                }

                try
                {
                    res = m_registration.GetProviderID();
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    LastError = e.ErrorCode;
                }
                return res;
            }
        }

        /// <summary>
        /// Get ProviderName value
        /// </summary>
        public String ProviderName 
        {
            get
            {
                String res = String.Empty;
                if (m_registration == null)
                {
                    LastError = Int32.MaxValue;
                    return res;
                }

                try
                {
                    res = m_registration.GetProviderName();
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    LastError = e.ErrorCode;
                }
                return res;
            }
        }

        /// <summary>
        /// Get RoamingText value
        /// </summary>
        public String RoamingText
        {
            get
            {
                String res = String.Empty;
                if (m_registration == null)
                {
                    LastError = Int32.MaxValue;
                    return res;
                }

                try
                {
                    res = m_registration.GetRoamingText();
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    LastError = e.ErrorCode;
                }
                return res;
            }
        }

        /// <summary>
        /// Get CurrentDataClass value
        /// </summary>
        public uint CurrentDataClass
        {
            get
            {
                // The numeric getters fall back to UInt32.MaxValue both when there is no interface
                // and when the COM call throws.
                uint res = UInt32.MaxValue;
                if (m_registration == null)
                {
                    LastError = Int32.MaxValue;
                    return res;
                }

                try
                {
                    res = m_registration.GetCurrentDataClass();
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    LastError = e.ErrorCode;
                }
                return res;
            }

        }

        /// <summary>
        /// Get AvailableDataClasses value
        /// </summary>
        public uint AvailableDataClasses
        {
            get
            {
                uint res = UInt32.MaxValue;
                if (m_registration == null)
                {
                    LastError = Int32.MaxValue;
                    return res;
                }

                try
                {
                    res = m_registration.GetAvailableDataClasses();
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    LastError = e.ErrorCode;
                }
                return res;
            }
        }

        /// <summary>
        /// Get RegistrationNetworkError value
        /// </summary>
        public uint RegistrationNetworkError
        {
            get
            {
                uint res = UInt32.MaxValue;
                if (m_registration == null)
                {
                    LastError = Int32.MaxValue;
                    return res;
                }

                try
                {
                    res = m_registration.GetRegistrationNetworkError();
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    LastError = e.ErrorCode;
                }
                return res;
            }
        }

        /// <summary>
        /// Get PacketAttachNetworkError value
        /// </summary>
        public uint PacketAttachNetworkError
        {
            get
            {
                uint res = UInt32.MaxValue;
                if (m_registration == null)
                {
                    LastError = Int32.MaxValue;
                    return res;
                }

                try
                {
                    res = m_registration.GetPacketAttachNetworkError();
                    LastError = (int)MbnErrors.S_OK;
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    LastError = e.ErrorCode;
                }
                return res;
            }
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
        /// Constructor for the class 
        /// </summary>
        public MbnRegistration()
        {
            Guid GUID_RegEvent = typeof(IMbnRegistrationEvents).GUID;
            MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref GUID_RegEvent, out m_connectionPoint);
            // The Advise cookie in m_sinkNbr is what Dispose needs for Unadvise.
            m_connectionPoint.Advise(this, out m_sinkNbr);
            m_waitForSetRegisterMode = new AutoResetEvent(false);

            m_setRegisterModeRequestID = 0;
            MbmFramework.Debug.Log(Debug.Severity.TRACE, "MbnRegistration created");
        }

        /// <summary>
        /// Sets a the interface for IMbnRegistration
        /// </summary>
        /// <param name="p_registration">The interface</param>
        public void SetInterface(IMbnRegistration p_registration)
        {
            UpdateInterface(p_registration);
            // LoggInterface reads every property, so afterwards LastError holds the result of the
            // last read in its argument list, RoamingText.
            LoggInterface("SetInterface");
        }

        /// <summary>
        /// Updates the interface for IMbnRegistration
        /// </summary>
        /// <param name="p_registration">The interface</param>
        private void UpdateInterface(IMbnRegistration p_registration )
        {
            m_registration = p_registration;
        }

        /// <summary>
        /// Sets a new register mode, calls SetRegisterMode in API library
        /// </summary>
        /// <param name="mode">MBN_REGISTER_MODE</param>
        /// <param name="providerID">Provider ID</param>
        /// <param name="dataClass">Data class</param>
        /// <returns>MBN error code</returns>
        public int SetRegisterMode(MBN_REGISTER_MODE mode, String providerID, UInt32 dataClass)
        {
            try
            {

                // If fewer than five whole seconds have passed since the last call finished, the
                // method sleeps for the remainder. For example, 1.5 s elapsed gives elapsedSeconds
                // 1 and a delay of |5000 - 1500| = 3500 ms; 4.9 s gives 4 and a delay of 100 ms;
                // 5.2 s gives 5 and no sleep.
                TimeSpan elapsedTime = DateTime.Now - lastRegisterModeUpdateTime;
                var elapsedSeconds = (int)elapsedTime.TotalSeconds;
                MbmFramework.Debug.Log(Debug.Severity.TRACE, "elapsedSeconds: {0}", elapsedSeconds);
                if( elapsedSeconds < 5)
                {
                    // Math.Abs keeps the delay non-negative if the clock moved backwards: an
                    // elapsed time of -2 s gives |5000 - (-2000)| = 7000 ms.
                    int delay = (int)Math.Abs((5*1000)-elapsedTime.TotalMilliseconds);
                    MbmFramework.Debug.Log(Debug.Severity.TRACE, "elapsedSeconds: {0}, delay: {1}", elapsedSeconds, delay);
                    Thread.Sleep(delay); // Wait some time since a previous set register mode might not be completed
                }

                // Clearing the ID and the event before sending means a leftover signal from an
                // earlier request cannot end this wait.
                m_setRegisterModeRequestID = 0;
                m_waitForSetRegisterMode.Reset();
                MbmFramework.Debug.Log(Debug.Severity.TRACE, "Send, mode: {0}, provider: {1}, dataclass: {2}", mode, providerID, dataClass);
                // The out parameter receives the ID that OnSetRegisterModeComplete must match
                // before it stores its status.
                m_registration.SetRegisterMode(mode, providerID, dataClass, out m_setRegisterModeRequestID);
                MbmFramework.Debug.Log(Debug.Severity.TRACE, "Sent, reqID: {0}", m_setRegisterModeRequestID);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                MbmFramework.Debug.Log(Debug.Severity.TRACE, "SetRegisterMode Failed, Message: {0}",e.Message);
                MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete, Error: {0}", (MbnErrors)(uint)e.ErrorCode);
                return e.ErrorCode;
            }

            // Waits up to 300 seconds (1000 * 300 ms); WaitOne returns true when signalled, so
            // timedOut is false when no matching completion arrived.
            bool timedOut = m_waitForSetRegisterMode.WaitOne(1000 * 300);
            //After SetRegistermode we send registerstate and pkt service updates on com port.
            //This may delay the update check which runs in a worker thread.
            Thread.Sleep(2000); 
            // The timestamp is taken after both the wait and the two-second pause, on timeout as
            // well, so the next call's five-second spacing counts from this point.
            lastRegisterModeUpdateTime = DateTime.Now;
            if (!timedOut)
            {
                MbmFramework.Debug.Log(Debug.Severity.TRACE, "SetRegisterMode TimeOut");
                MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete, Error: {0}", MbnErrors.TIMEOUT_INTERFACE);
                // Int32.MaxValue - 1 is this code's timeout marker; the stored callback status is
                // not consulted.
                return Int32.MaxValue - 1;
            }

            // Reading RegisterState queries the device again and overwrites LastError; a
            // deregistered result overrides whatever status the callback reported.
            if (RegisterState == MBN_REGISTER_STATE.MBN_REGISTER_STATE_DEREGISTERED)
            {
                MbmFramework.Debug.Log(Debug.Severity.ERROR, "SetRegisterMode The command claims it was succesful but we are in a deregistred state");
                MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete, Error: {0}", MbnErrors.E_MBN_PROVIDER_NOT_VISIBLE);
                // unchecked lets the enum value wrap to a negative int if it lies above
                // Int32.MaxValue, instead of failing to compile.
                return unchecked((int)MbnErrors.E_MBN_PROVIDER_NOT_VISIBLE);
            }

            MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete, Error: {0}", (MbnErrors)(uint)m_setRegisterModeErrorCode);
            return m_setRegisterModeErrorCode;
        }

        #region IDisposable Members

        /// <summary>
        /// Implements the IDisposable interface
        /// </summary>
        public void Dispose()
        {
            m_connectionPoint.Unadvise(m_sinkNbr);
            MbmFramework.Debug.Log(Debug.Severity.TRACE, "MbnRegistration Disposed");
        }

        #endregion

        #region Registration Callbacks

        /// <summary>
        /// OnPacketServiceStateChange response
        /// </summary>
        /// <param name="newInterface">The new interface</param>
        public void OnPacketServiceStateChange(IMbnRegistration newInterface) {
            // Each callback swaps in the supplied interface before logging, so both the logged
            // values and the raised event reflect the new interface.
            UpdateInterface(newInterface);

            LoggInterface("OnPacketServiceStateChange");
            OnMbnEvent(MbnEvents.OnPacketServiceStateChange);
        }
        /// <summary>
        /// OnRegisterModeAvailable response
        /// </summary>
        /// <param name="newInterface">The new interface</param>
        public void OnRegisterModeAvailable(IMbnRegistration newInterface){
            UpdateInterface(newInterface);

            LoggInterface("OnRegisterModeAvailable");
            OnMbnEvent(MbnEvents.OnRegisterModeAvailable);
        }

        /// <summary>
        /// OnRegisterStateChange response
        /// </summary>
        /// <param name="newInterface">The new interface</param>
        public void OnRegisterStateChange(IMbnRegistration newInterface){
            UpdateInterface(newInterface);

            LoggInterface("OnRegisterStateChange");
            OnMbnEvent(MbnEvents.OnRegisterStateChange);
        }

        /// <summary>
        /// OnSetRegisterModeComplete response
        /// </summary>
        /// <param name="newInterface">The new interface</param>
        /// <param name="requestID">The request ID</param>
        /// <param name="status">The error code</param>
        public void OnSetRegisterModeComplete(IMbnRegistration newInterface, UInt32 requestID, int status){
            UpdateInterface(newInterface);

            LoggInterface("OnSetRegisterModeComplete");
            MbmFramework.Debug.Log(Debug.Severity.TRACE, "SetRegisterModeComplete, reqID = " + requestID+" status: "+(MbnErrors)(uint)status);

            // The event is raised before the waiting SetRegisterMode is released, so handlers run
            // while that call is still blocked.
            OnMbnEvent(MbnEvents.OnSetRegisterModeComplete);
            // Completions for other request IDs only refresh the interface and raise the event.
            if (m_setRegisterModeRequestID == requestID)
            {
                m_setRegisterModeErrorCode = status;
                m_setRegisterModeRequestID = 0; //indicates that we are not busy
                m_waitForSetRegisterMode.Set();
            }

        }

        #endregion

        private void LoggInterface(String text)
        {
            // Each property read here issues a COM call and sets LastError; because LastError is
            // the fourth argument, its logged value comes from the CurrentDataClass read just
            // before it.
            MbmFramework.Debug.Log(Debug.Severity.TRACE,
                  "{0}, AvailableDataClasses: {1},CurrentDataClass: {2}, LastError: {3}, PacketAttachNetworkError: {4}, ProviderID: {5},ProviderName: {6}, RegisterMode: {7}, RegisterState: {8}, RegistrationNetworkError: {9}, RoamingText: {10}, ",
                  text, AvailableDataClasses, CurrentDataClass, (MbnErrors)(uint)LastError, (MbnErrors)PacketAttachNetworkError, ProviderID, ProviderName, RegisterMode, RegisterState, (MbnErrors)RegistrationNetworkError, RoamingText);
        }
    }
}
