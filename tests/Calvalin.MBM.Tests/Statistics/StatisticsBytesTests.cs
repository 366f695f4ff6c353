/*
 * Checks that ConnectionStatisticsEvent reports byte counts and rates that grow with real traffic.
 * The registry names the loopback interface as the NDIS device, and a background thread sends 64
 * KB blocks over a loopback TCP connection. The test then waits for an event whose counts have
 * grown by at least one block since the first non-zero counts, with both rates above zero. The
 * finally block undoes everything in order: it stops the traffic thread, disposes the device,
 * stops the service and the listener, and removes the registry value.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Calvalin.MBM.Tests.Wire;
using Microsoft.Win32;
using Xunit;
using Xunit.Abstractions;

namespace Calvalin.MBM.Tests.Statistics
{
    /// <summary>
    /// Byte counts and rates of ConnectionStatisticsEvent come from a real interface (loopback, through
    /// the iphlpapi stand-in), which carries this test's own traffic.
    /// </summary>
    [Collection("WMCore port")]
    public class StatisticsBytesTests
    {
        private readonly ITestOutputHelper output;

        public StatisticsBytesTests(ITestOutputHelper output)
        {
            this.output = output;
        }

        private static int FreePort()
        {
            // Port 0 lets the OS pick a free port, which is read and released again before the
            // service binds it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void LoopbackTrafficShowsAsGrowingBytesAndRates()
        {
            const int Block = 64 * 1024;
            WMCore.ModemState modem = new WMCore.ModemState();
            modem.Load(new[] { "pinlock=off", "apn=internet" });
            // The port is set before the service is created and before GetDeviceInterface, the
            // same order WMCoreDevice uses.
            WMCorePortCollection.SetPort(FreePort());
            // The bytes thread reads the list once, when StartNotify creates it.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WMCore"))
            {
                // "lo" names the loopback interface, so its counters include the traffic from the
                // thread below.
                key.SetValue("NdisDeviceList", new[] { "lo" }, RegistryValueKind.MultiString);
            }
            // The sink also takes an ephemeral port; the traffic thread reads that port from
            // LocalEndpoint.
            TcpListener sink = new TcpListener(IPAddress.Loopback, 0);
            WMCore.WMCoreService service = new WMCore.WMCoreService(modem);
            IDevice device = null;
            Thread traffic = null;
            bool stop = false;
            // Events arrive on the client's thread, so seen is only touched under its lock.
            List<ConnectionStatisticsEventArgs> seen = new List<ConnectionStatisticsEventArgs>();
            ManualResetEvent grown = new ManualResetEvent(false);
            try
            {
                sink.Start();
                service.Start();
                device = Device.GetDeviceInterface();
                Assert.Equal("Calvalin.Mbm.Device.WMCoreClient", device.GetType().FullName);
                device.RegisterCallback(EventType.ConnectionStatisticsEvent, (sender, e) =>
                {
                    lock (seen)
                    {
                        output.WriteLine("Rx {0} Tx {1} RxRate {2} TxRate {3} ms {4}", e.RxBytes, e.TxBytes, e.RxRate, e.TxRate, e.Milliseconds);
                        seen.Add(e);
                        // The first event with both counts non-zero is the baseline. For example,
                        // with a baseline of Rx 1000 and Tx 800, the event must show Rx at least
                        // 66536 and Tx at least 66336.
                        ConnectionStatisticsEventArgs first = seen.Find(s => s.RxBytes > 0 && s.TxBytes > 0);
                        // Grown by at least one of our blocks since the first non-zero counts, with rates.
                        if (first != null && e.RxBytes >= first.RxBytes + Block && e.TxBytes >= first.TxBytes + Block
                            && e.RxRate > 0 && e.TxRate > 0)
                        {
                            grown.Set();
                        }
                    }
                });
                // Notification starts before Open and Connect, so the bytes thread already has the
                // device list when the connection comes up.
                Assert.Equal(0, device.StartNotify(EventType.ConnectionStatisticsEvent));
                Assert.Equal(0, device.Open());
                Assert.Equal(0, device.Connect(ConnectionType.Ndis));

                // Our own loopback traffic: a 64 KB block every 50 ms, for at most 30 s.
                traffic = new Thread(() =>
                {
                    using (TcpClient client = new TcpClient())
                    {
                        // Connect completes against the listen backlog, so this single thread can
                        // then accept its own connection.
                        client.Connect(IPAddress.Loopback, ((IPEndPoint)sink.LocalEndpoint).Port);
                        using (Socket receiver = sink.AcceptSocket())
                        {
                            byte[] data = new byte[Block];
                            Stopwatch clock = Stopwatch.StartNew();
                            // Three limits stop the loop: 600 blocks (about 39 MB), the stop flag,
                            // or 30 s on the clock.
                            for (int i = 0; i < 600 && !stop && clock.ElapsedMilliseconds < 30000; i++)
                            {
                                client.GetStream().Write(data, 0, data.Length);
                                // Receive may return fewer bytes than asked, so the loop reads
                                // until the whole block is back. Each block therefore shows up in
                                // both Tx and Rx.
                                for (int read = 0; read < data.Length; )
                                {
                                    read += receiver.Receive(data, read, data.Length - read, SocketFlags.None);
                                }
                                // The 50 ms pause gives about 20 blocks a second, roughly 1.3 MB/s
                                // each way.
                                Thread.Sleep(50);
                            }
                        }
                    }
                }) { IsBackground = true };
                traffic.Start();

                // The failure message includes how many events arrived.
                Assert.True(grown.WaitOne(30000), "no growing byte counts with rates; events: " + seen.Count);
                Assert.Equal(0, device.Disconnect());
            }
            finally
            {
                stop = true;
                if (traffic != null)
                {
                    // Setting stop ends the loop at its next check. The join waits at most 5 s,
                    // and as a background thread it does not hold the process open.
                    traffic.Join(5000);
                }
                if (device != null)
                {
                    device.Dispose();
                }
                service.Stop();
                sink.Stop();
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WMCore"))
                {
                    // Passing false means a missing value raises no exception.
                    key.DeleteValue("NdisDeviceList", false);
                }
            }
        }
    }
}
