/*
 * Builds an invoice payload from Entity Framework data and posts it as JSON with RestSharp to the
 * dispatch-order route. CreateOrUpdate calls _buildBody, which opens a database context, loads the
 * invoice with the DefaultIncludes paths, and fills in the header and customer address. For each
 * row that is not deleted, _buildRowBody adds a document line, reading BOM and invoice-row data
 * from a separate views context. Row failures are collected and thrown together, and the response
 * must pass status, data and error checks before it is returned.
 */
using System.Threading.Tasks;
using RestSharp;
using CyroNor.ApiSAP.Objects.ProductTransaction;
using ERP.Database;
using System.Collections.Generic;
using System;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Text;
using ERP.Database.Views;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Utilities.MathExtensions;
using DocumentLine = CyroNor.ApiSAP.Objects.Invoice.DocumentLine;
using Body = CyroNor.ApiSAP.Objects.Invoice.Body;
using ERP.Domain.Components;

namespace CyroNor.ApiSAP.Requests.Invoice
{
    public class Helper
    {
        #region

        /// <summary>
        /// Lists the navigation paths _getInvoice eager-loads. Together they cover the customer
        /// address chain, currency, deposit, and each row's product, VAT, linked product and
        /// driver, which the builders read. Each get returns a new list, so a caller that edits it
        /// changes no shared state.
        /// </summary>
        public static List<string> DefaultIncludes
        {
            get
            {
                return new List<string>()
                {
                    "Currency",
                    "Deposit",
                    "Customer.City.Province.Region.Country",
                    
                    "InvoiceRows.Product",
                    "InvoiceRows.ProductTransactionRow.Vat",
                    "InvoiceRows.ProductTransactionRow.Product",
                    "InvoiceRows.ProductTransactionRow.LinkedProduct",
                    "InvoiceRows.ProductTransactionRow.ProductTransaction.Driver",
                };
            }
        }

        #endregion

        /// <summary>
        /// A SapExceptions raised while building the body is rethrown with its inner exception list
        /// kept. Any other exception is reduced to a single "Error Building Body" entry that
        /// carries only its message.
        /// </summary>
        public static async Task<Objects.Invoice.Response> CreateOrUpdate(int invoiceId)
        {
            RestRequest request = new RestRequest(RoutesManager.DispatchOrder, Method.Post);

            Body invoiceBody;

            try
            {
                invoiceBody = await _buildBody(invoiceId);
            }
            catch (Exception e)
            {
                if (e is SapExceptions)
                {
                    throw new SapExceptions(((SapExceptions)e).Exceptions);
                }

                throw new SapExceptions("Error Building Body", e.Message);
            }
            
            request.AddJsonBody(invoiceBody);

            RestResponse<Objects.Invoice.Response> response = await SapClient.Get().ExecuteAsync<Objects.Invoice.Response>(request);

            // Only 200 and 201 count as success. Any other status, including other 2xx codes,
            // throws with the status, raw content and description.
            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created)
            {
                throw new SapExceptions("Api Error", $"{response.StatusCode} - {response.Content} {response.StatusDescription}");
            }

            if (response.Data == null)
            {
                throw new SapExceptions("Response Data Error", $"{response.StatusCode} (Content: {response.Content})");
            }

            // A response can have a success status and parsed data but still carry an error
            // object, so this is checked last.
            if (response.Data.error != null)
            {
                throw new SapExceptions("Response Data Error", $"{response.Data.error.message}");
            }

            return response.Data;
        }

