// Stands in for the truck scale that XPORT (TripWeightMeasurementHelper) reads over TCP: on the command
// "SI" it acknowledges with "+" and then sends the weight on its platform, or answers "-" while it has
// none; any other command is answered "-" too.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ScaleStandIn
{
    /// <summary>
    /// A scale on 127.0.0.1. A test can start it in its own process: new Scale(0), set Weight, Start(),
    /// then connect to Port.
    /// </summary>
    public class Scale : IDisposable
    {
        private readonly int requestedPort;
        private TcpListener listener;

        public Scale(int port)
        {
            requestedPort = port;
        }

        /// <summary>
        /// The port listened on; known once Start has run.
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// The weight on the platform, in kg; null while there is none to give.
        /// </summary>
        public decimal? Weight { get; set; }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, requestedPort);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(Accept);
        }

        private async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception e) when (e is ObjectDisposedException || e is SocketException)
                {
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private async Task Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            using (StreamReader reader = new StreamReader(stream, Encoding.ASCII))
            {
                try
                {
                    string command;
                    while ((command = await reader.ReadLineAsync()) != null)
                    {
                        decimal? weight = Weight;
                        if (command.Trim() != "SI" || weight == null)
                        {
                            await Send(stream, "-");
                            continue;
                        }

                        await Send(stream, "+");
                        // The reading follows the acknowledgement as a message of its own, as the scale
                        // sends it once the weight is taken.
                        await Task.Delay(100);
                        await Send(stream, weight.Value.ToString("0.###", CultureInfo.InvariantCulture) + " kg");
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static Task Send(NetworkStream stream, string line)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(line + "\r\n");
            return stream.WriteAsync(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            listener?.Stop();
        }
    }
}
