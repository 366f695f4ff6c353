/*
 * Wraps one COM mobile broadband connection and turns its asynchronous callbacks into MbnEvent
 * notifications for the rest of the client. The constructor registers the object as an
 * IMbnConnectionEvents sink, and SetInterface supplies the IMbnConnection that Connect, Disconnect
 * and the property getters use. Each callback first replaces that interface with the one the
 * callback delivers, then raises the matching event. If a connect attempt fails and the current
 * profile has a secondary APN, OnConnectComplete retries once with the secondary APN before it
 * reports completion. The property getters also write LastError as a side effect, so it only
 * describes the most recent read.
 */
using System;
using MbnApi;
using System.Runtime.InteropServices;
using Calvalin.MBM.Win7Client.Profiles;
using Calvalin.MBM.Debug;

namespace Calvalin.MBM.Win7Client.MbnApiWrapper
{
    internal class MbnConnection : IDisposable, IMbnConnectionEvents
    {
        private IMbnConnection m_connection;
        private IConnectionPoint m_connectionPoint;
        /// <summary>
        /// Cookie returned by Advise in the constructor; Dispose hands it back to Unadvise to stop
        /// the callbacks.
        /// </summary>
        private uint m_sinkNbr;
        /// <summary>
        /// Holds the state read at the end of the last connect, state-change or disconnect
        /// callback, so handlers can compare it with ConnectionState during the event.
        /// </summary>
        private MBN_ACTIVATION_STATE previousConnectionState;
        internal event MbnEventHandler MbnEvent;
        /// <summary>
        /// Set by Connect and cleared by Disconnect; a failed OnConnectComplete only tries the
        /// secondary APN while this is true.
        /// </summary>
        private bool mIsOngoingConnectionAttempt;
        /// <summary>
        /// True while the retry with the secondary APN is in flight, so a second failure ends the
        /// retries instead of toggling the APN again.
        /// </summary>
        private bool mIsTryingToConnectWithSecondaryApn;

        private void OnMbnEvent(MbnEvents e)
        {
            // Copying the delegate to a local first means a handler that unsubscribes between the
            // null check and the call cannot cause a null invocation.
            MbnEventHandler handler = MbnEvent;

            if (handler != null)
            {
                handler(e);
            }
        }

        #region Public Properties
        /// <summary>
        /// Each getter sets this: 0 after a successful COM read, the HRESULT after a COMException,
        /// and Int32.MaxValue when no interface is set. Read it straight after the getter it
        /// belongs to.
        /// </summary>
        public int LastError { get; set; }

        public bool HasConnection
        {
            get {return (m_connection != null);}
        }

        public string ConnectionID
        {
            get
            {
                if (m_connection == null)
                {
                    LastError = Int32.MaxValue;
                    return string.Empty;
                }

                return m_connection.ConnectionID;
            }
        }

        public string InterfaceID
        {
            get
            {
                if (m_connection == null)
                {
                    LastError = Int32.MaxValue;
                    return string.Empty;
                }

                return m_connection.InterfaceID;
            }
        }

        public MBN_ACTIVATION_STATE PreviousConnectionState
        {
            set { previousConnectionState = value; }
            get { return previousConnectionState; }
        }
        
        public MBN_ACTIVATION_STATE ConnectionState
        {
            get
            {
                // The value 0 is returned both when there is no interface and when the call
                // throws, so only LastError tells those cases apart from a real state.
                MBN_ACTIVATION_STATE activationState = (MBN_ACTIVATION_STATE)0;

                if (m_connection == null)
                {
                    LastError = Int32.MaxValue;
                    return activationState;
                }

                try
                {
                    string ctxState;
                    // Only the activation state is kept; the context state string is discarded.
                    m_connection.GetConnectionState(out activationState, out ctxState);
                    LastError = 0;
                }
                catch (COMException cEx)
                {
                    LastError = cEx.ErrorCode;
                    return activationState;
                }

                return activationState;
            }
        }

        public MBN_VOICE_CALL_STATE VoiceCallState
        {

            get
            {
                MBN_VOICE_CALL_STATE voiceCallState = (MBN_VOICE_CALL_STATE)0;

                if (m_connection == null)
                {
                    LastError = Int32.MaxValue;
                    return voiceCallState;
                }

                try
                {
                    voiceCallState = m_connection.GetVoiceCallState();
                    LastError = 0;
                }
                catch (COMException cEx)
                {
                    LastError = cEx.ErrorCode;
                    return voiceCallState;
                }

                return voiceCallState;
            }
        }

        public uint ActivationNetworkError
        {
            get
            {
                // Stays uint.MaxValue when there is no interface or when the COM call throws
                // before assigning.
                uint res = uint.MaxValue;

                if (m_connection == null)
                {
                    LastError = Int32.MaxValue;
                    return res;
                }

                try
                {
                    res = m_connection.GetActivationNetworkError();
                    LastError = 0;
                }
                catch (COMException cEx)
                {
                    LastError = cEx.ErrorCode;
                }
                return res;
            }
        }
        #endregion

