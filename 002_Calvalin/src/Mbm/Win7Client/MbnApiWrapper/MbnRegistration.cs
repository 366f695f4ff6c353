/*
 * Wraps an MBN registration interface: it exposes the interface's values as properties, forwards
 * its COM callbacks as MbnEvents, and turns the asynchronous SetRegisterMode request into a
 * blocking call. The constructor subscribes this object to registration events through
 * MbnApiManager's connection point container. SetInterface, or any callback, then supplies the
 * interface that every property reads through. Each property read overwrites LastError, so
 * LastError describes only the most recent read. SetRegisterMode keeps requests at least 5 seconds
 * apart and sends the request. It then waits on an AutoResetEvent that OnSetRegisterModeComplete
 * sets when the completion with the matching request ID arrives, and the status comes back through
 * shared fields.
 */
using System;
using System.Runtime.InteropServices;
using MbnApi;
using Calvalin.MBM.Debug; //Debug Package
using System.Threading;
using Calvalin.MBM.Win7Client.MbnApiWrapper;
using Calvalin.MBM.Win7Client;
using Calvalin.MBM.Win7Client.Convert;

namespace Calvalin.MBM.Win7Client.MbnApiWrapper
{
    /// <summary>
    /// Signature the wrapper classes use to forward a COM callback as a single MbnEvents value.
    /// </summary>
    delegate void MbnEventHandler(MbnEvents e);

    internal class MbnRegistration : IDisposable, IMbnRegistrationEvents
    {
        private IMbnRegistration m_registration;
        /// <summary>
        /// Set at construction and after each SetRegisterMode that gets past the send step, so even
        /// the first call within 5 seconds of construction is delayed.
        /// </summary>
        private DateTime lastRegisterModeUpdateTime = DateTime.Now; // used to enforce waiting 5s between set register mode commands
        private IConnectionPoint m_connectionPoint;
        private uint m_sinkNbr;

        /// <summary>
        /// Set by OnSetRegisterModeComplete to release the thread blocked in SetRegisterMode;
        /// because it resets automatically, one Set releases one wait.
        /// </summary>
        private AutoResetEvent m_waitForSetRegisterMode;
        /// <summary>
        /// ID of the pending SetRegisterMode request, or 0 when none is pending;
        /// OnSetRegisterModeComplete checks it before it stores a status.
        /// </summary>
        private uint m_setRegisterModeRequestID;
        /// <summary>
        /// Status from the matching completion callback; SetRegisterMode returns it when the wait
        /// succeeds and the device is not deregistered.
        /// </summary>
        private int m_setRegisterModeErrorCode;

        /// <summary>
        /// Holds ERROR_NONE, a COM HRESULT, or Int32.MaxValue when no interface has been set.
        /// </summary>
        public int LastError
        {
            get;
            set;
        }
        
        /// <summary>
        /// Falls back to MBN_REGISTER_STATE_DENIED when there is no interface or the COM call
        /// fails; only LastError tells these cases apart from a real denied state.
        /// </summary>
        public MBN_REGISTER_STATE RegisterState
        {
            get
            {
                MBN_REGISTER_STATE registerState = MBN_REGISTER_STATE.MBN_REGISTER_STATE_DENIED;

                if (null == m_registration)
                {
                    LastError = System.Int32.MaxValue;
                    return registerState;
                }            

                try
                {
                    registerState = m_registration.GetRegisterState();
                    LastError = (int)MbnErrors.ERROR_NONE;
                }
                catch (COMException commex)
                {
                    LastError = commex.ErrorCode;
                }
                return registerState;
            }
        }

        /// <summary>
        /// Falls back to MBN_REGISTER_MODE_NONE on a missing interface or a failed call, with the
        /// same LastError rules as RegisterState.
        /// </summary>
        public MBN_REGISTER_MODE RegisterMode
        {
            get
            {
                MBN_REGISTER_MODE registerMode = MBN_REGISTER_MODE.MBN_REGISTER_MODE_NONE;

                if (null == m_registration)
                {
                    LastError = System.Int32.MaxValue;
                    return registerMode;
                }            

                try
                {
                    registerMode = m_registration.GetRegisterMode();
                    LastError = (int)MbnErrors.ERROR_NONE;
                }
                catch (COMException commex)
                {
                    LastError = commex.ErrorCode;
                }
                return registerMode;
            }
        }

