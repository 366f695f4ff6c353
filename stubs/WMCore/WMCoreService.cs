// Stand-in for the WMCore service (the Windows service the library's WMCore back end talks to
// over loopback TCP). This file: the transport. It listens on 127.0.0.1 at the port of the
// registry value HKLM\SOFTWARE\WMCore\Port (default 16709), reads 28-byte-header requests,
// answers each on its own connection and sends events to every connection.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Calvalin.Mbm.Internal;
using Microsoft.Win32;

namespace WMCore
{
    /// <summary>
    /// The service. Start() listens and answers from Modem; Stop() closes every connection.
    /// Tests can run it in-process.
    /// </summary>
    public class WMCoreService : IDisposable
    {
        public const int DefaultPort = 16709;

        internal const int HeaderLength = 28;
        internal const uint Magic = 0x216A6548; // "Hej!"

        private readonly Commands m_commands;
        private readonly List<ClientConnection> m_connections = new List<ClientConnection>();
        private readonly Queue<KeyValuePair<int, Action>> m_later = new Queue<KeyValuePair<int, Action>>();
        private TcpListener m_listener;
        private Thread m_acceptThread;
        private Thread m_laterThread;
        private volatile bool m_running;

        public WMCoreService() : this(new ModemState())
        {
        }

        public WMCoreService(ModemState modem)
        {
            Modem = modem;
            m_commands = new Commands(this, modem);
        }

        /// <summary>
        /// The simulated modem. Lock it while changing it from another thread.
        /// </summary>
        public ModemState Modem { get; private set; }

        /// <summary>
        /// The port listened on, read from the registry at Start().
        /// </summary>
        public int Port { get; private set; }

        public void Start()
        {
            Port = ReadPort();
            m_listener = new TcpListener(IPAddress.Loopback, Port);
            m_listener.Start();
            m_running = true;
            m_acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "WMCore accept" };
            m_acceptThread.Start();
            m_laterThread = new Thread(LaterLoop) { IsBackground = true, Name = "WMCore events" };
            m_laterThread.Start();
        }

        public void Stop()
        {
            if (!m_running)
                return;
            m_running = false;
            m_listener.Stop();
            m_commands.Stop();
            ClientConnection[] connections;
            lock (m_connections)
            {
                connections = m_connections.ToArray();
            }
            foreach (ClientConnection connection in connections)
            {
                connection.Close();
            }
            lock (m_later)
            {
                m_later.Clear();
                Monitor.PulseAll(m_later);
            }
            m_acceptThread.Join();
            m_laterThread.Join();
        }

        public void Dispose()
        {
            Stop();
        }

        #region Stimuli from outside the modem
        /// <summary>
        /// Sends the whole device state as events, as after WM_CMD_REQUEST_STATUS_REPORT. Use it
        /// after changing Modem (W_DISABLE, SIM inserted, module available, ...).
        /// </summary>
        public void ReportStatus()
        {
            lock (Modem)
            {
                m_commands.ReportStatus();
            }
        }

        /// <summary>
        /// A text message arrives from the network.
        /// </summary>
        public void ReceiveSms(string from, string text)
        {
            lock (Modem)
            {
                m_commands.ReceiveSms(from, text);
            }
        }

        /// <summary>
        /// A message arrives as a PDU (hex, SMSC part first), as a modem in PDU mode keeps it.
        /// </summary>
        public void ReceiveSmsPdu(string pdu)
        {
            lock (Modem)
            {
                m_commands.ReceiveSmsPdu(pdu);
            }
        }

        /// <summary>
        /// The network asks to locate the device (SUPL network-initiated request). Returns the
        /// message id that VerifySuplNotification answers.
        /// </summary>
        public int NotifySupl(string requestorId, string clientName)
        {
            lock (Modem)
            {
                return m_commands.NotifySupl(requestorId, clientName);
            }
        }

        /// <summary>
        /// A firmware upgrade to targetConfig is offered; the user must confirm it.
        /// </summary>
        public void OfferUpgrade(string targetConfig)
        {
            lock (Modem)
            {
                m_commands.OfferUpgrade(targetConfig);
            }
        }
        #endregion

        private static int ReadPort()
        {
            int port = DefaultPort;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WMCore"))
            {
                if (key != null && key.GetValue("Port") is int value)
                {
                    port = value;
                }
            }
            return port;
        }

