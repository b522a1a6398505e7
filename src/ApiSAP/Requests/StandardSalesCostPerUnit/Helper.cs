/*
 * Builds a cost-of-sales journal entry and posts it to the StandardSalesCostPerUnit route.
 * CreateOrUpdate takes its source either from an invoice or from a dispatch-order product
 * transaction. Both builders produce the same header shape, then call _buildRowBody for each
 * product transaction row, which returns two balancing journal lines. A row's amount is the
 * standard cost per unit times the main quantity times the latest currency-"L" exchange rate on or
 * before the document date. isRevert swaps the debit and credit sides, and row failures are
 * collected and thrown together.
 */
using System.Threading.Tasks;
using RestSharp;
using CyroNor.ApiSAP.Objects.StandardSalesCostPerUnit;
using ERP.Database;
using System.Collections.Generic;
using ERP.Domain.Components;
using System;
using System.Data.Entity;
using System.Linq;
using System.Net;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Utilities.MathExtensions;

namespace CyroNor.ApiSAP.Requests.StandardSalesCostPerUnit
{
    public class Helper
    {
        #region Properties

        /// <summary>
        /// The dispatch-order path reads only the transaction's own rows. Rows of linked
        /// transactions are loaded by separate queries in _getProductTransactionRows.
        /// </summary>
        public static List<string> DefaultDispatchOrderIncludes
        {
            get { return new List<string>() {"ProductTransactionRows"}; }
        }

        /// <summary>
        /// The path reaches each row's product transaction, because _buildRowBody uses that
        /// transaction's DocumentNumber in its error message for invoices.
        /// </summary>
        public static List<string> DefaultInvoiceIncludes
        {
            get { return new List<string>() { "InvoiceRows.ProductTransactionRow.ProductTransaction" }; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// isInvoice picks the builder, and isRevert is passed through to every row. Wrapping of
        /// build errors and the checks on the response work as in the invoice helper, except that a
        /// null Data reports only the status code.
        /// </summary>
        public static async Task<Response> CreateOrUpdate(int id, bool isInvoice, bool isRevert)
        {
            RestRequest request = new RestRequest(RoutesManager.StandardSalesCostPerUnit, Method.Post);
            
            Body productTransactionBody;

            try
            {
                if (isInvoice)
                    productTransactionBody = await _buildInvoiceBody(id, isRevert);
                else
                    productTransactionBody = await _buildDispatchOrderBody(id, isRevert);
            }
            catch (Exception e)
            {
                if (e is SapExceptions)
                {
                    throw new SapExceptions(((SapExceptions) e).Exceptions);
                }
                throw new SapExceptions("Error Building Body", e.Message);
            }
            
            request.AddJsonBody(productTransactionBody);

            RestResponse<Response> response = await SapClient.Get().ExecuteAsync<Response>(request);

            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created)
            {
                throw new SapExceptions("Api Error", $"{response.StatusCode} - {response.Content} {response.StatusDescription}");
            }

            if (response.Data == null)
            {
                throw new SapExceptions("Response Data Error", $"{response.StatusCode}");
            }

            if (response.Data.error != null)
            {
                throw new SapExceptions("Response Data Error", $"{response.Data.error.message}");
            }

            return response.Data;
        }

        /// <summary>
        /// The invoice date must be present because it supplies both header dates, and
        /// _buildRowBody reads InvoiceDate.Value to pick the exchange rate. The invoice number must
        /// be non-blank because it becomes the Reference. A whitespace-only number is rejected.
        /// </summary>
        private static async Task<Body> _buildDispatchOrderBody(int id, bool isRevert)
        {
            using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                int notFiscalId =
                    AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TransactionTypeIsFiscal:NotFiscal");
                var productTransaction = await _getProductTransaction(dbContext, id);
                if (!productTransaction.InvoiceDate.HasValue)
                {
                    throw new SapExceptions("Error Building Body", $"Document {productTransaction.DocumentNumber} has no InvoiceDate");
                }
                if (string.IsNullOrEmpty(productTransaction.InvoiceNumber) || string.IsNullOrWhiteSpace(productTransaction.InvoiceNumber))
                {
                    throw new SapExceptions("Error Building Body", $"Document {productTransaction.DocumentNumber} has no InvoiceDate");
                }

                Body productTransactionBody = new Body()
                {
                    ReferenceDate = productTransaction.InvoiceDate.Value.ToString("yyyy-MM-dd"),
                    Memo = "Costo de venta",
                    Reference = productTransaction.InvoiceNumber,
                    TaxDate = productTransaction.InvoiceDate.Value.ToString("yyyy-MM-dd"),
                    JournalEntryLines = new List<JournalEntryLine>()
                };
                
                List<SapException> rowsExceptions = new List<SapException>();
                
                // ROWS
                List<ProductTransactionRow> productTransactionRows = await _getProductTransactionRows(dbContext, productTransaction);

                // ADD ROW
                foreach (ProductTransactionRow productTransactionRow in productTransactionRows)
                {
                    try
                    {
                        List<JournalEntryLine> rows =
                            await _buildRowBody(productTransaction, null, productTransactionRow, dbContext, isRevert);
                        productTransactionBody.JournalEntryLines.AddRange(rows);
                    }
                    catch (SapExceptions e)
                    {
                        rowsExceptions.AddRange(e.Exceptions);
                    }
                }

                // ERROR
                if (rowsExceptions.Any())
                {
                    throw new SapExceptions(rowsExceptions);
                }

                return productTransactionBody;
            }
        }

