// Stand-in for the REST services the connectors call (see the README): one ASP.NET minimal API bound to 127.0.0.1,
// one file per service. Each service answers under its own path prefix, keeps what it is sent, and answers from it;
// data that the real service would originate is put in through the service's own input routes.
using System;

namespace RestStandIn
{
    public static class Program
    {
        public static void Main(string[] args) {
            if (args.Length != 1 || !int.TryParse(args[0], out int port)) {
                Console.Error.WriteLine("usage: RestStandIn <port>");
                Environment.ExitCode = 2;
                return;
            }
            using (var host = StandIn.Start(port)) {
                Console.WriteLine($"RestStandIn listening on {host.BaseUrl}");
                foreach (var service in host.Services) Console.WriteLine($"  {host.BaseUrl}/{service.Prefix}");
                host.WaitForShutdown();
            }
        }
    }
}
