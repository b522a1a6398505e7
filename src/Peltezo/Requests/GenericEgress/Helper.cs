/*
 * Sends a generic egress built from one ERP product transaction to the remote API's generic-egress
 * route and stores the guid returned for that transaction. CreateOrUpdate calls _buildBody, which
 * loads the transaction with DefaultIncludes and adds one line per non-deleted row in RowNumber
 * order. It collects row errors and throws them all at once. Lines carry only product guid,
 * invoice quantity and invoice unit price, with no customer, currency or pallet handling.
 */
using ERP.Database;
using ERP.Domain.Utilities.MathExtensions;

using CyroNor.Peltezo.Objects.GenericEgress;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CyroNor.Peltezo;
using ERP.Domain;
using RestSharp;

namespace CyroNor.Peltezo.Requests.GenericEgress
{
    public class Helper
    {

        /// <summary>
        /// These are the eager-load paths applied with Include before the transaction query; a new
        /// list is built on each access.
        /// </summary>
        public static List<string> DefaultIncludes => new List<string>
        {
            "Deposit",
            "PaymentMethod",
            "Currency",
            "Deadline",
            "ProductTransactionRows.InvoiceMeasureUnit",
            "ProductTransactionRows.Delivery.SalesOrderRow.Order"
        };

        /// <summary>
        /// Every build exception ends up as PeltezoExceptions: an existing one keeps its error
        /// list, and others become one "Error Building Body" entry. Only 200 OK or 201 Created
        /// pass, and a reply without data skips the guid step and then throws.
        /// </summary>
        public static async Task<Response> CreateOrUpdate(int productTransactionId)
        {
            var request = new RestRequest(RoutesManager.GenericEgress, Method.Post);

            Body body;

            try
            {
                body = await _buildBody(productTransactionId);
            }
            catch (Exception e)
            {
                if (e is PeltezoExceptions)
                {
                    throw new PeltezoExceptions((e as PeltezoExceptions).Exceptions);
                }

                throw new PeltezoExceptions("Error Building Body", e.Message);
            }

            request.AddJsonBody(body);


            var response = await PeltezoClient.Get().ExecuteAsync<Response>(request);

            if ((response.StatusCode != HttpStatusCode.OK) && (response.StatusCode != HttpStatusCode.Created))
            {
                throw new PeltezoExceptions("Api Error",
                    $"{response.StatusCode} - {response.Content} {response.StatusDescription}");
            }

            if (response.Data != null)
                BaseHelper.StoreGuid(productTransactionId, response.Data.guid, "ProductTransactions");

            if (response.Data == null)
                throw new PeltezoExceptions("Response Data Error", $"{response.StatusCode}");

            return response.Data;
        }

        private static async Task<Body> _buildBody(int id)
        {
            using (var dbContext =
                new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager
                    .SelectedConnectionString))
            {
                // The id filter is applied again after the includes, and the query yields the
                // first match or null. A null transaction makes the body initializer throw, which
                // CreateOrUpdate reports as a build error.
                var queryable = dbContext.ProductTransactions.Where(x => x.Id == id);

                foreach (var include in DefaultIncludes)
                {
                    queryable = queryable.Include(include);
                }
                
                var productTransaction = await queryable.Where(x => x.Id == id).FirstOrDefaultAsync();
                
                var purchaseOrderBody = new Body
                {
                    guid = await BaseHelper.GetGuidFromId(productTransaction.Id, "ProductTransactions"),
                    jalvovikId =
                        $"{BaseHelper.GetBusinessUnit()}-{productTransaction.Id}",
                    warehouseCode = productTransaction.Deposit.ExternalCode.Trim(),
                    businessUnit = BaseHelper.GetBusinessUnit(),
                    lines = new List<GenericEgressLine>()
                };

                var rowsExceptions = new List<PeltezoException>();
                // Only PeltezoExceptions from a row are gathered, so every row is tried and their
                // errors are reported together; any other exception stops the loop.
                foreach (var productTransactionRow in productTransaction.ProductTransactionRows
                             .Where(x => !x.IsDeleted).OrderBy(x => x.RowNumber))
                {
                    try
                    {
                        var line = await _buildRowBody(productTransactionRow, dbContext);
                        purchaseOrderBody.lines.Add(line);
                    }
                    catch (PeltezoExceptions e)
                    {
                        rowsExceptions.AddRange(e.Exceptions);
                    }
                }

                if (rowsExceptions.Any())
                {
                    throw new PeltezoExceptions(rowsExceptions);
                }

                return purchaseOrderBody;
            }
        }

        /// <summary>
        /// A missing invoice quantity or unit price is sent as 0, and the price is passed unrounded
        /// and without any exchange rate.
        /// </summary>
        private static async Task<GenericEgressLine> _buildRowBody(ProductTransactionRow productTransactionRow,
            ErpDatabaseContainer dbContext)
        {
            var line = new GenericEgressLine
            {
                productGuid = await Api.GetProductGuid(productTransactionRow.ProductId, true),
                quantity = productTransactionRow.InvoiceQuantity.GetValueOrDefault(),
                priceUnit = productTransactionRow.InvoiceValuePerUnit.GetValueOrDefault()
            };

            return line;
        }
    }
}
