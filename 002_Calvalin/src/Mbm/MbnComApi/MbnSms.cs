/*
 * Wraps the mobile broadband SMS COM interface in two styles. SetConfiguration, Delete and Read
 * send a request, store its ID and block on an AutoResetEvent until the matching completion
 * handler copies the status and sets the event. SendPduAsync and ReadAsync instead file a callback
 * under the request ID, and the completion handler finds and removes it. Every COM event handler
 * first swaps in the interface it receives. Return codes beyond COM errors: Int32.MaxValue for no
 * interface, Int32.MaxValue - 1 for a timeout, Int32.MaxValue - 3 for an unexpected exception.
 * MbnSmsPdu wraps each message read.
 */
using MbnApi;
using Calvalin.Mbm.Device;
using Calvalin.Mbm.Debug;
using Calvalin.Mbm.Framework;
using System;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Calvalin.Mbm.MbnComApi {
	/// <summary>
	/// SMS component of the ConnectionApi
	/// </summary>
	internal class MbnSms : IMbnSmsEvents, IDisposable {

		private IMbnSms m_sms = null;
		private IConnectionPoint m_connectionPoint;

		/// <summary>
		/// One event per blocking operation. Each is reset just before its request is sent, so a
		/// Set left by an earlier late completion cannot release the new wait at once.
		/// </summary>
		private AutoResetEvent m_waitForSetConfig = new AutoResetEvent(false); 
		private AutoResetEvent m_waitForDelete = new AutoResetEvent(false);
		private AutoResetEvent m_waitForRead = new AutoResetEvent(false);

		private uint m_sinkNbr;

		/// <summary>
		/// Written by completion handlers on the COM event thread and read by the blocked caller
		/// only after its WaitOne succeeds.
		/// </summary>
		private Int32 m_setConfigError;
		private uint m_setConfigRequestID;
		private Int32 m_deleteError;
		private uint m_deleteRequestID;
		private Int32 m_readError;
		private uint m_readRequestID;
		private List<MbnSmsPdu> m_readMsgs;
		
		/// <summary>
		/// Serialize Delete and Read so that each shared request-ID and result field belongs to one
		/// call at a time.
		/// </summary>
		private Object DeleteLock = new Object();
		private Object ReadLock = new Object();

		public Int32 LastError {
			get;
			set;
		}

		public string ServiceCenterAddress {
			get {
				string scAddress = string.Empty;
				if (null == m_sms) {
					LastError = Int32.MaxValue;
					return scAddress;
				}
				try {
					scAddress = m_sms.GetSmsConfiguration().ServiceCenterAddress;
					LastError = 0;
				} catch (COMException e) {
					LastError = e.ErrorCode;
					return scAddress;
				}
				return scAddress;
			}
		}

		public Int32 MaxMessageIndex {
			get {
				// Gives -1 both with no interface and on a COM failure; LastError tells which.
				Int32 max = -1;
				if (null == m_sms) {
					LastError = Int32.MaxValue;
					return max;
				}

				try {
					max = (Int32)m_sms.GetSmsConfiguration().MaxMessageIndex;
					LastError = 0;
				} catch (COMException e) {
					LastError = e.ErrorCode;
					return max;
				}
				return max;
			}
		}

		public MBN_SMS_STATUS_INFO Status {
			get {
				// On any failure the caller gets a default-initialized struct.
				MBN_SMS_STATUS_INFO statusInfo = new MBN_SMS_STATUS_INFO();
				if (null == m_sms) {
					LastError = Int32.MaxValue;
					return statusInfo;
				}
				try {
					m_sms.GetSmsStatus(out statusInfo);
				} catch (COMException e) {
					LastError = e.ErrorCode;
					return statusInfo;
				} catch (AccessViolationException) {
					// Temporary workaround to avoid exception
					// when Status property is evaluated after 
					// the interface object has been disposed
				}
				return statusInfo;
			}
		}

		#region Events to the client application
		public delegate void OnSmsSent(Int32 status);
		//Event delegate
		internal event MbnSmsEventHandler MbnSmsEvent;
		public delegate void OnSmsRead(IEnumerable<MbnSmsPdu> messages);

		private void OnMbnSmsEvent(MbnEvents e, object[] param) {
			if (null != MbnSmsEvent) {
				MbnSmsEvent(e, param);
			}
		}
		#endregion

		public MbnSms() {
			Guid g = typeof(IMbnSmsEvents).GUID;
			MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref g, out m_connectionPoint);
			m_connectionPoint.Advise(this, out m_sinkNbr);

		}

		/// <summary>
		/// The log reads ServiceCenterAddress before the assignment, so it queries the previous
		/// interface and updates LastError from it.
		/// </summary>
		public void UpdateInterface(IMbnSms p_sms) {
			MbmFramework.Debug.Log(Severity.Info, "Sms service center = {0}", ServiceCenterAddress);
			m_sms = p_sms;
		}

		/// <summary>
		/// Reads the current configuration, changes only the service center address and writes it
		/// back. Returns the completion status, or one of the class return codes.
		/// </summary>
		public Int32 SetConfiguration(string serviceCenter) {
			MbmFramework.Debug.Log(Severity.Info, "ServiceCenter: " + serviceCenter);
			if (null == m_sms) {
				return Int32.MaxValue;
			}

			try {
				IMbnSmsConfiguration configuration = m_sms.GetSmsConfiguration();
				configuration.ServiceCenterAddress = serviceCenter;
				m_waitForSetConfig.Reset();
				m_sms.SetSmsConfiguration(configuration, out m_setConfigRequestID);
			} catch (COMException e) {
				return e.ErrorCode;
			}

			// A 2000 ms wait; a completion arriving later still sets the event, which the next
			// SetConfiguration call clears before it sends.
			bool result = m_waitForSetConfig.WaitOne(2000);
			if (!result) {
				MbmFramework.Debug.Log(Severity.Alert, "Timeout waiting for response");
				return Int32.MaxValue - 1;
			}

			return m_setConfigError;
		}

		/// <summary>
		/// Waits up to 10 s for OnSmsDeleteComplete and returns the status it recorded.
		/// </summary>
		public Int32 Delete(MBN_SMS_FILTER filter) {
			lock (DeleteLock) {
				MbmFramework.Debug.Log(Severity.Info, "Filter flag: " + filter.flag + ", Msg index: " + filter.messageIndex);
				if (null == m_sms) {
					return Int32.MaxValue;
				}

				try {
					m_waitForDelete.Reset();
					m_sms.SmsDelete(ref filter, out m_deleteRequestID);
				} catch (COMException e) {
					return e.ErrorCode;
				}

				bool result = m_waitForDelete.WaitOne(10000);
				if (!result) {
					MbmFramework.Debug.Log(Severity.Alert, "Timeout waiting for response");
					return Int32.MaxValue - 1;
				}

				return m_deleteError;
			}
		}

		/// <summary>
		/// The send and the registration share the SentCallbacks lock, which OnSmsSendComplete also
		/// takes, so a fast completion cannot look up the ID before it is added. A return of 0 only
		/// means the send was accepted; the callback gets the final status.
		/// </summary>
		public Int32 SendPduAsync(String pdu, byte size, OnSmsSent callback) {
			MbmFramework.Debug.Log(Severity.Info, "PDU size: " + size);
			if (null == m_sms) {
				return Int32.MaxValue;
			}


			uint requestId;
			try {
				lock (SentCallbacks) {
					m_sms.SmsSendPdu(pdu, size, out requestId);
					SentCallbacks.Add(requestId, callback);
				}
			} catch (COMException e) {
				return e.ErrorCode;
			}

			return 0;
		}

		/// <summary>
		/// Waits up to 30 s. On a non-COM exception, readMesages receives m_readMsgs from the
		/// previous blocking read, or null if there was none.
		/// </summary>
		public Int32 Read(MBN_SMS_FILTER filter, ref List<MbnSmsPdu> readMesages) {
			lock (ReadLock) {
				MbmFramework.Debug.Log(Severity.Info, "Filter flag: " + filter.flag + ", Msg index: " + filter.messageIndex);
				if (null == m_sms) {
					return Int32.MaxValue;
				}
				try {
					m_waitForRead.Reset();
					m_sms.SmsRead(ref filter, MBN_SMS_FORMAT.MBN_SMS_FORMAT_PDU, out m_readRequestID);
				} catch (COMException e) {
					return e.ErrorCode;
				} catch (Exception e) {
					MbmFramework.Debug.Log(Severity.Info, "Read failed (" + e.Message + ")");
					readMesages = m_readMsgs;
					return Int32.MaxValue - 3;
				}

				bool result = m_waitForRead.WaitOne(30 * 1000);
				if (!result) {
					MbmFramework.Debug.Log(Severity.Alert, "Timeout waiting for response");
					return Int32.MaxValue - 1;
				}

				readMesages = m_readMsgs;
				return m_readError;
			}
		}

		/// <summary>
		/// The read and the registration happen under the ReadCallbacks lock for the same reason as
		/// in SendPduAsync.
		/// </summary>
		public Int32 ReadAsync(MBN_SMS_FILTER filter, OnSmsRead callback) {
			MbmFramework.Debug.Log(Severity.Info, "Calling async read with filter flag: {0}", filter.flag);
			uint operationId = 0;
			lock (ReadCallbacks) {
				try {
					m_sms.SmsRead(ref filter, MBN_SMS_FORMAT.MBN_SMS_FORMAT_PDU, out operationId);
				} catch (COMException e) {
					return e.ErrorCode;
				} catch (Exception) {
					return Int32.MaxValue - 3;
				}

				ReadCallbacks.Add(operationId, callback);
			}
			return 0;
		}


		#region IDisposable Support

		public void Dispose() {
			m_connectionPoint.Unadvise(m_sinkNbr);
		}

		#endregion

		#region IMbnSmsEvents Members

		public void OnSetSmsConfigurationComplete(IMbnSms sms, uint requestID, Int32 status) {
			this.UpdateInterface(sms);
			if (requestID == m_setConfigRequestID) {
				MbmFramework.Debug.Log(Severity.Info, Win7Client.MbnEventStatusLogText(status));
				m_setConfigError = status;
				m_waitForSetConfig.Set();
			}
		}

		public void OnSmsConfigurationChange(IMbnSms sms) {
			this.UpdateInterface(sms);
			MbmFramework.Debug.Log(Severity.Info, "");
			OnMbnSmsEvent(MbnEvents.OnSmsConfigurationChange, null);
		}

		public void OnSmsDeleteComplete(IMbnSms sms, uint requestID, Int32 status) {
			this.UpdateInterface(sms);
			if (requestID == m_deleteRequestID) {
				MbmFramework.Debug.Log(Severity.Info, Win7Client.MbnEventStatusLogText(status));
				m_deleteError = status;

				m_waitForDelete.Set();
			}
		}

		/**
		 * Callback function for new Class 0 messages
		 * Implements: IMbnSmsEvents::OnSmsNewClass0Message
		 */
		public void OnSmsNewClass0Message(IMbnSms sms, MBN_SMS_FORMAT format, Array readMsgs) {
			// The whole batch is passed as a single List in the first element of the event
			// parameters.
			this.UpdateInterface(sms);


			List<MbnSmsPdu> messages = new List<MbnSmsPdu>();
			foreach (Object o in readMsgs) {
				messages.Add(new MbnSmsPdu(o));
			}
			MbmFramework.Debug.Log(Severity.Info, messages.Count + " messages read.");
			object[] p = { messages };
			OnMbnSmsEvent(MbnEvents.OnSmsNewClass0Message, p);
		}

		/// <summary>
		/// Pending asynchronous operations keyed by request ID. Entries are added by SendPduAsync
		/// and ReadAsync and removed by the completion handlers.
		/// </summary>
		private Dictionary<uint, OnSmsSent> SentCallbacks = new Dictionary<uint, OnSmsSent>();
		private Dictionary<uint, OnSmsRead> ReadCallbacks = new Dictionary<uint, OnSmsRead>();

		public void OnSmsReadComplete(IMbnSms sms, MBN_SMS_FORMAT format,Array readMsgs,bool moreMsgs, uint requestID, Int32 status) {
			this.UpdateInterface(sms);
			List<MbnSmsPdu> res = new List<MbnSmsPdu>();
			if (readMsgs != null) {
				MbmFramework.Debug.Log(Severity.Info, "OnSmsReadComplete called with #{0} messages", readMsgs.Length);
				foreach (Object pduMsg in readMsgs) {
					res.Add(new MbnSmsPdu(pduMsg));
				}
			} else {
				MbmFramework.Debug.Log(Severity.Info, "Read request completed without data");
			}

			// Asynchronous readers take precedence. A registered ID is dispatched on a new thread
			// and removed only when moreMsgs is false, so a read that arrives in several batches
			// calls the same callback once per batch. Only unregistered IDs reach the blocking
			// Read path.
			lock (ReadCallbacks) {
				if (ReadCallbacks.ContainsKey(requestID)) {
					OnSmsRead callback = ReadCallbacks[requestID];
					if (!moreMsgs) {
						ReadCallbacks.Remove(requestID);
					}
					MbmFramework.Thread.ExecuteOnNewThread("SmsReadCallback", () => {callback(res); });
					return;
				}
			}

			if (requestID == m_readRequestID) {
				if ((uint)status == 0x80548222) {
					MbmFramework.Debug.Log(Severity.Info, res.Count + " messages read. Message already handled.");
				} else {
					MbmFramework.Debug.Log(Severity.Info, res.Count + " messages read. " + Calvalin.Mbm.Device.Win7Client.MbnEventStatusLogText(status));
				}

				// Messages and status are stored before the event is set, so the released Read
				// sees both.
				m_readMsgs = res;
				m_readError = status;

				m_waitForRead.Set();
			}
		}

		/// <summary>
		/// Callback function for sent message with PDU data
		/// Implements: IMbnSmsEvents::OnSmsSendComplete
		/// </summary>
		public void OnSmsSendComplete(IMbnSms sms, uint requestID, Int32 status) {
			this.UpdateInterface(sms);
			MbmFramework.Debug.Log(Severity.Info, Win7Client.MbnEventStatusLogText(status));
			OnSmsSent callback;
			lock (SentCallbacks) {
				if (!SentCallbacks.ContainsKey(requestID)) {
					return;
				}

				callback = SentCallbacks[requestID];
				SentCallbacks.Remove(requestID);
			}
			// Invoked outside the lock on the COM event thread, after the entry was removed, so
			// each send callback runs at most once.
			callback(status);
		}

		/// <summary>
		/// Event handler for Sms status
		/// </summary>
		public void OnSmsStatusChange(IMbnSms sms) {
			this.UpdateInterface(sms);
			// Status makes a fresh COM query. The client event is raised on a new thread with this
			// copy of the struct.
			MBN_SMS_STATUS_INFO statusInfo = Status;
			MbmFramework.Debug.Log(Severity.Info, "Status.Flag = {0}, Status.MessageIndex = {1},",
				statusInfo.flag,
				statusInfo.messageIndex);
			MbmFramework.Thread.ExecuteOnNewThread("OnMbnSmsEvent", () => {
				object[] p = { statusInfo };
				OnMbnSmsEvent(MbnEvents.OnSmsStatusChange, p);
			});

		}



		#endregion
	} 

	/// <summary>
	/// Wraps one read message. If the object is null or the cast throws a COMException, m_sms stays
	/// null and the getters return fallbacks: IsValid false, empty Pdu, status OLD and index
	/// uint.MaxValue.
	/// </summary>
	internal class MbnSmsPdu {
		private IMbnSmsReadMsgPdu m_sms;

		public bool IsValid {
			get {
				if (null == m_sms) {
					return false;
				}
				return true;
			}
		}
		public String Pdu {
			get {
				if (null == m_sms) {
					return string.Empty;
				}
				return m_sms.PduData;
			}
		}

		public MBN_MSG_STATUS Status {
			get {
				if (null == m_sms) {
					return MBN_MSG_STATUS.MBN_MSG_STATUS_OLD;
				}
				return m_sms.status;
			}
		}

		public uint Index {
			get {
				if (null == m_sms) {
					return uint.MaxValue;
				}
				return m_sms.index;
			}
		}

		public MbnSmsPdu(Object iUnknown) {

			try {
				m_sms = (IMbnSmsReadMsgPdu)iUnknown;
			} catch (COMException) {
			}
		}
	}
}
