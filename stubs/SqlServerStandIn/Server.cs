// Stands in for the SQL Server plant databases (PMOne) and the order staging database (Odoo): the
// listener that accepts SqlClient connections on 127.0.0.1 and gives each one a TDS session.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// A TDS listener on 127.0.0.1 whose statements run on the SQLite database file it is given.
    /// A test can start it in its own process: new Server(0, file), Start(), then connect to Port.
    /// </summary>
    public class Server : IDisposable
    {
        private readonly int requestedPort;
        private readonly SqliteStatements statements;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;
        private int nextSessionId = 51;
        private bool disposed;

        public Server(int port, string sqliteDatabasePath)
        {
            if (sqliteDatabasePath == null)
                throw new ArgumentNullException(nameof(sqliteDatabasePath));

            requestedPort = port;
            statements = new SqliteStatements(sqliteDatabasePath);
        }

        /// <summary>
        /// The port listened on; known once Start has run.
        /// </summary>
        public int Port { get; private set; }

        public void Start()
        {
            if (listener != null)
                throw new InvalidOperationException("The server is already started.");

            listener = new TcpListener(IPAddress.Loopback, requestedPort);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;

            Thread acceptThread = new Thread(AcceptLoop);
            acceptThread.IsBackground = true;
            acceptThread.Name = "SqlServerStandIn accept";
            acceptThread.Start();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                lock (clients)
                {
                    if (disposed)
                    {
                        client.Dispose();
                        return;
                    }
                    clients.Add(client);
                }

                client.NoDelay = true;
                TdsSession session = new TdsSession(client.GetStream(), (ushort)Interlocked.Increment(ref nextSessionId), statements);
                Thread sessionThread = new Thread(() =>
                {
                    try
                    {
                        session.Run();
                    }
                    finally
                    {
                        lock (clients)
                        {
                            clients.Remove(client);
                        }
                        client.Dispose();
                    }
                });
                sessionThread.IsBackground = true;
                sessionThread.Name = "SqlServerStandIn session";
                sessionThread.Start();
            }
        }

        public void Dispose()
        {
            lock (clients)
            {
                if (disposed)
                    return;
                disposed = true;
                foreach (TcpClient client in clients)
                    client.Dispose();
                clients.Clear();
            }
            if (listener != null)
                listener.Stop();
        }
    }
}
