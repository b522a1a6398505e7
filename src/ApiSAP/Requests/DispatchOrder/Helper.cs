/*
 * Turns a local product transaction into an invoice document, posts it to the Invoices route, and
 * reads invoices back by DocEntry. CreateOrUpdate calls _buildBody, which loads the transaction
 * with DefaultIncludes and gathers its non-deleted rows, plus the rows of linked transactions for
 * the same customer. _buildRowBody turns each row into a DocumentLine. Row failures are collected
 * and thrown together once every row has been tried. CreateOrUpdate rewraps any build failure as
 * SapExceptions before anything is sent.
 */
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Components;
using ERP.Domain.Utilities.MathExtensions;
using RestSharp;
using CyroNor.ApiSAP.Objects.DispatchOrder;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System;
using System.Net;

namespace CyroNor.ApiSAP.Requests.DispatchOrder
{
    public class Helper
    {
        /// <summary>
        /// A new list is built on every access, so a caller that edits it affects nobody else. The
        /// dotted paths make Include load nested navigation properties.
        /// </summary>
        public static List<string> DefaultIncludes { get => new List<string> { "TransactionType", "Customer", "Deposit", "ProductTransactionRows.Product", "ProductTransactionRows.Vat" }; }

        public static async Task<Response> CreateOrUpdate(int productTransactionId)
        {
            RestRequest request = new RestRequest(RoutesManager.DispatchOrder, Method.Post);
            Body body;
            try
            {
                body = await _buildBody(productTransactionId);
            }
            catch (Exception e)
            {
                // A SapExceptions from the build is rebuilt with the same entries. Any other
                // exception becomes a single "Error Building Body" entry carrying its message. An
                // id with no matching transaction also ends up as that generic entry.
                if (e is SapExceptions)
                {
                    throw new SapExceptions((e as SapExceptions).Exceptions);
                }
                throw new SapExceptions("Error Building Body", e.Message);
            }
            request.AddJsonBody(body);
            // Execute request to API
            var result = await SapClient.Get().ExecuteAsync<Response>(request);

            // Only OK and Created pass here. A Conflict is an error when posting, unlike in Get
            // below.
            if (result.StatusCode != HttpStatusCode.OK && result.StatusCode != HttpStatusCode.Created)
            {
                throw new SapExceptions("Api Error", $"{result.StatusCode} - {result.Content} {result.StatusDescription}");
            }
            if (result.Data == null)
            {
                throw new SapExceptions("Response Data Error", $"{result.StatusCode} (Content: {result.Content})");
            }
            // A response that deserializes but carries an error object is also rejected, reporting
            // that error's message.
            if (result.Data.error != null)
            {
                throw new SapExceptions("Response Data Error", $"{result.Data.error.message}");
            }
            return result.Data;
        }

