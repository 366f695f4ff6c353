/*
 * Wraps one IMbnConnection COM object and receives its connect, disconnect, state and voice-call
 * notifications as a COM event sink subscribed in the constructor. MbnApiManager supplies the
 * object through SetInterface, and each callback replaces it with the object the callback carries.
 * Getters and the Connect, Disconnect and GetActivationNetworkError calls report 0 for success,
 * the COM HRESULT on COMException, and Int32.MaxValue when there is no object. OnConnectComplete
 * adds one retry: when a requested connect fails and the current profile has a secondary APN, it
 * switches the profile manager to that APN and reconnects before reporting the result.
 */
using System;
using MbnApi;
using MbmFramework;
using Calvalin.Mbm.Debug;
using System.Runtime.InteropServices;
using Calvalin.Mbm.Profile;
using Calvalin.Mbm;



namespace Calvalin.Mbm.MbnComApi
{
    internal class MbnConnection : IDisposable, IMbnConnectionEvents
    {
        IMbnConnection m_connection;
        IConnectionPoint m_connectionPoint;
        uint m_sinkNbr;

        /// <summary>
        /// Updated at the end of each state callback from a fresh ConnectionState read, so while
        /// MbnEvent handlers run it still holds the state seen at the previous callback.
        /// </summary>
        private MBN_ACTIVATION_STATE previousConnectionState;
        /// <summary>
        /// Set by Connect and cleared by Disconnect; OnConnectComplete retries with the secondary
        /// APN only while it is set.
        /// </summary>
        private bool mIsOngoingConnectionAttempt = false;
        /// <summary>
        /// True while the secondary-APN retry is in flight; it decides whether a failed completion
        /// starts the retry or ends it.
        /// </summary>
        private bool mIsTryingToConnectWithSecondaryApn = false;
        private MbnErrors mLastConnectionError;
        public MbnErrors LastConnectionError 
        {
            get
            {
                return mLastConnectionError;
            }
            set
            {
                mLastConnectionError = value;
            }
        }

        /// <summary>
        /// Holds the code of the last getter or call that set it: 0 on success, the COMException
        /// HRESULT, or Int32.MaxValue when no COM object is wrapped. Reading ConnectionState,
        /// VoiceCallState or ActivationNetworkError overwrites it.
        /// </summary>
        public int LastError { get; set; }
        public bool HasConnection { get { return null != m_connection; } }

        public string ConnectionID
        {
            get
            {
                if (null == m_connection)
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
                if (null == m_connection)
                {
                    LastError = Int32.MaxValue;
                    return string.Empty;
                }
                return m_connection.InterfaceID;
            }
        }

        public MBN_ACTIVATION_STATE PreviousConnectionState
        {
            get
            {
                return previousConnectionState;
            }
            set
            {
                previousConnectionState = value;
            }
        }
        public MBN_ACTIVATION_STATE ConnectionState
        {
            get
            {
                // With no object or on failure the result is the enum's zero value, so callers
                // must check LastError to tell it from a real state.
                MBN_ACTIVATION_STATE connectionState = 0;
                if (null == m_connection)
                {
                    LastError = Int32.MaxValue;
                    return connectionState;
                }
                try
                {
                    string profile;
                    m_connection.GetConnectionState(out connectionState, out profile);
                    LastError = 0;
                }
                catch (COMException ex)
                {
                    LastError = ex.ErrorCode;
                    return connectionState;
                }

                return connectionState;
            }
        }

        public MBN_VOICE_CALL_STATE VoiceCallState
        {
            get
            {
                MBN_VOICE_CALL_STATE voiceCallState = 0;
                if (null == m_connection)
                {
                    LastError = Int32.MaxValue;
                    return voiceCallState;
                }
                try
                {
                    voiceCallState = m_connection.GetVoiceCallState();
                    LastError = 0;
                }
                catch (COMException ex)
                {
                    LastError = ex.ErrorCode;
                    return voiceCallState;
                }
                return voiceCallState;
            }
        }

