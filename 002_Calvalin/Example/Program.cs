// Runs a handful of jobs on the modem that Device.GetDeviceInterface() gives: verify the PIN, add
// and select a profile with an APN, connect, read the IP address and statistics, send a text,
// list the messages, disconnect, close. Prints each result and each event.
// Usage: Example.exe PIN APN NUMBER TEXT
using System;
using System.Threading;
using Calvalin.MBM;

namespace Calvalin.Example
{
    /// <summary>
    /// Static signals link the device callbacks to Run: each callback sets an event, and Run waits
    /// on it with a timeout before the step that depends on it.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Set by the network status callback only when the event reports service; Run gives it 10
        /// s after the PIN step.
        /// </summary>
        private static readonly ManualResetEvent Registered = new ManualResetEvent(false);
        private static readonly ManualResetEvent Connected = new ManualResetEvent(false);
        /// <summary>
        /// Set only on a Disconnected status that comes after Connected was set, so a Disconnected
        /// report before any connection does not release the final wait.
        /// </summary>
        private static readonly ManualResetEvent Disconnected = new ManualResetEvent(false);
        /// <summary>
        /// Set once a statistics event reports at least 2000 ms connected, so the data counters are
        /// read after some connected time.
        /// </summary>
        private static readonly ManualResetEvent Counted = new ManualResetEvent(false);
        private static readonly ManualResetEvent Sent = new ManualResetEvent(false);
        private static readonly ManualResetEvent Received = new ManualResetEvent(false);

