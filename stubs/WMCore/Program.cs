// Stand-in for the WMCore service (the Windows service the library's WMCore back end talks to
// over loopback TCP). This file: the console program. Arguments are settings, "key=value", or
// paths of settings files holding such lines (see ModemState.Load); it serves until it is
// stopped (Ctrl+C or a kill).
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

            WMCoreService service = new WMCoreService(modem);
            service.Start();
            Console.WriteLine("WMCore stand-in listening on 127.0.0.1:{0}", service.Port);
            // Ctrl+C or a kill ends the process, and with it the connections.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
