using CyroNor.Kodak.Requests;
using CyroNor.SOLNONEX.Requests;
using CyroNor.PMOne;
using CyroNor.XPORT.TripWeightMeasurement;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Estimates;
using ERP.Domain.Utilities.MathExtensions;
using System.Data.Entity;
using System.Linq;

namespace CyroNor
{
    class Program
    {
        static void Main(string[] args) {
            DatabaseContextManager.InitConnectionsStrings();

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

        static void TestPMOne() {
            DatabaseContextManager.InitConnectionsStrings();
            // The context stays open until the import has finished, then it is disposed.
            using (new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString)) {
                AsyncHelpers.RunSync(() => PMOneManager.ImportRolls(0));
            }
        }
    }
}