        /// <summary>
        /// Returns 2 when the argument count is wrong, 1 when Open fails, otherwise 0; callbacks
        /// and their notifications are set up before Open.
        /// </summary>
        private static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("Usage: Example.exe PIN APN NUMBER TEXT");
                return 2;
            }
            string pin = args[0], apn = args[1], number = args[2], text = args[3];

            IDevice device = Device.GetDeviceInterface();
            Console.WriteLine("Device: {0}", device.GetType().Name);
            RegisterEvents(device);

            int err = device.Open();
            Show("Open", err);
            // An Open failure returns at once, without Close or Dispose.
            if (err != 0)
                return 1;
            // Statistics start from the modem's accumulated totals, which need an open device.
            device.StartNotify(EventType.ConnectionStatisticsEvent);
            // The finally block closes and disposes the device even when Run throws; the exception
            // still leaves Main afterwards.
            try
            {
                Run(device, pin, apn, number, text);
            }
            finally
            {
                device.Close();
                device.Dispose();
                Console.WriteLine("Closed");
            }
            return 0;
        }

        /// <summary>
        /// Each step prints its error code but does not stop the sequence, and every wait has a
        /// timeout, so the run continues when an event never arrives.
        /// </summary>
        private static void Run(IDevice device, string pin, string apn, string number, string text)
        {
            int err = 0;
            LockType sim = device.GetSIMLockState(ref err);
            Show("SIM lock state: " + sim, err);
            // The PIN is sent only when the SIM reports a PIN lock; in any other state it is not
            // used.
            if (sim == LockType.Pin)
            {
                Show("Verify PIN", device.SIMVerify(SimUnlockType.Pin, pin, null));
            }
            // WaitOne returns false on timeout, which prints the "Not registered" line instead.
            Console.WriteLine(Registered.WaitOne(10000) ? "Registered" : "Not registered within 10 s");

            Profile profile = new Profile { profileName = "Example", apn = apn };
            int id = device.AddProfile(profile, ref err);
            Show("Add profile " + id + " (APN " + apn + ")", err);
            Show("Select profile " + id, device.SetCurrentProfile(id));

            Show("Connect", device.Connect(ConnectionType.Ndis));
            // Without a Connected event within 10 s, the IP, DNS and counter reads are skipped,
            // but the text message is still sent.
            if (Connected.WaitOne(10000))
            {
                err = 0;
                string ip = device.GetIPAddress(ref err);
                Show("IP address: " + ip, err);
                // Both start empty because ref arguments must be assigned before the call.
                string dns1 = "", dns2 = "";
                err = device.GetDNSAddress(ref dns1, ref dns2);
                Show("DNS: " + dns1 + " " + dns2, err);
                // The result of this wait is ignored; the counters are read either way, after at
                // most 5 s.
                Counted.WaitOne(5000);
                DataCount count = device.GetDataCounters(ref err);
                Show(string.Format("Data counters: {0} ms, {1} bytes received, {2} bytes sent", count.Milliseconds, count.RxBytes, count.TxBytes), err);
            }

            err = 0;
            int reference = device.SendSMS(new SMSContent { phoneNumber = number, text = text }, ref err);
            Show("Send SMS to " + number + ", delivery reference " + reference, err);
            Sent.WaitOne(10000);
            Received.WaitOne(3000); // a text to the modem's own number comes back
            foreach (SMSContent sms in device.GetSMSList(ref err))
            {
                Console.WriteLine("  SMS {0} [{1}] {2}: {3}", sms.index, sms.smsStatus, sms.phoneNumber, sms.text);
            }
            Show("List SMS", err);

            Show("Disconnect", device.Disconnect());
            Disconnected.WaitOne(10000);
            AccumulativeStatistics total = device.GetAccumulativeStatistics(ref err);
            Show(string.Format("Accumulated: {0} ms, {1} bytes received, {2} bytes sent", total.Milliseconds, total.RxBytes, total.TxBytes), err);
        }

        /// <summary>
        /// The handlers run on whatever thread the device raises events on, so they only print and
        /// set the shared signals.
        /// </summary>
        private static void RegisterEvents(IDevice device)
        {
            device.RegisterCallback(EventType.DeviceInsertedEvent, (object s, DeviceInsertedEventArgs e) =>
                Event("device inserted: {0}", e.IsInserted));
            device.RegisterCallback(EventType.RadioEvent, (object s, RadioEventArgs e) =>
                Event("radio on: {0}, {1}", e.IsOn, e.RAT));
            device.RegisterCallback(EventType.SIMLockStatusEvent, (object s, SIMLockStatusEventArgs e) =>
                Event("SIM: {0}", e.Lock));
            device.RegisterCallback(EventType.NetworkStatusEvent, (object s, NetworkStatusEventArgs e) =>
            {
                Event("network: {0} {1} {2}", e.Registration, e.OperatorName, e.Service);
                if (e.HasService)
                    Registered.Set();
            });
            device.RegisterCallback(EventType.ConnectionStatusEvent, (object s, ConnectionStatusEventArgs e) =>
            {
                Event("connection: {0} {1}", e.State, e.IPAddress);
                // Connected.WaitOne(0) tests the signal without blocking. For example,
                // Disconnected after Connected sets the signal, but Disconnected first does not.
                if (e.State == ConnectionState.Connected)
                    Connected.Set();
                else if (e.State == ConnectionState.Disconnected && Connected.WaitOne(0))
                    Disconnected.Set();
            });
            device.RegisterCallback(EventType.ConnectionStatisticsEvent, (object s, ConnectionStatisticsEventArgs e) =>
            {
                Event("statistics: {0} ms connected, {1} ms accumulated", e.Milliseconds, e.AccumulateTime);
                // A report of 1500 ms leaves Counted unset; 2000 ms or more sets it.
                if (e.Milliseconds >= 2000)
                    Counted.Set();
            });
            device.RegisterCallback(EventType.SMSSentEvent, (object s, SMSSentEventArgs e) =>
            {
                Event("SMS sent: {0}, delivery reference {1}, message reference {2}", e.WasSentSuccessfull, e.DeliveryReference, e.MessageReference);
                Sent.Set();
            });
            device.RegisterCallback(EventType.SMSRecivedEvent, (object s, SMSRecivedEventArgs e) =>
            {
                Event("SMS received from {0}: {1}", e.SMS.phoneNumber, e.SMS.text);
                Received.Set();
            });

            // The statistics event is left out here; Main starts it after Open.
            foreach (EventType type in new[] { EventType.DeviceInsertedEvent, EventType.RadioEvent, EventType.SIMLockStatusEvent,
                EventType.NetworkStatusEvent, EventType.ConnectionStatusEvent, EventType.SMSSentEvent, EventType.SMSRecivedEvent })
            {
                device.StartNotify(type);
            }
        }

        /// <summary>
        /// With err 0 only the text is printed; otherwise the number and its Errors name are added,
        /// and a value Errors does not define prints as its number.
        /// </summary>
        private static void Show(string what, int err)
        {
            Console.WriteLine(err == 0 ? what : what + " -> error " + err + " " + (Errors)err);
        }

        private static void Event(string format, params object[] values)
        {
            // The prefix is joined to the format, so the values fill the caller's placeholders.
            Console.WriteLine("  event " + format, values);
        }
    }
}
