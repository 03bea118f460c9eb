// The gateway's plain stand-in, started on its own: listens on http://127.0.0.1:PORT (the port from
// the first argument, a free one without it), prints its URL and serves until the process is
// stopped (Ctrl+C).
using System;
using System.Threading;

namespace GatewayStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            var gateway = new Gateway();
            gateway.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
            Console.WriteLine(gateway.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
