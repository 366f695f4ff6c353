using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Calvalin.MBM.Tests.Wire;
using Xunit;

namespace Calvalin.MBM.Tests.WMCoreJobs
{
    /// <summary>
    /// The WMCore stand-in, started in-process on a free port that is set in the registry, and the
    /// device Device.GetDeviceInterface() gives for it. Settings are the stand-in's key=value ones.
    /// Tests using it belong to the "WMCore port" collection.
    /// </summary>
    internal sealed class WMCoreDevice : IDisposable
    {
        public readonly global::WMCore.WMCoreService Service;
        public readonly IDevice Device;
        /// <summary>Every ConnectionStatusEvent, from Open() on.</summary>
        public readonly Recorder<ConnectionStatusEventArgs> Connection = new Recorder<ConnectionStatusEventArgs>();

        public WMCoreDevice(params string[] settings)
        {
            Device = Calvalin.MBM.Device.GetDeviceInterface();
            Assert.Equal("Calvalin.Mbm.Device.WMCoreClient", Device.GetType().FullName);
            global::WMCore.ModemState modem = new global::WMCore.ModemState();
            modem.Load(settings);
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            WMCorePortCollection.SetPort(((IPEndPoint)probe.LocalEndpoint).Port);
            probe.Stop();
            Service = new global::WMCore.WMCoreService(modem);
            Service.Start();
            Device.RegisterCallback(EventType.ConnectionStatusEvent, new ConnectionStatusEventhandler(Connection.Add));
        }

        public global::WMCore.ModemState Modem
        {
            get { return Service.Modem; }
        }

        /// <summary>
        /// Registers a recorder for an event (through the RegisterCallback overload of its
        /// handler type) and starts its notification.
        /// </summary>
        public Recorder<T> Listen<T>(EventType type) where T : class
        {
            Recorder<T> recorder = new Recorder<T>();
            MethodInfo register = typeof(IDevice).GetMethods().First(m => m.Name == "RegisterCallback"
                && m.GetParameters()[1].ParameterType.GetMethod("Invoke").GetParameters()[1].ParameterType == typeof(T));
            Delegate handler = Delegate.CreateDelegate(register.GetParameters()[1].ParameterType, recorder, "Add");
            Assert.Equal(0, register.Invoke(Device, new object[] { type, handler }));
            Assert.Equal(0, Device.StartNotify(type));
            return recorder;
        }

        /// <summary>
        /// Opens the device and waits for the end of the status report that Open asks for (the
        /// stand-in reports the connection last).
        /// </summary>
        public IDevice Open()
        {
            Assert.Equal(0, Device.StartNotify(EventType.ConnectionStatusEvent));
            Assert.Equal(0, Device.Open());
            Connection.WaitFor(e => true);
            return Device;
        }

        public void Dispose()
        {
            Device.Dispose();
            Service.Stop();
        }
    }

    /// <summary>
    /// Keeps the arguments of one event. Handlers: new XEventhandler(recorder.Add).
    /// </summary>
    internal sealed class Recorder<T> where T : class
    {
        private readonly List<T> m_seen = new List<T>();

        public void Add(object sender, T e)
        {
            lock (m_seen)
            {
                m_seen.Add(e);
                Monitor.PulseAll(m_seen);
            }
        }

        /// <summary>The first recorded event that matches, waiting up to 10 s for it.</summary>
        public T WaitFor(Predicate<T> match)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            lock (m_seen)
            {
                T found;
                while ((found = m_seen.Find(match)) == null)
                {
                    TimeSpan left = end - DateTime.UtcNow;
                    Assert.True(left > TimeSpan.Zero, "No matching " + typeof(T).Name + " within 10 s");
                    Monitor.Wait(m_seen, left);
                }
                return found;
            }
        }

        public int Count
        {
            get { lock (m_seen) return m_seen.Count; }
        }

        public void Clear()
        {
            lock (m_seen)
            {
                m_seen.Clear();
            }
        }
    }
}
