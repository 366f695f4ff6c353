/*
 * Wraps the mobile broadband vendor-specific COM interface. The constructor registers this object
 * as an event sink on the shared connection-point container. Set sends a data array and blocks up
 * to 10 s until the completion carrying its request ID stores the reply in Data, releases the wait
 * and raises the client event. Unsolicited notifications also overwrite Data and raise their own
 * event, so Data holds whichever payload arrived last. Dispose unregisters the sink.
 */
using MbnApi;
using Calvalin.Mbm.Device;
using Calvalin.Mbm.Debug;
using Calvalin.Mbm.Framework;
using System;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;

namespace Calvalin.Mbm.MbnComApi {
	/// <summary>
	/// Vendor specific component of the ConnectionApi
	/// </summary>
	internal class MbnVendorSpecificOperation : IDisposable, IMbnVendorSpecificEvents {
		private IMbnVendorSpecificOperation m_vendorSpecific = null;
		private IConnectionPoint m_connectionPoint;
		private uint m_sinkNbr;
		private AutoResetEvent m_waitForSetVendorSpecificComplete;
		private uint m_setRequestID;
		/// <summary>
		/// m_setLock lets only one Set run at a time. m_requestIdLock is held around the send, so a
		/// completion that races the call waits until m_setRequestID holds the new ID before
		/// comparing.
		/// </summary>
		private readonly object m_setLock = new object();
		private readonly object m_requestIdLock = new object();
		
		public Array Data { get; set; }

		#region Events to the client application
		//Event delegate declaration
		internal event MbnEventHandler MbnEvent;

		private void OnMbnEvent(MbnEvents e) {
			if (null != MbnEvent) {
				MbnEvent(e);
			}
		}
		#endregion

		public MbnVendorSpecificOperation() {
			Guid g = typeof(IMbnVendorSpecificEvents).GUID;
			MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref g, out m_connectionPoint);
			m_connectionPoint.Advise(this, out m_sinkNbr);
			m_waitForSetVendorSpecificComplete = new AutoResetEvent(false);
		}

		public void UpdateInterface(IMbnVendorSpecificOperation p_vendorOperation) {
			this.m_vendorSpecific = p_vendorOperation;
		}

		/// <summary>
		/// Returns 0 on completion, Int32.MaxValue with no interface, the COM HRESULT, 1005 on
		/// FileNotFoundException, or Int32.MaxValue - 1 on timeout. The reply data is left in Data
		/// rather than returned.
		/// </summary>
		public int Set(Array data) {
			if (null == m_vendorSpecific) {
				return Int32.MaxValue;
			}

			lock (m_setLock) {
				try {
					MbmFramework.Debug.Log(Severity.Info, "Send, data length: {0}", data.Length);
					// The reset comes before the send, so a Set left by an earlier late completion
					// cannot release this wait early.
					m_waitForSetVendorSpecificComplete.Reset();
					lock (m_requestIdLock) {
						m_vendorSpecific.SetVendorSpecific(data, out m_setRequestID);
					}
					MbmFramework.Debug.Log(Severity.Info, "Sent, ReqId: {0}", m_setRequestID);

				} catch (COMException e) {
					MbmFramework.Debug.Log(Severity.Error, "COMException: " + e.Message);
					MbmFramework.Debug.Log(Severity.Info, "Complete, Error: {0}", (MbnErrors)(uint)e.ErrorCode);
					return e.ErrorCode;
				}
				catch (FileNotFoundException e) {
					MbmFramework.Debug.Log(Severity.Error, "FileNotFoundException: " + e.Message);
					return 1005;
				}

				bool result = m_waitForSetVendorSpecificComplete.WaitOne(10000);
				if (!result) {
					MbmFramework.Debug.Log(Severity.Error, "Timeout ");
					MbmFramework.Debug.Log(Severity.Info, "Complete, Error: {0}", MbnErrors.TIMEOUT_INTERFACE);
					return Int32.MaxValue - 1;
				}
				MbmFramework.Debug.Log(Severity.Info, "Complete");
				return 0;
			}
		}

		#region IDisposable Support

		public void Dispose() {
			m_connectionPoint.Unadvise(m_sinkNbr);
		}

		#endregion

		#region IMbnVendorSpecificEvents Members
		public void OnEventNotification(IMbnVendorSpecificOperation vendorOperation, Array vendorSpecificData) {
			this.UpdateInterface(vendorOperation);
			MbmFramework.Debug.Log(Severity.Info, "OnEventNotification");
			Data = vendorSpecificData;
			OnMbnEvent(MbnEvents.OnEventNotification);
		}

		public void OnSetVendorSpecificComplete(IMbnVendorSpecificOperation vendorOperation, Array vendorSpecificData, uint requestID) {
			this.UpdateInterface(vendorOperation);
			MbmFramework.Debug.Log(Severity.Info, "Data length. {0}", vendorSpecificData == null ? 0 : vendorSpecificData.Length);
			bool isCurrentRequest;
			lock (m_requestIdLock) {
				isCurrentRequest = m_setRequestID == requestID;
			}
			// Data is assigned before the event is set, so the Set caller that wakes up reads this
			// reply.
			if (isCurrentRequest) {
				Data = vendorSpecificData;
				m_waitForSetVendorSpecificComplete.Set();
				OnMbnEvent(MbnEvents.OnSetVendorSpecificComplete);
			}
		}
		#endregion
	}
}
