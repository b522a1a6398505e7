// Stands in for the truck scale that XPORT reads over TCP (see Scale.cs).
using System;
using System.Globalization;
using System.Threading;

namespace ScaleStandIn
{
    public static class Program
    {
        /// <summary>
        /// Usage: ScaleStandIn &lt;port&gt; [weight in kg]. Listens on 127.0.0.1 until the process is ended;
        /// port 0 takes a free port, and the port in use is printed. Each line read from the input is the
        /// new weight on the platform ("-" for none).
        /// </summary>
        public static int Main(string[] args)
        {
            int port;
            decimal weight = 0;
            if (args.Length < 1 || args.Length > 2 || !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port) || port > 65535
                || (args.Length == 2 && !decimal.TryParse(args[1], NumberStyles.Number, CultureInfo.InvariantCulture, out weight)))
            {
                Console.Error.WriteLine("usage: ScaleStandIn <port> [weight in kg]");
                return 2;
            }

            using (Scale scale = new Scale(port))
            {
                scale.Weight = args.Length == 2 ? weight : (decimal?)null;
                scale.Start();
                Console.WriteLine("ScaleStandIn listening on 127.0.0.1:" + scale.Port.ToString(CultureInfo.InvariantCulture));
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    scale.Weight = decimal.TryParse(line, NumberStyles.Number, CultureInfo.InvariantCulture, out weight) ? weight : (decimal?)null;
                    Console.WriteLine(scale.Weight == null ? "No weight" : "Weight " + line.Trim() + " kg");
                }
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
