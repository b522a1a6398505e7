// Stands in for the MongoDB server that WebOrd (DynaOrdOrders, collection Jalvovik_Data.Webords_AI),
// Output (DynaOrdOutput, Jalvovik_Data.Webords) and WELTEZO (WELTEZOManager, Jalvovik_Data.CYRONOR_WELTEZOItems)
// reach through MongoDB.Driver. It speaks enough of the wire protocol for the driver's handshake, insert,
// find, update and delete, and keeps the documents it receives in memory, per database and collection.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace MongoStandIn
{
    public static class Program
    {
        /// <summary>
        /// Usage: MongoStandIn &lt;port&gt;. Listens on 127.0.0.1 until the process is interrupted or
        /// ended; port 0 takes a free port, and the port in use is printed. Clients connect with
        /// mongodb://127.0.0.1:&lt;port&gt;.
        /// </summary>
        public static int Main(string[] args)
        {
            int port;
            if (args.Length != 1 || !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port) || port > 65535)
            {
                Console.Error.WriteLine("usage: MongoStandIn <port>");
                return 2;
            }

            using (ManualResetEventSlim stop = new ManualResetEventSlim())
            using (PosixSignalRegistration interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, context => { context.Cancel = true; stop.Set(); }))
            using (PosixSignalRegistration terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); }))
            using (Server server = new Server(port))
            {
                server.Start();
                Console.WriteLine("MongoStandIn listening on 127.0.0.1:" + server.Port.ToString(CultureInfo.InvariantCulture));
                stop.Wait();
            }
            return 0;
        }
    }
}
