/*
 * Posts a scrap ingress built from one ERP product transaction to the scrap route of the remote
 * API and records the guid returned for it. CreateOrUpdate builds the body through _buildBody.
 * _buildBody loads the transaction with DefaultIncludes, makes one line per non-deleted row in
 * RowNumber order, and throws collected row errors together. CreateOrUpdate then requires a 200 or
 * 201 reply with data. Lines take the row's MainQuantity and ValuePerUnit rather than the invoice
 * fields.
 */
using ERP.Database;
using ERP.Domain.Utilities.MathExtensions;

using CyroNor.Peltezo.Objects.ScrapIngress;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CyroNor.Peltezo;
using ERP.Domain;
using RestSharp;

namespace CyroNor.Peltezo.Requests.ScrapIngress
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
        /// Returns the deserialized reply or throws PeltezoExceptions; any other failure while
        /// building becomes a single "Error Building Body" entry holding the original message.
        /// </summary>
        public static async Task<Response> CreateOrUpdate(int productTransactionId)
        {
            var request = new RestRequest(RoutesManager.Scrap, Method.Post);

            Body body;

            try
            {
                body = await _buildBody(productTransactionId);
            }
            catch (Exception e)
            {
                // Row errors arrive already collected in a PeltezoExceptions, so their list is
                // rethrown as is instead of being flattened into one message.
                if (e is PeltezoExceptions)
                {
                    throw new PeltezoExceptions((e as PeltezoExceptions).Exceptions);
                }

                throw new PeltezoExceptions("Error Building Body", e.Message);
            }

            request.AddJsonBody(body);


            var response = await PeltezoClient.Get().ExecuteAsync<Response>(request);

            // Any status other than 200 or 201 is reported with its code, body text and
            // description.
            if ((response.StatusCode != HttpStatusCode.OK) && (response.StatusCode != HttpStatusCode.Created))
            {
                throw new PeltezoExceptions("Api Error",
                    $"{response.StatusCode} - {response.Content} {response.StatusDescription}");
            }

            // The guid is stored only when data came back; a success code without data then fails
            // at the next check.
            if (response.Data != null)
                BaseHelper.StoreGuid(productTransactionId, response.Data.guid, "ProductTransactions");

            if (response.Data == null)
                throw new PeltezoExceptions("Response Data Error", $"{response.StatusCode}");

            return response.Data;
        }

        private static async Task<Body> _buildBody(int id)
        {
            // The context is disposed once the body is returned, after every line has been built.
            using (var dbContext =
                new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager
                    .SelectedConnectionString))
            {
                var queryable = dbContext.ProductTransactions.Where(x => x.Id == id);

                foreach (var include in DefaultIncludes)
                {
                    queryable = queryable.Include(include);
                }
                
                // The query yields the first match or null; a null transaction makes the body
                // initializer throw, and CreateOrUpdate reports that as a build error.
                var productTransaction = await queryable.Where(x => x.Id == id).FirstOrDefaultAsync();
                
                var purchaseOrderBody = new Body
                {
                    guid = await BaseHelper.GetGuidFromId(productTransaction.Id, "ProductTransactions"),
                    jalvovikId =
                        $"{BaseHelper.GetBusinessUnit()}-{productTransaction.Id}",
                    warehouseCode = productTransaction.Deposit.ExternalCode.Trim(),
                    businessUnit = BaseHelper.GetBusinessUnit(),
                    lines = new List<ScrapIngressLine>()
                };

                var rowsExceptions = new List<PeltezoException>();
                // Each row is tried on its own and only PeltezoExceptions are gathered, so all row
                // errors are reported in one throw after the loop.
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

        private static async Task<ScrapIngressLine> _buildRowBody(ProductTransactionRow productTransactionRow,
            ErpDatabaseContainer dbContext)
        {
            // MainQuantity is sent as it stands, while a missing ValuePerUnit is sent as 0.
            var line = new ScrapIngressLine
            {
                productGuid = await Api.GetProductGuid(productTransactionRow.ProductId, true),
                quantity = productTransactionRow.MainQuantity,
                priceUnit = productTransactionRow.ValuePerUnit.GetValueOrDefault()
            };

            return line;
        }
    }
}
