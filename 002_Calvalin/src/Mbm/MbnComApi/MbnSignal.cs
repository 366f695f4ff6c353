/*
 * Wraps the mobile broadband signal COM interface. The constructor registers this object as an
 * event sink on the shared connection-point container. Each property get makes a fresh COM query
 * and records the outcome in LastError: 0 on success, Int32.MaxValue with no interface, or the COM
 * error code. A state-change notification swaps in the new interface, logs a snapshot and raises
 * the client event.
 */
using MbnApi;
using Calvalin.Mbm.Device;
using Calvalin.Mbm.Debug;
using Calvalin.Mbm.Framework;
using System;

namespace Calvalin.Mbm.MbnComApi {
	/// <summary>
	/// Signal component of the ConnectionApi
	/// </summary>
	internal class MbnSignal : IDisposable, IMbnSignalEvents {
		private IMbnSignal m_signal;
		private IConnectionPoint m_connectionPoint;

		private uint m_sinkNbr;

		public uint SignalStrength {
			get {
				uint ss = 0;
				if (null == m_signal) {
					LastError = Int32.MaxValue;
					return ss;
				}
				try {
					ss = m_signal.GetSignalStrength();
					// A reading of 99 is still returned, but LastError is set to 99 so callers can
					// tell it apart from a normal strength.
					if (99 == ss) {
						LastError = 99;
					} else {
						LastError = 0;
					}
				} catch (System.Runtime.InteropServices.COMException e) {
					LastError = e.ErrorCode;
				}
				return ss;
			}
		}

		public uint SignalError {
			get {
				uint se = 0;
				if (null == m_signal) {
					LastError = Int32.MaxValue;
					return se;
				}
				try {
					se = m_signal.GetSignalError();
					LastError = 0;
				}
				catch (System.Runtime.InteropServices.COMException e) {
					LastError = e.ErrorCode;
				}
				return se;
			}
		}

		/// <summary>
		/// Overwritten by every SignalStrength or SignalError read, so it only describes the most
		/// recent query.
		/// </summary>
		public Int32 LastError {
			get;
			set;
		}

		#region Events to the client application
		//Event delegate declaration
		internal event MbnEventHandler MbnEvent;

		private void OnMbnEvent(MbnEvents e) {
			if (null != MbnEvent) {
				MbnEvent(e);
			}
		}
		#endregion

		public MbnSignal() {
			Guid g = typeof(IMbnSignalEvents).GUID;
			MbnApiManager.InterfaceConnectionPoints.FindConnectionPoint(ref g, out m_connectionPoint);
			m_connectionPoint.Advise(this, out m_sinkNbr);
			MbmFramework.Debug.Log(Severity.Info, "MbnSignal Created");
		}

		public void SetInterface(IMbnSignal p_signal) {
			UpdateInterface(p_signal);
			LoggInterface("MbnSignal.SetInterface", "SetInterface");
		}

		private void UpdateInterface(IMbnSignal p_signal) {
			m_signal = p_signal;
		}

		#region IDisposable Support

		public void Dispose() {
			m_connectionPoint.Unadvise(m_sinkNbr);
			MbmFramework.Debug.Log(Severity.Info, "MbnSignal Disposed");
		}

		#endregion

		#region IMbnSignalEvents Members

		public void OnSignalStateChange(IMbnSignal newInterface) {
			UpdateInterface(newInterface);
			LoggInterface("MbnSignal.OnSignalStateChange", "OnSignalStateChange");
			OnMbnEvent(MbnEvents.OnSignalStateChange);
		}

		#endregion

		/// <summary>
		/// Arguments are evaluated left to right, so the logged LastError is the value before the
		/// SignalError and SignalStrength reads, which then make new COM calls and overwrite
		/// LastError.
		/// </summary>
		private void LoggInterface(string Function, string text) {
			MbmFramework.Debug.Log(Severity.Info, Function + ": {0}, LastError: {1},SignalError: {2}, SignalStrength: {3} ",
				text,
				(MbnErrors)(uint)LastError,
				(MbnErrors)SignalError,
				SignalStrength);
		}

	}
}