        public uint ActivationNetworkError
        {
            get
            {
                // UInt32.MaxValue comes back both when there is no object and when the COM call
                // throws, since the exception leaves this initial value unchanged.
                uint actNwError = UInt32.MaxValue;
                if (null == m_connection)
                {
                    LastError = Int32.MaxValue;
                    return actNwError;
                }
                try
                {
                    actNwError = m_connection.GetActivationNetworkError();
                    LastError = 0;
                }
                catch (COMException ex)
                {
                    LastError = ex.ErrorCode;
                }

                return actNwError;
            }
        }

        internal event MbnEventHandler MbnEvent;
        private void OnMbnEvent(MbnEvents e)
        {
            if (null != MbnEvent)
            {
                MbnEvent(e);
            }
        }

        public MbnConnection()
        {
            Guid iMbnConnectionEventGuid = typeof(IMbnConnectionEvents).GUID;
            // Reads the static container set by MbnApiManager's constructor, so an MbnConnection
            // can only be built after the manager has created its connection manager.
            MbnApiManager.ConnectionConnectionPoints.FindConnectionPoint(ref iMbnConnectionEventGuid, out m_connectionPoint);
            m_connectionPoint.Advise(this, out m_sinkNbr);
            previousConnectionState = MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_NONE;
            mIsOngoingConnectionAttempt = false;
            mIsTryingToConnectWithSecondaryApn = false;
            MbmFramework.Debug.Log(Severity.Debug, "MbnConnection created");
        }

        public void SetInterface(IMbnConnection p_connection)
        {
            // Logging reads every property, which also refreshes LastError.
            UpdateInterface(p_connection);
            LoggInterface("SetInterface");
        }

        private void UpdateInterface(IMbnConnection p_connection)
        {
            m_connection = p_connection;
        }

        internal int Connect(MBN_CONNECTION_MODE mode, string profile)
        {
            // Set before sending, even if the send then fails, so a later failed completion is
            // still eligible for the secondary-APN retry.
            mIsOngoingConnectionAttempt = true;
            uint reqID = 0;

            try
            {
                MbmFramework.Debug.Log(Severity.Debug, "Send, mode: {0}, Profile: {1}", mode, profile);
                // Only queues the request; the outcome arrives later in OnConnectComplete with the
                // request ID logged here. A return of 0 means the request was accepted, not that
                // the connection is up.
                m_connection.Connect(mode, profile, out reqID);
                MbmFramework.Debug.Log(Severity.Debug, "Sent, ReqID: {0}", reqID);
            }
            catch (COMException ex)
            {
                MbmFramework.Debug.Log(Severity.Debug, "COMException: " + ex.Message);
                // The int HRESULT is reinterpreted as uint before the cast, so values with the
                // high bit set map onto MbnErrors members.
                MbmFramework.Debug.Log(Severity.Debug, "Complete, Error: {0}", (MbnErrors)(uint)ex.ErrorCode);
                return ex.ErrorCode;
            }
            catch (NullReferenceException ex)
            {
                MbmFramework.Debug.Log(Severity.Debug, "NullReferenceException: " + ex.Message);
                MbmFramework.Debug.Log(Severity.Debug, "Complete, Error: {0}", MbnErrors.NO_INTERFACE);
                return Int32.MaxValue;
            }
            catch (ArgumentException ex)
            {
                MbmFramework.Debug.Log(Severity.Debug, "ArgumentException: " + ex.Message);
                MbmFramework.Debug.Log(Severity.Debug, "Complete, Error: {0}", MbnErrors.NO_INTERFACE);
                return Int32.MaxValue;
            }

            MbmFramework.Debug.Log(Severity.Debug, "Complete, Error: {0}", MbnErrors.S_OK);
            return 0;
        }

