using CyroNor.Kodak.Requests;
using CyroNor.SOLNONEX.Requests;
using CyroNor.PMOne;
using CyroNor.XPORT.TripWeightMeasurement;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Estimates;
using ERP.Domain.Utilities.MathExtensions;
using System.Data.Entity;
using System;
using System.Linq;

namespace CyroNor
{
    class Program
    {
        /// <summary>With no argument: the estimate of multi-BOM 82. Otherwise the first argument names a job and
        /// the rest are its arguments.</summary>
        static void Main(string[] args) {
            try {
                DatabaseContextManager.InitConnectionsStrings();
                if (args.Length > 0) {
                    Environment.ExitCode = RunJob(args[0], args.Skip(1).ToArray());
                    return;
                }

                DatabaseContextManager.InitConnectionsStrings();
                using ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString);
                // First throws if no MultiBom with this Id exists; its components are loaded eagerly
                // with Include.
                var bom = dbContext.MultiBoms.Where(x => x.Id == 82).Include(x => x.MultiBomComponents).First();
                MultiEstimateHub estimateHub = new MultiEstimateHub(bom);
                // Initialize must finish before a lot is added; RunSync blocks Main on each call in
                // turn.
                AsyncHelpers.RunSync(() => estimateHub.Initialize());
                AsyncHelpers.RunSync(() => estimateHub.AddLotAsync(5000));
            }
            catch (DatabaseUnavailableException e) {
                Console.Error.WriteLine(e.Message);
                Environment.ExitCode = 1;
            }
        }

        /// <summary>The jobs the start runs, by name.</summary>
        static readonly string[] JobNames = {
            "PMOne.ImportRolls",
        };

        /// <summary>Runs one job: 0 when it succeeded, 1 when it failed, 2 for an unknown job.</summary>
        static int RunJob(string job, string[] args) {
            switch (job) {
                case "PMOne.ImportRolls":
                    if (args[0] == "0") {
                        TestPMOne();
                    }
                    else {
                        AsyncHelpers.RunSync(() => PMOneManager.ImportRolls(int.Parse(args[0])));
                    }
                    return 0;
                default:
                    Console.Error.WriteLine($"Unknown job '{job}'. Jobs: {string.Join(", ", JobNames)}");
                    return 2;
            }
        }

        static void TestPMOne() {
            DatabaseContextManager.InitConnectionsStrings();
            // The context stays open until the import has finished, then it is disposed.
            using (new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString)) {
                AsyncHelpers.RunSync(() => PMOneManager.ImportRolls(0));
            }
        }
    }
}