        /// <summary>
        /// This and the other string properties return string.Empty when there is no interface or
        /// the call fails.
        /// </summary>
        public string ProviderID
        {
            get
            {
                string providerID = string.Empty;

                if (null == m_registration)
                {
                    LastError = System.Int32.MaxValue;
                    return providerID;
                }            

                try
                {
                    providerID = m_registration.GetProviderID();
                    LastError = (int)MbnErrors.ERROR_NONE;
                }
                catch (COMException commex)
                {
                    LastError = commex.ErrorCode;
                }
                return providerID;
            }
        }

        public string ProviderName
        {
            get
            {
                string providerName = string.Empty;

                if (null == m_registration)
                {
                    LastError = System.Int32.MaxValue;
                    return providerName;
                }            

                try
                {
                    providerName = m_registration.GetProviderName();
                    LastError = (int)MbnErrors.ERROR_NONE;
                }
                catch (COMException commex)
                {
                    LastError = commex.ErrorCode;
                }
                return providerName;
            }
        }

        public string RoamingText
        {
            get
            {
                string roamingText = string.Empty;

                if (null == m_registration)
                {
                    LastError = System.Int32.MaxValue;
                    return roamingText;
                }            

                try
                {
                    roamingText = m_registration.GetRoamingText();
                    LastError = (int)MbnErrors.ERROR_NONE;
                }
                catch (COMException commex)
                {
                    LastError = commex.ErrorCode;
                }
                return roamingText;
            }
        }

        /// <summary>
        /// The uint properties use uint.MaxValue as their fallback for a missing interface or a
        /// failed call.
        /// </summary>
        public uint CurrentDataClass
        {
            get
            {
                uint currentDataClass = uint.MaxValue;

                if (null == m_registration)
                {
                    LastError = System.Int32.MaxValue;
                    return currentDataClass;
                }            

                try
                {
                    currentDataClass = m_registration.GetCurrentDataClass();
                    LastError = (int)MbnErrors.ERROR_NONE;
                }
                catch (COMException commex)
                {
                    LastError = commex.ErrorCode;
                }
                return currentDataClass;
            }
        }

        public uint AvailableDataClasses
        {
            get
            {
                uint availableDataClasses = uint.MaxValue;

                if (null == m_registration)
                {
                    LastError = System.Int32.MaxValue;
                    return availableDataClasses;
                }            

                try
                {
                    availableDataClasses = m_registration.GetAvailableDataClasses();
                    LastError = (int)MbnErrors.ERROR_NONE;
                }
                catch (COMException commex)
                {
                    LastError = commex.ErrorCode;
                }
                return availableDataClasses;
            }
        }

        public uint RegistrationNetworkError
        {
            get
            {
                uint registrationNetworkError = uint.MaxValue;

                if (null == m_registration)
                {
                    LastError = System.Int32.MaxValue;
                    return registrationNetworkError;
                }            

                try
                {
                    registrationNetworkError = m_registration.GetRegistrationNetworkError();
                    LastError = (int)MbnErrors.ERROR_NONE;
                }
                catch (COMException commex)
                {
                    LastError = commex.ErrorCode;
                }
                return registrationNetworkError;
            }
        }

        public uint PacketAttachNetworkError
        {
            get
            {
                uint packetAttachNetworkError = uint.MaxValue;

                if (null == m_registration)
                {
                    LastError = System.Int32.MaxValue;
                    return packetAttachNetworkError;
                }            

                try
                {
                    packetAttachNetworkError = m_registration.GetPacketAttachNetworkError();
                    LastError = (int)MbnErrors.ERROR_NONE;
                }
                catch (COMException commex)
                {
                    LastError = commex.ErrorCode;
                }
                return packetAttachNetworkError;
            }
        }

        internal event MbnEventHandler MbnEvent;

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed by another
        /// thread between the check and the call cannot lead to a null invocation.
        /// </summary>
        private void OnMbnEvent(MbnEvents e)
        {
            MbnEventHandler eh = MbnEvent;
            if (eh != null)
            {
                eh(e);
            }
        }

        /// <summary>
        /// Subscribes before any interface is set; callbacks that arrive before SetInterface still
        /// work, because each one supplies its own interface.
        /// </summary>
        public MbnRegistration()
        {
            Guid iidregistrationevents = typeof(IMbnRegistrationEvents).GUID;
            MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref iidregistrationevents, out m_connectionPoint);
            m_connectionPoint.Advise(this, out m_sinkNbr);

            m_waitForSetRegisterMode = new AutoResetEvent(false);

            m_setRegisterModeRequestID = 0;

            MbmDbg.Logg(Severity.Info, Block.API, "MbnRegistration.MbnRegistration",
                "MbnRegistration created");
        }