        #region Public interface

        /// <summary>
        /// Subscribes to connection events through the shared connection point, so callbacks can
        /// arrive as soon as Advise returns. The subscription stays in place until Dispose.
        /// </summary>
        public MbnConnection()
        {
            // Initiate event variables
            Guid guidConnEvents = typeof(IMbnConnectionEvents).GUID;
            MbnApiManager.ConnectionConnectionPoints.FindConnectionPoint(ref guidConnEvents, out m_connectionPoint);
            m_connectionPoint.Advise(this, out m_sinkNbr);

            PreviousConnectionState = (MBN_ACTIVATION_STATE)0;
            mIsOngoingConnectionAttempt = false;
            mIsTryingToConnectWithSecondaryApn = false;

            MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.MbnConnection", "MbnConnection created");
        }

        /// <summary>
        /// Logging reads every property, so LastError afterwards reflects the last getter that
        /// LoggInterface evaluates, not the caller's earlier read.
        /// </summary>
        public void SetInterface(IMbnConnection p_connection)
        {
            UpdateInterface(p_connection);
            LoggInterface("MbnConnection.SetInterface", "SetInterface");
        }

        private void UpdateInterface(IMbnConnection p_connection)
        {
            m_connection = p_connection;           
        }

        /// <summary>
        /// Returns 0 when the request was sent, not when the link is up; the outcome arrives later
        /// in OnConnectComplete. A missing interface shows up as a NullReferenceException and is
        /// returned as Int32.MaxValue.
        /// </summary>
        internal int Connect(MBN_CONNECTION_MODE mode, string profile)
        {
            // Set before sending, so a send that throws still leaves the attempt marked as
            // ongoing.
            mIsOngoingConnectionAttempt = true;
            uint requestID = 0;

            try
            {
                MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.Connect", "Send, mode: {0}, Profile: {1}", mode, profile);
                m_connection.Connect(mode, profile, out requestID);
                MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.Connect", "Sent, ReqID: {0}", requestID);
            }
            catch (COMException cEx)
            {
                MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.Connect", "COMException: " + cEx.Message);
                // The signed HRESULT is reinterpreted as unsigned before the enum cast, so a
                // negative code still maps onto the MbnErrors values.
                MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.Connect", "Complete, Error: {0}", (MbnErrors)(uint)cEx.ErrorCode);
                return cEx.ErrorCode;
            }
            catch (NullReferenceException nEx)
            {
                MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.Connect", "NullReferenceException: " + nEx.Message);
                MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.Connect", "Complete, Error: {0}", MbnErrors.NO_INTERFACE);
                return Int32.MaxValue;
            }
            catch (ArgumentException aEx)
            {
                MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.Connect", "ArgumentException: " + aEx.Message);
                MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.Connect", "Complete, Error: {0}", MbnErrors.NO_INTERFACE);
                return Int32.MaxValue;
            }

            MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.Connect", "Complete, Error: {0}", MbnErrors.S_OK);
            return (int)0;
        }

        /// <summary>
        /// Clearing the flag first means a failed OnConnectComplete that arrives after a disconnect
        /// does not start a secondary-APN retry.
        /// </summary>
        internal int Disconnect()
        {
            mIsOngoingConnectionAttempt = false;
            uint requestID = 0;

            try
            {
                MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.Disconnect", "Send");
                m_connection.Disconnect(out requestID);
                MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.Disconnect", "Sent: ReqID =" + requestID);
            }

            catch (COMException cEx)
            {
                MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.Disconnect", "COMException: " + cEx.Message);
                MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.Disconnect", "Complete, Error: {0}", (MbnErrors)(uint)cEx.ErrorCode);
                return cEx.ErrorCode;

            }
            catch (NullReferenceException nEx)
            {
                MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.Disconnect", "NullReferenceException: " + nEx.Message);
                MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.Disconnect", "Complete, Error: {0}", MbnErrors.NO_INTERFACE);
                return Int32.MaxValue;
            }

            MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.Disconnect", "Complete, Error: {0}", MbnErrors.S_OK);
            return (int)0;
        }
                     
        /// <summary>
        /// Stops the callbacks that the constructor subscribed; this object is not tied to the
        /// lifetime of the IMbnConnection itself.
        /// </summary>
        public void Dispose()
        {
            m_connectionPoint.Unadvise(m_sinkNbr);
            MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.Dispose", "MbnConnection Disposed");
        }

