/*
 * Sends one product transaction from the ERP database to the Peltezo generic ingress route as a
 * JSON POST. CreateOrUpdate has _buildBody load the transaction and its related records eagerly
 * and map it to a Body with one GenericIngressLine per live row, built by _buildRowBody. It then
 * posts the body and records the returned guid against the transaction id. Build failures, a
 * status other than OK or Created, and an empty response all surface as PeltezoExceptions.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CyroNor.Peltezo.Objects.GenericIngress;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.DatabaseContextManager;
using RestSharp;

namespace CyroNor.Peltezo.Requests.GenericIngress
{
    public class Helper
    {
        #region Include
        /// <summary>
        /// Include paths for eager loading; the expression-bodied property returns a new list on
        /// each read, so changing one copy does not affect later queries.
        /// </summary>
        public static List<string> DefaultIncludes => new List<string>{
            "Deposit",
	        "PaymentMethod",
	        "Currency",
            "Deadline",
            "ProductTransactionRows.InvoiceMeasureUnit",
            "ProductTransactionRows.Delivery.SalesOrderRow.Order"
        };
        #endregion

        public static async Task<Response> CreateOrUpdate(int productTransactionId)
        {
            var request = new RestRequest(RoutesManager.GenericIngress, Method.Post);
            Body body;
            try
            {
                body = await _buildBody(productTransactionId);
            }
            catch (Exception ex)
            {
                // A PeltezoExceptions from the builder, which may hold several row errors, is
                // rethrown with all its entries. Any other exception becomes one "Error Building
                // Body" entry carrying its message, such as the one raised when no transaction
                // matches the id and productTransaction is null.
                if (ex is PeltezoExceptions)
                {
                    throw new PeltezoExceptions((ex as PeltezoExceptions).Exceptions);
                }
                throw new PeltezoExceptions("Error Building Body", ex.Message);
            }
            request.AddJsonBody(body);

            var response = await PeltezoClient.Get().ExecuteAsync<Response>(request);
            // Only 200 and 201 count as success; for any other status, the status, response text
            // and description go into the "Api Error" message.
            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created)
            {
                throw new PeltezoExceptions("Api Error", string.Format("{0} - {1} {2}", response.StatusCode, response.Content, response.StatusDescription));
            }

            if (response.Data != null)
            {
                // Stores the returned guid under the same id and "ProductTransactions" key that
                // _buildBody passes to GetGuidFromId.
                BaseHelper.StoreGuid(productTransactionId, response.Data.guid, "ProductTransactions");
            }
            if (response.Data == null)
            {
                throw new PeltezoExceptions("Response Data Error", string.Format("{0}", response.StatusCode));
            }

            return response.Data;
        }
        #region Build Body

        private static async Task<Body> _buildBody(int id)
        {
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var productTransactionQuery = dbContext.ProductTransactions.Where(x => x.Id == id);
                foreach (var include in DefaultIncludes)
                {
                    productTransactionQuery = productTransactionQuery.Include(include);
                }
                var productTransaction = await productTransactionQuery.Where(x => x.Id == id).FirstOrDefaultAsync();

                // jalvovikId joins business unit and id with a dash, so unit "Packaging" and id 42
                // give "Packaging-42"; the deposit's external code is trimmed before being sent as
                // warehouseCode.
                var body = new Body()
                {
                    guid = await BaseHelper.GetGuidFromId(productTransaction.Id, "ProductTransactions"),
                    jalvovikId = string.Format("{0}-{1}", BaseHelper.GetBusinessUnit(), productTransaction.Id),

                    warehouseCode = productTransaction.Deposit.ExternalCode.Trim(),
                    businessUnit = BaseHelper.GetBusinessUnit(),

                    lines = new List<GenericIngressLine>(),

                };

                // Row failures are collected rather than thrown at once, so the single
                // PeltezoExceptions raised after the loop reports every failing row together, and
                // no body is returned in that case.
                var rowsExceptions = new List<PeltezoException>();
                // Deleted rows are skipped, and the remaining rows are sent in RowNumber order.
                foreach (var row in productTransaction.ProductTransactionRows.Where(x => !x.IsDeleted).OrderBy(x => x.RowNumber))
                {
                    try
                    {
                        var line = await _buildRowBody(row, dbContext);
                        body.lines.Add(line);
                    }
                    catch (PeltezoExceptions ex)
                    {
                        rowsExceptions.AddRange(ex.Exceptions);
                    }
                }
                if (rowsExceptions.Any())
                {
                    throw new PeltezoExceptions(rowsExceptions);
                }

                return body;
            }
        }

        private static async Task<GenericIngressLine> _buildRowBody(ProductTransactionRow productTransactionRow, ErpDatabaseContainer dbContext)
        {
            // Because ?? binds looser than *, a null ExchangedInvoiceValuePerUnit falls back to
            // InvoiceValuePerUnit times 6.96. An exchanged value of 5 gives 5, exchanged null with
            // invoice 10 gives 69.6, and both null give 0. A null InvoiceQuantity is sent as 0.
            var row = new GenericIngressLine
            {
                productGuid = await Api.GetProductGuid(productTransactionRow.ProductId, true),
                quantity = productTransactionRow.InvoiceQuantity ?? 0,
                priceUnit = productTransactionRow.ExchangedInvoiceValuePerUnit ?? (productTransactionRow.InvoiceValuePerUnit ?? 0) * 6.96000m,
            };

            return row;
        }
        #endregion
    }
}