        /// <summary>
        /// Stores the interface, then logs every property as read through it.
        /// </summary>
        public void SetInterface(IMbnRegistration p_registration)
        {
            UpdateInterface(p_registration);
            LoggInterface("MbnRegistration.SetInterface", "SetInterface");
        }

        private void UpdateInterface(IMbnRegistration p_registration)
        {
            m_registration = p_registration;
        }

        /// <summary>
        /// Blocks the caller for up to 5 minutes plus the pacing sleeps. Returns a COM HRESULT if
        /// the send fails, TIMEOUT_INTERFACE if no matching completion arrives,
        /// E_MBN_PROVIDER_NOT_VISIBLE if the device is deregistered afterwards, and otherwise the
        /// completion's status.
        /// </summary>
        public int SetRegisterMode(MBN_REGISTER_MODE mode, string providerID, uint dataClass)
        {
            try
            {
                // elapsedSeconds is truncated. For example, 1.5 s since the last request gives 1,
                // which is under 5, so the delay is |5000 − 1500| = 3500 ms; 5.2 s gives 5 and no
                // delay.
                TimeSpan elapsedSince = DateTime.Now - lastRegisterModeUpdateTime;
                int elapsedSeconds = (int)elapsedSince.TotalSeconds;
                
                MbmDbg.Logg(Severity.Info, Block.API, "MbnRegistration:SetRegisterMode", "elapsedSeconds: {0}",
                    elapsedSeconds);
                if (5 > elapsedSeconds)
                {
                    int delay = (int)Math.Abs(5 * 1000 - elapsedSince.TotalMilliseconds);
                    MbmDbg.Logg(Severity.Info, Block.API, "MbnRegistration:SetRegisterMode", "elapsedSeconds: {0}, delay: {1}",
                        elapsedSeconds, delay);
                    Thread.Sleep(delay);
                }
               
                // Clears the ID and the event before sending, so a leftover signal or an earlier
                // completion cannot release this wait.
                m_setRegisterModeRequestID = 0; // clear
                m_waitForSetRegisterMode.Reset();
                MbmDbg.Logg(Severity.Info, Block.API, "MbnRegistration:SetRegisterMode", "Send, mode: {0}, provider: {1}, dataclass: {2}",
                    mode, providerID, dataClass);
                // The out parameter writes the new request ID straight into the field that
                // OnSetRegisterModeComplete matches against.
                m_registration.SetRegisterMode(mode, providerID, dataClass, out m_setRegisterModeRequestID);
                MbmDbg.Logg(Severity.Info, Block.API, "MbnRegistration:SetRegisterMode", "Sent, reqID: {0}",
                    m_setRegisterModeRequestID);

            }
            catch (COMException commex)
            {
                MbmDbg.Logg(Severity.Info, Block.API, "MbnRegistration:SetRegisterMode", "SetRegisterMode Failed, Message: {0}",
                    commex.Message);
                MbmDbg.Logg(Severity.Info, Block.API, "MbnRegistration:SetRegisterMode", "Complete, Error: {0}",
                    (MbnErrors)(uint)commex.ErrorCode);
                // On a send failure the method returns at once, without waiting and without
                // restamping lastRegisterModeUpdateTime.
                return commex.ErrorCode;
            }

            // user has to wait for reg state change, search-failure etc 
            bool id = m_waitForSetRegisterMode.WaitOne(5 * 60 * 1000); // wait max 5 minutes


            // enforce wait 5s until next command can be sent (avoid error)
            Thread.Sleep(2000);
            // The 2000 ms sleep and this timestamp run whether or not the wait succeeded, so the
            // next call's pacing counts from this point.
            lastRegisterModeUpdateTime = DateTime.Now;

            // id is false when WaitOne gave up after 5 * 60 * 1000 = 300000 ms without a matching
            // completion.
            if (false == id)
            {
                MbmDbg.Logg(Severity.Info, Block.API, "MbnRegistration:SetRegisterMode", "SetRegisterMode TimeOut");
                MbmDbg.Logg(Severity.Info, Block.API, "MbnRegistration:SetRegisterMode", "Complete, Error: {0}",
                    MbnErrors.TIMEOUT_INTERFACE);
                return (int)MbnErrors.TIMEOUT_INTERFACE;
            }
            // Reading RegisterState queries the device again and overwrites LastError; a
            // deregistered state overrides whatever status the completion reported.
            if (MBN_REGISTER_STATE.MBN_REGISTER_STATE_DEREGISTERED == RegisterState)
            {
                MbmDbg.Logg(Severity.Error, Block.API, "MbnRegistration:SetRegisterMode", "SetRegisterMode The command claims it was succesful but we are in a deregistred state");
                MbmDbg.Logg(Severity.Info, Block.API, "MbnRegistration:SetRegisterMode", "Complete, Error: {0}",
                    MbnErrors.E_MBN_PROVIDER_NOT_VISIBLE);
                return (int)MbnErrors.E_MBN_PROVIDER_NOT_VISIBLE;
            }

            MbmDbg.Logg(Severity.Info, Block.API, "MbnRegistration:SetRegisterMode", "Complete, Error: {0}",
                    (MbnErrors)(uint)m_setRegisterModeErrorCode);

            // The status delivered by the matching OnSetRegisterModeComplete.
            return m_setRegisterModeErrorCode;

        }


