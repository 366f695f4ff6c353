/*
 * Wraps the vendor specific operation interface so a caller can send a vendor specific data array
 * and block until the device completes it. The constructor registers this object as the connection
 * point sink for vendor events. Set resets an AutoResetEvent, keeps the request ID and waits, and
 * OnSetVendorSpecificComplete releases it when the IDs match. Data from completions and from
 * unsolicited notifications is left in Data, and MbnEvent tells subscribers which kind arrived.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Calvalin.MBM.Debug;
using MbnApi;

namespace Calvalin.MBM.Win7Client.MbnApiWrapper
{
    internal delegate void MbnEventHandler(MbnEvents e);


    /// <summary>
    /// Dispose must be called to unregister the sink; Set returns Int32.MaxValue until
    /// UpdateInterface or a callback supplies the interface.
    /// </summary>
    internal class MbnVendorSpecificOperation : IDisposable, IMbnVendorSpecificEvents
    {
        private IMbnVendorSpecificOperation m_vendorSpecific;
        private IConnectionPoint m_connectionPoint;
        private UInt32 m_sinkNbr;
        private AutoResetEvent m_waitForSetVendorSpecificComplete;
        /// <summary>
        /// Request ID of the last Set; completions that carry another ID do not release the wait.
        /// </summary>
        UInt32 m_setRequestID = 0;
        /// <summary>
        /// Matching completions and notifications both overwrite this, so after Set it holds
        /// whichever of them arrived last.
        /// </summary>
        public Array Data { get; set; }

        public MbnVendorSpecificOperation()
        {
            Guid IID_IMbnVendorSpecificEvents = typeof (IMbnVendorSpecificEvents).GUID;

            MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref IID_IMbnVendorSpecificEvents,
                                                                        out m_connectionPoint);
            m_connectionPoint.Advise(this, out m_sinkNbr);
            m_waitForSetVendorSpecificComplete = new AutoResetEvent(false);
        }

        public void UpdateInterface(IMbnVendorSpecificOperation p_vendorOperation)
        {
            m_vendorSpecific = p_vendorOperation;
        }

        /// <summary>
        /// Sends vendor specific data to the device and waits for completion.
        /// </summary>
        public int Set(Array data)
        {
            // Success only means a matching completion arrived within 10 seconds; the completion
            // carries no status, and the device's reply is read from Data.
            if (m_vendorSpecific == null) return Int32.MaxValue;

            m_waitForSetVendorSpecificComplete.Reset();

            try
            {
                MbmDbg.Logg(Severity.Info, Block.API, "MbnVendorSpecificOperation.Set", string.Format("Send, data length: {0}", data.Length));
                m_vendorSpecific.SetVendorSpecific(data, out m_setRequestID);
                MbmDbg.Logg(Severity.Info, Block.API, "MbnVendorSpecificOperation.Set", string.Format("Sent, ReqId: {0}", m_setRequestID));
            }
            catch (COMException e)
            {
                MbmDbg.Logg(Severity.Error, Block.API, "MbnVendorSpecificOperation.Set", "COMException: " + e.Message);
                // The HRESULT is reinterpreted as uint and cast to MbnErrors, so the log shows a
                // name when it matches a member.
                MbmDbg.Logg(Severity.Info, Block.API, "MbnVendorSpecificOperation.Set", string.Format("Complete, Error: {0}",(MbnErrors)(uint)e.ErrorCode));
                return e.ErrorCode;
            }
            catch (System.IO.FileNotFoundException e)
            {
                MbmDbg.Logg(Severity.Error, Block.API, "MbnVendorSpecificOperation.Set", "FileNotFoundException: " + e.Message);
                // A FileNotFoundException from the call is returned as FILE_NOT_FOUND rather than
                // passed on to the caller.
                return (int)MbnErrors.FILE_NOT_FOUND;
            }
            // After a timeout, a late matching completion still sets the event; it is cleared
            // when the next Set starts.
            bool wait = m_waitForSetVendorSpecificComplete.WaitOne(10000);
            if (!wait)
            {
                MbmDbg.Logg(Severity.Error, Block.API, "MbnVendorSpecificOperation.Set", "Timeout ");   
                MbmDbg.Logg(Severity.Info, Block.API, "MbnVendorSpecificOperation.Set", string.Format("Complete, Error: {0}", MbnErrors.TIMEOUT_INTERFACE));
                return (Int32)MbnErrors.TIMEOUT_INTERFACE;
            }
            MbmDbg.Logg(Severity.Info, Block.API, "MbnVendorSpecificOperation.Set", "Complete");
            return (int)MbnErrors.NO_ERROR;
        }
        
        internal event MbnEventHandler MbnEvent;

        /// <summary>
        /// Handlers run synchronously on the COM callback thread.
        /// </summary>
        private void OnMbnEvent(MbnEvents e)
        {
            if (MbnEvent != null)
            {
                MbnEvent(e);
            }
        }
        #region IMbnVendorSpecificEvents Members

        public void OnEventNotification(IMbnVendorSpecificOperation vendorOperation, Array vendorSpecificData)
        {
            UpdateInterface(vendorOperation);
            MbmDbg.Logg(Severity.Info, Block.API, "MbnVendorSpecificOperation.OnEventNotification", "");
            // Data is set before the event is raised, so handlers can read it.
            Data = vendorSpecificData;
            OnMbnEvent(MbnEvents.OnEventNotification);
        }

        public void OnSetVendorSpecificComplete(IMbnVendorSpecificOperation vendorOperation, Array vendorSpecificData, uint requestID)
        {
            UpdateInterface(vendorOperation);
            MbmDbg.Logg(Severity.Info, Block.API, "MbnVendorSpecificOperation.OnSetVendorSpecificComplete", string.Format("Data length. {0}", vendorSpecificData.Length));

            // Data is replaced and the waiting Set is released before subscribers are told, so Set
            // can return while handlers are still running.
            if (m_setRequestID == requestID)
            {
                Data = vendorSpecificData;
                m_waitForSetVendorSpecificComplete.Set();
                OnMbnEvent(MbnEvents.OnSetVendorSpecificComplete);
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Uses the cookie from Advise; after this, no vendor callbacks reach the object.
            m_connectionPoint.Unadvise(m_sinkNbr);
        }

        #endregion
    }
}
