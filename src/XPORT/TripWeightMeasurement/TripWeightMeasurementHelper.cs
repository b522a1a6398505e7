/*
 * Reads a weight from a scale over TCP and applies it to a trip's tare or gross weight.
 * GetTripWeight connects to the XPORTManager address and port, sends "SI", requires a first reply
 * containing "+", then reads a second reply, keeps only its digits, points and minus signs and
 * parses that as an invariant decimal. SetWeightAndUpdateOthers stores the value in the named
 * weight, recomputes net as gross minus tare when both are known, clears net when either is
 * missing, and calls the save action only if something changed.
 */
using ERP.Database;
using System;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CyroNor.XPORT.TripWeightMeasurement {
    public static class TripWeightMeasurementHelper {
        private static int timeoutMs = 5000;

        public static async Task<decimal> GetTripWeight(Trip trip)
        {
            decimal result = default;
            using (var client = new TcpClient())
            {
                // This one token source covers both reads together, so the 5000 ms budget starts
                // here and is shared rather than given to each read.
                using var cts = new CancellationTokenSource(timeoutMs);
                await client.ConnectAsync(XPORT.XPORTManager.IPAddress, XPORT.XPORTManager.Port);

                using (NetworkStream stream = client.GetStream())
                {
                    stream.ReadTimeout = timeoutMs;
                    stream.WriteTimeout = timeoutMs;

                    // Send SI command
                    byte[] cmd = Encoding.ASCII.GetBytes("SI\r\n");
                    await stream.WriteAsync(cmd, 0, cmd.Length);

                    // Read ACK
                    var ackBuffer = new byte[64];
                    // One ReadAsync returns whatever bytes have arrived, up to 64.
                    var bytesRead1 = await stream.ReadAsync(ackBuffer, 0, ackBuffer.Length, cts.Token);
                    var ack = Encoding.ASCII.GetString(ackBuffer, 0, bytesRead1).Trim();
                    // Any first reply without "+" is refused, with the reply shown in the message.
                    if (!ack.Contains("+"))
                    {
                        throw new Exception($"{Infralution.Localization.Wpf.Properties.Resources.XPORT_UnhandledResponseFromScale_Text}: {ack}");
                    }

                    // Read weight data
                    byte[] buffer = new byte[64];
                    int numberOfBytesRead = await stream.ReadAsync(buffer, 0, buffer.Length, cts.Token);
                    var response = Encoding.ASCII.GetString(buffer, 0, numberOfBytesRead).Trim();

                    // Parse the weight (remove unit, extra spaces)
                    var parsed = new string(response.Where(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
                    if (!decimal.TryParse(parsed, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal weight))
                    {
                        throw new Exception($"{Infralution.Localization.Wpf.Properties.Resources.XPORT_CannotParseResponse_Text}: '{response}'");
                    }

                    result = weight;
                }
            }

            return result;
        }

        public static void SetWeightAndUpdateOthers(Trip trip, string propertyName, decimal? value, Action saveAction) {
            bool needSave = false;

            if (propertyName == nameof(Trip.TareWeight))
            {
                // Setting a tare, e.g. gross 1500 and new tare 400, gives net 1100.
                if (trip.TareWeight != value)
                {
                    needSave = true;
                    trip.TareWeight = value;
                    if (trip.TareWeight != null && trip.GrossWeight != null)
                        trip.NetWeight = trip.GrossWeight - trip.TareWeight;

                    // With gross unknown but net known, gross is rebuilt as tare plus net; when
                    // gross is known it just gets back its own value, e.g. 400 + 1100 = 1500.
                    if (trip.TareWeight != null && trip.NetWeight != null)
                        trip.GrossWeight = trip.TareWeight + trip.NetWeight;
                }
            }

            if (propertyName == nameof(Trip.GrossWeight))
            {
                if (trip.GrossWeight != value)
                {
                    needSave = true;
                    trip.GrossWeight = value;
                    if (trip.TareWeight != null && trip.GrossWeight != null)
                        trip.NetWeight = trip.GrossWeight - trip.TareWeight;
                }
            }

            // Whichever property was named, net is cleared whenever tare or gross is null, and
            // clearing it alone also calls for a save.
            if ((trip.TareWeight != null && trip.GrossWeight != null) == false)
            {
                if (trip.NetWeight != null)
                {
                    needSave = true;
                    trip.NetWeight = null;
                }
            }

            // saveAction runs at most once, and only when a value changed.
            if (needSave)
            {
                saveAction();
            }
        }
    }
}