        /// <summary>
        /// FiscalNumber is checked only with IsNullOrEmpty, so a whitespace-only number passes. The
        /// invoice's DocumentDate supplies both header dates and the exchange-rate date.
        /// </summary>
        private static async Task<Body> _buildInvoiceBody(int id, bool isRevert)
        {
            using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                int notFiscalId =
                    AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TransactionTypeIsFiscal:NotFiscal");

                var invoice = await _getInvoice(dbContext, id);

                if (string.IsNullOrEmpty(invoice.FiscalNumber))
                {
                    throw new SapExceptions("Error Building Body", $"Document {invoice.DocumentNumber} has no Fiscal Number");
                }

                Body productTransactionBody = new Body()
                {
                    ReferenceDate = invoice.DocumentDate.ToString("yyyy-MM-dd"),
                    Memo = "Costo de venta",
                    Reference = invoice.FiscalNumber,
                    TaxDate = invoice.DocumentDate.ToString("yyyy-MM-dd"), 
                    JournalEntryLines = new List<JournalEntryLine>()
                };
                
                List<SapException> rowsExceptions = new List<SapException>();
                
                // ROWS
                List<ProductTransactionRow> productTransactionRows = await _getProductTransactionRows(dbContext, invoice);

                // ADD ROW
                foreach (ProductTransactionRow productTransactionRow in productTransactionRows)
                {
                    try
                    {
                        List<JournalEntryLine> rows =
                            await _buildRowBody(null, invoice, productTransactionRow, dbContext, isRevert);
                        productTransactionBody.JournalEntryLines.AddRange(rows);
                    }
                    catch (SapExceptions e)
                    {
                        rowsExceptions.AddRange(e.Exceptions);
                    }
                }

                // ERROR
                if (rowsExceptions.Any())
                {
                    throw new SapExceptions(rowsExceptions);
                }

                return productTransactionBody;
            }
        }

        /// <summary>
        /// Returns null when no transaction has this id. Each call runs a fresh query, including
        /// for linked transactions.
        /// </summary>
        private static async Task<ERP.Database.ProductTransaction> _getProductTransaction(ErpDatabaseContainer dbContext, int id)
        {
            IQueryable<ERP.Database.ProductTransaction> productTransactions = dbContext.ProductTransactions
                .Where(x => x.Id == id);
            
            foreach (string include in DefaultDispatchOrderIncludes)
            {
                productTransactions = productTransactions.Include(include);
            }

            return await productTransactions.Where(x => x.Id == id).FirstOrDefaultAsync();
        }
        