        internal int Disconnect()
        {
            // Cleared first so that a connect failure arriving after a disconnect request is
            // reported without a retry.
            mIsOngoingConnectionAttempt = false;
            uint reqId = 0;

            try
            {
                MbmFramework.Debug.Log(Severity.Debug, "Send");
                m_connection.Disconnect(out reqId);
                MbmFramework.Debug.Log(Severity.Debug, "Sent: ReqID =" + reqId);
            }
            catch (COMException ex)
            {
                MbmFramework.Debug.Log(Severity.Debug, "COMException: " + ex.Message);
                MbmFramework.Debug.Log(Severity.Debug, "Complete, Error: {0}", (MbnErrors)(uint)ex.ErrorCode);
                return ex.ErrorCode;
            }
            catch (NullReferenceException ex)
            {
                MbmFramework.Debug.Log(Severity.Debug, "NullReferenceException: " + ex.Message);
                MbmFramework.Debug.Log(Severity.Debug, "Complete, Error: {0}", MbnErrors.NO_INTERFACE);
                return Int32.MaxValue;
            }

            MbmFramework.Debug.Log(Severity.Debug, "Complete, Error: {0}", MbnErrors.S_OK);
            return 0;
        }

        internal int GetActivationNetworkError(ref int networkError)
        {
            try
            {
                // The uint network error is cast to int for the ref parameter; unlike the
                // ActivationNetworkError property, this leaves LastError untouched.
                networkError = (int)m_connection.GetActivationNetworkError();
            }
            catch (COMException ex)
            {
                MbmFramework.Debug.Log(Severity.Debug, "COMException: " + ex.Message);
                MbmFramework.Debug.Log(Severity.Debug, "Complete, Error: {0}", (MbnErrors)(uint)ex.ErrorCode);
                return ex.ErrorCode;
            }
            catch (NullReferenceException ex)
            {
                MbmFramework.Debug.Log(Severity.Debug, "NullReferenceException: " + ex.Message);
                MbmFramework.Debug.Log(Severity.Debug, "Complete, Error: {0}", MbnErrors.NO_INTERFACE);
                return Int32.MaxValue;
            }

            MbmFramework.Debug.Log(Severity.Debug, "Complete, Error: {0}", MbnErrors.S_OK);
            return 0;
        }


        #region IDisposable Members

        public void Dispose()
        {
            // Releases only this object's event subscription; the wrapped COM object is not
            // touched here.
            m_connectionPoint.Unadvise(m_sinkNbr);
            MbmFramework.Debug.Log(Severity.Debug, "MbnConnection Disposed");
        }

        #endregion

        #region IMbnConnectionEvents Members