        /// <summary>
        /// All navigation reads, including those in _buildRowBody, happen inside this using block,
        /// before the context is disposed.
        /// </summary>
        private static async Task<Body> _buildBody(int id)
        {
            using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                var invoice = await _getInvoice(dbContext, id);
                // DIRECCION
                string[] direccionComponents =
                {
                    invoice.Customer.City.Name?.Trim(),
                    invoice.Customer.City.Province?.Name?.Trim(),
                    invoice.Customer.City.Province?.Region?.Name?.Trim(),
                    invoice.Customer.City.Province?.Region?.Country?.Name?.Trim()
                };
                // Line one is the street plus the postal code in parentheses when that code is
                // non-empty. For example, Address "Calle 1 " with Cap "21101" gives "Calle
                // 1(21101)". AppendLine also ends each line with a newline.
                StringBuilder customerAddress = new StringBuilder();
                customerAddress.AppendLine(invoice.Customer.Address?.Trim() + (!string.IsNullOrEmpty(invoice.Customer.Cap) ? "(" + invoice.Customer.Cap + ")" : string.Empty));
                // Null or empty parts are skipped before joining. A city "X" with no province
                // gives just "X", and the " - " separator appears only between parts that are
                // present.
                customerAddress.AppendLine(string.Join(" - ", direccionComponents.Where(component => component != null && component != "")) ?? "");

                Body invoiceBody = new Body()
                {
                    CardCode = invoice.Customer.Code,
                    DocDate = invoice.DocumentDate.ToString("yyyy-MM-dd"),
                    ReserveInvoice = "tYES",
                    DocCurrency = invoice.Currency.Code,
                    U_OC = invoice.DocumentNumber,
                    U_class = "CF-Comprobantes fiscales",
                    U_FIS = "S",
                    Address2 = customerAddress.ToString(),
                    DocumentLines = new List<DocumentLine>()
                };

                // DocRate is set only for the two listed card codes, and only when the configured
                // rate is non-zero. Otherwise it keeps its default.
                if (new List<string>() { "CNIN-0045", "CNIN-3482" }.Contains(invoiceBody.CardCode)
                    && AppSettings.GetValue<decimal>("CyroNor.ApiSAP.Invoice.DocRate") != decimal.Zero)
                {
                    invoiceBody.DocRate = AppSettings.GetValue<decimal>("CyroNor.ApiSAP.Invoice.DocRate");
                }

                // ROWS
                List<SapException> rowsExceptions = new List<SapException>();
                List<ERP.Database.InvoiceRow> invoiceRows = await _getInvoiceRows(dbContext, invoice);
                
                // Each row is built in its own try block. A SapExceptions from one row is
                // collected and the loop goes on, so every row's problems are reported together.
                // Any other exception type leaves the loop and is wrapped by CreateOrUpdate.
                foreach (ERP.Database.InvoiceRow invoiceRow in invoiceRows)
                {
                    try
                    {
                        DocumentLine documentLine = await _buildRowBody(invoice, invoiceRow, dbContext);
                        // ADD ROW
                        invoiceBody.DocumentLines.Add(documentLine);
                    }
                    catch (SapExceptions e)
                    {
                        rowsExceptions.AddRange(e.Exceptions);
                    }
                }

                // Driver name, licence and plate are taken from the first row's product
                // transaction only. A missing driver yields empty strings, while the plate is
                // copied as it is.
                var firstRow = invoiceRows.FirstOrDefault();
                if (firstRow != null)
                {
                    invoiceBody.U_NOMT  = firstRow.ProductTransactionRow.ProductTransaction.Driver?.Name1 ?? string.Empty;
                    invoiceBody.U_MARPA = firstRow.ProductTransactionRow.ProductTransaction.LicensePlate;
                    invoiceBody.U_LICE  = firstRow.ProductTransactionRow.ProductTransaction.Driver?.DrivingLicense ?? string.Empty;
                }
                // ERROR
                if (rowsExceptions.Any())
                {
                    throw new SapExceptions(rowsExceptions);
                }

                return invoiceBody;
            }
        }

        /// <summary>
        /// Returns null when no invoice has this id.
        /// </summary>
        private static async Task<ERP.Database.Invoice> _getInvoice(ErpDatabaseContainer dbContext, int id)
        {
            IQueryable<ERP.Database.Invoice> invoices = dbContext.Invoices
                .Where(x => x.Id == id);
            
            foreach (string include in DefaultIncludes)
            {
                invoices = invoices.Include(include);
            }

            return await invoices.Where(x => x.Id == id).FirstOrDefaultAsync();
        }
        
        /// <summary>
        /// Works on the already-loaded InvoiceRows collection in memory, dropping soft-deleted rows
        /// and ordering by RowNumber. The context parameter is not used.
        /// </summary>
        private static async Task<List<ERP.Database.InvoiceRow>> _getInvoiceRows(ErpDatabaseContainer dbContext, ERP.Database.Invoice invoice)
        {
            return invoice.InvoiceRows.Where(x => !x.IsDeleted)
                .OrderBy(x => x.RowNumber).ToList();
        }

        /// <summary>
        /// A missing VAT counts as zero, which selects tax code "EXE". The linked product replaces
        /// the row's product whenever LinkedProductId is set, and that product's id drives the BOM
        /// lookup. With no BOM match, PackageQuantity is 0 and U_medida is empty. With no
        /// invoice-row view match, U_orden is null. Each call opens and disposes its own views
        /// context.
        /// </summary>
        private static async Task<DocumentLine> _buildRowBody(ERP.Database.Invoice invoice, ERP.Database.InvoiceRow invoiceRow, ErpDatabaseContainer dbContext)
        {
            decimal vatPercentage = invoiceRow.ProductTransactionRow.Vat?.Percentage ?? decimal.Zero;
            
            // VIEW DATA
            ERP.Database.Product product;
            using (ViewsDbContext viewsDbCOntext = new ViewsDbContext(ConnectionStringsManager.SelectedViewsConnectionString))
            {
                
                product = invoiceRow.ProductTransactionRow.LinkedProductId != null ? invoiceRow.ProductTransactionRow.LinkedProduct : invoiceRow.ProductTransactionRow.Product;
                BomItem bomItem = await viewsDbCOntext.BomsEditableList.Where(x => x.ProductId == product.Id).FirstOrDefaultAsync();
                
                InvoiceRowItem invoiceRowItem = await
                        viewsDbCOntext.InvoiceRowsEditableList.Where(x => x.Id == invoiceRow.Id).FirstOrDefaultAsync();

                DocumentLine documentLine = new DocumentLine()
                {
                    ItemCode = product.Code,
                    Quantity = invoiceRow.Quantity,
                    WarehouseCode = invoice.Deposit.ExternalCode,
                    TaxCode = vatPercentage == decimal.Zero ? "EXE" : "ISV",
                    UnitPrice = invoiceRow.ValuePerUnit,
                    U_orden = invoiceRowItem?.OrderCustomerReference,
                    PackageQuantity = bomItem?.QuantityPerBundle ?? 0,
                    U_medida = bomItem?.BoxDimensions ?? string.Empty,
                };
                return documentLine;
            }
        }
    }
}
