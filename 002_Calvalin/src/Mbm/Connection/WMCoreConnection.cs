using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
using Calvalin.Mbm.Internal;
using Calvalin.MBM;
using Calvalin.Mbm.Converter;
using Calvalin.Mbm.Events;
using EventHandler = Calvalin.Mbm.Events.EventHandler;
using Calvalin.MBM.Debug;

namespace Calvalin.Mbm.Connection
{
    /// <summary>
    /// Keeps the connection to  server
    /// and sends requests and recive  responses
    /// </summary>

    internal class WMCoreConnection
    {
		private Socket m_sock = null;
		private static object lockObj = new object();

		private List<CoreResponse> m_waitList = new List<CoreResponse>();

		private Thread m_readThread = null;
		
		private List<Thread> m_eventThreads = new List<Thread>();

		private uint m_uniqueId = 1;
		private object m_lockWaitList = new object();

		private EventHandler m_eventHandler;
		internal EventHandler EventHandler
		{
			get { return m_eventHandler; }
		}

		internal WMCoreConnection()
		{
			m_eventHandler = new EventHandler();
			m_uniqueId = 1;
		}

		~WMCoreConnection()
		{
			if (m_sock != null)
			{
				CloseSocket();
			}

			foreach (var t in m_eventThreads)
			{
				if (t.IsAlive)
					t.Abort();
			}
		}

		private void CloseSocket()
		{
			lock (lockObj)
			{
				// The read thread and Close can both get here when the service goes away; the
				// second one finds the socket already closed.
				if (m_sock == null)
					return;
				if (m_sock.Connected)
				{
					m_sock.Shutdown(SocketShutdown.Both);
				}
				m_sock.Close();
				m_sock = null;

				MbmDbg.Logg(Severity.Info, Block.API, "WMCoreConnection.CloseSocket", "Closed WmCore connection. IsOpen: {0}", IsOpen);
			}
		}

		internal bool IsOpen
		{
			get
			{
				if (m_sock == null)
				{
					return false;
				}
				return m_sock.Connected;
			}
		}