        #region IDisposable Members

        /// <summary>
        /// Unsubscribes with the constructor's cookie; MbnEvent handlers are not cleared.
        /// </summary>
        public void Dispose()
        {
            m_connectionPoint.Unadvise(m_sinkNbr);
            MbmDbg.Logg(Severity.Info, Block.API, "MbnRegistration.Dispose",
                "MbnRegistration Disposed");
        }

        #endregion

        #region IMbnRegistrationEvents Members

        /// <summary>
        /// Each callback first stores the interface it was given, so the log and later property
        /// reads use it, and only then forwards the event.
        /// </summary>
        public void OnPacketServiceStateChange(IMbnRegistration newInterface)
        {
            UpdateInterface(newInterface);
            LoggInterface("MbnRegistration:OnPacketServiceStateChange", "OnPacketServiceStateChange");
            OnMbnEvent(MbnEvents.OnPacketServiceStateChange);
        }

        public void OnRegisterModeAvailable(IMbnRegistration newInterface)
        {
            UpdateInterface(newInterface);
            LoggInterface("MbnRegistration:OnRegisterModeAvailable", "OnRegisterModeAvailable");
            OnMbnEvent(MbnEvents.OnRegisterModeAvailable);
        }

        public void OnRegisterStateChange(IMbnRegistration newInterface)
        {
            UpdateInterface(newInterface);
            LoggInterface("MbnRegistration:OnRegisterStateChange", "OnRegisterStateChange");
            OnMbnEvent(MbnEvents.OnRegisterStateChange);
        }

        /// <summary>
        /// The event is raised for every completion, but only the completion whose ID matches the
        /// pending request stores its status and releases SetRegisterMode. Clearing the ID stops a
        /// repeat of that completion from overwriting the status.
        /// </summary>
        public void OnSetRegisterModeComplete(IMbnRegistration newInterface, uint requestID, int status)
        {
            UpdateInterface(newInterface);
            LoggInterface("MbnRegistration:OnSetRegisterModeComplete", "OnSetRegisterModeComplete");
            MbmDbg.Logg(Severity.Info, Block.API, "MbnRegistration:OnSetRegisterModeComplete", 
                "SetRegisterModeComplete, reqID = " + requestID + " status: " + (MbnErrors)(uint)status);
            OnMbnEvent(MbnEvents.OnSetRegisterModeComplete);

            if (m_setRegisterModeRequestID == requestID)
            {
                m_setRegisterModeErrorCode = status;
                m_setRegisterModeRequestID = 0; // clear
                m_waitForSetRegisterMode.Set();
            }
        }

        #endregion

        /// <summary>
        /// Arguments are evaluated left to right and each property read overwrites LastError, so
        /// the LastError logged here is the one left by the CurrentDataClass read, not by the
        /// caller.
        /// </summary>
        private void LoggInterface(string Function, string text)
        {
                MbmDbg.Logg(Severity.Info, Block.API, Function,
                    "{0}, AvailableDataClasses: {1},CurrentDataClass: {2}, LastError: {3}, PacketAttachNetworkError: {4}, ProviderID: {5},ProviderName: {6}, RegisterMode: {7}, RegisterState: {8}, RegistrationNetworkError: {9}, RoamingText: {10}, ",
                    text,
                    AvailableDataClasses,
                    CurrentDataClass,
                    (MbnErrors)(uint)LastError,
                    (MbnErrors)PacketAttachNetworkError,
                    ProviderID,
                    ProviderName,
                    RegisterMode,
                    RegisterState,
                    (MbnErrors)RegistrationNetworkError,
                    RoamingText
                    );
        }
    }
}