        private static async Task<ERP.Database.Invoice> _getInvoice(ErpDatabaseContainer dbContext, int id)
        {
            IQueryable<ERP.Database.Invoice> invoices = dbContext.Invoices
                .Where(x => x.Id == id);
            
            foreach (string include in DefaultInvoiceIncludes)
            {
                invoices = invoices.Include(include);
            }

            return await invoices.Where(x => x.Id == id).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Starts with the transaction's own non-deleted rows in RowNumber order. If it has a
        /// linked transaction with the same customer, that transaction's rows are appended by the
        /// same method, so the chain is followed link by link. Example: A links to B and B links to
        /// C, all for one customer, which gives A's rows, then B's, then C's. If B's customer
        /// differs, only A's rows are returned and C is never reached.
        /// </summary>
        private static async Task<List<ProductTransactionRow>> _getProductTransactionRows(ErpDatabaseContainer dbContext, ERP.Database.ProductTransaction productTransaction)
        {
            List<ProductTransactionRow> productTransactionRows = productTransaction.ProductTransactionRows.Where(x => !x.IsDeleted)
                .OrderBy(x => x.RowNumber).ToList();

            if (!productTransaction.LinkedProductTransactionId.IsNullOrZero())
            {
                var linkedProductTransaction = await _getProductTransaction(dbContext, productTransaction.LinkedProductTransactionId.Value);
                if (linkedProductTransaction.CustomerId != productTransaction.CustomerId)
                {
                    return productTransactionRows;
                }
                var linkedProductTransactionRows =
                    await _getProductTransactionRows(dbContext, linkedProductTransaction);
                if (linkedProductTransactionRows.Any())
                {
                    productTransactionRows.AddRange(linkedProductTransactionRows);
                }
            }

            return productTransactionRows;
        }

        /// <summary>
        /// Maps each non-deleted invoice row to its product transaction row, in RowNumber order.
        /// Linked transactions are not followed on this path.
        /// </summary>
        private static async Task<List<ProductTransactionRow>> _getProductTransactionRows(ErpDatabaseContainer dbContext, ERP.Database.Invoice invoice)
        {
            return invoice.InvoiceRows.Where(x => !x.IsDeleted)
                .OrderBy(x => x.RowNumber).Select(x => x.ProductTransactionRow).ToList();
        }

        /// <summary>
        /// Example: cost 2.5 × quantity 40 = 100, and a rate of 24.6 gives 2460. TruncateTime
        /// compares the rate date and the document date without their times. A null cost, zero
        /// quantity or missing rate makes the total zero, which IsNullOrZero rejects. The message
        /// names the dispatch document on that path, or the invoice and source document on the
        /// invoice path.
        /// </summary>
        private static async Task<List<JournalEntryLine>> _buildRowBody(ERP.Database.ProductTransaction productTransaction, ERP.Database.Invoice invoice, ProductTransactionRow productTransactionRow, ErpDatabaseContainer dbContext, bool isRevert)
        {
            decimal costoPorUnidad = (productTransactionRow.StandardSalesCostPerUnit ?? 0) * productTransactionRow.MainQuantity;
            DateTime documentDate = invoice != null ? invoice.DocumentDate : productTransaction.InvoiceDate.Value;
            decimal tipoCambio = dbContext.ExchangeRates.Where(x => x.Currency.Code == "L")
                                             .Where(x => DbFunctions.TruncateTime(x.Date) <= DbFunctions.TruncateTime(documentDate))
                                             .OrderByDescending(x => x.Date).FirstOrDefault()?.ExchangeRateValue ?? 0;
            costoPorUnidad *= tipoCambio;
            
            if (productTransaction != null && new decimal?(costoPorUnidad).IsNullOrZero())
            {
                throw new SapExceptions("Error Building Body", $"Document {productTransaction.DocumentNumber}.{productTransactionRow.RowNumber} has no StandardSalesCostPerUnit");
            }
            if (invoice != null && new decimal?(costoPorUnidad).IsNullOrZero())
            {
                throw new SapExceptions("Error Building Body", $"Document {invoice.DocumentNumber} - {productTransactionRow.ProductTransaction.DocumentNumber}.{productTransactionRow.RowNumber} has no StandardSalesCostPerUnit");
            }

            // Without revert, the first account is debited and the second credited, and each line
            // names the other as its contra account. The revert branch mirrors this with the same
            // amount, so it offsets an earlier entry of equal value.
            if (!isRevert)
            {
                var firstRow = new JournalEntryLine()
                {
                    AccountCode = "_SYS00000004328",
                    Debit = costoPorUnidad,
                    Credit = 0,
                    ContraAccount = "_SYS00000004181"
                };
                var secondRow = new JournalEntryLine()
                {
                    AccountCode = "_SYS00000004181",
                    Debit = 0,
                    Credit = costoPorUnidad,
                    ContraAccount = "_SYS00000004328"
                };
                return new List<JournalEntryLine>()
                {
                    firstRow,
                    secondRow
                };
            }
            else
            {
                var firstRow = new JournalEntryLine()
                {
                    AccountCode = "_SYS00000004181",
                    Debit = costoPorUnidad,
                    Credit = 0,
                    ContraAccount = "_SYS00000004328"
                };
                var secondRow = new JournalEntryLine()
                {
                    AccountCode = "_SYS00000004328",
                    Debit = 0,
                    Credit = costoPorUnidad,
                    ContraAccount = "_SYS00000004181"
                };
                return new List<JournalEntryLine>()
                {
                    firstRow,
                    secondRow
                };
            }
        }
                
        #endregion
    }
}
