/*
 * Pushes pending product transactions to SAP by running the SAP_WriteProductTransactions stored
 * procedure. A given transaction id limits the run to that transaction; a null id is passed as is.
 * Any failure, whether connection, SQL or procedure error, is rethrown as SAPExceptions carrying
 * the original message, and the context is disposed either way.
 */
using System;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using CyroNor.SAP.Objects.Clients;
using Infralution.Localization.Wpf;
using Infralution.Localization.Wpf.Properties;
using ERP.Domain.Utilities;
using CyroNor.SAP.Objects.ProductTransactions;
using CyroNor.SAP.Objects.FatturaPA;
using System.Xml.Serialization;
using ERP.Domain.Utilities.ExceptionsHandler;
using CyroNor.SAP.Objects;
using CyroNor.SAP.Requests.Invoices;
using CyroNor.SAP.Requests.Users;
using CyroNor.SAP.Requests.Customers;
using System.IO.Compression;
using ERP.Domain.Helpers.Process;
using ERP.Domain.Helpers;
using ERP.Database.Vue;

namespace CyroNor.SAP.Requests.ProductTransactions
{
    public static class Helper
    {
        public static async Task SyncPendingTransactions(int? productTransactionId = null)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                try
                {
                    // The procedure result is read as a list of integer ids so the call completes
                    // inside the try block.
                    var productTransactionIds = await dbContext.Database.SqlQuery<int>(
                        "EXEC SAP_WriteProductTransactions @p0",
                        productTransactionId
                    ).ToListAsync();
                }
                catch (Exception e)
                {
                    // Only the message text is kept; the caught exception object is not passed to
                    // the wrapper.
                    throw new SAPExceptions("Error on executing SAP_WriteProductTransactions", e.Message);
                }
            }
        }
    }
}