		//handle packets of CoreResponse or Event type
		private void HandlePacketFromCore(byte[] packetBuff)
		{
			Packet packet = new Packet();

			packet.ParseMessage(packetBuff);

			string param = packet.PayloadSize > 0 ? packet.Payload[0].ToString() : String.Empty;
			MbmDbg.Logg(Severity.Info, Block.API, "WMCoreConnection.HandlePacketFromCore", packet.CmdId + " " + packet.PayloadSize + " " + (Errors)packet.Error + " " + param);

			if (packet.CmdType == CmdType.WM_CMDTYPE_CORE_RESPONSE)
			{
				// Requests are matched to responses by UserData, which holds the unique id given
				// when the request was sent.
				CoreResponse wait;
				lock (m_lockWaitList)
				{
					wait = m_waitList.Find(delegate(CoreResponse t) { return t.UniqueID == packet.UserData; });
				}

				if (wait != null)
				{
					// Async entries are removed here, since no caller waits on them. Sync entries
					// are removed by SendSyncRequest after its wait returns.
					if (wait.IsAsync)
					{
						m_eventHandler.HandleAsyncResponse(packet);
						lock (m_lockWaitList)
						{
							m_waitList.Remove(wait);
						}
					}
					else
					{
						wait.ErrorCode = packet.Error;
						wait.WMCoreError = packet.WMCoreError;
						wait.Data = packet.Payload;
						// IsReady is set before the event is signalled, so a woken caller can tell
						// a real response apart from a wake-up caused by a lost connection.
						wait.IsReady = true;
						wait.CmdEvent.Set();
					}
				}
				else
				{
					MbmDbg.Logg(Severity.Error, Block.API, "WMCoreConnection.HandlePacketFromCore", "The Packet is not in the wait list: " + packet.CmdId + " " + packet.PayloadSize + " " + (Errors)packet.Error + " " + param);
				}
			}

			else if (packet.CmdType == CmdType.WM_CMDTYPE_CORE_EVENT)
			{
				// Each event is handled on its own thread, so a slow handler does not hold up the
				// read thread. Responses are still matched on the read thread.
				ThreadStart threadd = delegate
				{
					var now = System.DateTime.Now;
					try
					{
						m_eventHandler.HandleCoreEvent(packet);
						// This runs after the event handler, so the module-state event is seen by
						// handlers before pending waiters are released.
						HandleRequestCanceledByService(packet);
					}
					catch (ThreadAbortException)
					{
						MbmDbg.Logg(Severity.Info, Block.API, "WMCoreConnection.HandlePacketFromCore", "EventHandling: Thread was aborted, CmdId: {0},ThreadId:{1}", packet.CmdId, Thread.CurrentThread.ManagedThreadId);
					}
					catch (Exception e)
					{
						MbmDbg.LogException(e, Block.API, "WMCoreConnection.HandlePacketFromCore", "EventHandling: an exception occured while handling an event, CmdId: {0},ThreadId:{1} Runtime {2}", packet.CmdId, Thread.CurrentThread.ManagedThreadId, System.DateTime.Now - now);
					}
					finally
					{
						MbmDbg.Logg(Severity.Info, Block.API, "WMCoreConnection.HandlePacketFromCore", "EventHandling: Thread finished, CmdId: {0},ThreadId:{1} Runtime {2}", packet.CmdId, Thread.CurrentThread.ManagedThreadId, System.DateTime.Now - now);
					}
				};

				Thread thread = new Thread(threadd);

				// Close walks this list from another thread.
				lock (m_eventThreads)
				{
					m_eventThreads.Add(thread);

					thread.Start();

					// delete threads that have finished their work
					m_eventThreads.RemoveAll(p => !p.IsAlive);
				}

				MbmDbg.Logg(Severity.Info, Block.API, "WMCoreConnection.HandlePacketFromCore", "EventHandling: New Thread Started, CmdId:" + packet.CmdId + ", ActiveThreads: {0}, Incoming ThreadId: {1}, Outgoing ThreadId: {2}", m_eventThreads.Count, Thread.CurrentThread.ManagedThreadId, thread.ManagedThreadId);
			}
		}

		//handle module being stopped while we are waiting for answer from wm core
		private void HandleRequestCanceledByService(Packet packet)
		{
			// Only a successful module-state event with a 4-byte payload is acted on, because the
			// state is read as a single uint.
			if (CommandId.WM_EVENT_MODULE_STATE == packet.CmdId && packet.PayloadSize == 4 && packet.Error == (uint)Errors.NO_ERROR)
			{
				MODULE_STATE state = (MODULE_STATE)ConverterXP.ArrayToUint(packet.Payload, 0);
				if (state == MODULE_STATE.MODULE_UNAVAILABLE)
				{
					/* save the list in order to clear it and notify the waiting clients that the module
					 * has been deactivated or the device removed.
					 * at the same time the repsonse packets will not find their packets in the list
					 */
				    MbmDbg.Logg(Severity.Info, Block.API, "WMCoreConnection.HandleRequestCanceledByService", "ModuleState: MODULE_UNAVAILABLE. Events in waitList: {0}", m_waitList.Count);
					lock (m_lockWaitList)
					{
						// The wait list is copied first, and the waiters are then signalled from
						// the copy.
						var waitList = new List<CoreResponse>();
						foreach (var item in m_waitList)
						{
							waitList.Add(item);
						}

						foreach (var wait in waitList)
						{
							// Pending requests end with a response-lost error when the module
							// becomes unavailable. Their own responses, if they come later, are
							// then logged as not in the wait list.
							wait.ErrorCode = (uint)Errors.REQUEST_CANCELED_BY_SERVICE;
							wait.Data = packet.Payload;
							wait.IsReady = true;
							wait.CmdEvent.Set();
						}
					}
				}
			}
		}

