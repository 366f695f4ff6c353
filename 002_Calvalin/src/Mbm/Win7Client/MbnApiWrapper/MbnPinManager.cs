/*
 * Wraps the platform PIN manager COM interface: it registers itself as the sink for PIN manager
 * callbacks, gives one IMbnPin per PIN type to a single MbnPin object, and caches the last
 * MBN_PIN_INFO it received for the PinType, PinState and AttemptsRemaining properties.
 * SetInterface, or the OnPinListAvailable callback, must supply the manager interface before any
 * PIN operation can reach the device. UpdatePinState sends an asynchronous request and blocks
 * until OnGetPinStateComplete signals a shared AutoResetEvent with the matching request ID. The
 * PIN actions select the interface for the requested type on MbnPin, run it, and copy MbnPin's
 * last pin info into the cache here.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

using Microsoft.Win32;
using MbnApi;
using Calvalin.MBM.Debug;

namespace Calvalin.MBM.Win7Client.MbnApiWrapper
{
	/// <summary>
	/// Wrapper of core class MbnPinManager.
	/// 
	/// Keeps the IMbnPinManager interface, updates the MbnPin object with the pin interfaces
	/// and caches the last received pin information.
	/// </summary>
	
	internal class MbnPinManager : IDisposable, IMbnPinManagerEvents
    {
        /// <summary>
        /// Null until SetInterface or a platform callback supplies it; the NullReferenceException
        /// handlers below turn calls made before then into NO_INTERFACE.
        /// </summary>
        private IMbnPinManager m_pinManager;
        /// <summary>
        /// Set from COM error codes, NO_INTERFACE or TIMEOUT_INTERFACE on failure, from the status
        /// passed to OnGetPinStateComplete, and by Enter, Disable, Change and Unblock from their
        /// result.
        /// </summary>
        public int LastError { get; set;}
	    private IConnectionPoint m_connectionPoint;
	    /// <summary>
	    /// Cookie returned by Advise; Dispose passes it to Unadvise to end the callback
	    /// registration.
	    /// </summary>
	    private uint m_sinkNbr;
	    /// <summary>
	    /// Signalled by OnGetPinStateComplete when the reply's request ID equals
	    /// m_requestIDResponse, which releases the wait in UpdatePinState.
	    /// </summary>
	    private AutoResetEvent m_waitForGetPinState;
	    private uint m_requestIDResponse;
		private MbnPin m_pin;
		/// <summary>
		/// Backs PinType, PinState and AttemptsRemaining; overwritten by every GetPinState
		/// completion and after each PIN action that reaches m_pin, and holds the struct's default
		/// values before any of these.
		/// </summary>
		private MBN_PIN_INFO m_lastPinInfo;
		/// <summary>
		/// Serialises UpdatePinState calls so two requests never share m_requestIDResponse and the
		/// single wait handle at the same time.
		/// </summary>
		private object m_lock;

		#region return values

		public MBN_PIN_TYPE PinType
		{
			get { return m_lastPinInfo.pinType; }
		}

		public MBN_PIN_STATE PinState
		{
			get { return m_lastPinInfo.pinState; }
		}

		public uint AttemptsRemaining
		{
			get { return m_lastPinInfo.attemptsRemaining; }
		}

		#endregion
	
		#region Events

		internal event MbnEventHandler MbnEvent;

		private void OnMbnEvent(MbnEvents e)
		{
			// Copying the delegate to a local means a handler removed on another thread between
			// the null check and the call cannot cause a NullReferenceException.
			MbnEventHandler evt = MbnEvent;

			if (evt != null)
			{
				evt(e);
			}
		}

		internal event CoreEventhandler CoreEvent;

		private void OnCoreEvent(EventType p_eventType, EventArgs p_eventArgs)
		{
		    CoreEventhandler handler = CoreEvent;

			if (handler != null) 
			{ 
				handler(this, new CoreEventArgs(p_eventType, p_eventArgs)); 
			}
		}
		/// <summary>
		/// Event handler for the MbnPin object.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnMbnPinCoreEvent(Object sender, CoreEventArgs e)
		{
			// Forwards MbnPin's events with their original sender, so subscribers see the MbnPin
			// object rather than this manager.
			CoreEventhandler evt = CoreEvent;

			if (evt != null)
			{
				evt(sender, e);
			}
		}

		#endregion
	
		public MbnPinManager()
		{
		    Guid g = typeof(IMbnPinManagerEvents).GUID;
		    // Looks up the connection point for IMbnPinManagerEvents on the shared container and
		    // advises this object, so the platform calls OnGetPinStateComplete and
		    // OnPinListAvailable here.
		    MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref g,out m_connectionPoint);
		    m_connectionPoint.Advise(this, out m_sinkNbr);
		    m_waitForGetPinState = new AutoResetEvent(false);

			m_pin = new MbnPin();
			m_pin.CoreEvent += OnMbnPinCoreEvent;

			m_lock = new object();

            MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.MbnPinManager", "MbnPinManager Created");
		}

		/// <summary>
		/// UI calls this when UI is loaded to set the current pinManager interface to the wrapper and 
		/// to update the Pin objects with the new interfaces.
		/// </summary>
		/// <param name="p_pinManager">MbnPinMananger interface</param>
		public void SetInterface(IMbnPinManager p_pinManager)
		{
			MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.SetInterface", "SetInterface Started");

            UpdateInterface(p_pinManager);

            LoggInterface("MbnPinManager.SetInterface", "SetInterface Done");
		}

		/// <summary>
		/// Sets the IMbnPinManager interface from MBBC and updates the MbnPin interfaces.
		/// </summary>
		/// <param name="p_pinManager"></param>
	    private void UpdateInterface(IMbnPinManager p_pinManager)
	    {
	        m_pinManager = p_pinManager;
            // Each PIN type is fetched again from the new manager, so MbnPin does not keep
            // interfaces from an earlier one.
            UpdatePinObjects();
	    }

	    /// <summary>
	    /// Call to get current Pin SIM state and wait for the response.
		/// On completion, PinState and AttemptsRemaining are updated.
	    /// </summary>
	    public void UpdatePinState()
        {
            lock (m_lock)
            {
                try
                {
                    MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.UpdatePinState", "Send GetPinState");
                    // Reset before sending so a signal left over from an earlier completion cannot
                    // satisfy this wait.
                    m_waitForGetPinState.Reset();
                    // The request ID goes into the field the callback compares against; if the
                    // send fails, the catch blocks set LastError and return without waiting.
                    m_pinManager.GetPinState(out m_requestIDResponse);
                    MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.UpdatePinState", "Sent GetPinState, ReqId: {0}", m_requestIDResponse);
                }
                catch (COMException e)
                {
                    MbmDbg.Logg(Severity.Error, Block.API, "MbnPinManager.UpdatePinState", "COMException: " + e.Message);
                    MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.UpdatePinState", "Complete GetPinState, Error: {0}", (MbnErrors)(uint)(e.ErrorCode));
                    LastError = e.ErrorCode;
                    return;
                }
                catch (NullReferenceException e)
                {
                    MbmDbg.Logg(Severity.Error, Block.API, "MbnPinManager.UpdatePinState", "NullReferenceException: " + e.Message);
                    MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.UpdatePinState", "Complete GetPinState, Error: {0}", MbnErrors.NO_INTERFACE);
                    LastError = (int)MbnErrors.NO_INTERFACE;
                    return;
                }

                // Waits at most 5000 ms; on success LastError and the cached pin info were already
                // set by OnGetPinStateComplete, so nothing is assigned here.
                bool waitesult = m_waitForGetPinState.WaitOne(5000);
                if(!waitesult)
                {
                    MbmDbg.Logg(Severity.Error, Block.API, "MbnPinManager.UpdatePinState", "Timeout");
                    MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.UpdatePinState", "Complete GetPinState, Error: {0}", MbnErrors.TIMEOUT_INTERFACE);
                    LastError = (int)MbnErrors.TIMEOUT_INTERFACE;
                }
                else
                {
                    MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.UpdatePinState", "Complete GetPinState, Error: {0}",MbnErrors.S_OK);
                }
            }
        }

		#region Action functions

	    internal int Enter(MBN_PIN_TYPE type, string pin)
	    {
			MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.Enter", "Send, type: {0}", type);

			// Points m_pin at the IMbnPin stored for this type; HasInterface is false when
			// UpdatePinObjects could not obtain one for it.
			UpdatePinInterface(type);
	        if (!m_pin.HasInterface)
	        {
				MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.Enter", "Complete, Error: {0}", MbnErrors.NO_INTERFACE);
	            return (int) MbnErrors.NO_INTERFACE;
	        }

			int result = m_pin.Enter(pin);

			// Cache last pininfo from @m_pin.
			m_lastPinInfo = m_pin.LastPinInfo;
			LastError = result;
			MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.Enter", "Complete, Error: {0}", (MbnErrors)(uint)LastError);
			return result;
		}

		internal int Enable(MBN_PIN_TYPE type, string pin)
		{
			MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.Enable", "Send, type: {0}", type);

			UpdatePinInterface(type);
            if (!m_pin.HasInterface)
            {
				MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.Enable", "Complete, Error: {0}", MbnErrors.NO_INTERFACE);
                return (int) MbnErrors.NO_INTERFACE;
            }
			int result = m_pin.Enable(pin);
			
			// Cache last pininfo from @m_pin.
			m_lastPinInfo = m_pin.LastPinInfo;
			MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.Enable", "Complete, Error: {0}", (MbnErrors)(uint)result);
			return result;
		}

	    internal int Disable(MBN_PIN_TYPE type, string pin)
		{
			MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.Disable", "Send, type: {0}", type);

			UpdatePinInterface(type);
            if (m_pin.HasInterface == false)
            {
				MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.Disable", "Complete, Error: {0}", MbnErrors.NO_INTERFACE);
                return (int) MbnErrors.NO_INTERFACE;
            }
			int result = m_pin.Disable(pin);
			
			// Cache last pininfo from @m_pin.
			m_lastPinInfo = m_pin.LastPinInfo;
			LastError = result;
			MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.Disable", "Complete, Error: {0}", (MbnErrors)(uint)LastError);
			return result;
		}

	    internal int Change(MBN_PIN_TYPE type, string oldPin, string newPin)
		{
			MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.Change", "Send, type: {0}", type);

			UpdatePinInterface(type);
            if (!m_pin.HasInterface)
            {
				MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.Change", "Complete, Error: {0}", MbnErrors.NO_INTERFACE);
                return (int) MbnErrors.NO_INTERFACE;
            }
			int result = m_pin.Change(oldPin, newPin);
			
			// Cache last pininfo from @m_pin.
			m_lastPinInfo = m_pin.LastPinInfo;
			LastError = result;
			MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.Change", "Complete, Error: {0}", (MbnErrors)(uint)LastError);
			return result;
		}

	    internal int Unblock(MBN_PIN_TYPE type, string puk, string newPin)
		{
			MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.Unblock", "Send, type: {0}", type);

			UpdatePinInterface(type);
            if (!m_pin.HasInterface)
            {
				MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.Unblock", "Complete, Error: {0}", MbnErrors.NO_INTERFACE);
                return (int) MbnErrors.NO_INTERFACE;
            }
			int result = m_pin.Unblock(puk, newPin);
			
			// Cache last pininfo from @m_pin.
			m_lastPinInfo = m_pin.LastPinInfo;
			LastError = result;
			MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.Unblock", "Complete, Error: {0}", (MbnErrors)(uint)LastError);
			return result;
		}

	    /// <summary>
	    /// Reports failure through err rather than LastError; with no interface it returns
	    /// MBN_PIN_MODE_ENABLED with err set to NO_INTERFACE, so callers must check err before
	    /// trusting the mode.
	    /// </summary>
	    internal MBN_PIN_MODE GetPinMode(MBN_PIN_TYPE type, ref int err)
		{
			MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.GetPinMode", "Send, type: {0}", type);
			UpdatePinInterface(type);
            if (!m_pin.HasInterface)
            {
				MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.GetPinMode", "Complete, res: {0}, Error: {1}", MBN_PIN_MODE.MBN_PIN_MODE_ENABLED, MbnErrors.NO_INTERFACE);
				err = (int) MbnErrors.NO_INTERFACE;
                return MBN_PIN_MODE.MBN_PIN_MODE_ENABLED;
            }
			MBN_PIN_MODE res = m_pin.GetPinMode(ref err);
			MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.GetPinMode", "Complete, res: {0}, Error: {1}", res, (MbnErrors)(uint)err);
			return res;
		}

		private void UpdatePinInterface(MBN_PIN_TYPE type)
		{
			m_pin.UpdateCurrentInterface(type);
        }
		#endregion

		#region Helpers

		/// <summary>
		/// Updates all Pin interfaces, MbnPins.
		/// </summary>
		private void UpdatePinObjects()
		{
			// Walks every MBN_PIN_TYPE value; a type whose GetPin throws is stored as null in
			// m_pin, and LastError keeps the code of the last failure because successful lookups
			// do not clear it.
			foreach (MBN_PIN_TYPE type in Enum.GetValues(typeof(MBN_PIN_TYPE)))
			{
				IMbnPin pin = null;
			    try
			    {
			        pin = m_pinManager.GetPin(type);
			    }
			    catch (COMException e)
			    {
			        LastError = e.ErrorCode;
			    }
                catch (NullReferenceException)
                {
                    LastError = (int)MbnErrors.NO_INTERFACE;
                    pin = null;
                }


				m_pin.SetInterface(pin, type);

			}
		}

		private void LoggInterface(string Function, string text)
		{
			// Reads the cached properties, so the log line shows the state left by the update that
			// just ran.
			MbmDbg.Logg(Severity.Info, Block.API, Function, "{0}, AttemptsRemaining: {1},LastError: {2},PinState: {3},PinType: {4}",
				text, AttemptsRemaining, (MbnErrors)(uint) LastError, PinState, PinType);
		}


		#endregion

		/// <summary>
		/// Disposes the interface correctly.
		/// </summary>
		public void Dispose()
		{
            // Unregisters the sink with the cookie from the constructor, then disposes the MbnPin
            // wrapper.
            m_connectionPoint.Unadvise(m_sinkNbr);
            m_pin.Dispose();					// Call dispose on internal Winwrappers.
			MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.Dispose", "MbnPinManager Dispose");
		}
		#region Event Handlers
		/// <summary>
		/// Callback from MBB platform method
		/// </summary>
		/// <param name="pinManager"></param>
		/// <param name="pinInfo"></param>
		/// <param name="requestID"></param>
		/// <param name="status"></param>
		public void OnGetPinStateComplete(IMbnPinManager pinManager, MBN_PIN_INFO pinInfo, uint requestID, int status)
		{
			// Save new interface.
			m_pinManager = pinManager;
			// The pin info and status are cached for every completion, including replies to
			// requests that UpdatePinState did not send.
			m_lastPinInfo = pinInfo;
			LastError = status;

			LoggInterface("MbnPinManager.OnGetPinStateComplete", "OnGetPinStateComplete");
			MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.OnGetPinStateComplete", "OnGetPinStateComplete: ReqID: {0}, status: {1}", requestID, (MbnErrors)(uint)status);

		    // Only the reply whose request ID matches the pending request releases the waiter;
		    // others, such as a reply arriving after a timeout, only update the cache.
		    if (m_requestIDResponse == requestID)
		    {
		        m_waitForGetPinState.Set();
		    }

			// Subscribers are notified after the cache is written, so reading PinState in a
			// handler sees the new values.
			OnMbnEvent(MbnEvents.OnGetPinStateComplete);
		}

		/// <summary>
		/// Callback from MBB platform method.
		/// </summary>
		/// <param name="pinManager"></param>
		public void OnPinListAvailable(IMbnPinManager pinManager)
		{
			MbmDbg.Logg(Severity.Info, Block.API, "MbnPinManager.OnPinListAvailable", "OnPinListAvailable Recived");
			// The new pin list replaces every per-type interface in m_pin before subscribers are
			// notified.
			UpdateInterface(pinManager);

			LoggInterface("MbnPinManager.OnPinListAvailable", "OnPinListAvailable Handled");
			OnMbnEvent(MbnEvents.OnPinListAvailable);
		}

		#endregion
	}
}
