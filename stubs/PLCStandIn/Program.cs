// Stand-in for the PLC itself: runs PLCStandIn by hand. Usage: mono PLCStandIn.exe <port> [iapport] [plctype]
using System;

namespace StandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port, iap = 9999, type = 1;
            if (args.Length < 1 || !int.TryParse(args[0], out port)
                || (args.Length > 1 && !int.TryParse(args[1], out iap))
                || (args.Length > 2 && !int.TryParse(args[2], out type)))
            {
                Console.Error.WriteLine("usage: PLCStandIn.exe <port> [iapport(0=none)] [plctype]");
                return 2;
            }
            var plc = new PLCStandIn(port, iap, (ushort)type);
            plc.Log = Console.WriteLine;
            plc.Start();
            Console.WriteLine("PLC stand-in listening on 127.0.0.1:{0} (TCP+UDP), IAP port {1}; Enter quits.", plc.Port, iap);
            // With no console input (run in the background) it serves until killed.
            if (Console.ReadLine() == null) System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            plc.Stop();
            return 0;
        }
    }
}
