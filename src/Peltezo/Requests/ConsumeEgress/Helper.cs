/*
 * Posts a body built from one ERP product transaction to the ConsumeEgress route and records the
 * guid the service returns against that transaction. The body holds one line per product:
 * non-deleted rows are grouped by product and their quantities summed. PeltezoExceptions raised
 * while building lines are gathered across all products and thrown together, so one call reports
 * every failing product.
 */
using CyroNor.Peltezo.Objects.ConsumeEgress;
using ERP.Database;
using ERP.Domain;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using RestSharp;
using Request = RestSharp.RestRequest;

namespace CyroNor.Peltezo.Requests.ConsumeEgress
{
    public class Helper
    {
        /// <summary>
        /// Builds a new list on each read; each string is an Include path, and nameof keeps the
        /// paths in step with the entity property names.
        /// </summary>
        public static List<string> DefaultIncludes => new List<string>
        {
            $"{nameof(ProductTransaction.Deposit)}",
            $"{nameof(ProductTransaction.PaymentMethod)}",
            $"{nameof(ProductTransaction.Currency)}",
            $"{nameof(ProductTransaction.Deadline)}",
            $"{nameof(ProductTransaction.ProductTransactionRows)}.{nameof(ProductTransactionRow.InvoiceMeasureUnit)}",
            $"{nameof(ProductTransaction.ProductTransactionRows)}.{nameof(ProductTransactionRow.Delivery)}.{nameof(Delivery.SalesOrderRow)}.{nameof(SalesOrderRow.Order)}",
        };

        public static async Task<Response> CreateOrUpdate(int productTransactionId)
        {
            var request = new Request(RoutesManager.ConsumeEgress, RestSharp.Method.Post);

            Body body;

            try
            {
                body = await _buildBody(productTransactionId);
            }
            catch (Exception e)
            {
                // Line errors arrive as PeltezoExceptions and are rethrown with their list intact;
                // anything else, such as a missing transaction, becomes one Error Building Body
                // entry.
                if (e is PeltezoExceptions)
                {
                    throw new PeltezoExceptions((e as PeltezoExceptions).Exceptions);
                }
                else
                {
                    throw new PeltezoExceptions("Error Building Body", e.Message);
                }
            }

            request.AddJsonBody(body);
            var response = await PeltezoClient.Get().ExecuteAsync<Response>(request);

            // Both 200 and 201 are accepted.
            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created)
            {
                throw new PeltezoExceptions("Api Error", $"{response.StatusCode} - {response.Content} {response.StatusDescription}");
            }

            // The guid is stored only when data came back; a null reply stores nothing and then
            // throws below.
            if (response.Data != null)
            {
                BaseHelper.StoreGuid(productTransactionId, response.Data.guid, "ProductTransactions");
            }

            if (response.Data == null)
            {
                throw new PeltezoExceptions("Response Data Error", $"{response.StatusCode}");
            }

            return response.Data;
        }


        private static async Task<Body> _buildBody(int id)
        {
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var employeeTransportationQuery = dbContext.ProductTransactions.Where(x => x.Id == id);

                // Include returns a new query, so each path is reassigned onto the running query.
                DefaultIncludes.ForEach(x => employeeTransportationQuery = employeeTransportationQuery.Include(x));

                // If no transaction has this id the result is null and the next step throws, which
                // CreateOrUpdate wraps as a build error.
                var productTransaction = await employeeTransportationQuery.FirstOrDefaultAsync(x => x.Id == id);

                // jalvovikId joins business unit and id, so unit BU1 and id 42 give BU1-42; the
                // warehouse code is trimmed.
                Body genericEgress = new Body
                {
                    guid = await BaseHelper.GetGuidFromId(productTransaction.Id, "ProductTransactions"),
                    jalvovikId = $"{BaseHelper.GetBusinessUnit()}-{productTransaction.Id}",
                    warehouseCode = productTransaction.Deposit.ExternalCode.Trim(),
                    businessUnit = BaseHelper.GetBusinessUnit(),
                    lines = new List<ConsumeEgressLine>()
                };

                List<PeltezoException> rowsExceptions = new List<PeltezoException>();
                
                // Rows are ordered by RowNumber before grouping, so products keep the order of
                // their first row. Example: product 7 with rows of AlternativeQuantity -3 and 2
                // gives one line of quantity 5, since each value is made positive before summing.
                foreach (var rowGroupedByProduct in productTransaction.ProductTransactionRows.Where(x => !x.IsDeleted).OrderBy(x => x.RowNumber).GroupBy(x => x.ProductId))
                {
                    try
                    {
                        ConsumeEgressLine genericEgressLine = await _buildRowBody(rowGroupedByProduct.First().ProductId, rowGroupedByProduct.Select(x => Math.Abs(x.AlternativeQuantity)).DefaultIfEmpty().Sum(), dbContext);
                        genericEgress.lines.Add(genericEgressLine);
                    }
                    catch (PeltezoExceptions e)
                    {
                        // Only PeltezoExceptions are collected; any other exception leaves the
                        // loop at once.
                        rowsExceptions.AddRange(e.Exceptions);
                    }
                }

                if (rowsExceptions.Any())
                {
                    throw new PeltezoExceptions(rowsExceptions);
                }

                return genericEgress;
            }
        }

        private static async Task<ConsumeEgressLine> _buildRowBody(int productId, decimal quantity, ErpDatabaseContainer dbContext)
        {
            ConsumeEgressLine genericEgressLine = new ConsumeEgressLine
            {
                productGuid = await Api.GetProductGuid(productId, true),
                quantity = Math.Abs(quantity),
            };

            return genericEgressLine;
        }
    }
}
