/*
 * Wraps the platform radio COM interface: it registers itself as the sink for radio events, keeps
 * the latest IMbnRadio passed in by SetInterface or by either callback, and reads the software and
 * hardware radio states through it. SetSoftwareRadioState sends an asynchronous request and blocks
 * on an AutoResetEvent until OnSetSoftwareRadioStateComplete, matching the stored request ID,
 * supplies the status it returns. Both callbacks replace the interface and then raise MbnEvent.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using MbnApi;
using Calvalin.MBM.Debug;

namespace Calvalin.MBM.Win7Client.MbnApiWrapper
{
    /// <summary>
    /// Wrapper of core class MbnRadio
    /// 
    /// Making a link to the MBB platform from our wrapper class.
    /// </summary>
    internal class MbnRadio : IDisposable, IMbnRadioEvents
    {

        private IMbnRadio m_radio = null;
        /// <summary>
        /// Starts at S_OK; each read of a radio state property overwrites it with 0, a COM error
        /// code or NO_INTERFACE.
        /// </summary>
        int _lastError = (int)MbnErrors.S_OK;

        public int LastError { get { return _lastError; } set { _lastError = value; } }

        private IConnectionPoint m_connectionPoint;
        /// <summary>
        /// Cookie from Advise, needed by Unadvise in Dispose.
        /// </summary>
        private uint m_sinkNbr;
        /// <summary>
        /// Request ID of the pending SetSoftwareRadioState call; the completion callback compares
        /// against it before storing m_setRadioStateError.
        /// </summary>
        private uint m_setRadioStateRequestID;
        private int m_setRadioStateError;
        private AutoResetEvent m_waitForSetRadio;

        #region Event handling

        internal event MbnEventHandler MbnEvent;

        private void OnMbnEvent(MbnEvents e)
        {
            MbnEventHandler evt = MbnEvent;

            if (evt != null)
            {
                evt(e);
            }
        }

        #endregion

        public MbnRadio()
        {
            Guid g = typeof (IMbnRadioEvents).GUID;
            MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref g, out m_connectionPoint);
            // Advises this object on the shared connection-point container so the platform
            // delivers OnRadioStateChange and OnSetSoftwareRadioStateComplete here.
            m_connectionPoint.Advise(this, out m_sinkNbr);

            m_waitForSetRadio = new AutoResetEvent(false);
            MbmDbg.Logg(Severity.Info, Block.API, "MbnRadio.MbnRadio", "MbnRadio Created");
        }

        #region Functions used from UI

        /// <summary>
        /// Sets the interface itself.
        /// 
        /// Used by UI Module.
        /// </summary>
        /// <param name="p_radio"></param>
        public void SetInterface(IMbnRadio p_radio)
        {
            UpdateInterface(p_radio);
            // Logging reads both radio states through the new interface, which also overwrites
            // LastError.
            LoggInterface("MbnRadio.SetInterface", "SetInterface");
        }

		private void UpdateInterface(IMbnRadio p_radio)
		{
			m_radio = p_radio;

		}

		#endregion

		/// <summary>
		/// Call to set the wwan SoftwareRadioState. External from UI.
		/// 
		/// The event MbnEvents.OnSetSoftwareRadioStateComplete is raised after completion.
		/// </summary>
		/// <param name="state"></param>
	    public int SetSoftwareRadioState(MBN_RADIO state)
        {
            try
            {
                MbmDbg.Logg(Severity.Info, Block.API, "MbnRadio.SetSoftwareRadioState", "Send, State: " + state);
                // Reset before sending so a signal left by an earlier completion cannot end this
                // wait early.
                m_waitForSetRadio.Reset();
                m_radio.SetSoftwareRadioState(state, out m_setRadioStateRequestID);
                MbmDbg.Logg(Severity.Info, Block.API, "MbnRadio.SetSoftwareRadioState", "Sent, ReqID: {0}", m_setRadioStateRequestID);
            }

            catch (COMException e)
            {
                MbmDbg.Logg(Severity.Info, Block.API, "MbnRadio.SetSoftwareRadioState", "COMException: " + e.Message);
                MbmDbg.Logg(Severity.Info, Block.API, "MbnRadio.SetSoftwareRadioState", "Complete, Error: {0}",  e.ErrorCode);
                // A failed send returns its COM error code directly; LastError is not changed
                // here.
                return e.ErrorCode;
            }

            // Wait for Event that contain status code. (Waiting for MBB respose)
            bool waitesult = m_waitForSetRadio.WaitOne(2000);
            // After 2000 ms without a matching completion the call returns TIMEOUT_INTERFACE; a
            // later reply still raises MbnEvent, but this call does not return its status.
            if (!waitesult)
            {
                MbmDbg.Logg(Severity.Warning, Block.API, "MbnRadio.SetSoftwareRadioState", "SetSoftwareRadioState, Timeout waiting for response");
                MbmDbg.Logg(Severity.Info, Block.API, "MbnRadio.SetSoftwareRadioState", "Complete, Error: {0}", MbnErrors.TIMEOUT_INTERFACE);
                return (int)MbnErrors.TIMEOUT_INTERFACE;
            }
            MbmDbg.Logg(Severity.Info, Block.API, "MbnRadio.SetSoftwareRadioState", "Complete, Error: {0}", (MbnErrors)(uint)m_setRadioStateError);
            // Status stored by OnSetSoftwareRadioStateComplete just before it signalled the event.
            return m_setRadioStateError;
        }

        public MBN_RADIO SoftwareRadioState
        {
            get
            {
                // (MBN_RADIO)0 is returned when there is no interface or the COM read throws; only
                // LastError tells these cases apart from a real reading.
                MBN_RADIO temp = ((MBN_RADIO)0);
                if(null == m_radio)
                {
                    LastError = (int) MbnErrors.NO_INTERFACE;
                    return temp;
                }
                try
                {
                    temp = m_radio.SoftwareRadioState;
                    // A successful read clears LastError, hiding any earlier failure.
                    LastError = 0;
                }
                catch (COMException e)
                {
                    LastError = e.ErrorCode;
                }
                return temp;
            }
        }

        public MBN_RADIO HardwareRadioState
        {
            get
            {
                MBN_RADIO temp = ((MBN_RADIO)0);
                if (null == m_radio)
                {
                    LastError = (int) MbnErrors.NO_INTERFACE;
                    return temp;
                }
                try
                {
                    temp = m_radio.HardwareRadioState;
                    LastError = 0;
                }
                catch (COMException e)
                {
                    LastError = e.ErrorCode;
                }
                return temp;
            }
        }


        #region Destructor

        /// <summary>
        /// Disposes the interface correctly.
        /// </summary>
        public void Dispose()
        {
            // Stops the platform from calling this object's event methods.
            m_connectionPoint.Unadvise(m_sinkNbr);
			MbmDbg.Logg(Severity.Info, Block.API, "MbnRadio.Dispose", "MbnRadio Disposed");
        }

        #endregion

        #region MBB Platform callback functions.

        /// <summary>
        /// callback from platform when radio state changes.
        /// </summary>
        /// <param name="newInterface"></param>
        public void OnRadioStateChange(IMbnRadio newInterface)
        {
            UpdateInterface(newInterface);
            LoggInterface("MbnRadio.OnRadioStateChange", "OnRadioStateChange");
            OnMbnEvent(MbnEvents.OnRadioStateChange);
        }

		/// <summary>
		/// called after algorithm from SetSoftwareRadioState is finished.
		/// </summary>
		/// <param name="newInterface"></param>
		/// <param name="requestID"></param>
		/// <param name="status"></param>
        public void OnSetSoftwareRadioStateComplete(IMbnRadio newInterface, uint requestID, int status)
        {
            // The interface is replaced on every completion, whatever its request ID.
            UpdateInterface(newInterface);

            LoggInterface("MbnRadio.OnSetSoftwareRadioStateComplete", "OnSetSoftwareRadioStateComplete");
            MbmDbg.Logg(Severity.Info, Block.API, "MbnRadio.OnSetSoftwareRadioStateComplete", "OnSetSoftwareRadioStateComplete: ReqID: {0}, status: {1}", requestID, (MbnErrors)(uint)status);

            // Only the reply to the pending request stores its status and releases the waiter;
            // MbnEvent is raised for every completion.
            if (m_setRadioStateRequestID == requestID)
            {
                m_setRadioStateError = status;
                m_waitForSetRadio.Set();
            }

            OnMbnEvent(MbnEvents.OnSetSoftwareRadioStateComplete);
        }

        #endregion

        #region Helper methods

        private void LoggInterface(string Function, string text)
        {
            // Arguments are evaluated left to right, so the logged LastError is the one
            // HardwareRadioState just set; reading SoftwareRadioState then sets it again, so every
            // call leaves LastError describing the software-state read.
            MbmDbg.Logg(Severity.Info, Block.API, Function, "{0}, HardwareRadioState: {1},LastError: {2}, SoftwareRadioState: {3}, ",
                text, HardwareRadioState, (MbnErrors)(uint) LastError, SoftwareRadioState);
        }

        #endregion
    }
}