		private void ReadThread()
		{
			byte[] buff = new byte[0];
			int offset = 0;

			// The loop ends once CloseSocket sets m_sock to null, or when a socket error leads to
			// a break.
			while (m_sock != null)
			{
				try
				{
					const int length = 100;
					byte[] recvBuff = new byte[length];
					int recvLen = 0;

					if (m_sock.Poll(-1, SelectMode.SelectRead))
					{
						if (!IsOpen)
						{
							MbmDbg.Logg(Severity.Info, Block.API, "WMCoreConnection.ReadThread", "Socket is set to null");
							break;
						}
						recvLen = m_sock.Receive(recvBuff, length, SocketFlags.None);
					}

					// Poll with -1 blocks until the socket is readable. A readable socket that
					// gives 0 bytes means the peer closed it, so that case becomes the
					// ConnectionAborted path.
					if (recvLen == 0)
					{
						MbmDbg.Logg(Severity.Info, Block.API, "WMCoreConnection.ReadThread", "Poll says true and read is 0, socket has been disconnected");
						throw new SocketException((int)SocketError.ConnectionAborted);
					}

					if (offset == 0)
					{
						buff = new byte[recvLen];
					}
					else
					{
                        var newBuff = new byte[offset + recvLen];
						Array.Copy(buff, 0, newBuff, 0, offset);
						buff = newBuff;
					}
					Array.Copy(recvBuff, 0, buff, offset, recvLen);
					offset += recvLen;

					// Bytes keep building up across receives until Packet.IsCompleteMessage
					// accepts the buffer. Each receive reads at most 100 bytes, so one packet can
					// take several reads.
					if (!Packet.IsCompleteMessage(buff))
					{
						continue;
					}

					uint pos = 0;
					// Each packet is a 28-byte header followed by a payload whose length is the
					// uint at header offset 24. With a 10-byte payload the packet is 38 bytes, and
					// the next packet starts at pos 38.
					while (offset >= 28)
					{
						uint packetLen = 28u + ConverterXP.ArrayToUint(buff, 24u + pos);

						byte[] packetBuff = new byte[packetLen];
						Array.Copy(buff, (int)pos, packetBuff, 0, (int)packetLen);

						HandlePacketFromCore(packetBuff);

						pos = pos + packetLen;
						offset -= (int)packetLen;
					}
					// The whole buffer is treated as used after the loop. Bytes left over from a
					// partial trailing packet are not carried into the next receive.
					offset = 0;
				}
				catch (SystemException ex)
				{
					if (ex is SocketException)
					{
						var sockEx = ex as SocketException;
						// ConnectionAborted includes the zero-byte read raised above. That path
						// closes the socket here. Other socket errors only release the waiters and
						// leave m_sock set.
						if (sockEx.SocketErrorCode == SocketError.ConnectionAborted)
						{
							lock (m_lockWaitList)
							{
								foreach (var wait in m_waitList)
								{
									wait.ErrorCode = (uint)Errors.NO_DEVICE_ACCESS;
									wait.CmdEvent.Set();
								}
							}
							MbmDbg.Logg(Severity.Info, Block.API, "WMCoreConnection.ReadThread", "The connection to WMCore was closed by th C#API");
							CloseSocket();
							break;
						} else
						{
							lock (m_lockWaitList)
							{
								foreach (var wait in m_waitList)
								{
									wait.ErrorCode = (uint)Errors.NO_DEVICE_ACCESS;
									wait.CmdEvent.Set();
								}
							}
							MbmDbg.Logg(Severity.Info, Block.API, "WMCoreConnection.ReadThread", "The connection to WMCore was closed by WMCore");
							break;
						}


					}
					// This is reached only for non-socket system exceptions. Waiters get a
					// connection-lost error, but the loop keeps reading.
					lock (m_lockWaitList)
					{
						foreach (var wait in m_waitList)
						{
							wait.ErrorCode = (uint)Errors.NO_DEVICE_ACCESS;
							wait.CmdEvent.Set();
						}
					}
					MbmDbg.Logg(Severity.Error, Block.API, "WMCoreConnection.ReadThread", "Error in connection to wm core: " + ex.Message);
				}
				catch (Exception e)
				{
					MbmDbg.Logg(Severity.Error, Block.API, "WMCoreConnection.ReadThread", "Error in connection to wm core: " + e.Message);
				}
			}
		}

