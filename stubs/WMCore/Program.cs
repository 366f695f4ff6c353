// Stand-in for the WMCore service (the Windows service the library's WMCore back end talks to
// over loopback TCP). This file: the console program. Arguments are settings, "key=value", or
// paths of settings files holding such lines (see ModemState.Load); it serves until Ctrl+C.
using System;
using System.Threading;

namespace WMCore
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            ModemState modem = new ModemState();
            try
            {
                modem.Load(args);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };

            using (WMCoreService service = new WMCoreService(modem))
            {
                service.Start();
                Console.WriteLine("WMCore stand-in listening on 127.0.0.1:{0}", service.Port);
                stop.WaitOne();
            }
            return 0;
        }
    }
}
