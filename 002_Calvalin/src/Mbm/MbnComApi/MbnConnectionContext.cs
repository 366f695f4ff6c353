/*
 * Wraps one IMbnConnectionContext COM object, lists its provisioned contexts and turns the
 * asynchronous SetProvisionedContext request into a blocking call. The constructor subscribes this
 * object for context events through MbnApiManager's static interface container, so the manager
 * must be constructed first. UpdateInterface must then supply the COM object before either
 * operation is used. The completion callback stores the status for the request ID it matches and
 * signals an AutoResetEvent that SetProvisionedContext waits on.
 */
using System;
using System.Collections.Generic;
using MbnApi;
using System.Runtime.InteropServices;
using Calvalin.Mbm.Debug;
using System.Threading;
using MbmFramework;



namespace Calvalin.Mbm.MbnComApi
{
    internal class MbnConnectionContext : IDisposable, IMbnConnectionContextEvents
    {
        IMbnConnectionContext m_connectionContext;
        IConnectionPoint m_connectionPoint;
        uint m_sinkNbr;

        /// <summary>
        /// Shared between the calling thread and the completion callback: the request ID is written
        /// when the request is sent, and the status is written before the event is signalled.
        /// </summary>
        AutoResetEvent m_waitForSetProvisionedContext;
        uint m_setProvisionedContextRequestID;
        int m_setProvisionedContextError;

        public int LastError { get; set; }

        public List<MBN_CONTEXT> ProvisionedContexts
        {
            get
            {
                // With no object or a failed call the result is an empty list, and LastError tells
                // that apart from having no contexts.
                List<MBN_CONTEXT> contexts = new List<MBN_CONTEXT>();
                Array array = null;

                if (null == m_connectionContext)
                {
                    LastError = Int32.MaxValue;
                    return contexts;
                }
                try
                {
                    array = m_connectionContext.GetProvisionedContexts();
                    LastError = 0;
                }
                catch (COMException ex)
                {
                    LastError = ex.ErrorCode;
                }

                if (null != array)
                {
                    foreach (MBN_CONTEXT context in array)
                    {
                        contexts.Add(context);
                    }
                }

                return contexts;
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

        public MbnConnectionContext()
        {
            Guid iMbnConnectionContextEventGuid = typeof(IMbnConnectionContextEvents).GUID;
            MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref iMbnConnectionContextEventGuid, out m_connectionPoint);
            m_connectionPoint.Advise(this, out m_sinkNbr);
            m_waitForSetProvisionedContext = new AutoResetEvent(false);
        }

        internal void UpdateInterface(IMbnConnectionContext p_connectionContext)
        {
            m_connectionContext = p_connectionContext;
        }

        public int SetProvisionedContext(MBN_CONTEXT context)
        {
            try
            {
                // Reset clears any signal left by an earlier completion, so the wait below ends
                // only on a later matching callback.
                m_waitForSetProvisionedContext.Reset();
                m_connectionContext.SetProvisionedContext(context, "", out m_setProvisionedContextRequestID);
            }
            catch (COMException ex)
            {
                return ex.ErrorCode;
            }

            // Blocks for up to 2000 ms. A timeout returns Int32.MaxValue - 1, kept apart from the
            // Int32.MaxValue no-object code used elsewhere; otherwise the status the callback
            // stored is returned.
            bool retVal = m_waitForSetProvisionedContext.WaitOne(2000);

            if( !retVal)
            {
                return Int32.MaxValue - 1;
            }

            return m_setProvisionedContextError;
        }


        #region IDisposable Members

        public void Dispose()
        {
            m_connectionPoint.Unadvise(m_sinkNbr);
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
            // Completions for other request IDs only refresh the object and raise the event; they
            // don't release the waiting caller.
            if (m_setProvisionedContextRequestID == requestID)
            {
                m_setProvisionedContextError = status;
                m_waitForSetProvisionedContext.Set();
            }

            OnMbnEvent(MbnEvents.OnSetProvisionedContextComplete);
        }

        #endregion
    }
}
