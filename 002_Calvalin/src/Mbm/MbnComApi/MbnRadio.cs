/*
 * Wraps a mobile broadband radio COM interface. It reads the hardware and software radio state and
 * turns the asynchronous software radio switch into a blocking call. The constructor registers
 * this object for radio events through a connection point, and each callback replaces the stored
 * interface. SetSoftwareRadioState sends its request and then waits up to two seconds for
 * OnSetSoftwareRadioStateComplete to deliver the status for the same request ID.
 */
using System;
using System.Threading;
using MbnApi;
using MbmFramework;
using Debug = Calvalin.Mbm.Debug;

namespace Calvalin.Mbm.MbnComApi
{
    /// <summary>
    /// Represents inteface to the IMbnRadioEvents interface
    /// </summary>
    internal class MbnRadio : System.IDisposable, IMbnRadioEvents
    {

        /// <summary>
        /// SetInterface and every radio callback replace this; while it is null, both state
        /// properties return 0 and set LastError to Int32.MaxValue.
        /// </summary>
        private IMbnRadio m_radio;
        private IConnectionPoint m_connectionPoint;
        private UInt32 m_sinkNbr;

        /// <summary>
        /// Request ID from the last SetSoftwareRadioState call; the completion callback compares
        /// against it.
        /// </summary>
        private UInt32 m_setRadioStateRequestID;
        /// <summary>
        /// Status delivered by the matching completion; SetSoftwareRadioState returns it.
        /// </summary>
        private int m_setRadioStateError;

        /// <summary>
        /// Reset before each request and set only by the completion whose request ID matches.
        /// </summary>
        private AutoResetEvent m_waitForSetRadio;

        /// <summary>
        /// The last looked at Error value
        /// </summary>
        public int LastError { get; set; }

