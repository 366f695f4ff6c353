/*
 * Runs WMCoreConnection against a loopback TcpListener on a port the OS picks. The constructor
 * writes that port to the registry, opens the connection and accepts its socket, so each test
 * starts with one live link, and Dispose closes all three. ReceiveRequest reads one whole request
 * so a test can read header fields from it and answer by hand. SendSyncRequest blocks until its
 * reply arrives or the link drops, so each test calls it on its own thread and answers from the
 * test thread.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Calvalin.Mbm.Connection;
using Calvalin.Mbm.Internal;
using Xunit;

namespace Calvalin.MBM.Tests.Wire
{
    /// <summary>
    /// Tests that use the WMCore port of the registry run one at a time.
    /// </summary>
    [CollectionDefinition("WMCore port", DisableParallelization = true)]
    public class WMCorePortCollection
    {
        /// <summary>
        /// Points the library at a service listening on this machine.
        /// </summary>
        public static void SetPort(int port)
        {
            // CreateSubKey opens the key or creates it if it is missing; writing under
            // LocalMachine needs administrator rights.
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WMCore"))
            {
                key.SetValue("Port", port, Microsoft.Win32.RegistryValueKind.DWord);
            }
        }
    }

    /// <summary>
    /// WMCoreConnection and EventHandler against a loopback socket that plays the service.
    /// </summary>
    [Collection("WMCore port")]
    public class WMCoreConnectionTests : IDisposable
    {
        /// <summary>
        /// Port 0 makes the OS pick a free port, read back from LocalEndpoint in the constructor.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly WMCoreConnection connection = new WMCoreConnection();
        private Socket service;

        public WMCoreConnectionTests()
        {
            listener.Start();
            WMCorePortCollection.SetPort(((IPEndPoint)listener.LocalEndpoint).Port);
            // The listener is started before this, so the connect lands in its backlog and the
            // AcceptSocket call below returns at once.
            Assert.True(connection.OpenWMCoreConnection());
            service = listener.AcceptSocket();
        }

        public void Dispose()
        {
            connection.CloseWMCoreConnection();
            service.Close();
            listener.Stop();
        }

        private byte[] ReceiveRequest()
        {
            // The 28-byte header is seven 32-bit words, laid out as WireFormatTests.Reply writes
            // them, with the payload length last, at offset 24.
            byte[] header = new byte[28];
            int read = 0;
            while (read < header.Length)
            {
                // Receive can return fewer bytes than asked, so reading loops until the header is
                // full.
                read += service.Receive(header, read, header.Length - read, SocketFlags.None);
            }
            // The payload is read and dropped so the next read starts at the next header.
            byte[] payload = new byte[BitConverter.ToUInt32(header, 24)];
            for (read = 0; read < payload.Length; )
            {
                read += service.Receive(payload, read, payload.Length - read, SocketFlags.None);
            }
            return header;
        }

        [Fact]
        public void ReplyIsMatchedByUserDataAndHandsBackTheRawError()
        {
            int err = 0;
            uint wmCoreError = 0;
            byte[] reply = null;
            // Only this thread waits for the reply, and the lambda copies the payload back into
            // reply.
            Thread caller = new Thread(() => reply = connection.SendSyncRequest(ref err, CommandId.WM_CMD_CUSTOM_AT_COMMAND, new byte[] { 1, 2, 3 }, ref wmCoreError));
            caller.Start();

            byte[] request = ReceiveRequest();
            // The request's user data, at offset 16, is what the connection matches a reply
            // against.
            uint userData = BitConverter.ToUInt32(request, 16);
            Assert.Equal((uint)CommandId.WM_CMD_CUSTOM_AT_COMMAND, BitConverter.ToUInt32(request, 8));
            // A reply to another request is not taken for this one.
            service.Send(WireFormatTests.Reply(CmdType.WM_CMDTYPE_CORE_RESPONSE, CommandId.WM_CMD_CUSTOM_AT_COMMAND, userData + 100, 0, new byte[] { 9, 9, 9, 9 }));
            // The matching reply carries a core error; the caller gets the payload, the error
            // mapped to an API code in err, and the raw code in wmCoreError.
            service.Send(WireFormatTests.Reply(CmdType.WM_CMDTYPE_CORE_RESPONSE, CommandId.WM_CMD_CUSTOM_AT_COMMAND, userData,
                (uint)WMCoreErrors.WM_CME16_INCORRECT_PASSWORD, new byte[] { 5, 6, 7, 8 }));

            // The 5-second limit makes a request that never returns fail the test instead of
            // hanging it.
            Assert.True(caller.Join(5000));
            Assert.Equal(new byte[] { 5, 6, 7, 8 }, reply);
            Assert.Equal((int)Errors.INCORRECT_PASSWORD, err);
            Assert.Equal((uint)WMCoreErrors.WM_CME16_INCORRECT_PASSWORD, wmCoreError);
        }

        [Fact]
        public void LostServiceEndsAWaitingRequest()
        {
            int err = 0;
            Thread caller = new Thread(() => connection.SendSyncRequest(ref err, CommandId.WM_CMD_GET_IMEI));
            caller.Start();
            ReceiveRequest();

            // Closing the socket here is the only thing that can release the caller, since no
            // reply is ever sent.
            service.Close();

            Assert.True(caller.Join(5000));
            // Only a nonzero error is required, not a particular code.
            Assert.NotEqual((int)Errors.NO_ERROR, err);
            // The read thread may still be closing its side after it released the waiter.
            for (int i = 0; i < 20 && connection.IsOpen; i++)
            {
                // This waits at most 20 × 100 ms = 2 s and asserts nothing, only giving the close
                // time to finish before Dispose.
                Thread.Sleep(100);
            }
        }
    }
}
