/*
 * Wraps an MBN signal interface. SignalStrength and SignalError read through the current interface
 * and record the outcome in LastError. OnSignalStateChange swaps in the interface from the
 * callback, logs both values and forwards MbnEvents.OnSignalStateChange. The constructor
 * subscribes this object to signal events through MbnApiManager's connection point container, and
 * Dispose unsubscribes with the saved cookie.
 */
using System;
using System.Runtime.InteropServices;
using MbnApi;
using Calvalin.MBM.Debug; //Debug Package
using Calvalin.MBM.Win7Client;

namespace Calvalin.MBM.Win7Client.MbnApiWrapper
{
    internal class MbnSignal : IDisposable, IMbnSignalEvents
    {
        private IMbnSignal m_signal;
        private IConnectionPoint m_connectionPoint;
        private uint m_sinkNbr;

        /// <summary>
        /// Returns 0 in two failure cases: with Int32.MaxValue in LastError when no interface is
        /// set, and with the COM HRESULT in LastError when the call fails. So a 0 alone does not
        /// show that a value was measured.
        /// </summary>
        public uint SignalStrength
        {
            get
            {
                uint strength = 0;
                if (null == m_signal)
                {
                    LastError = System.Int32.MaxValue;
                    return strength;
                }            

                try
                {
                    strength = m_signal.GetSignalStrength();
                    // A reading of 99 is returned unchanged but also copied into LastError, so
                    // callers can tell it apart through LastError.
                    if (99 == strength)
                    {
                        LastError = 99;
                    }
                    else
                    {
                        LastError = (int)MbnErrors.ERROR_NONE;
                    }
                }
                catch (COMException commex)
                {
                    LastError = commex.ErrorCode;
                }
                return strength;
            }
        }

        public uint SignalError
        {
            get
            {
                // Same fallbacks as SignalStrength, with no special reading.
                uint sError = 0;
                if (null == m_signal)
                {
                    LastError = System.Int32.MaxValue;
                    return sError;
                }            

                try
                {
                    sError = m_signal.GetSignalError();
                    LastError = (int)MbnErrors.ERROR_NONE;
                }
                catch (COMException commex)
                {
                    LastError = commex.ErrorCode;
                }
                return sError;
            }
        }

        /// <summary>
        /// Overwritten by every property read.
        /// </summary>
        public int LastError
        {
            get;
            set;
        }

        internal event MbnEventHandler MbnEvent;

        private void OnMbnEvent(MbnEvents e)
        {
            MbnEventHandler eh = MbnEvent;
            if (eh != null)
            {
                eh(e);
            }
        }

        public MbnSignal()
        {
            Guid iidsignalEvents = typeof(IMbnSignalEvents).GUID;
            MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref iidsignalEvents, out m_connectionPoint);
            m_connectionPoint.Advise(this, out m_sinkNbr);
            MbmDbg.Logg(Severity.Info, Block.API, "MbnSignal.MbnSignal",
                "MbnSignal Created");
        }

        public void SetInterface(IMbnSignal p_signal)
        {
            UpdateInterface(p_signal);
            LoggInterface("MbnSignal.SetInterface", "SetInterface");
        }

        private void UpdateInterface(IMbnSignal p_signal)
        {
            m_signal = p_signal;
        }

        #region IDisposable Members

        public void Dispose()
        {
            m_connectionPoint.Unadvise(m_sinkNbr);
            MbmDbg.Logg(Severity.Info, Block.API, "MbnSignal.Dispose",
                "MbnSignal Disposed");
        }

        #endregion

        #region IMbnSignalEvents Members

        public void OnSignalStateChange(IMbnSignal newInterface)
        {
            UpdateInterface(newInterface);
            LoggInterface("MbnSignal.OnSignalStateChange", "OnSignalStateChange");
            OnMbnEvent(MbnEvents.OnSignalStateChange);
        }

        #endregion

        /// <summary>
        /// LastError is passed before SignalError and SignalStrength are read, so it shows the
        /// status left by the caller's previous read, not by these two reads.
        /// </summary>
        private void LoggInterface(string Function, string text)
        {
            MbmDbg.Logg(Severity.Info, Block.API, Function,
                "{0}, LastError: {1},SignalError: {2}, SignalStrength: {3} ",
                text,
                (MbnErrors)(uint)LastError,
                (MbnErrors)SignalError,
                SignalStrength
                );
        }
    }
}