        /// <summary>
        /// Property for SoftwareRadioState
        /// </summary>
        public MbnApi.MBN_RADIO SoftwareRadioState
        {
            get
            {
                // The getter returns 0 both when there is no interface and when the COM read
                // throws, so callers can tell those cases apart only through LastError.
                MBN_RADIO res = (MBN_RADIO)0;
                if (m_radio == null)
                {
                    LastError = Int32.MaxValue;
                    return res;
                }

                try
                {
                    res = m_radio.SoftwareRadioState;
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
        /// Property for HardwareRadioState
        /// </summary>
        public MbnApi.MBN_RADIO HardwareRadioState
        {
            get
            {
                MBN_RADIO res = (MBN_RADIO)0;
                if (m_radio == null)
                {
                    LastError = Int32.MaxValue;
                    return res;
                }

                try
                {
                    res = m_radio.HardwareRadioState;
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
        public MbnRadio()
        {
            Guid GUID_RadioEvent = typeof(IMbnRadioEvents).GUID;
            MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref GUID_RadioEvent, out m_connectionPoint);
            // m_sinkNbr keeps the Advise cookie that Dispose later passes to Unadvise.
            m_connectionPoint.Advise(this, out m_sinkNbr);


            m_waitForSetRadio = new AutoResetEvent(false);
            MbmFramework.Debug.Log(Debug.Severity.TRACE, "MbnRadio Created");
        }

        /// <summary>
        /// Sets a the interface for IMbnRadio
        /// </summary>
        /// <param name="p_radio">The interface</param>
        public void SetInterface(IMbnRadio p_radio)
        {
            UpdateInterface(p_radio);
            // Logging reads both state properties, which overwrites LastError as a side effect.
            LoggInterface("SetInterface");

        }

        /// <summary>
        /// Updates the interface for IMbnRadio
        /// </summary>
        /// <param name="p_radio">The interface</param>
        private void UpdateInterface(IMbnRadio p_radio)
        {
            m_radio = p_radio;
        }

        /// <summary>
        /// Sets the SoftwareRadioState to a new value
        /// </summary>
        /// <param name="state">The new state</param>
        /// <returns>The outcome of the command</returns>
        public int SetSoftwareRadioState(MBN_RADIO state)
        {
            try
            {
                MbmFramework.Debug.Log(Debug.Severity.TRACE, "Send, State: {0}", state);
                // Clears any signal left by a completion that arrived after an earlier call had
                // stopped waiting.
                m_waitForSetRadio.Reset();
                m_radio.SetSoftwareRadioState(state, out m_setRadioStateRequestID);
                MbmFramework.Debug.Log(Debug.Severity.TRACE, "Sent, ReqID: {0}", m_setRadioStateRequestID);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                MbmFramework.Debug.Log(Debug.Severity.TRACE, "COMException: " + e.Message);
                MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete, Error: {0}", e.ErrorCode);
                return e.ErrorCode;
            }

            // WaitOne returns true when signalled, so timedOut is false when two seconds (1000 * 2
            // ms) pass without the matching completion.
            bool timedOut = m_waitForSetRadio.WaitOne(1000 * 2);
            if (!timedOut)
            {
                MbmFramework.Debug.Log(Debug.Severity.WARNING, "SetSoftwareRadioState, Timeout waiting for response");
                MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete, Error: {0}", MbnErrors.TIMEOUT_INTERFACE);
                // Int32.MaxValue - 1 is this code's timeout marker, logged as TIMEOUT_INTERFACE.
                return Int32.MaxValue - 1;
            }


            MbmFramework.Debug.Log(Debug.Severity.TRACE, "Complete, Error: {0}", (MbnErrors)(uint)m_setRadioStateError);
            // The callback stores this status before it sets the event, so the value read here
            // belongs to this request.
            return m_setRadioStateError;
        }

        #region IDisposable Members

        /// <summary>
        /// Implements the IDisposable interface
        /// </summary>
        public void Dispose()
        {
            m_connectionPoint.Unadvise(m_sinkNbr);
            MbmFramework.Debug.Log(Debug.Severity.TRACE, "MbnRadio Disposed");

        }

        #endregion

        #region Radio Callbacks

        /// <summary>
        /// OnRadioStateChange response
        /// </summary>
        /// <param name="newInterface">The new interface</param>
        public void OnRadioStateChange(IMbnRadio newInterface)
        {
            // Every state change swaps in the supplied interface, so later property reads query
            // it.
            UpdateInterface(newInterface);

            LoggInterface("OnRadioStateChange");
            OnMbnEvent(MbnEvents.OnRadioStateChange);
        }

        /// <summary>
        /// OnSetSoftwareRadioStateComplete response
        /// </summary>
        /// <param name="newInterface">The new interface</param>
        /// <param name="requestID">The request ID</param>
        /// <param name="status">The error code</param>
        public void OnSetSoftwareRadioStateComplete(IMbnRadio newInterface, UInt32 requestID, int status)
        {
            UpdateInterface(newInterface);

            LoggInterface("OnSetSoftwareRadioStateComplete");
            MbmFramework.Debug.Log(Debug.Severity.TRACE, "OnSetSoftwareRadioStateComplete: ReqID: {0}, status: {1}",
                requestID, (MbnErrors)(uint)status);

            // Completions for other request IDs still update the interface and raise the event,
            // but they leave the pending call waiting.
            if (m_setRadioStateRequestID == requestID)
            {
                m_setRadioStateError = status;
                m_waitForSetRadio.Set();
            }

            OnMbnEvent(MbnEvents.OnSetSoftwareRadioStateComplete);
        }

        #endregion

        private void LoggInterface(String text)
        {
            // Arguments are evaluated left to right, so the LastError logged here is the one set
            // by the HardwareRadioState read just before it.
            MbmFramework.Debug.Log(Debug.Severity.TRACE, "{0}, HardwareRadioState: {1},LastError: {2}, SoftwareRadioState: {3}, ",
                                       text, HardwareRadioState, (MbnErrors)(uint)LastError, SoftwareRadioState);
        }
    }
}
