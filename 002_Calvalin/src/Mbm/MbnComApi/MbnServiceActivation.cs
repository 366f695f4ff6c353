/*
 * Wraps the mobile broadband service-activation COM interface. The constructor registers this
 * object as an event sink on the shared connection-point container. Activate sends a request and
 * remembers its request ID. OnActivationComplete stores the returned vendor data and raises the
 * client event only for that request. UpdateInterface must supply an interface first, or Activate
 * does nothing, and Dispose unregisters the sink.
 */
using MbnApi;
using Calvalin.Mbm.Device;
using System;
using System.Runtime.InteropServices;

namespace Calvalin.Mbm.MbnComApi {
	/// <summary>
	/// Activation component of the ConnectionApi
	/// </summary>
	internal class MbnServiceActivation : IDisposable, IMbnServiceActivationEvents {  
		private IMbnServiceActivation m_serviceActivation = null;
		private IConnectionPoint m_connectionPoint;
		private uint m_sinkNbr;
		private uint m_activateRequestId;

        public Array Data { get; set; }

		#region Events to the client application
		//event delegate declaration
		internal event MbnEventHandler MbnEvent;

		private void OnMbnEvent(MbnEvents e) {
			if (null != MbnEvent) {
				MbnEvent(e);
			}
		}
		#endregion

		public MbnServiceActivation() {
			Guid g = typeof(IMbnServiceActivationEvents).GUID;
			MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref g, out m_connectionPoint);
			m_connectionPoint.Advise(this, out m_sinkNbr);
		}

		public void UpdateInterface(IMbnServiceActivation p_serviceActivation) {
			m_serviceActivation = p_serviceActivation;
		}

		/// <summary>
		/// Returns 0 as soon as the request is accepted, not when it finishes. It returns
		/// Int32.MaxValue with no interface and the COM HRESULT on failure; the result arrives
		/// later through OnActivationComplete.
		/// </summary>
		internal int Activate(Array data) {
			if (null == m_serviceActivation) {
				return int.MaxValue;
			}

			try {

				m_serviceActivation.Activate(data, out m_activateRequestId);

			} catch (COMException e) {
				return e.ErrorCode;
			}

			return 0;
		}

		#region IDisposable Support

		public void Dispose() {
			m_connectionPoint.Unadvise(m_sinkNbr);
		}

        #endregion

        #region IMbnServiceActivationEvents Members

        public void OnActivationComplete(IMbnServiceActivation serviceActivation, Array vendorSpecificData, uint requestID, Int32 status, uint networkError) {
			UpdateInterface(serviceActivation);
			// Only the most recent Activate request matches. Other completions still refresh the
			// interface but change no data and raise no event.
			if (m_activateRequestId == requestID) {
				Data = vendorSpecificData;
				OnMbnEvent(MbnEvents.OnActivationComplete);
			}
		}

		#endregion
	}
}
