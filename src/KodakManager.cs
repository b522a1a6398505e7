/*
 * Exports ERP customers to Kodak through Api.ExportCustomer, gated by the
 * CyroNor.Kodak.IsConnected setting, which is read again on each access. ExportCustomers collects
 * the ids of customers not flagged deleted and exports each in turn, and ExportCustomersAsync runs
 * that same loop on a thread-pool task.
 */
using CyroNor.Kodak.Requests.Export;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Components;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor
{
    public class KodakManager
    {
        public static bool IsConnected => AppSettings.GetValue<bool>("CyroNor.Kodak.IsConnected");
        public static string FolderPath => AppSettings.GetValue("CyroNor.Kodak.FolderPath");
        public static async Task ExportCustomersAsync() {
            await Task.Run(() => ExportCustomers());
        }
        public static void ExportCustomers() {
            if (!IsConnected) {
                return;
            }
            using ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString);
            // ToList finishes the id query before the first export runs; each ExportCustomer call
            // then checks IsConnected again.
            foreach (var customerId in dbContext.Customers.Where(x => !x.IsDeleted).Select(x => x.Id).ToList()) {
                ExportCustomer(customerId);
            }
        }
        public static void ExportCustomer(int id) {
            if (!IsConnected) {
                return;
            }
            Api.ExportCustomer(id);
        }
    }
}
