using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Calvalin.Mbm.Device;
using Calvalin.Mbm.Profile;
using Calvalin.MBM.Tests.Wire;
using MbnApi;
using WMCore;
using Xunit;

namespace Calvalin.MBM.Tests.Win7
{
    /// <summary>
    /// A Windows 7 client reached through Device, over a fresh simulated modem and, for the calls
    /// the client hands to the WMCore service, an in-process WMCore stand-in. Every test that
    /// uses it runs in the "WMCore port" collection: the device, the modem and the port are
    /// process-wide.
    /// </summary>
    [Collection("WMCore port")]
    public abstract class Win7Device : IDisposable
    {
        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "calvalin-w7-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        protected SimulatedModem Modem { get { return SimulatedModem.Instance; } }

        /// <summary>The WMCore stand-in, started by Open.</summary>
        protected WMCoreService Service { get; private set; }

        /// <summary>The WMCore stand-in's state; change it before Open.</summary>
        protected ModemState Core { get; private set; }

        protected IDevice Device { get; private set; }

        protected Win7Device()
        {
            SimulatedModem.Instance.Reset();
            ProfileManager.UserDataPath = dataPath;
            Core = new ModemState { PinEnabled = false };
            Core.PowerUp();
        }

        /// <summary>
        /// Starts the WMCore stand-in and opens a client over the modem as set up so far;
        /// beforeOpen runs on the client before it is opened.
        /// </summary>
        protected void Open(bool extendedProfileManager = false, Action beforeOpen = null)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            WMCorePortCollection.SetPort(port);
            Service = new WMCoreService(Core);
            Service.Start();

            MBM.Device.SetDevice(new Win7Client(extendedProfileManager));
            Device = MBM.Device.GetDeviceInterface();
            if (beforeOpen != null)
            {
                beforeOpen();
            }
            Assert.Equal(0, Device.Open());
        }

        public virtual void Dispose()
        {
            // The service goes first, so no more of its events arrive while the client closes.
            if (Service != null)
            {
                Service.Stop();
            }
            try
            {
                if (Device != null)
                {
                    Device.Close();
                    Device.Dispose();
                }
            }
            finally
            {
                MBM.Device.SetDevice(null);
                SimulatedModem.Instance.Reset();
                if (Directory.Exists(dataPath))
                {
                    Directory.Delete(dataPath, true);
                }
            }
        }

        /// <summary>Events of one type as they arrive, after StartNotify for it.</summary>
        protected sealed class Events<T> where T : EventArgs
        {
            private readonly BlockingCollection<T> arrived = new BlockingCollection<T>();

            internal void Add(object sender, T e)
            {
                arrived.Add(e);
            }

            /// <summary>Events arrived and not yet taken.</summary>
            internal int Count
            {
                get { return arrived.Count; }
            }

            /// <summary>The next event that matches, skipping others; fails after the wait.</summary>
            internal T Next(Func<T, bool> match = null)
            {
                DateTime end = DateTime.UtcNow + Wait;
                T e;
                int skipped = 0;
                while (arrived.TryTake(out e, Remaining(end)))
                {
                    if (match == null || match(e))
                    {
                        return e;
                    }
                    skipped++;
                }
                throw new Xunit.Sdk.XunitException("No matching " + typeof(T).Name + " arrived (" + skipped + " others did)");
            }

            private static TimeSpan Remaining(DateTime end)
            {
                TimeSpan left = end - DateTime.UtcNow;
                return left < TimeSpan.Zero ? TimeSpan.Zero : left;
            }
        }
    }
}
