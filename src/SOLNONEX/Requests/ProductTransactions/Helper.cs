/*
 * Runs the SOLNONEX_WriteProductTransactions stored procedure, with a product transaction id or
 * with none given, and reports any failure as a SOLNONEXExceptions.
 */
using ERP.Domain.DatabaseContextManager;
using System.Data.Entity;
using System;
using System.Threading.Tasks;

namespace CyroNor.SOLNONEX.Requests.ProductTransactions
{
    public static class Helper
    {
        public static async Task SyncPendingTransactions(int? productTransactionId = null)
        {          
            using (ERP.Database.ErpDatabaseContainer dbContext = new ERP.Database.ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                try
                {
                    // productTransactionId is bound positionally to @p0, and the await completes
                    // only once the command has finished.
                    await dbContext.Database.ExecuteSqlCommandAsync("EXEC SOLNONEX_WriteProductTransactions @p0", productTransactionId);
                }
                catch (Exception exp)
                {
                    // Only the caught exception's own Message is kept; inner exceptions are
                    // dropped.
                    throw new SOLNONEXExceptions("Error on executing SOLNONEX_WriteProductTransactions", exp.Message);
                }
            }
        }
    }
}
