/*
 * Wraps the COM connection-context interface used to list and set provisioned contexts. It
 * subscribes itself to context events at construction and replaces its interface with the one each
 * callback delivers. SetProvisionedContext makes the asynchronous set request look synchronous: it
 * sends the request, blocks on an AutoResetEvent for up to two seconds, and returns the status
 * that the matching completion callback stored.
 */
using System;
using System.Collections.Generic;
using MbnApi;
using System.Runtime.InteropServices;
using System.Threading;
using Calvalin.MBM.Debug;

namespace Calvalin.MBM.Win7Client.MbnApiWrapper
{
    internal class MbnConnectionContext : IDisposable, IMbnConnectionContextEvents
    {
        private IMbnConnectionContext m_connectionContext;
        private IConnectionPoint m_connectionPoint;
        private uint m_sinkNbr;
        /// <summary>
        /// Signalled by OnSetProvisionedContextComplete; auto-reset means one Set releases exactly
        /// one wait.
        /// </summary>
        private AutoResetEvent m_waitForSetProvisionedContext;
        /// <summary>
        /// The request ID of the call in flight, so completions belonging to other requests do not
        /// release the wait.
        /// </summary>
        private uint m_setProvisionedContextRequestID;
        /// <summary>
        /// Status copied from the matching completion and returned by SetProvisionedContext.
        /// </summary>
        private int m_setProvisionedContextError;
        internal event MbnEventHandler MbnEvent;

        private void OnMbnEvent(MbnEvents e)
        {
            MbnEventHandler handler = MbnEvent;

            if (handler != null)
            {
                handler(e);
            }
        }

        #region Public Properties

        public int LastError {get;set;}

        /// <summary>
        /// Returns a new list on each read; it is empty both when there is no interface and when
        /// the COM call fails, and LastError tells these apart.
        /// </summary>
        public List<MBN_CONTEXT> ProvisionedContexts
        {
            get
            {
                List<MBN_CONTEXT> retVal = new List<MBN_CONTEXT>();

                Array localArray = null;

                if (m_connectionContext == null)
                {
                    LastError = Int32.MaxValue;
                    return retVal;
                }

                try
                {
                    localArray = m_connectionContext.GetProvisionedContexts();
                    LastError = 0;
                }
                catch (COMException cEx)
                {
                    LastError = cEx.ErrorCode;
                }

                // Stays null after a COMException, so the copy loop is skipped.
                if (localArray != null)
                {
                    foreach (MBN_CONTEXT context in localArray)
                    {
                       retVal.Add(context);
                    }
                }

                return retVal;
            }
        }
        #endregion
     
        #region Public interface
        public MbnConnectionContext()
        {
            Guid guidConnContextEvents = typeof(IMbnConnectionContextEvents).GUID;
            // Uses the interface connection points rather than the connection ones used by
            // MbnConnection.
            MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref guidConnContextEvents, out m_connectionPoint);
            m_connectionPoint.Advise(this, out m_sinkNbr);

            m_waitForSetProvisionedContext = new AutoResetEvent(false);

        }

        internal void UpdateInterface(IMbnConnectionContext p_connectionContext)
        {
            m_connectionContext = p_connectionContext;
        }

        /// <summary>
        /// Returns the callback's status, the HRESULT if sending throws, or Int32.MaxValue - 1 when
        /// no matching completion arrives within 2000 ms.
        /// </summary>
        public int SetProvisionedContext(MBN_CONTEXT context)
        {
            m_waitForSetProvisionedContext.Reset();

            try
            {
                m_connectionContext.SetProvisionedContext(context, "", out m_setProvisionedContextRequestID);
            }
            catch (COMException cEx)
            {
                return cEx.ErrorCode;
            }

            // A completion that arrived after an earlier timeout was cleared by the reset above
            // before this request was made.
            bool rslt = m_waitForSetProvisionedContext.WaitOne(2000);

            if (!rslt)
                return Int32.MaxValue - 1; 

            return m_setProvisionedContextError;
        }

        #endregion

        #region IMbnConnectionContextEvents Members

        public void OnProvisionedContextListChange(IMbnConnectionContext newInterface)
        {
            UpdateInterface(newInterface);
            OnMbnEvent(MbnEvents.OnProvisionedContextListChange);
        }

        public void OnSetProvisionedContextComplete(IMbnConnectionContext newInterface, uint requestID, int status)
        {
            UpdateInterface(newInterface);

            // A completion carrying a different request ID still updates the interface and raises
            // the event, but does not wake the waiter.
            if (m_setProvisionedContextRequestID == requestID)
            {
                m_setProvisionedContextError = status;
                m_waitForSetProvisionedContext.Set();
            }
            // Raised for every completion, matched or not.
            OnMbnEvent(MbnEvents.OnSetProvisionedContextComplete);
        }
        #endregion

        /// <summary>
        /// Ends the callback subscription made in the constructor.
        /// </summary>
        public void Dispose()
        {
            m_connectionPoint.Unadvise(m_sinkNbr);
        }
    }


}
