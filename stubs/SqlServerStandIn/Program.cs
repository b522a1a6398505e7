// Stands in for the SQL Server plant databases (PMOne) and the order staging database (Odoo) that
// the program reaches through System.Data.SqlClient. It speaks enough TDS for SqlClient to log in
// without encryption and run the callers' statements; the statements run on a SQLite database file.
using System;
using System.Globalization;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        /// <summary>
        /// Usage: SqlServerStandIn &lt;port&gt; &lt;sqlite database file&gt;. Listens on 127.0.0.1 until the
        /// process is ended; port 0 takes a free port, and the port in use is printed.
        /// </summary>
        public static int Main(string[] args)
        {
            int port;
            if (args.Length != 2 || !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port) || port > 65535)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn <port> <sqlite database file>");
                return 2;
            }

            using (Server server = new Server(port, args[1]))
            {
                server.Start();
                Console.WriteLine("SqlServerStandIn listening on 127.0.0.1:" + server.Port.ToString(CultureInfo.InvariantCulture));
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