        #endregion
        #region Interface callback
        /// <summary>
        /// If a connect fails while an attempt is ongoing and the profile has a secondary APN, the
        /// first failure switches to the secondary APN and reconnects without raising an event. A
        /// failure of that retry switches back and reports. For example, primary fails and the
        /// retry is sent: no event. The retry then fails: the flag is cleared, the APN is toggled
        /// back and one OnConnectComplete is raised.
        /// </summary>
        public void OnConnectComplete(IMbnConnection newConnection, uint requestID, int status)
        {
            UpdateInterface(newConnection);
            LoggInterface("MbnConnection.OnConnectComplete", "OnConnectComplete");
            MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.OnConnectComplete", "OnConnectComplete: ReqID: {0}, status: {1}", requestID, (MbnErrors)(uint)status);

            if (mIsOngoingConnectionAttempt == true && status != 0 &&
                ProfileManager.Instance.HasCurrentProfileSecondaryApn == true)
            {
                if (mIsTryingToConnectWithSecondaryApn == false)
                {
                    MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.OnConnectComplete", "Connection Failed triyng with Secondary APN");
                    ProfileManager.Instance.ToggleUseSecondaryApn();
                    // This re-enters Connect from inside the callback with the toggled profile as
                    // a temporary profile; Connect sets the ongoing flag again.
                    if (Connect(MBN_CONNECTION_MODE.MBN_CONNECTION_MODE_TMP_PROFILE, ProfileManager.Instance.GetCurrentMbnProfile()) != 0)
                    {
                        MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.OnConnectComplete", "Connect request with Secondary APN failed");
                        // The send itself failed, so the APN choice is restored and listeners are
                        // told now, because no further callback will come.
                        ProfileManager.Instance.ToggleUseSecondaryApn();
                        OnMbnEvent(MbnEvents.OnConnectComplete);
                    }
                    else
                    {
                        // No event is raised here; listeners get a single OnConnectComplete once
                        // the retry's own completion arrives.
                        mIsTryingToConnectWithSecondaryApn = true;
                    }
                }
                else
                {
                    MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.OnConnectComplete", "Connection Failed with Secondary APN");
                    mIsTryingToConnectWithSecondaryApn = false;
                    // Toggling back leaves the primary APN selected for the next attempt.
                    ProfileManager.Instance.ToggleUseSecondaryApn();
                    OnMbnEvent(MbnEvents.OnConnectComplete);
                }
            }
            else
            {
                // Success, no ongoing attempt, or no secondary APN: report at once and reset the
                // retry flag.
                OnMbnEvent(MbnEvents.OnConnectComplete);
                mIsTryingToConnectWithSecondaryApn = false;
            }

            MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.OnConnectComplete", "Current: " + this.ConnectionState + ", Previous: " + this.PreviousConnectionState);

            // Updated after the event, so handlers still saw the old value in
            // PreviousConnectionState.
            PreviousConnectionState = this.ConnectionState;
        }

        public void OnConnectStateChange(IMbnConnection newConnection)
        {           
            UpdateInterface(newConnection);
            LoggInterface("MbnConnection.OnConnectStateChange", "OnConnectStateChange");
            MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.OnConnectStateChange", "Current: " + this.ConnectionState + ", Previous: " + this.PreviousConnectionState);

            OnMbnEvent(MbnEvents.OnConnectStateChange);
            // Assigned after the event is raised for the same reason as in OnConnectComplete.
            PreviousConnectionState = this.ConnectionState;
        }

        public void OnDisconnectComplete(IMbnConnection newConnection, uint reqeustID, int status)
        {
            UpdateInterface(newConnection);
            LoggInterface("MbnConnection.OnDisconnectComplete", "OnDisconnectComplete");
            MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.OnDisconnectComplete", "OnDisconnectComplete: ReqID: {0}, status: {1}", reqeustID, (MbnErrors)(uint)status);

            OnMbnEvent(MbnEvents.OnDisconnectComplete);
            MbmDbg.Logg(Severity.Info, Block.API, "MbnConnection.OnDisconnectComplete", "Current: " + this.ConnectionState + ", Previous: " + this.PreviousConnectionState);

            PreviousConnectionState = this.ConnectionState;
        }

        /// <summary>
        /// Unlike the other callbacks, this does not update PreviousConnectionState.
        /// </summary>
        public void OnVoiceCallStateChange(IMbnConnection newConnection)
        {
            UpdateInterface(newConnection);
            LoggInterface("MbnConnection.OnVoiceCallStateChange", "OnVoiceCallStateChange");
            
            OnMbnEvent(MbnEvents.OnVoiceCallStateChange);
        }
        #endregion

        #region Private
        private void LoggInterface(string Function, string text)
        {
            // Arguments are evaluated left to right and each getter can overwrite LastError. The
            // LastError printed is therefore the one left by ConnectionState, because InterfaceID
            // only changes it when there is no interface, which ConnectionState already reported
            // the same way.
            MbmDbg.Logg(Severity.Info, Block.API,Function,"{0}, ActivationNetworkError: {1},ConnectionID: {2}, ConnectionState: {3}, HasConnection: {4}, InterfaceID: {5},LastError: {6}, VoiceCallState: {7}, ",
                        text,
                        (MbnErrors)ActivationNetworkError,
                        ConnectionID,
                        ConnectionState,
                        HasConnection,
                        InterfaceID,
                        (MbnErrors)(uint)LastError,
                        VoiceCallState
                        );
            
        }
        #endregion
    }
}
