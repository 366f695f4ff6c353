/*
 * Wraps the PIN operations of a mobile broadband COM interface as blocking calls that return an
 * integer status. Each request method resets its own AutoResetEvent, sends the request, and stores
 * the returned request ID. It then waits a fixed time for the matching completion callback, which
 * this object receives as a registered IMbnPinEvents sink through a connection point. Callbacks
 * write the shared LastError and m_lastPinInfo fields and signal the waiting method only when the
 * request ID matches. SetInterface must supply a pin interface for the current type before any
 * request is sent.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Threading;
using Calvalin.MBM.Debug;
using MbnApi;

namespace Calvalin.MBM.Win7Client.MbnApiWrapper
{
    internal class MbnPin : IDisposable, IMbnPinEvents
    {
        /// <summary>
        /// Holds one entry per MBN_PIN_TYPE value, filled with null in the constructor, so indexing
        /// by any type never throws and a null entry means no interface for that type.
        /// </summary>
        private Dictionary<MBN_PIN_TYPE, IMbnPin> m_pinLookUp;
        /// <summary>
        /// Selects which stored interface every request, callback update and HasInterface check
        /// uses.
        /// </summary>
        private MBN_PIN_TYPE m_currentType;
        private IConnectionPoint m_connectionPoint;
        /// <summary>
        /// Cookie returned by Advise; Dispose passes it back to Unadvise to stop the callbacks.
        /// </summary>
        private uint m_sinkNbr;

        #region Events
        internal event CoreEventhandler CoreEvent;
        /// <summary>
        /// Copying CoreEvent to a local first means a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        private void OnCoreEvent(EventType p_eventType, EventArgs p_eventArgs)
        {
            CoreEventhandler handler = CoreEvent;
            if (handler != null) handler(this, new CoreEventArgs(p_eventType, p_eventArgs));
        }
        #endregion

        #region Enter
        /// <summary>
        /// Each operation has an event that its callback sets and a field for the request ID of the
        /// request that is still waiting, which is compared with the callback's requestID.
        /// </summary>
        AutoResetEvent m_waitForPinEnter;
        uint m_enterRequestIDResponse;
        #endregion

        #region Enable
        AutoResetEvent m_waitForPinEnable;
        uint m_enableRequestIDResponse;
        #endregion

        #region Disable
        AutoResetEvent m_waitForPinDisable;
        uint m_disableRequestIDResponse;
        #endregion

        #region Change
        AutoResetEvent m_waitForPinChange;
        uint m_changeRequestIDResponse;
        #endregion

        #region Unblock
        AutoResetEvent m_waitForPinUnblock;
        uint m_unblockRequestIDResponse;
        #endregion

        /// <summary>
        /// Overwritten by every completion callback, whichever operation it belongs to.
        /// </summary>
        private MBN_PIN_INFO m_lastPinInfo;

        /// <summary>
        /// False until SetInterface stores a non-null pin for the current type, and false again
        /// after UpdateCurrentInterface switches to a type with no stored pin.
        /// </summary>
        public bool HasInterface { get { return !(m_pinLookUp[m_currentType] == null); } }
        public MBN_PIN_INFO LastPinInfo { get { return m_lastPinInfo; } }
        /// <summary>
        /// Shared by all five operations, so a request method returns whatever status the most
        /// recent callback wrote before its wait was released.
        /// </summary>
        public int LastError  {get;set;}

        /// <summary>
        /// Registration happens before the events and dictionary are created, so a callback
        /// arriving during construction would find them unset.
        /// </summary>
        public MbnPin()
        {
            Guid tmpPleaseWork = typeof(IMbnPinEvents).GUID;
            MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref tmpPleaseWork, out m_connectionPoint);
            // From here on, the COM side calls the On*Complete methods below until Dispose
            // unadvises.
            m_connectionPoint.Advise(this, out m_sinkNbr);

            // create autoresetevents
            m_waitForPinEnter = new AutoResetEvent(false);
            m_waitForPinEnable = new AutoResetEvent(false);
            m_waitForPinDisable = new AutoResetEvent(false);
            m_waitForPinChange = new AutoResetEvent(false);
            m_waitForPinUnblock = new AutoResetEvent(false);

            // create dictionary
            m_pinLookUp = new Dictionary<MBN_PIN_TYPE, IMbnPin>();
            // Adds one null entry for each value of the enum.
            foreach (MBN_PIN_TYPE type in Enum.GetValues(typeof(MBN_PIN_TYPE)))
            {
                m_pinLookUp.Add(type, null);    // add null object for every type
            }

            MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.MbnPin", "MbnPin Created");
        }

        /// <summary>
        /// Stores the interface and makes its type current in one step; callers that only need to
        /// switch type use UpdateCurrentInterface.
        /// </summary>
        internal void SetInterface(IMbnPin pin, MBN_PIN_TYPE type)
        {
            UpdateInterface(pin, type);

            m_currentType = type;
            LoggInterface("MbnPin.SetInterface", "SetInterface");
        }

        private void UpdateInterface(IMbnPin pin, MBN_PIN_TYPE type)
        {
            m_pinLookUp[type] = pin;
        }

        /// <summary>
        /// Switches the current type without touching the stored interfaces, and logs only when the
        /// type actually changes.
        /// </summary>
        internal void UpdateCurrentInterface(MBN_PIN_TYPE type)
        {
            bool changedType = (type != m_currentType);
            
            m_currentType = type;
            if (changedType) LoggInterface("MbnPin.UpdateCurrentInterface", "UpdateCurrentInterface");
        }

        /// <summary>
        /// Returns the COM error code if sending fails, a fixed literal on timeout, otherwise
        /// LastError. For example, if the send yields request ID 7 and OnEnableComplete arrives
        /// with requestID 7 and status 0, the wait is released and 0 is returned.
        /// </summary>
        public int Enable(string pin)
        {
            // Send Enable Request
            try
            {
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Enable", "Send");
                // Resetting before sending keeps a Set left over from an earlier completion from
                // releasing this wait at once.
                m_waitForPinEnable.Reset();
                m_pinLookUp[m_currentType].Enable(pin, out m_enableRequestIDResponse);
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Enable", "Sent, ReqId: {0}", m_enableRequestIDResponse);
            }
            catch (COMException e)
            {
                MbmDbg.Logg(Severity.Error, Block.API, "MbnPin.Enable", "COMException: " + e.Message );
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Enable", "Complete, Error: {0}", (MbnErrors)(uint)e.ErrorCode);
                // The HRESULT from the failed send is returned as is, and no wait takes place.
                return e.ErrorCode;
            }

            // Wait for the response
            bool waitResponse = m_waitForPinEnable.WaitOne(2000);

            // The wait is 2000 ms; if no callback with a matching requestID arrives in that time,
            // the request is treated as timed out.
            if (!waitResponse)
            {
                MbmDbg.Logg(Severity.Error, Block.API, "MbnPin.Enable", "Timeout ");
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Enable", "Complete, Error: {0}", MbnErrors.TIMEOUT_INTERFACE);
                // This literal is returned while the log records MbnErrors.TIMEOUT_INTERFACE; the
                // same literal is used by every request method.
                return 2147483646;
            }

            MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Enable", "Complete, Error: {0}", (MbnErrors)(uint)LastError);
            // The value comes from the callback, after any remapping done there.
            return LastError;
        }

        public int Disable(string pin)
        {
            // Send Disable Request
            try
            {
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Disable", "Send");
                m_waitForPinDisable.Reset();
                m_pinLookUp[m_currentType].Disable(pin, out m_disableRequestIDResponse);
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Disable", "Sent, ReqId: {0}", m_disableRequestIDResponse);
            }
            catch (COMException e)
            {
                MbmDbg.Logg(Severity.Error, Block.API, "MbnPin.Disable", "COMException: " + e.Message );
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Disable", "Complete, Error: {0}", (MbnErrors)(uint)e.ErrorCode);
                return e.ErrorCode;
            }
            
            // Wait for the response
            bool waitResponse = m_waitForPinDisable.WaitOne(2000);

            if (!waitResponse)
            {
                MbmDbg.Logg(Severity.Error, Block.API, "MbnPin.Disable", "Timeout ");
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Disable", "Complete, Error: {0}", MbnErrors.TIMEOUT_INTERFACE);
                return 2147483646;
            }
            MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Disable", "Complete, Error: {0}", (MbnErrors)(uint)LastError);
            return LastError;
        }

        /// <summary>
        /// Follows the same send-and-wait pattern as Enable, but waits up to 10000 ms instead of
        /// 2000.
        /// </summary>
        public int Change(string oldPin, string newPin)
        {
            // Send Change Request
            try
            {
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Change", "Send");
                m_waitForPinChange.Reset();
                m_pinLookUp[m_currentType].Change(oldPin, newPin, out m_changeRequestIDResponse);
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Change", "Sent, ReqId: {0}", m_changeRequestIDResponse);
            }
            catch (COMException e)
            {
                MbmDbg.Logg(Severity.Error, Block.API, "MbnPin.Change", "COMException: " + e.Message );
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Change", "Complete, Error: {0}", (MbnErrors)(uint)e.ErrorCode);
                return e.ErrorCode;
            }
            
            // Wait for the response
            bool waitResponse = m_waitForPinChange.WaitOne(10000); //wait for 10 sec

            if (!waitResponse)
            {
                MbmDbg.Logg(Severity.Error, Block.API, "MbnPin.Change", "Timeout ");
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Change", "Complete, Error: {0}", MbnErrors.TIMEOUT_INTERFACE);
                return 2147483646;
            }
            MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Change", "Complete, Error: {0}",(MbnErrors)(uint)LastError);
            return LastError;
        }

        /// <summary>
        /// Reads the mode synchronously from the property rather than through a callback. err is
        /// only written on failure, so on success the caller's value is left unchanged.
        /// </summary>
        internal MBN_PIN_MODE GetPinMode(ref int err)
        {
            MBN_PIN_MODE res = MBN_PIN_MODE.MBN_PIN_MODE_ENABLED;

            MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.GetPinMode", "Send");
            if (!HasInterface)
            {
                // With no interface, err is set to Int32.MaxValue and the default ENABLED is
                // returned.
                err = Int32.MaxValue;
                MbmDbg.Logg(Severity.Error, Block.API, "MbnPin.GetPinMode", "No Interface ");
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.GetPinMode", "Complete, res: {0}, Error: {1}", res, MbnErrors.NO_INTERFACE);
                return res;
            }

            try
            {
                res = m_pinLookUp[m_currentType].PinMode;
            }
            catch (COMException e)
            {
                MbmDbg.Logg(Severity.Error, Block.API, "MbnPin.GetPinMode", "COMException: " + e.Message);
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.GetPinMode", "Complete, res: {0}, Error: {1}", res, MbnErrors.S_OK);
                // On a COM failure res keeps its ENABLED default, and err carries the HRESULT.
                err = e.ErrorCode;
            }
            
            MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.GetPinMode", "Complete, res: {0}, Error: {1}", res, MbnErrors.S_OK);
            return res;
        }

        /// <summary>
        /// Follows the same pattern as Enable, with a 2000 ms wait for OnEnterComplete.
        /// </summary>
        public int Enter(string pin)
        {
            // Send Enter Request
            try
            {
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Enter", "Send");
                m_waitForPinEnter.Reset();
                m_pinLookUp[m_currentType].Enter(pin, out m_enterRequestIDResponse);
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Enter", "Sent, ReqId: {0}", m_enterRequestIDResponse);
            }
            catch (COMException e)
            {
                MbmDbg.Logg(Severity.Error, Block.API, "MbnPin.Enter", "COMException: " + e.Message );
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Enter", "Complete, Error: {0}", (MbnErrors)(uint)e.ErrorCode);
                return e.ErrorCode;
            }

            // Wait for the response
            bool waitResponse = m_waitForPinEnter.WaitOne(2000);

            if (!waitResponse)
            {
                MbmDbg.Logg(Severity.Error, Block.API, "MbnPin.Enter", "Timeout ");
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Enter", "Complete, Error: {0}", MbnErrors.TIMEOUT_INTERFACE);
                return 2147483646;
            }
            
            MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Enter", "Complete, Error: {0}", (MbnErrors)(uint)LastError);
            return LastError;
        }

        /// <summary>
        /// Unlike the other requests, this one also catches UnauthorizedAccessException from the
        /// send and turns it into a fixed literal code.
        /// </summary>
        public int Unblock(string puk, string newPin)
        {
            // Send Unblock Request
            try
            {
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Unblock", "Send");
                m_waitForPinUnblock.Reset();
                m_pinLookUp[m_currentType].Unblock(puk, newPin, out m_unblockRequestIDResponse);
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Unblock", "Sent, ReqId: {0}", m_unblockRequestIDResponse);
            }
            catch (COMException e)
            {
                MbmDbg.Logg(Severity.Error, Block.API, "MbnPin.Unblock", "COMException: " + e.Message);
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Unblock", "Complete, Error: {0}", (MbnErrors)(uint)e.ErrorCode);
                return e.ErrorCode;
            }
            catch (UnauthorizedAccessException e)
            {
                MbmDbg.Logg(Severity.Error, Block.API, "MbnPin.Unblock", "UnauthorizedAccessException: " + e.Message);
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Unblock", "Complete, Error: {0}", MbnErrors.INTERFACE_EXCEPTION);
                // The log records MbnErrors.INTERFACE_EXCEPTION for this case.
                return 2147483644;
            }
            
            // Wait for the response
            bool waitResponse = m_waitForPinUnblock.WaitOne(2000);

            if (!waitResponse)
            {
                MbmDbg.Logg(Severity.Error, Block.API, "MbnPin.Unblock", "Timeout ");
                MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Unblock", "Complete, Error: {0}", MbnErrors.TIMEOUT_INTERFACE);
                return 2147483646;
            }
            
            MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Unblock", "Complete, Error: {0}", (MbnErrors)(uint)LastError);
            return LastError;
        }

        #region IDisposable Members

        /// <summary>
        /// Only unadvises the sink, so no further callbacks reach this object.
        /// </summary>
        public void Dispose()
        {
            m_connectionPoint.Unadvise(m_sinkNbr);
            MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.Dispose", "MbnPin Disposed");
        }

        #endregion

        #region IEventHandler Members

        /// <summary>
        /// Records the result, refreshes the stored interface, and releases Change only if
        /// requestID equals the ID that Change stored; other IDs just update state.
        /// </summary>
        public void OnChangeComplete(IMbnPin pin, ref MBN_PIN_INFO pinInfo, uint requestID, int status)
        {
            m_lastPinInfo = pinInfo;
            LastError = status;
            // This one status value is replaced with a fixed literal before it is returned to the
            // waiting caller; the log line below still prints the raw status.
            if ((uint)LastError == 0x80548212)
            {
                LastError = 2147483645;
            }                       
            // The callback's pin is stored under the current type, not under a type read from
            // pinInfo.
            UpdateInterface(pin, m_currentType);
            LoggInterface("MbnPin.OnChangeComplete", "OnChangeComplete");
            MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.OnChangeComplete", "OnChangeComplete: ReqID: {0}, status: {1}", requestID, (MbnErrors)(uint)status);
            if (requestID == m_changeRequestIDResponse)
            {
                m_waitForPinChange.Set();
            }            
        }

        /// <summary>
        /// Same state update as OnChangeComplete; the difference is in the mismatch branch.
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
            MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.OnDisableComplete", "OnDisableComplete: ReqID: {0}, status: {1}", requestID, (MbnErrors)(uint)status);
            if (requestID == m_disableRequestIDResponse)
            {
                m_waitForPinDisable.Set();
            }
            else
            {
                // A completion that does not match the pending Disable request is published as a
                // FacilityLockEvent. It carries LastError, whether the current interface's PinMode
                // is ENABLED, and the attempts remaining from pinInfo.
                OnCoreEvent(EventType.FacilityLockEvent, new FacilityLockEventArgs(LastError, this.m_pinLookUp[m_currentType].PinMode == MBN_PIN_MODE.MBN_PIN_MODE_ENABLED, (int)pinInfo.attemptsRemaining));
            }
        }

        /// <summary>
        /// Mirrors OnDisableComplete for Enable, including raising a FacilityLockEvent for
        /// unmatched request IDs.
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
            MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.OnEnableComplete", "OnEnableComplete: ReqID: {0}, status: {1}", requestID, (MbnErrors)(uint)status);
            if (requestID == m_enableRequestIDResponse)
            {
                m_waitForPinEnable.Set();
            }
            else
            {
                OnCoreEvent(EventType.FacilityLockEvent, new FacilityLockEventArgs(LastError, this.m_pinLookUp[m_currentType].PinMode == MBN_PIN_MODE.MBN_PIN_MODE_ENABLED, (int)pinInfo.attemptsRemaining));
            }
        }
                
        /// <summary>
        /// Updates state and releases Enter on a matching request ID; unmatched IDs raise no event.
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
            MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.OnEnterComplete", "OnEnterComplete: ReqID: {0}, status: {1}", requestID, (MbnErrors)(uint)status);
            if (requestID == m_enterRequestIDResponse)
            {
                m_waitForPinEnter.Set();
            }            
        }

        /// <summary>
        /// The status is stored unchanged here, without the remapping applied in the other four
        /// callbacks.
        /// </summary>
        public void OnUnblockComplete(IMbnPin pin, ref MBN_PIN_INFO pinInfo, uint requestID, int status)
        {
            m_lastPinInfo = pinInfo;
            LastError = status;
            UpdateInterface(pin, m_currentType);
            LoggInterface("MbnPin.OnUnblockComplete", "OnUnblockComplete");
            MbmDbg.Logg(Severity.Info, Block.API, "MbnPin.OnUnblockComplete", "OnUnblockComplete: ReqID: {0}, status: {1}", requestID, (MbnErrors)(uint)status);
            if (requestID == m_unblockRequestIDResponse)
            {
                m_waitForPinUnblock.Set();
            }
        }
        #endregion

        #region help functions
        /// <summary>
        /// Writes the current type and last pin info to the log, and writes nothing when the
        /// current type has no interface.
        /// </summary>
        private void LoggInterface(string Function, string text)
        {
            if (HasInterface)
            {
                MbmDbg.Logg(Severity.Info, Block.API, Function, "{0}, CurrentType: {1},HasInterface: {2},LastError: {3},attemptsRemaining: {4}, pinState: {5}, pinType: {6}, ", text, m_currentType, HasInterface, (MbnErrors)(uint)LastError, LastPinInfo.attemptsRemaining, LastPinInfo.pinState, LastPinInfo.pinType);
            }
        }
        #endregion

    }
}
