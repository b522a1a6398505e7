/*
 * Pushes pending invoices to SAP by running the SAP_WriteInvoices stored procedure, either for one
 * invoice id or with a null id. Any failure is rethrown as SAPExceptions holding the original
 * message.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;

namespace CyroNor.SAP.Requests.Invoices
{
    public static class Helper
    {
        public static async Task SyncPendingInvoices(int? InvoiceId = null)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                try
                {
                    var invoiceIds = await dbContext.Database.SqlQuery<int>(
                        "EXEC SAP_WriteInvoices @p0",
                        InvoiceId
                    ).ToListAsync();
                }
                catch (Exception e)
                {
                    // Only e.Message is passed on; the caught exception object itself is not
                    // handed to the wrapper.
                    throw new SAPExceptions("Error on executing SAP_WriteInvoices", e.Message);
                }
            }
        }
    }
}