        private static async Task<Body> _buildBody(int id)
        {
            using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                // U_FIS is "S" whenever the transaction type's IsFiscalId differs from this
                // configured id, and an empty string otherwise. ReserveInvoice is always tYES.
                var notFiscalId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TransactionTypeIsFiscal:NotFiscal");

                ProductTransaction productTransaction = await _getProductTransaction(dbContext, id);

                Body productTransactionBody = new Body()
                {
                    CardCode = productTransaction.Customer.Code,
                    DocDate = $"{productTransaction.DocumentDate:yyyy-MM-dd}",
                    U_FIS = productTransaction.TransactionType.IsFiscalId != notFiscalId ? "S" : "",
                    ReserveInvoice = "tYES",
                    DocumentLines = new List<DocumentLine>()
                };

                // Errors from every row are gathered so a single call reports all failing rows
                // instead of stopping at the first one.
                List<SapException> rowsExceptions = new List<SapException>();

                var productTransactionRows = await _getProductTransactionRows(dbContext, productTransaction);
                foreach (ProductTransactionRow productTransactionRow in productTransactionRows)
                {
                    try
                    {
                        var docLine = await _buildRowBody(productTransaction, productTransactionRow, dbContext);
                        productTransactionBody.DocumentLines.Add(docLine);
                    }
                    catch (SapExceptions ex)
                    {
                        // Only SapExceptions are caught, so any other exception from a row leaves
                        // the loop at once.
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
            // Returns null when no transaction has this id. The callers go on to use the result
            // directly.
            IQueryable<ProductTransaction> query = dbContext.ProductTransactions.Where(x => x.Id == id);
            foreach (string toInclude in DefaultIncludes)
            {
                query = query.Include(toInclude);
            }
            return await query.FirstOrDefaultAsync(x => x.Id == id);
        }

        private static async Task<List<ProductTransactionRow>> _getProductTransactionRows(ErpDatabaseContainer dbContext, ProductTransaction productTransaction)
        {
            // Rows are filtered in memory from the eagerly loaded collection: deleted rows are
            // dropped and the rest are ordered by RowNumber.
            var productTransactionRows = productTransaction.ProductTransactionRows.Where(x => !x.IsDeleted).OrderBy(x => x.RowNumber).ToList();
            if (!productTransaction.LinkedProductTransactionId.IsNullOrZero())
            {
                var linkedMovement = await _getProductTransaction(dbContext, productTransaction.LinkedProductTransactionId.Value);
                // The recursion follows a chain of links while each linked transaction has the
                // same customer. If A links B and B links C, the rows come out as A's, then B's,
                // then C's, each block in RowNumber order. A customer mismatch stops the chain and
                // drops that linked transaction's rows.
                if (linkedMovement.CustomerId != productTransaction.CustomerId) return productTransactionRows;
                var linkedProductTransactionRows = await _getProductTransactionRows(dbContext, linkedMovement);
                if (linkedProductTransactionRows.Any())
                {
                    productTransactionRows.AddRange(linkedProductTransactionRows);
                }
            }
            return productTransactionRows;
        }

        private static async Task<DocumentLine> _buildRowBody(ProductTransaction productTransaction, ProductTransactionRow productTransactionRow, ErpDatabaseContainer dbContext, bool shouldSendReference = false)
        {
            // With VAT 15 and a ValuePerUnit of 100, the line gets UnitPrice 0, PriceAfterVAT 115,
            // VatSum 15 and TaxCode ISV. With no VAT row or a VAT of 0, it gets UnitPrice 100,
            // zeros for the other two amounts, and TaxCode EXE. A null ValuePerUnit throws when
            // .Value is read.
            var vatPercentage = productTransactionRow.Vat?.Percentage ?? 0M;
            var vatValuePerUnit = productTransactionRow.ValuePerUnit.Value * (vatPercentage / 100);

            DocumentLine docLine = new DocumentLine()
            {
                ItemCode = productTransactionRow.Product.Code,
                Quantity = productTransactionRow.MainQuantity,
                WarehouseCode = productTransaction.Deposit.ExternalCode,
                UnitPrice = vatPercentage == 0 ? productTransactionRow.ValuePerUnit.Value : 0M,
                PriceAfterVAT = vatPercentage != 0 ? productTransactionRow.ValuePerUnit.Value + vatValuePerUnit : 0M,
                VatSum = vatPercentage != 0 ? vatValuePerUnit : 0M,
                TaxCode = vatPercentage == 0 ? "EXE" : "ISV",
            };

            return docLine;
        }

        // Make get request to SAP and return null if not found, otherwise return result object
        public static async Task<BulkResponse> TryGet(string entryId = null, string select = null)
        {
            // Any failure returns null.
            try
            {
                return await Get(entryId, select);
            }
            catch (Exception)
            {
                return null;
            }
        }

        // Make get request to SAP and return result object
        public static async Task<BulkResponse> Get(string entryId = null, string select = null)
        {
            RestRequest request = new RestRequest(RoutesManager.DispatchOrder, Method.Get);
            // With no entryId, no filter is sent. These query parameters use RestSharp's default
            // encoding, unlike the customer and supplier lookups.
            if (!string.IsNullOrEmpty(entryId))
            {
                request.AddQueryParameter("$filter", $"DocEntry eq '{entryId.Replace("'", "''")}'");
            }
            if (!string.IsNullOrEmpty(select))
            {
                request.AddQueryParameter("$select", select);
            }
            // Execute request to API
            var result = await SapClient.Get().ExecuteAsync<BulkResponse>(request);

            if (result.StatusCode != HttpStatusCode.OK && result.StatusCode != HttpStatusCode.Created && result.StatusCode != HttpStatusCode.Conflict)
            {
                throw new SapExceptions("Api Error", $"{result.StatusCode} - {result.Content} {result.StatusDescription}");
            }
            if (result.Data == null)
            {
                throw new SapExceptions("Response Data Error", $"{result.StatusCode}");
            }
            return result.Data;
        }
    }
}