        public void OnConnectComplete(IMbnConnection newConnection, uint requestID, int status)
        {
            // Each callback carries the current COM object, so the wrapper adopts it before
            // logging or raising events.
            UpdateInterface(newConnection);
            LoggInterface("OnConnectComplete");

            MbmFramework.Debug.Log(Severity.Debug, "OnConnectComplete: ReqID: {0}, status: {1}", requestID, (MbnErrors)(uint)status);

            // Example: Connect sends the primary APN, and the completion reports a failure while
            // the current profile has a secondary APN. The first pass switches to the secondary
            // APN and reconnects with a temporary profile without raising the event. If that
            // second completion also fails, the inner else switches back and reports its status.
            // If it succeeds, the outer else reports success with the secondary APN still
            // selected.
            if (mIsOngoingConnectionAttempt && status != (int)MbnErrors.S_OK && ProfileManagerFactory.ProfileManager.HasCurrentProfileSecondaryApn)
            {
                if (!mIsTryingToConnectWithSecondaryApn)
                {
                    MbmFramework.Debug.Log(Severity.Debug, "Connection Failed triyng with Secondary APN");
                    ProfileManagerFactory.ProfileManager.ToggleUseSecondaryApn();
                    // If the request cannot be sent, no second completion arrives, so the first
                    // failure is reported now.
                    if (Connect(MBN_CONNECTION_MODE.MBN_CONNECTION_MODE_TMP_PROFILE, ProfileManagerFactory.ProfileManager.GetCurrentMbnProfile()) != 0)
                    {
                        MbmFramework.Debug.Log(Severity.Debug, "Connect request with Secondary APN failed");
                        ProfileManagerFactory.ProfileManager.ToggleUseSecondaryApn();
                        LastConnectionError = (MbnErrors)(uint)status;
                        OnMbnEvent(MbnEvents.OnConnectComplete);
                    }
                    else
                    {
                        // Set only after the retry request was accepted, so the next completion is
                        // treated as the retry's outcome.
                        mIsTryingToConnectWithSecondaryApn = true;
                    }
                }
                else
                {
                    MbmFramework.Debug.Log(Severity.Debug, "Connection Failed with Secondary APN");
                    mIsTryingToConnectWithSecondaryApn = false;
                    ProfileManagerFactory.ProfileManager.ToggleUseSecondaryApn();
                    LastConnectionError = (MbnErrors)(uint)status;
                    OnMbnEvent(MbnEvents.OnConnectComplete);
                }
            }
            else
            {
                // Success, a completion with no attempt in progress, or a profile without a
                // secondary APN all end here, and the retry flag is reset.
                LastConnectionError = (MbnErrors)(uint)status;
                OnMbnEvent(MbnEvents.OnConnectComplete);
                mIsTryingToConnectWithSecondaryApn = false;
            }

            MbmFramework.Debug.Log(Severity.Debug, "Current: " + ConnectionState + ", Previous: " + PreviousConnectionState);

            // Reads ConnectionState again from the COM object, which also overwrites LastError.
            PreviousConnectionState = ConnectionState;
        }

        public void OnConnectStateChange(IMbnConnection newConnection)
        {
            UpdateInterface(newConnection);
            LoggInterface("OnConnectStateChange");
            // PreviousConnectionState still holds the old value while MbnEvent handlers run, so
            // they can compare it with ConnectionState.
            MbmFramework.Debug.Log(Severity.Debug, "Current: " + ConnectionState + ", Previous: " + PreviousConnectionState);
            OnMbnEvent(MbnEvents.OnConnectStateChange);
            PreviousConnectionState = ConnectionState;
        }

        public void OnDisconnectComplete(IMbnConnection newConnection, uint reqeustID, int status)
        {
            UpdateInterface(newConnection);
            LoggInterface("OnDisconnectComplete");

            MbmFramework.Debug.Log(Severity.Debug, "OnDisconnectComplete: ReqID: {0}, status: {1}", reqeustID, (MbnErrors)(uint)status);
            // The disconnect status is only logged; unlike connect, no error is stored for it.
            OnMbnEvent(MbnEvents.OnDisconnectComplete);
            MbmFramework.Debug.Log(Severity.Debug, "Current: " + ConnectionState + ", Previous: " + PreviousConnectionState);
            PreviousConnectionState = ConnectionState;
        }

        public void OnVoiceCallStateChange(IMbnConnection newConnection)
        {
            UpdateInterface(newConnection);
            LoggInterface("OnVoiceCallStateChange");
            OnMbnEvent(MbnEvents.OnVoiceCallStateChange);
        }

        #endregion

        /// <summary>
        /// Arguments are evaluated left to right, so the logged LastError is the value left by the
        /// ConnectionState read just before it. LastError and ActivationNetworkError are cast
        /// through uint, so Int32.MaxValue and UInt32.MaxValue print as MbnErrors values or raw
        /// numbers.
        /// </summary>
        private void LoggInterface(string text)
        {
            MbmFramework.Debug.Log(Severity.Debug, "{0}, ActivationNetworkError: {1}," +
                "ConnectionID: {2}, ConnectionState: {3}, HasConnection: {4}, InterfaceID: {5}," +
                "LastError: {6}, VoiceCallState: {7}, ",
                text, (MbnErrors)(uint)(ActivationNetworkError),
                ConnectionID, ConnectionState, HasConnection, InterfaceID,
                (MbnErrors)(uint)LastError, VoiceCallState);
        }
    }
}
