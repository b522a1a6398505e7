/*
 * Turns one product transaction into a warehouse transfer request and posts it to the transfer
 * endpoint, then stores the returned guid against the transaction. _buildBody loads the
 * transaction with the navigation paths in DefaultIncludes. It maps the source and destination
 * deposits and the document date, then builds one product entry per non-deleted row in RowNumber
 * order. Row failures are collected and thrown together, and any other build exception is wrapped
 * with the "Error Building Body" title before the request is sent.
 */
using CyroNor.Peltezo.Objects.WareHouseTransferOrder;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;

namespace CyroNor.Peltezo.Requests.WareHouseTransferOrder
{
    public class Helper
    {
        /// <summary>
        /// A new list is returned on each access. These paths are eager-loaded so the body can read
        /// deposits, rows and each row's production order after the single query.
        /// </summary>
        public static List<string> DefaultIncludes => new List<string>
        {
            "Deposit", "HolderDeposit", "PaymentMethod", "Currency", "Deadline", "ProductTransactionRows.MainMeasureUnit", "ProductTransactionRows.ProductionOrderRow.Order"
        };

        public static async Task<Response> CreateOrUpdate(int productTransactionId)
        {
            RestRequest request = new RestRequest(RoutesManager.WarehouseTransferOrder, Method.Post);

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

            // Only 200 and 201 are accepted; any other status raises an error with the content and
            // description.
            if (response.StatusCode != System.Net.HttpStatusCode.OK && response.StatusCode != System.Net.HttpStatusCode.Created)
            {
                throw new PeltezoExceptions("Api Error", $"{response.StatusCode} - {response.Content} {response.StatusDescription}");
            }

            // Stores the guid so later calls for the same transaction reuse it through
            // GetGuidFromId.
            if(response.Data != null)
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
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                IQueryable<ProductTransaction> productTransactionQueryable = dbContext.ProductTransactions
                    .Where(x => x.Id == id);

                foreach (var include in DefaultIncludes)
                {
                    productTransactionQueryable = productTransactionQueryable.Include(include);
                }

                // When no transaction has this id, the result is null. The property reads below
                // then throw, and CreateOrUpdate reports that exception under "Error Building
                // Body".
                ProductTransaction productTransaction = await productTransactionQueryable.Where(x => x.Id == id).FirstOrDefaultAsync();

                var warehouseTransferBody = new Body
                {
                    guid = await BaseHelper.GetGuidFromId(productTransaction.Id, "ProductTransactions"),
                    jalvovikId = $"{BaseHelper.GetBusinessUnit()}-{productTransaction.Id}",
                    warehouseSrcCode = productTransaction.Deposit.ExternalCode.Trim(),
                    warehouseDestCode = productTransaction.HolderDeposit.ExternalCode.Trim(),
                    estimatedDeliveryDate =  productTransaction.DocumentDate.ToString("yyyy-MM-dd"),
                    internalNotes = string.Empty,
                    products = new List<TransferProduct>()
                };

                var rowsExceptions = new List<PeltezoException>();
                // Deleted rows are excluded, and ordering by RowNumber keeps the products array in
                // document row order.
                foreach (var row in productTransaction.ProductTransactionRows.Where(x => !x.IsDeleted).OrderBy(x => x.RowNumber))
                {
                    try
                    {
                        var warehouseTransferBodyProduct = await _buildRowBody(row, dbContext);
                        warehouseTransferBody.products.Add(warehouseTransferBodyProduct);
                    }
                    catch (PeltezoExceptions e)
                    {
                        rowsExceptions.AddRange(e.Exceptions);
                    }
                }

                if (rowsExceptions.Any())
                    throw new PeltezoExceptions(rowsExceptions);

                return warehouseTransferBody;
            }
        }

        private static async Task<TransferProduct> _buildRowBody(ProductTransactionRow productTransactionRow, ErpDatabaseContainer dbContext)
        {
            return new TransferProduct
            {
                productGuid = await Api.GetProductGuid(productTransactionRow.ProductId, true),
                quantity = productTransactionRow.MainQuantity,
                lotName = productTransactionRow.ProductionOrderRowId.HasValue && productTransactionRow.ProductionOrderRow != null ? $"{productTransactionRow.ProductionOrderRow.Order.DocumentNumber}.{productTransactionRow.ProductionOrderRow.RowNumber + 1:00}" : string.Empty
            };
        }
    }
}