		/// <summary>
		/// Opens the connection to the server on the local machine
		/// </summary>
		/// <returns>false on fail true on success</returns>
		///
		internal bool OpenWMCoreConnection()
		{
			if (!IsOpen)
			{
				// A socket that is not connected is dropped and a new one is created.
				if(m_sock != null)
				{
					m_sock = null;
				}
				// The previous read thread reads m_sock: it must be gone before a new socket is set there.
				if (m_readThread != null)
				{
					m_readThread.Join(5000);
				}
				//port to wm core, default 16709
				int port = 16709;
				//Open connection to wm core
				try
				{
					//get config port from reg editor
					Microsoft.Win32.RegistryKey myKey;
					// The port comes from the registry when it is present. Any failure here is
					// ignored and 16709 is kept.
					myKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\WMCore");

					if (myKey != null)
					{
						port = (int)myKey.GetValue("Port");
					}
					myKey.Close();
				}
					catch
				{

				}

				try
				{
					m_sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				}
				catch (Exception e)
				{
					MbmDbg.Logg(Severity.Critical, Block.API, "WMCoreConnection.OpenWMCoreConnection", e.Message + ": " + e.StackTrace);
					return false;
				}

				IPAddress ip = IPAddress.Parse("127.0.0.1");
				IPEndPoint ipEnd = new IPEndPoint(ip, port);

				try
				{
					m_sock.Connect(ipEnd);
				}

				catch (SystemException)
				{
					return false;
				}

				// The read thread is started only after a successful connect, so ReadThread never
				// runs without a socket.
				if (IsOpen)
				{
					m_readThread = new Thread(this.ReadThread);
					m_readThread.Start();
					return true;
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		//Close connection to wmCore
		internal bool CloseWMCoreConnection()
		{
			lock (m_eventThreads)
			{
				// delete threads that have finished their work
				m_eventThreads.RemoveAll(p => !p.IsAlive);

				foreach (var t in m_eventThreads)
				{
					try
					{
						t.Abort();
					}
					catch (Exception e)
					{
						MbmDbg.Logg(Severity.Error, Block.API, "CloseWMCoreConnection", "Thread could not be aborted: " + e.Message);
					}
				}
			}

			if (IsOpen)
			{
				CloseSocket();
				// Both branches return false, so the return value says nothing about whether the
				// close worked.
				return false;
			}
			else
			{
				if (m_sock != null)
				{
					CloseSocket();
				}
			}
			return false;
		}

		/// <summary>
		/// Sends a (synchronous) request to the service
		/// </summary>
		/// The method waits for a response from the service. The instance of the command sender will not return until the service has answeared the request
		/// <param name="err"> see enum error</param>
		/// <param name="p_commandID">Command ID to use</param>
		/// <returns>Response </returns>
		internal byte[] SendSyncRequest(ref int err, CommandId p_commandID)
		{
			var param = new byte[0];
			// The default timeout is 20000 ms.
			var data = SendSyncRequest(ref err, p_commandID, param, 20000);
			return data;
		}

		internal byte[] SendSyncRequest(ref int err, CommandId p_commandID, byte[] param)
		{
			var data = SendSyncRequest(ref err, p_commandID, param, 20000);
			return data;
		}


		/// <summary>
		/// Sends a request and waits for its response, also handing back the response's own
		/// WMCore error before it is translated to an API error.
		/// </summary>
		internal byte[] SendSyncRequest(ref int err, CommandId p_commandID, byte[] param, ref uint p_wmCoreError)
		{
			return SendSyncRequest(ref err, p_commandID, param, 20000, ref p_wmCoreError);
		}

		internal byte[] SendSyncRequest(ref int err, CommandId p_commandID, byte[] p_param, int p_timeOut)
		{
			uint wmCoreError = 0;
			return SendSyncRequest(ref err, p_commandID, p_param, p_timeOut, ref wmCoreError);
		}

		private byte[] SendSyncRequest(ref int err, CommandId p_commandID, byte[] p_param, int p_timeOut, ref uint p_wmCoreError)
		{
			if (!IsOpen)
			{
				err = (int)Errors.API_NOT_OPEN;
				return new byte[0];
			}

			Packet packet = new Packet();
			// The id is taken before the socket check, so a failed send still uses up an id.
			lock (m_lockWaitList)
			{
				packet.UserData = m_uniqueId++;
			}
			packet.CmdType = CmdType.WM_CMDTYPE_API_REQUEST;
			packet.CmdId = p_commandID;
			packet.PayloadSize = (uint)p_param.Length;
			packet.Payload = p_param;

			CoreResponse wait = new CoreResponse(packet.UserData);

			// The waiter is registered before the send. This way a fast response always finds its
			// entry in the wait list.
			lock (m_lockWaitList)
			{
				m_waitList.Add(wait);
			}

			MbmDbg.Logg(Severity.Verbose, Block.API, "WMCoreConnection.SendSyncRequest", p_commandID + " Send");

			// Sends share lockObj with CloseSocket, so a send cannot overlap with closing the
			// socket.
			lock (lockObj)
			{
				if(m_sock == null)
				{
					err = (int)Errors.API_NOT_OPEN;
					return new byte[0];
				}
				m_sock.Send(packet.BuildMessage());
			}

			MbmDbg.Logg(Severity.Info, Block.API, "WMCoreConnection.SendSyncRequest", p_commandID + " Sent");

			// The waiter is removed whether or not the wait timed out, so a late response finds no
			// entry.
			bool timeOut = !wait.CmdEvent.WaitOne(p_timeOut, true);
			lock (m_lockWaitList)
			{
				m_waitList.Remove(wait);
			}
			if (timeOut)
			{
				err = (int)Errors.TIMEOUT;
				MbmDbg.Logg(Severity.Error, Block.API, "WMCoreConnection.SendSyncRequest", p_commandID + " TIMEOUT ");
				return new byte[0];
			}
			else
			{
				if (wait.IsReady)
				{
					err = (int)wait.ErrorCode;
					p_wmCoreError = wait.WMCoreError;
					return wait.Data;
				}
				else
				{
					// The event was signalled without a response, which happens when the read
					// thread lost the connection.
					err = (int)Errors.API_NOT_OPEN;
					return new byte[0];
				}
			}
		}

		/// <summary>
		/// Sends a(Async) request to the service
		/// </summary>
		/// The method retriew a id from the service however does not wait for a response 
		/// <param name="err"> see enum error</param>
		/// <param name="p_commandID">Command ID to use</param>
		/// <returns>Response </returns>
		internal int SendAsyncRequest(ref int err, CommandId p_commandID)
		{
			var p_param = new byte[0];
			return SendAsyncRequest(ref err, p_commandID, p_param);
		}

		internal int SendAsyncRequest(ref int err, CommandId p_commandID, byte[] p_param)
		{
			if (!IsOpen)
			{
				err = (int)Errors.API_NOT_OPEN;
				return -1;
			}

			Packet packet = new Packet();
			lock (m_lockWaitList)
			{
				packet.UserData = m_uniqueId++;
			}
			packet.CmdType = CmdType.WM_CMDTYPE_API_REQUEST;
			packet.CmdId = p_commandID;
			packet.PayloadSize = (uint)p_param.Length;
			packet.Payload = p_param;

			CoreResponse wait = new CoreResponse(packet.UserData, true);

			lock (m_lockWaitList)
			{
				m_waitList.Add(wait);
			}

			MbmDbg.Logg(Severity.Verbose, Block.API, "WMCoreConnection.SendAsyncRequest", p_commandID + " Send");

			lock (lockObj)
			{
				m_sock.Send(packet.BuildMessage());
			}

			MbmDbg.Logg(Severity.Info, Block.API, "WMCoreConnection.SendAsyncRequest", p_commandID + " Sent");

			err = (int)Errors.NO_ERROR;
			// The returned id is the UserData that the async response will carry back to the event
			// handler.
			return (int)packet.UserData;
		}
	}
}
