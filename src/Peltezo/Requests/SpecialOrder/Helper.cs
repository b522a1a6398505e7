/*
 * Posts a body built from one ERP product transaction to the SpecialOrder route and stores the
 * returned guid against that transaction. Unlike the ConsumeEgress helper, each non-deleted row
 * becomes its own line in RowNumber order, and a row tied to a sales order carries a lot name made
 * from that order. PeltezoExceptions raised while building lines are collected and thrown
 * together.
 */
using CyroNor.Peltezo.Objects.SpecialOrder;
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

namespace CyroNor.Peltezo.Requests.SpecialOrder
{
    public class Helper
    {
        /// <summary>
        /// A fresh list per read; the last path loads each row's delivery, sales order row and
        /// order, which the lot name reads.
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
            var request = new Request(RoutesManager.SpecialOrder, RestSharp.Method.Post);

            Body body;

            // Build failures are rethrown as PeltezoExceptions so callers handle a single
            // exception type; per-row errors keep their full list.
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
                else
                {
                    throw new PeltezoExceptions("Error Building Body", e.Message);
                }
            }

            request.AddJsonBody(body);
            var response = await PeltezoClient.Get().ExecuteAsync<Response>(request);

            // Both 200 and 201 are accepted; other statuses throw with the reply text.
            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created)
            {
                throw new PeltezoExceptions("Api Error", $"{response.StatusCode} - {response.Content} {response.StatusDescription}");
            }

            // Storing happens before the null check, so only a reply with data is recorded.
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

                // Include yields a new query, so each path is reassigned onto it.
                DefaultIncludes.ForEach(x => employeeTransportationQuery = employeeTransportationQuery.Include(x));

                // A missing id yields null here, and reading its Deposit then throws, reported as
                // a build error.
                var productTransaction = await employeeTransportationQuery.FirstOrDefaultAsync(x => x.Id == id);

                // jalvovikId is business unit plus id, so BU1 and 42 give BU1-42; the warehouse
                // code is trimmed of surrounding spaces.
                Body specialOrderBody = new Body
                {
                    guid = await BaseHelper.GetGuidFromId(productTransaction.Id, "ProductTransactions"),
                    jalvovikId = $"{BaseHelper.GetBusinessUnit()}-{productTransaction.Id}",
                    warehouseCode = productTransaction.Deposit.ExternalCode.Trim(),
                    businessUnit = BaseHelper.GetBusinessUnit(),
                    lines = new List<SpecialOrderLine>()
                };

                List<PeltezoException> rowsExceptions = new List<PeltezoException>();

                // Rows are not merged, so a product on two rows is sent as two lines.
                foreach (ProductTransactionRow productTransactionRow in productTransaction.ProductTransactionRows.Where(x => !x.IsDeleted).OrderBy(x => x.RowNumber))
                {
                    try
                    {
                        SpecialOrderLine specialOrderLine = await _buildRowBody(productTransactionRow, dbContext);
                        specialOrderBody.lines.Add(specialOrderLine);
                    }
                    catch (PeltezoExceptions e)
                    {
                        // Only PeltezoExceptions are gathered; other errors leave the loop and
                        // surface as a single build error.
                        rowsExceptions.AddRange(e.Exceptions);
                    }
                }

                if (rowsExceptions.Any())
                {
                    throw new PeltezoExceptions(rowsExceptions);
                }

                return specialOrderBody;
            }
        }

        private static async Task<SpecialOrderLine> _buildRowBody(ProductTransactionRow productTransactionRow, ErpDatabaseContainer dbContext)
        {
            // A row with no invoice quantity is sent as 0. The lot is the order document number, a
            // dot, and RowNumber plus one padded to at least two digits: SO100 with row 4 gives
            // SO100.05, and row 120 gives SO100.121. No delivery or no sales order row gives null;
            // a null Order throws.
            SpecialOrderLine specialOrderLine = new SpecialOrderLine
            {
                productGuid = await Api.GetProductGuid(productTransactionRow.ProductId, true),
                quantity = productTransactionRow.InvoiceQuantity ?? default(decimal),
                lotName = (productTransactionRow.DeliveryId != null && productTransactionRow.Delivery.SalesOrderRow != null) ? $"{productTransactionRow.Delivery.SalesOrderRow.Order.DocumentNumber}.{productTransactionRow.Delivery.SalesOrderRow.RowNumber + 1:00}" : null,
            };

            return specialOrderLine;
        }
    }
}
