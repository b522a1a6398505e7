/*
 * Builds an inventory document from one stored product transaction and posts it as JSON to the
 * inventory route through the shared client. CreateOrUpdate drives the flow: _buildBody opens its
 * own database context, loads the transaction with the DefaultIncludes paths, and maps each
 * non-deleted row to a document line through _buildRowBody. Errors raised at any stage reach the
 * caller as SapExceptions.
 */
using CyroNor.ApiSAP.Objects.InventoryGen;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.DatabaseContextManager;
using RestSharp;

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.ApiSAP.Requests.InventoryGen;

public class Helper
{
    /// <summary>
    /// Navigation paths that _buildRowBody reads: the deposit's external code, each row's product,
    /// and the customer on the row's production order. A new list is returned on each access.
    /// </summary>
    public static List<string> DefaultIncludes =>
        new List<string>
        {
            "Deposit",
            "ProductTransactionRows.Product",
            "ProductTransactionRows.ProductionOrderRow.Order.Customer"
        };
    public static async Task<Response> CreateOrUpdate(int productTransactionId)
    {
        var request = new RestSharp.RestRequest(RoutesManager.InventoryGen, RestSharp.Method.Post);
        Body productTransactionBody;
        try
        {
            productTransactionBody = await _buildBody(productTransactionId);
        }
        catch (Exception ex)
        {
            // An existing SapExceptions is rebuilt with its full list, so collected row errors are
            // all kept. Any other error becomes a single "Error Building Body" entry with its
            // message. This includes a null transaction when the id is not found, because
            // _buildBody then dereferences it.
            if (ex is SapExceptions)
            {
                throw new SapExceptions((ex as SapExceptions).Exceptions);
            }

            throw new SapExceptions("Error Building Body", ex.Message);
        }
        
        request.AddJsonBody(productTransactionBody);
        var response = await SapClient.Get().ExecuteAsync<Response>(request);
        // Only 200 and 201 count as success. Any other status is reported with its content and
        // description.
        if (response.StatusCode != System.Net.HttpStatusCode.OK && response.StatusCode != System.Net.HttpStatusCode.Created)
        {
            throw new SapExceptions("Api Error", $"{response.StatusCode} - {response.Content} {response.StatusDescription}");
        }

        if (response.Data == null)
        {
            throw new SapExceptions("Response Data Error", $"{response.StatusCode} (Content: {response.Content})");
        }

        // A success status can still carry an error object in the parsed body, so that object is
        // checked separately.
        if (response.Data.error != null)
        {
            throw new SapExceptions("Response Data Error", $"{response.Data.error.message}");
        }

        return response.Data;
    }

    #region Private

    private static async Task<Body> _buildBody(int id)
    {
        using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
        {
            var productTransaction = await _getProductTransaction(dbContext, id);

            var productTransactionBody = new Body()
            {
                DocDate = productTransaction.DocumentDate.ToString("yyyy-MM-dd"),
                DocDueDate = productTransaction.DocumentDate.ToString("yyyy-MM-dd"),
                DocumentLines = new()
            };

            var rowsExceptions = new List<SapException>();
            var productTransactionRows = await _getProductTransactionRows(dbContext, productTransaction);
            // A failing row does not stop the loop. Its errors are gathered so that every bad row
            // is reported in one exception.
            foreach (var productTransactionRow in productTransactionRows)
            {
                try
                {
                    var body = await _buildRowBody(productTransaction, productTransactionRow, dbContext);
                    productTransactionBody.DocumentLines.Add(body);
                }
                catch (SapExceptions ex)
                {
                    rowsExceptions.AddRange(ex.Exceptions);
                }
            }

            if (rowsExceptions.Any())
            {
                throw new SapExceptions(rowsExceptions);
            }

            return productTransactionBody;
        }
    }

    private static async Task<ProductTransaction> _getProductTransaction(ErpDatabaseContainer dbContext, int id)
    {
        IQueryable<ProductTransaction> query = dbContext.ProductTransactions.Where(x => x.Id == id);
        foreach (var include in DefaultIncludes)
        {
            query = query.Include(include);
        }

        return await query.Where(x => x.Id == id).FirstOrDefaultAsync();
    }

    private static async Task<List<ProductTransactionRow>> _getProductTransactionRows(ErpDatabaseContainer dbContext, ProductTransaction productTransaction)
    {
        // Deleted rows are dropped and the rest are sorted by RowNumber, so document lines follow
        // row order.
        return productTransaction.ProductTransactionRows.Where(x => !x.IsDeleted).OrderBy(x => x.RowNumber).ToList();
    }

    private static async Task<DocumentLine> _buildRowBody(ProductTransaction productTransaction, ProductTransactionRow productTransactionRow, ErpDatabaseContainer dbContext, bool shouldSendReference = false)
    {
        var body = new DocumentLine
        {
            ItemCode = productTransactionRow.Product.Code,
            Quantity = productTransactionRow.MainQuantity,
            WarehouseCode = productTransaction.Deposit.ExternalCode,
            Price = decimal.Zero,
            AccountCode = productTransactionRow.ProductionOrderRow?.Order?.Customer?.Code ?? string.Empty
        };

        return body;
    }
    #endregion
}
