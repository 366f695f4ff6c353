/*
 * Turns the asynchronous PIN operations of a mobile broadband COM interface into blocking calls
 * that return an error code. The constructor registers the object as the IMbnPinEvents sink on a
 * shared connection point, and Dispose removes that registration. Enter, Enable, Disable, Change
 * and Unblock each reset their own AutoResetEvent, send the request through the interface stored
 * for the current PIN type, keep the returned request ID, and then wait a fixed time. The matching
 * completion callback stores the status and pin info, then signals the event when the request ID
 * matches. A per-type table holds one interface for each MBN_PIN_TYPE, filled through SetInterface
 * and refreshed by every callback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using MbnApi;
using MbmFramework = Calvalin.Mbm.Framework.Framework;
using Calvalin.Mbm.Framework;

namespace Calvalin.Mbm.MbnComApi
{
    /// <summary>
    /// Acts both as the caller of IMbnPin and as the sink that receives its completion callbacks,
    /// so the request methods and the On...Complete methods share the fields below.
    /// </summary>
    class MbnPin : IDisposable, IMbnPinEvents
    {
        #region Public Properties
        /// <summary>
        /// To validate if we have a connection to the device.
        /// </summary>
        public bool HasInterface
        {
            // True only when an interface is stored for the current type. Without the null
            // pre-fill in the constructor, reading a type that was never stored would throw
            // KeyNotFoundException instead of returning false.
            get { return m_pinLookUp[m_currentType] != null; }
        }

        public MBN_PIN_INFO LastPinInfo
        {
            // Holds the pin info from the most recent completion callback of any kind, not only
            // from the request the caller last made.
            get { return m_lastPinInfo; }
        }

        /// <summary>
        /// Each completion callback writes this, and the request methods return it once their event
        /// is signalled. Four of the callbacks remap one specific status before storing it.
        /// </summary>
        public int LastError { get; set; }

        #endregion

        #region Events

        internal event Calvalin.MBM.CoreEventhandler CoreEvent;

        void OnCoreEvent(Calvalin.MBM.EventType p_eventType, EventArgs p_eventArgs)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a call through null.
            Calvalin.MBM.CoreEventhandler handler = CoreEvent;
            if (handler != null)
            {
                handler(this, new Calvalin.MBM.CoreEventArgs(p_eventType, p_eventArgs));
            }
        }

        #endregion
        #region Static Variables for Sinks

        // lookup table to get correct interface when service subscribes
        private Dictionary<MBN_PIN_TYPE, IMbnPin> m_pinLookUp = null;

        /// <summary>
        /// Selects which table entry the requests, PinMode reads and callbacks use. It keeps its
        /// default value until SetInterface or UpdateCurrentInterface assigns it.
        /// </summary>
        private MBN_PIN_TYPE m_currentType;

        #endregion


        /* Connection stuff */
        private IConnectionPoint m_connectionPoint;
        /// <summary>
        /// Cookie returned by Advise. Unadvise in Dispose needs the same value to remove this sink.
        /// </summary>
        private uint m_sinkNbr;

		/// <summary>
		/// Each request kind pairs an auto-reset event with the request ID the COM call returned.
		/// Its callback signals the event only when the incoming ID equals the stored one, so a
		/// reply to a different request of that kind does not wake the waiter.
		/// </summary>
		AutoResetEvent m_waitForPinEnter;
		private uint m_enterRequestIDResponse;

		AutoResetEvent m_waitForPinEnable;
		private uint m_enableRequestIDResponse;

		AutoResetEvent m_waitForPinDisable;
		private uint m_disableRequestIDResponse;

		AutoResetEvent m_waitForPinChange;
		private uint m_changeRequestIDResponse;

		AutoResetEvent m_waitForPinUnblock;
		private uint m_unblockRequestIDResponse;


        
        /// <summary>
        /// Backing field for LastPinInfo, overwritten by every completion callback.
        /// </summary>
        private MBN_PIN_INFO m_lastPinInfo;
		public MbnPin()
		{
            // Get the IID of the IMbnPinEvents interface
            Guid pinEventsIID = typeof(IMbnPinEvents).GUID;
			// Looks up the connection point by the GUID of IMbnPinEvents on the container shared
			// through MbnApiManager.
			MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref pinEventsIID, out m_connectionPoint);
			// From here on the connection point can call the IMbnPinEvents methods of this object.
			// The cookie is kept so Dispose can undo the registration.
			m_connectionPoint.Advise(this, out m_sinkNbr);

			// All events start unsignalled, so the first WaitOne of each request blocks until its
			// callback arrives or the time runs out.
			m_waitForPinEnter = new AutoResetEvent(false);
			m_waitForPinEnable = new AutoResetEvent(false);
			m_waitForPinDisable = new AutoResetEvent(false);
			m_waitForPinChange = new AutoResetEvent(false);
			m_waitForPinUnblock = new AutoResetEvent(false);

            m_pinLookUp = new Dictionary<MBN_PIN_TYPE, IMbnPin>();

            // Seeds one null entry for every enum value, so lookups by any defined type succeed
            // and HasInterface reports false rather than throwing.
            foreach (MBN_PIN_TYPE type in Enum.GetValues(typeof(MBN_PIN_TYPE)))
            {
                m_pinLookUp.Add(type, null);
            }

            MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "MbnPin Created");
		}

        /// <summary>
        /// Stores the interface under its type and makes that type current. The log line is written
        /// only if the stored interface is not null, because LoggInterface checks HasInterface.
        /// </summary>
        internal void SetInterface(IMbnPin pin, MBN_PIN_TYPE type) 
        {
            UpdateInterface(pin, type);
            m_currentType = type;

            LoggInterface("MbnPin.SetInterface", "SetInterface");
        }

        /// <summary>
        /// Replaces the entry for one type without changing the current type. The callbacks use it
        /// to store the IMbnPin they receive.
        /// </summary>
        private void UpdateInterface(IMbnPin pin, MBN_PIN_TYPE type)
        {
            m_pinLookUp[type] = pin;
        }

        /// <summary>
        /// Changes only the selection and leaves the table as it is, so HasInterface can turn false
        /// if nothing is stored for the new type. Passing the type that is already current writes
        /// no log line.
        /// </summary>
        internal void UpdateCurrentInterface(MBN_PIN_TYPE type) 
        {
            bool update = (type != m_currentType);
            
            m_currentType = type;
            
            if (update)
            {
                LoggInterface("MbnPin.UpdateCurrentInterface", "UpdateCurrentInterface");
            }
        }

        #region API fuctions

        /// <summary>
        /// Returns the HRESULT when the COM call throws COMException, and TIMEOUT_INTERFACE when no
        /// matching OnEnableComplete arrives within 2000 ms. Otherwise it returns the LastError set
        /// by that callback. Exceptions other than COMException are not caught here and reach the
        /// caller.
        /// </summary>
        public int Enable(string pin)
        {
            try
            {
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Send, pin: {0}", new object[] { "****" });

                m_waitForPinEnable.Reset();
                m_pinLookUp[m_currentType].Enable(pin, out m_enableRequestIDResponse);

                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Sent, ReqId: {0}", m_enableRequestIDResponse);
            }
            catch (COMException comEx)
            {
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.EXCEPTION, "COMException: " + comEx.Message);
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Complete, Error: {0}", (MbnErrors)(uint)comEx.ErrorCode);

                return comEx.ErrorCode;
            }

            // WaitOne returns true when signalled, so timeout is true when the reply arrived and
            // false when the 2000 ms ran out.
            bool timeout = m_waitForPinEnable.WaitOne(2000); // wait 2 sec for response

            if (!timeout)
            {
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.EXCEPTION, "Timeout ");
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Complete, Error: {0}", MbnErrors.TIMEOUT_INTERFACE);

                return (int)MbnErrors.TIMEOUT_INTERFACE;
            }

            MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Complete, Error: {0}", (MbnErrors)(uint)LastError);
            return LastError;
        }

        /// <summary>
        /// Works like Enable, with a 2000 ms wait for OnDisableComplete.
        /// </summary>
        public int Disable(string pin)
        {
            try
            {

                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Send, pin: {0}", new object[] { "****" });

                m_waitForPinDisable.Reset();
                m_pinLookUp[m_currentType].Disable(pin, out m_disableRequestIDResponse);

                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Sent, ReqId: {0}", m_disableRequestIDResponse);
            }
            catch (COMException comEx)
            {
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.EXCEPTION, "COMException: " + comEx.Message);
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Complete, Error: {0}", (MbnErrors)(uint)comEx.ErrorCode);

                return comEx.ErrorCode;
            }

            bool timeout = m_waitForPinDisable.WaitOne(2000); // wait 2 sec for response
            if (!timeout)
            {
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.EXCEPTION, "Timeout ");
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Complete, Error: {0}", MbnErrors.TIMEOUT_INTERFACE);

                return (int)MbnErrors.TIMEOUT_INTERFACE;
            }

            MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Complete, Error: {0}", (MbnErrors)(uint)LastError);
            return LastError;
        }

        /// <summary>
        /// Works like Enable but sends the old and new PIN, and waits up to 10000 ms for
        /// OnChangeComplete.
        /// </summary>
        public int Change(string oldPin, string newPin)
        {
            try
            {

            MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Send, oldPin: {0}, newPin: {1}", new object[] { "****", "****" });

            m_waitForPinChange.Reset();
            m_pinLookUp[m_currentType].Change(oldPin, newPin, out m_changeRequestIDResponse);

            MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Sent, ReqId: {0}", m_changeRequestIDResponse);
            }
            catch (COMException comEx)
            {
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.EXCEPTION, "COMException: " + comEx.Message);
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Complete, Error: {0}", (MbnErrors)(uint)comEx.ErrorCode);

                return comEx.ErrorCode;
            }

            bool timeout = m_waitForPinChange.WaitOne(10000); // wait 10 sec for response

            if (!timeout)
            {
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.EXCEPTION, "Timeout ");
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Complete, Error: {0}", MbnErrors.TIMEOUT_INTERFACE);

                return (int)MbnErrors.TIMEOUT_INTERFACE;
            }

            MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Complete, Error: {0}", (MbnErrors)(uint)LastError);
            return LastError;
        }

        /// <summary>
        /// Reads the PinMode property synchronously, with no callback or wait. The mode starts as
        /// ENABLED and stays so on failure. With no interface, err becomes int.MaxValue. A
        /// COMException puts its HRESULT in err. On success err is left untouched, so the caller
        /// must preset it.
        /// </summary>
        internal MBN_PIN_MODE GetPinMode(ref int err)
        {

            MBN_PIN_MODE mode = MBN_PIN_MODE.MBN_PIN_MODE_ENABLED;

            MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Send");

            if (!HasInterface)
            {
                err = int.MaxValue;
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.EXCEPTION, "No Interface ");
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Complete, res: {0}, Error: {1}", mode, MbnErrors.NO_INTERFACE);

                return mode;
            }

            try
            {
                // The value comes from the interface stored for the current type, which callbacks
                // may have replaced since SetInterface.
                mode = m_pinLookUp[m_currentType].PinMode;

            }
            catch (COMException comEx)
            {
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.EXCEPTION, "COMException: " + comEx.Message);
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Complete, res: {0}, Error: {1}", mode, MbnErrors.S_OK);

                err = comEx.ErrorCode;
            }

            MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Complete, res: {0}, Error: {1}", mode, MbnErrors.S_OK);

            return mode;
        }


        public int Enter(string pin)
        {
            // The value from Reset is only logged and does not change the flow.
            bool resetOK;
            try
            {
	            // Clearing the event first discards a Set left over from a reply that arrived
	            // after an earlier Enter timed out. Otherwise WaitOne would return at once with a
	            // stale LastError. The other four requests reset their events in the same
	            // way.
	            resetOK = m_waitForPinEnter.Reset();

                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Send, pin: {0}. Reset: {1}",  new object[]{"****", resetOK});


				m_pinLookUp[m_currentType].Enter(pin, out m_enterRequestIDResponse);

                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Sent, ReqId: {0}", m_enterRequestIDResponse);
            }
            catch (COMException comEx)
            {
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.EXCEPTION, "COMException: " + comEx.Message);
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Complete, Error: {0}", (MbnErrors)(uint)comEx.ErrorCode);

                return comEx.ErrorCode;
            }
            catch(Exception e)
            {
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.EXCEPTION, "Exception: " + e.Message);
                return (int)MbnErrors.INTERFACE_EXCEPTION;
            }

            // Waits up to 10000 ms for OnEnterComplete with the matching ID.
            bool timeout = m_waitForPinEnter.WaitOne(10000); // wait 10 sec for response
            if (!timeout)
            {
                // Logging the request ID makes it possible to match a late OnEnterComplete in the
                // log to this timed-out call.
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.EXCEPTION, "Timeout. ReqId: {0}", m_enterRequestIDResponse);
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Complete, Error: {0}", MbnErrors.TIMEOUT_INTERFACE);

                return (int)MbnErrors.TIMEOUT_INTERFACE;
            }

            MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Complete, Error: {0}", (MbnErrors)(uint)LastError);
            return LastError;
        }

        /// <summary>
        /// Works like Enable, with a 10000 ms wait for OnUnblockComplete.
        /// UnauthorizedAccessException from the COM call is mapped to INTERFACE_EXCEPTION.
        /// </summary>
        public int Unblock(string puk, string newPin)
        {
            try
            {
            MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Send, puk: {0}, newPin: {1}", new object[] { "****", "****" });

            m_waitForPinUnblock.Reset();
            m_pinLookUp[m_currentType].Unblock(puk, newPin, out m_unblockRequestIDResponse);
            
            MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Sent, ReqId: {0}", m_unblockRequestIDResponse);

            }
            catch (COMException comEx)
            {
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.EXCEPTION, "COMException: " + comEx.Message);
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Complete, Error: {0}", (MbnErrors)(uint)comEx.ErrorCode);

                return comEx.ErrorCode;
            }
            catch (UnauthorizedAccessException uaEx)
            {
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.EXCEPTION, "UnauthorizedAccessException: " + uaEx.Message);
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Complete, Error: {0}", MbnErrors.INTERFACE_EXCEPTION);

                return (int)MbnErrors.INTERFACE_EXCEPTION;
            }

            bool timeout = m_waitForPinUnblock.WaitOne(10000); // wait 10 sec for response

            if (!timeout)
            {
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.EXCEPTION, "Timeout ");
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Complete, Error: {0}", MbnErrors.TIMEOUT_INTERFACE);

                return (int)MbnErrors.TIMEOUT_INTERFACE;
            }

            MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "Complete, Error: {0}", (MbnErrors)(uint)LastError);
            return LastError;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Unadvise with the stored cookie stops the connection point from calling this object.
        /// </summary>
        public void Dispose()
        {
            m_connectionPoint.Unadvise(m_sinkNbr);
            MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "MbnPin Disposed");
        }

        #endregion


        #region IMbnPinEvents Members
        /// <summary>
        /// Every completion callback follows the same order: store the pin info, store the status
        /// in LastError, store the received interface under the current type, log, then signal on a
        /// matching ID. LastError is written before Set, so the woken request thread reads this
        /// status.
        /// </summary>
        public void OnChangeComplete(IMbnPin pin, ref MBN_PIN_INFO pinInfo, uint requestID, int status)
        {
            m_lastPinInfo = pinInfo;

            LastError = status;

            // The comparison is done as uint because the constant exceeds the int range. That one
            // status is replaced by a positive value before any waiter reads LastError.
            if ((uint)LastError == 0x80548212)
            {
                LastError = 2147483645;
            }

            // The received interface is filed under m_currentType, not under pinInfo.pinType.
            UpdateInterface(pin, m_currentType);
            LoggInterface("MbnPin.OnChangeComplete", "OnChangeComplete");

            MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "OnChangeComplete: ReqID: {0}, status: {1}", requestID, (MbnErrors)(uint)status);

            // A reply whose ID differs from the last Change request, for example one to an earlier
            // call that timed out, is only recorded and logged.
            if (requestID == m_changeRequestIDResponse)
            {
                m_waitForPinChange.Set();
            }
        }

        /// <summary>
        /// Same steps as OnChangeComplete, except that a Disable completion not matching the last
        /// Disable request is passed on as a facility lock event.
        /// </summary>
        public void OnDisableComplete(IMbnPin pin, ref MBN_PIN_INFO pinInfo, uint requestID, int status)
        {
            m_lastPinInfo = pinInfo;

            LastError = status;
            if ((uint)LastError == 0x80548212)
            {
                LastError = 2147483645;
            }

            UpdateInterface(pin, m_currentType);
            LoggInterface("MbnPin.OnDisableComplete", "OnDisableComplete");

            MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "OnDisableComplete: ReqID: {0}, status: {1}", requestID, (MbnErrors)(uint)status);
            
            
            if (requestID == m_disableRequestIDResponse)
            {
                m_waitForPinDisable.Set();
            }
            else
            {
                // The arguments are the remapped status, whether the PinMode of the current
                // interface reads ENABLED (read synchronously here), and the attempts remaining
                // from this callback.
                OnCoreEvent(Calvalin.MBM.EventType.FacilityLockEvent, new Calvalin.MBM.FacilityLockEventArgs(LastError, m_pinLookUp[m_currentType].PinMode == MBN_PIN_MODE.MBN_PIN_MODE_ENABLED, (int)pinInfo.attemptsRemaining));
            }
        }

        /// <summary>
        /// Mirrors OnDisableComplete for Enable: a matching ID wakes Enable, and any other ID
        /// raises a FacilityLockEvent.
        /// </summary>
        public void OnEnableComplete(IMbnPin pin, ref MBN_PIN_INFO pinInfo, uint requestID, int status)
        {
            m_lastPinInfo = pinInfo;

            LastError = status;
            if ((uint)LastError == 0x80548212)
            {
                LastError = 2147483645;
            }
            UpdateInterface(pin, m_currentType);
            LoggInterface("MbnPin.OnEnableComplete", "OnEnableComplete");

            MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "OnEnableComplete: ReqID: {0}, status: {1}", requestID, (MbnErrors)(uint)status);

            if (requestID == m_enableRequestIDResponse)
            {
                m_waitForPinEnable.Set();
            }
            else
            {
                OnCoreEvent(Calvalin.MBM.EventType.FacilityLockEvent, new Calvalin.MBM.FacilityLockEventArgs(LastError, m_pinLookUp[m_currentType].PinMode == MBN_PIN_MODE.MBN_PIN_MODE_ENABLED, (int)pinInfo.attemptsRemaining));
            }
        }

        /// <summary>
        /// On a mismatched ID this callback only records and logs. No core event is raised.
        /// </summary>
        public void OnEnterComplete(IMbnPin pin, ref MBN_PIN_INFO pinInfo, uint requestID, int status)
        {
            m_lastPinInfo = pinInfo;

            LastError = status;
            if ((uint)LastError == 0x80548212)
            {
                LastError = 2147483645;
            }

            UpdateInterface(pin, m_currentType);
            LoggInterface("MbnPin.OnEnterComplete", "OnEnterComplete");

            MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "OnEnterComplete: ReqID: {0}, status: {1}", requestID, (MbnErrors)(uint)status);

            if (requestID == m_enterRequestIDResponse)
            {
                m_waitForPinEnter.Set();
            }
        }

        /// <summary>
        /// Unlike the other four callbacks, this one stores the status exactly as received and
        /// applies no remapping before a waiting Unblock reads it.
        /// </summary>
        public void OnUnblockComplete(IMbnPin pin, ref MBN_PIN_INFO pinInfo, uint requestID, int status)
        {
            m_lastPinInfo = pinInfo;

            LastError = status;
            UpdateInterface(pin, m_currentType);
            LoggInterface("MbnPin.OnEnterComplete", "OnUnblockComplete");

            MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "OnUnblockComplete: ReqID: {0}, status: {1}", requestID, (MbnErrors)(uint)status);

            if (requestID == m_unblockRequestIDResponse)
            {
                m_waitForPinUnblock.Set();
            }
        }



        #endregion

        #region Utils

        /// <summary>
        /// Writes a log line only when the current type has an interface. The logged values are
        /// LastError and the fields of LastPinInfo as they stand at the moment of the call.
        /// </summary>
        private void LoggInterface(string Function, string text)
        {
            if (HasInterface)
            {
                MbmFramework.Debug.Log(Calvalin.Mbm.Debug.Severity.API, "{0}, CurrentType: {1},HasInterface: {2},LastError: {3},attemptsRemaining: {4}, pinState: {5}, pinType: {6}, ", new object[] { text, m_currentType, HasInterface, (MbnErrors)(uint)LastError, LastPinInfo.attemptsRemaining, LastPinInfo.pinState, LastPinInfo.pinType });
            }
        }
        #endregion
    }
}