        private void AcceptLoop()
        {
            while (m_running)
            {
                Socket socket;
                try
                {
                    socket = m_listener.AcceptSocket();
                }
                catch (SocketException)
                {
                    break;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                ClientConnection connection = new ClientConnection(this, socket);
                lock (m_connections)
                {
                    m_connections.Add(connection);
                }
                connection.Start();
            }
        }

        /// <summary>
        /// Runs action delayMs after the previous scheduled action, on one thread and under the
        /// modem lock. The client handles each event on a thread of its own, so events that
        /// depend on each other are spaced this way.
        /// </summary>
        internal void Later(int delayMs, Action action)
        {
            lock (m_later)
            {
                m_later.Enqueue(new KeyValuePair<int, Action>(delayMs, action));
                Monitor.PulseAll(m_later);
            }
        }

        private void LaterLoop()
        {
            while (m_running)
            {
                KeyValuePair<int, Action> next;
                lock (m_later)
                {
                    while (m_running && m_later.Count == 0)
                    {
                        Monitor.Wait(m_later);
                    }
                    if (!m_running)
                        break;
                    next = m_later.Dequeue();
                }
                Thread.Sleep(next.Key);
                lock (Modem)
                {
                    if (m_running)
                        next.Value();
                }
            }
        }

        /// <summary>
        /// Sends an event to every connection.
        /// </summary>
        internal void Broadcast(CommandId eventId, byte[] payload)
        {
            byte[] frame = Frame(CmdType.WM_CMDTYPE_CORE_EVENT, eventId, 0, 0, payload);
            lock (m_connections)
            {
                foreach (ClientConnection connection in m_connections)
                {
                    connection.Send(frame);
                }
            }
        }

        internal void Handle(ClientConnection connection, CommandId cmdId, uint userData, byte[] payload)
        {
            lock (Modem)
            {
                m_commands.Handle(new Request(connection, cmdId, userData, payload));
            }
        }

        internal void Remove(ClientConnection connection)
        {
            lock (m_connections)
            {
                m_connections.Remove(connection);
            }
        }

        /// <summary>
        /// Header (magic, type, id, reserved, user data, error, size), then the payload padded to
        /// a multiple of 4.
        /// </summary>
        internal static byte[] Frame(CmdType type, CommandId cmdId, uint userData, uint error, byte[] payload)
        {
            PayloadWriter frame = new PayloadWriter()
                .Word(Magic).Word((uint)type).Word((uint)cmdId).Word(0).Word(userData).Word(error);
            PayloadWriter body = new PayloadWriter().Bytes(payload).Pad();
            return frame.Word(body.Length).Bytes(body.ToArray()).ToArray();
        }
    }

    /// <summary>
    /// One client socket: a reader thread, and whole frames written under one lock.
    /// </summary>
    internal class ClientConnection
    {
        private readonly WMCoreService m_service;
        private readonly Socket m_socket;
        private readonly object m_writeLock = new object();
        private Thread m_reader;

        internal ClientConnection(WMCoreService service, Socket socket)
        {
            m_service = service;
            m_socket = socket;
            m_socket.NoDelay = true;
        }

        internal void Start()
        {
            m_reader = new Thread(ReadLoop) { IsBackground = true, Name = "WMCore connection" };
            m_reader.Start();
        }

        internal void Send(byte[] frame)
        {
            lock (m_writeLock)
            {
                try
                {
                    m_socket.Send(frame);
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        /// <summary>
        /// Says goodbye first and reads on until the client has closed its end too: closing over
        /// a request not yet read would reset the connection instead.
        /// </summary>
        internal void Close()
        {
            try
            {
                m_socket.Shutdown(SocketShutdown.Send);
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            if (m_reader != null && m_reader != Thread.CurrentThread)
            {
                m_reader.Join(2000);
            }
            m_socket.Close();
        }

        private void ReadLoop()
        {
            try
            {
                byte[] header = new byte[WMCoreService.HeaderLength];
                while (ReadExactly(header))
                {
                    PayloadReader reader = new PayloadReader(header);
                    uint magic = reader.Word();
                    CmdType type = (CmdType)reader.Word();
                    CommandId cmdId = (CommandId)reader.Word();
                    reader.Word();
                    uint userData = reader.Word();
                    reader.Word();
                    uint size = reader.Word();
                    if (magic != WMCoreService.Magic)
                        break;
                    byte[] payload = new byte[size];
                    if (!ReadExactly(payload))
                        break;
                    // The client only sends API requests.
                    if (type == CmdType.WM_CMDTYPE_API_REQUEST)
                    {
                        m_service.Handle(this, cmdId, userData, payload);
                    }
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            m_service.Remove(this);
            Close();
        }

        private bool ReadExactly(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = m_socket.Receive(buffer, read, buffer.Length - read, SocketFlags.None);
                if (n == 0)
                    return false;
                read += n;
            }
            return true;
        }
    }

    /// <summary>
    /// A request, answered once with Reply (now or, for the slow ones, later).
    /// </summary>
    internal class Request
    {
        private readonly ClientConnection m_connection;

        internal Request(ClientConnection connection, CommandId cmdId, uint userData, byte[] payload)
        {
            m_connection = connection;
            CmdId = cmdId;
            UserData = userData;
            Payload = new PayloadReader(payload);
        }

        internal CommandId CmdId { get; private set; }
        internal uint UserData { get; private set; }
        internal PayloadReader Payload { get; private set; }

        /// <summary>
        /// error is a raw WMCoreErrors code; the response echoes the command id and user data.
        /// </summary>
        internal void Reply(WMCoreErrors error, byte[] payload)
        {
            m_connection.Send(WMCoreService.Frame(CmdType.WM_CMDTYPE_CORE_RESPONSE, CmdId, UserData, (uint)error, payload));
        }
    }
}
