/*
 * Wraps an MBN service activation interface. Activate sends vendor data and records the request
 * ID; OnActivationComplete stores the returned vendor data in Data and raises OnActivationComplete
 * only for the completion carrying that ID. The constructor subscribes to activation events
 * through MbnApiManager's connection point container, and Dispose unsubscribes with the saved
 * cookie.
 */
using System;
using System.Runtime.InteropServices;

namespace Calvalin.MBM.Win7Client.MbnApiWrapper
{
    internal class MbnServiceActivation : IDisposable, MbnApi.IMbnServiceActivationEvents
    {
        private MbnApi.IMbnServiceActivation m_serviceActivation;
        private MbnApi.IConnectionPoint m_connectionPoint;
        private uint m_sinkNbr;
        /// <summary>
        /// ID of the last Activate request; it starts at 0.
        /// </summary>
        private uint m_activateRequestId;

        public Array Data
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

        public MbnServiceActivation()
        {
            Guid iidserviceActivationEvents = typeof(MbnApi.IMbnServiceActivationEvents).GUID;
            MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref iidserviceActivationEvents, out m_connectionPoint);
            m_connectionPoint.Advise(this, out m_sinkNbr);
        }

        public void UpdateInterface(MbnApi.IMbnServiceActivation p_serviceActivation)
        {
            m_serviceActivation = p_serviceActivation;
        }

        /// <summary>
        /// Returns Int32.MaxValue when no interface is set, a COM HRESULT on failure, and otherwise
        /// ERROR_NONE; the outcome of the activation itself arrives later, through
        /// OnActivationComplete.
        /// </summary>
        internal int Activate(Array data)
        {
            if (null == m_serviceActivation)
            {
                return System.Int32.MaxValue;
            }
            try
            {
                m_serviceActivation.Activate(data, out m_activateRequestId);
            }
            catch (COMException commex)
            {
                return commex.ErrorCode;
            }
            return (int)MbnErrors.ERROR_NONE;
        }

        #region IDisposable Members

        public void Dispose()
        {
            m_connectionPoint.Unadvise(m_sinkNbr);
        }

        #endregion

        #region IMbnServiceActivationEvents Members

        public void OnActivationComplete(MbnApi.IMbnServiceActivation serviceActivation, Array vendorSpecificData, uint requestID, int status, uint networkError)
        {
            // Completions for other request IDs still replace the stored interface, but they leave
            // Data unchanged and raise no event.
            UpdateInterface(serviceActivation);
            if (m_activateRequestId == requestID)
            {
                Data = vendorSpecificData;
                OnMbnEvent(MbnEvents.OnActivationComplete);
            }
        }

        #endregion

    }
}
