/*
 * Moves credit notes in both directions between the ERP database and the SAP API. CreateOrUpdate
 * loads a product transaction, adds the rows of linked transactions of the same customer, maps
 * each row to a document line and posts the body. GetAndStore fetches SAP credit notes for a date
 * range and turns all of one customer's notes into a single product transaction. Each row of that
 * transaction points to a configured descriptive product and links to the SAP item. The
 * transaction is saved, with an optional note. Failures are gathered as SapException items and
 * raised together as one SapExceptions. TryGetAndStore turns these into an internal notification
 * and a false result.
 */
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Components;
using ERP.Domain.Components.Notification;
using ERP.Domain.Utilities.MathExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Data.Entity;
using RestSharp;
using CyroNor.ApiSAP.Objects.CreditNote;

namespace CyroNor.ApiSAP.Requests.CreditNote
{
    public class Helper
    {
        /// <summary>
        /// These are the navigation paths that _getProductTransaction eager-loads. _buildBody and
        /// _buildRowBody read Customer, TransactionType, Deposit and each row's Product,
        /// LinkedProduct and Vat from them, so every path listed here is needed by the mapping.
        /// </summary>
        public static List<string> DefaultIncludes
        {
            get
            {
                // A new list is built on every read, so a caller changing it does not affect later
                // queries.
                return new List<string>
                {
                    "TransactionType",
                    "Customer",
                    "Deposit",
                    "ProductTransactionRows.Product",
                    "ProductTransactionRows.LinkedProduct",
                    "ProductTransactionRows.Vat",
                };
            }
        }

        /// <summary>
        /// Builds the body from the stored transaction and posts it to the credit note route. A
        /// build failure, a bad status, an empty payload or an error object in the payload each end
        /// in SapExceptions.
        /// </summary>
        public static async Task<Objects.CreditNote.Response> CreateOrUpdate(int productTransactionId)
        {
            var request = new RestRequest(RoutesManager.CreditNote, Method.Post);
            Body body;

            // Build failures are normalised. A SapExceptions is rebuilt from its own list of
            // errors, and any other exception becomes one "Error Building Body" entry carrying its
            // message.
            try
            {
                body = await _buildBody(productTransactionId);
            }
            catch (SapExceptions e)
            {
                throw new SapExceptions(e.Exceptions);
            }
            catch (Exception e)
            {
                throw new SapExceptions("Error Building Body", e.Message);
            }

            request.AddJsonBody(body);
            var response = await SapClient.Get().ExecuteAsync<Objects.CreditNote.Response>(request);
            // Both 200 and 201 count as success.
            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created)
            {
                throw new SapExceptions("Api Error", $"{response.StatusCode} - {response.Content} {response.StatusDescription}");
            }

            // A success status whose payload is empty or cannot be parsed still fails, reporting
            // only the status.
            if (response.Data == null)
            {
                throw new SapExceptions("Response Data Error", $"{response.StatusCode}");
            }

            // The payload can carry an error object even with a success status, and its message is
            // raised.
            if (response.Data.error != null)
            {
                throw new SapExceptions("Response Data Error", $"{response.Data.error.message}");
            }

            return response.Data;
        }

        private static async Task<Body> _buildBody(int id)
        {
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                // This is the configured id of the not-fiscal option. A transaction type with any
                // other IsFiscalId sends U_FIS as "S", and that one id sends an empty string.
                var notFiscalId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TransactionTypeIsFiscal:NotFiscal");

                // get productTransaction with default includes
                var productTransaction = await _getProductTransaction(dbContext, id);

                // prepare body
                var productTransactionBody = new Body
                {
                    CardCode = productTransaction.Customer.Code,
                    DocDate = productTransaction.DocumentDate.ToString("yyyy-MM-dd"),
                    U_FIS = productTransaction.TransactionType.IsFiscalId != notFiscalId ? "S" : "",
                    DocumentLines = new List<DocumentLine>(),
                };

                // get (or create) its rows and build api row body
                var rowsExceptions = new List<SapException>();
                // The rows include, after the transaction's own rows, those of its linked
                // transactions that share its customer.
                var productTransactionRows = await _getProductTransactionRows(dbContext, productTransaction);

                // Each row is mapped on its own, so a row that throws SapExceptions does not stop
                // the others from being tried.
                foreach (var productTransactionRow in productTransactionRows)
                {
                    try
                    {
                        // build body from transaction row
                        var documentLine = await _buildRowBody(productTransaction, productTransactionRow, dbContext, false);
                        productTransactionBody.DocumentLines.Add(documentLine);
                    }
                    catch (SapExceptions e)
                    {
                        rowsExceptions.AddRange(e.Exceptions);
                    }
                }

                // All row errors are raised together, so one call reports every failing row
                // instead of only the first.
                if (rowsExceptions.Any()) throw new SapExceptions(rowsExceptions);

                return productTransactionBody;
            }
        }

        private static async Task<ProductTransaction> _getProductTransaction(ErpDatabaseContainer dbContext, int id)
        {
            // Each include path from DefaultIncludes is chained onto the query.
            // FirstOrDefaultAsync yields null when no transaction has the id.
            var query = dbContext.ProductTransactions.Where(x => x.Id == id);
            foreach (var include in DefaultIncludes) query = query.Include(include);
            return await query.Where(x => x.Id == id).FirstOrDefaultAsync();
        }

        private static async Task<List<ProductTransactionRow>> _getProductTransactionRows(ErpDatabaseContainer dbContext, ProductTransaction productTransaction)
        {
            // get rows of current productTransaction
            var productTransactionRows = productTransaction.ProductTransactionRows.Where(x => !x.IsDeleted).OrderBy(x => x.RowNumber).ToList();

            // check if it has a linkedDocument
            if (!MathExtensions.IsNullOrZero(productTransaction.LinkedProductTransactionId))
            {
                // get linkedProductTransaction with default includes
                var linkedProductTransaction = await _getProductTransaction(dbContext, productTransaction.LinkedProductTransactionId.Value);
                // When the linked transaction belongs to another customer, its rows are left out
                // and the chain is not followed further.
                if (linkedProductTransaction.CustomerId != productTransaction.CustomerId)
                {
                    return productTransactionRows;
                }

                // The recursion follows the chain of links. Each level's non-deleted rows, ordered
                // by RowNumber, come after those of the level that links to it. For example, if A
                // links B and B links C for the same customer, the result is A's rows, then B's,
                // then C's.
                var linkedProductTransactionRows = await _getProductTransactionRows(dbContext, linkedProductTransaction);
                if (linkedProductTransactionRows.Any())
                {
                    productTransactionRows.AddRange(linkedProductTransactionRows);
                }
            }

            return productTransactionRows;
        }

        /// <summary>
        /// Maps one row to an SAP document line. The item code prefers the linked product over the
        /// product, quantity is the main quantity, and the warehouse is the deposit's ExternalCode
        /// of the header transaction, even for rows taken from a linked transaction.
        /// </summary>
        private static async Task<DocumentLine> _buildRowBody(
            ProductTransaction productTransaction,
            ProductTransactionRow productTransactionRow,
            ErpDatabaseContainer dbContext,
            bool shouldSendReference = false
            )
        {
            // A row without a Vat counts as zero rate and is therefore sent as exempt.
            var vatIncidence = productTransactionRow.Vat?.Percentage ?? 0;
            var vatValue = productTransactionRow.ValuePerUnit.Value * (vatIncidence / 100);

            // Taxed rows send only PriceAfterVAT (unit value plus VAT) with tax code "ISV" and
            // UnitPrice 0. Exempt rows send only UnitPrice with code "EXE" and PriceAfterVAT 0.
            return new DocumentLine
            {
                ItemCode = productTransactionRow.LinkedProduct?.Code ?? productTransactionRow.Product.Code,
                Quantity = productTransactionRow.MainQuantity,
                WarehouseCode = productTransaction.Deposit.ExternalCode,
                UnitPrice = vatIncidence == 0 ? productTransactionRow.ValuePerUnit.Value : 0,
                PriceAfterVAT = vatIncidence != 0 ? productTransactionRow.ValuePerUnit.Value + vatValue : 0,
                TaxCode = vatIncidence == 0 ? "EXE" : "ISV",
            };
        }

        /// <summary>
        /// Reads all SAP credit notes whose DocDate lies in the range, with both bounds included
        /// and compared as yyyy-MM-dd dates only, so any time of day is dropped.
        /// </summary>
        public static async Task<BulkStoreCreditNotes> Get(DateTime fromDate, DateTime toDate)
        {
            var request = new RestRequest(RoutesManager.CreditNote, Method.Get);
            request.AddQueryParameter("$filter", $"DocDate ge '{fromDate:yyyy-MM-dd}' and DocDate le '{toDate:yyyy-MM-dd}'", true);
            var response = await SapClient.Get().ExecuteAsync<BulkStoreCreditNotes>(request);

            // Statuses 200, 201 and 409 are accepted. Any other status throws, and so does an
            // empty payload on an accepted status.
            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created && response.StatusCode != HttpStatusCode.Conflict)
            {
                throw new SapExceptions("Api Error", $"{response.StatusCode} - {response.Content} {response.StatusDescription}");
            }

            if (response.Data == null)
            {
                throw new SapExceptions("Response Data Error", $"{response.StatusCode}");
            }

            return response.Data;
        }

        /// <summary>
        /// Only SapExceptions is caught; any other exception propagates to the caller.
        /// </summary>
        public static async Task<bool> TryGetAndStore(DateTime fromDate, DateTime toDate)
        {
            try
            {
                return await GetAndStore(fromDate, toDate);
            }
            catch (SapExceptions e)
            {
                // The notification joins every collected message with "; \n". When the list is
                // empty, the text "Unknown error" is sent instead.
                if (e.Exceptions.Any())
                {
                    NotificationManager.SendNotification(
                    (int)NotificationTypesEnum.Internal,
                    (int)NotificationSubjectsEnum.Dispatch,
                    "ERROR(s) ApiSap",
                    string.Join("; \n", e.Exceptions.Select(x => x.DynaMessage)),
                    false,
                    null,
                    false,
                    true);
                }
                else
                {
                    NotificationManager.SendNotification(
                    (int)NotificationTypesEnum.Internal,
                    (int)NotificationSubjectsEnum.Dispatch,
                    "ERROR(s) ApiSap",
                    "Unknown error",
                    false,
                    null,
                    false,
                    true);
                }

                // False tells the caller the import did not finish cleanly. Transactions saved
                // before the failure stay in the database.
                return false;
            }
        }

        public static async Task<bool> GetAndStore(DateTime fromDate, DateTime toDate)
        {
            // Get throws instead of returning an empty payload, so every later step sees credit
            // notes.
            var storeCreditNotes = await Get(fromDate, toDate);

            if (storeCreditNotes != null)
            {
                var errors = new List<SapException>();

                using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
                {
                    // All notes of one customer, grouped by CardCode, become one product
                    // transaction. Their lines are pooled and then grouped by warehouse code.
                    foreach (var storeCreditNoteByCustomer in storeCreditNotes.value.GroupBy(x => x.CardCode))
                    {
                        ProductTransaction productTransaction = null;

                        // instantiate productTransaction with in-header info
                        foreach (var storeCreditNoteByCustomerAndDeposit in storeCreditNoteByCustomer.SelectMany(x => x.DocumentLines).GroupBy(x => x.WarehouseCode))
                        {
                            // The header is built once per customer, from that customer's first
                            // credit note and the current warehouse group's code. If it fails, the
                            // error is kept, that group's lines are skipped, and the next group
                            // retries with its own warehouse code. A header error that does not
                            // depend on the warehouse is therefore recorded once per group.
                            if (productTransaction == null)
                            {
                                try
                                {
                                    productTransaction = await _createProductTransaction(storeCreditNoteByCustomer.FirstOrDefault(), storeCreditNoteByCustomerAndDeposit.Key, dbContext);
                                }
                                catch (SapException e)
                                {
                                    errors.Add(e);
                                    continue;
                                }
                            }

                            // Row numbers restart at 1 for each warehouse group. They also advance
                            // when a line fails, so a failed line leaves a gap in the numbering.
                            var rownumber = 1;
                            foreach (var line in storeCreditNoteByCustomerAndDeposit)
                            {
                                try
                                {
                                    var productTransactionRow = await _createProductTransactionRow(line, rownumber, dbContext);

                                    productTransaction.ProductTransactionRows.Add(productTransactionRow);
                                    rownumber++;
                                }
                                catch (SapException e)
                                {
                                    // The message is prefixed with the document number and the
                                    // two-digit row number. For example, the second line of a
                                    // document reads "<DocNum>.02".
                                    e.DynaMessage = $"ERROR IMPORT DOCUMENT {productTransaction.DocumentNumber}.{rownumber:00}: " + e.DynaMessage;
                                    errors.Add(e);
                                    rownumber++;
                                }
                            }
                        }

                        // A customer whose header failed for every warehouse group has nothing to
                        // save.
                        if (productTransaction == null)
                        {
                            continue;
                        }

                        try
                        {
                            // The transaction is saved with whatever rows succeeded, even if some
                            // of its lines failed.
                            dbContext.ProductTransactions.Add(productTransaction);
                            // A result of -1 from SaveChangesAsync is treated as a failed save.
                            if (await dbContext.SaveChangesAsync() == -1)
                            {
                                throw new SapException("ERROR", $"cannot save productTransaction {productTransaction.DocumentNumber} - {productTransaction.DocumentDate:dd/MM/yyyy}");
                            }

                            // instantiate note
                            if (!string.IsNullOrWhiteSpace(storeCreditNoteByCustomer.FirstOrDefault().Comments))
                            {
                                // A missing "General" note usage for ProductTransaction throws. At
                                // that point the transaction is already saved, so it stays stored
                                // without its comment.
                                var noteUsageId = dbContext.NoteUsages.Where(x => !x.IsDeleted && x.EntityName == "ProductTransaction" && x.Name == "General").Select(x => x.Id).FirstOrDefault();
                                if (MathExtensions.IsNullOrZero(noteUsageId))
                                {
                                    throw new SapException("ERROR", "General noteusage for Product Transaction not found");
                                }

                                // TableRecordId needs the Id assigned by the first save, which is
                                // why the note can only be added after it.
                                var note = new Note
                                {
                                    TableRecordId = productTransaction.Id,
                                    Text = storeCreditNoteByCustomer.FirstOrDefault().Comments,
                                    UsageId = noteUsageId
                                };

                                // save note
                                dbContext.Notes.Add(note);

                                if (await dbContext.SaveChangesAsync() == -1)
                                {
                                    throw new SapException("ERROR", $"cannot save comment in productTransaction ({productTransaction.DocumentNumber} - {productTransaction.DocumentDate:dd/MM/yyyy})");
                                }
                            }
                        }
                        catch (SapException e)
                        {
                            // An error for one customer is recorded, and the loop goes on with the
                            // next customer on the same context.
                            errors.Add(e);
                        }
                        productTransaction = null;
                    }

                    // The collected errors are raised only after every customer has been
                    // processed. A true result means none occurred.
                    if (errors.Any()) throw new SapExceptions(errors);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks the date, number, customer, duplicate, transaction type, deposit and currency in
        /// that order, and the first failure throws SapException. The state comes from
        /// configuration and the customer's defaults are copied in.
        /// </summary>
        private static async Task<ProductTransaction> _createProductTransaction(StoreCreditNote header, string depositCode, ErpDatabaseContainer dbContext)
        {
            var outboundTreatmentId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TransactionTypeTreatments:Outbound");
            var printedStateId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductTransactionStates:Printed");

            var productTransaction = new ProductTransaction
            {
                StateId = printedStateId,
                UserId = 1,
            };

            // DocDate
            if (DateTime.TryParse(header.DocDate, out var parsedDocDate))
            {
                productTransaction.DocumentDate = parsedDocDate;
            }
            else
            {
                // DateTime.TryParse uses the current culture. An empty or unparsable DocDate
                // rejects the whole header.
                throw new SapException("Error", "DocumentDate not found/Empty/not parsable");
            }

            // DocNum
            productTransaction.DocumentNumber = header.DocNum;
            if (string.IsNullOrWhiteSpace(productTransaction.DocumentNumber))
            {
                throw new SapException("Error", "DocumentNumber not found/Empty");
            }

            // Customer
            var customer = await dbContext.Customers.Where(x => !x.IsDeleted && x.Code == header.CardCode).FirstOrDefaultAsync();
            if (customer == null)
            {
                throw new SapException("Error", "Customer not found");
            }

            // same values for existing productTransaction with same customer AND creditnote AND documentNumber AND year of documentDate
            if (await dbContext.ProductTransactions
                .AnyAsync(x => !x.IsDeleted
                    && x.DocumentNumber == productTransaction.DocumentNumber
                    && x.CustomerId == customer.Id
                    && x.DocumentDate.Year == productTransaction.DocumentDate.Year
                    && x.TransactionType.IsCreditNote
                ))
            {
                // A non-deleted credit-note transaction with the same document number, the same
                // customer and the same year of document date blocks the import. Running the same
                // date range again therefore reports each document as existing instead of storing
                // it twice.
                throw new SapException("Error", $"Document {productTransaction.DocumentNumber} ({productTransaction.DocumentDate:dd/MM/yyyy}) with customer {customer.Code} - {customer.Name1} Already exists");
            }

            // TransactionType
            productTransaction.TransactionTypeId = await dbContext.TransactionTypes.Where(x => !x.IsDeleted && x.IsCreditNote && x.TreatmentId == outboundTreatmentId).Select(x => x.Id).FirstOrDefaultAsync();
            // This picks the first non-deleted credit-note type with the configured outbound
            // treatment. When there is none, FirstOrDefaultAsync yields 0, which IsNullOrZero
            // rejects.
            if (MathExtensions.IsNullOrZero(productTransaction.TransactionTypeId))
            {
                throw new SapException("Error", "TransactionType not found");
            }

            // Deposit
            productTransaction.DepositId = await dbContext.Deposits.Where(x => !x.IsDeleted && (x.Code == depositCode || x.ExternalCode == depositCode)).Select(x => x.Id).FirstOrDefaultAsync();
            // The SAP warehouse code may match either the deposit's Code or its ExternalCode.
            if (MathExtensions.IsNullOrZero(productTransaction.DepositId))
            {
                throw new SapException("Error", "Deposit not found");
            }

            // Currency
            productTransaction.CurrencyId = await dbContext.Currencies.Where(x => !x.IsDeleted && x.Code == header.DocCurrency).Select(x => x.Id).FirstOrDefaultAsync();
            if (MathExtensions.IsNullOrZero(productTransaction.CurrencyId))
            {
                throw new SapException("Error", "Currency not found");
            }

            // Customer
            productTransaction.CustomerId = customer.Id;
            // The payment method, carriage, transport and deadline defaults come from the customer
            // record.
            productTransaction.PaymentMethodId = customer.PaymentMethodId;
            productTransaction.CarriageTypeId = customer.CarriageTypeId;
            productTransaction.TransportTypeId = customer.TransportTypeId;
            productTransaction.DeadlineId = customer.DeadlineId;

            return productTransaction;
        }

        /// <summary>
        /// Every row gets the configured descriptive product as its ProductId, and the SAP ItemCode
        /// resolved as its LinkedProductId. The linked product must have at least one non-deleted
        /// Bom.
        /// </summary>
        private static async Task<ProductTransactionRow> _createProductTransactionRow(StoreCreditNoteRow storeCreditNoteRow, int rowNumber, ErpDatabaseContainer dbContext)
        {
            var descriptiveProductCode = AppSettings.GetValue<string>("CyroNor.ApiSAP.CreditNote.DefaultDescriptiveProductCode");

            var productTransactionRow = new ProductTransactionRow();

            // getting DescriptiveProduct
            var product = await dbContext.Products.Where(x => !x.IsDeleted && x.Code == descriptiveProductCode).FirstOrDefaultAsync();
            if (product == null)
            {
                throw new SapException("Error", "descriptive Product not found");
            }

            productTransactionRow.ProductId = product.Id;
            productTransactionRow.ProductCategoryId = product.ProductCategoryId;
            productTransactionRow.RowNumber = rowNumber;
            productTransactionRow.UdcNumber = 0;
            productTransactionRow.IsSuspended = false;
            productTransactionRow.IsPalletMovement = false;
            // Imported rows are stored closed, not suspended and not as pallet movements, with
            // UdcNumber 0.
            productTransactionRow.IsClosed = true;

            // getting linked Product
            var linkedProduct = await dbContext.Products.Where(x => !x.IsDeleted && x.Code == storeCreditNoteRow.ItemCode && x.Boms.Any(xx => !xx.IsDeleted)).FirstOrDefaultAsync();
            if (linkedProduct == null)
            {
                throw new SapException("Error", "linked Product not found");
            }

            productTransactionRow.LinkedProductId = linkedProduct.Id;

            productTransactionRow.Description1 = linkedProduct.Description1;
            productTransactionRow.Description2 = linkedProduct.Description2;
            productTransactionRow.Description3 = linkedProduct.Description3;
            // Missing dimensions and grammage become 0, so the unit conversion below always
            // receives numbers.
            productTransactionRow.Dimension1 = linkedProduct.Dimension1 ?? 0;
            productTransactionRow.Dimension2 = linkedProduct.Dimension2 ?? 0;
            productTransactionRow.Dimension3 = linkedProduct.Dimension3 ?? 0;
            productTransactionRow.Grammage = linkedProduct.Grammage ?? 0;
            productTransactionRow.CertificationId = linkedProduct.CertificationId;
            productTransactionRow.ConaiWeight = linkedProduct.ConaiWeight;
            productTransactionRow.ConaiId = linkedProduct.ConaiId;
            productTransactionRow.MainMeasureUnitId = linkedProduct.MainMeasureUnitId;
            productTransactionRow.AlternativeMeasureUnitId = linkedProduct.AlternativeMeasureUnitId;
            // The SAP quantity and price are taken as values in the main measure unit.
            productTransactionRow.MainQuantity = storeCreditNoteRow.Quantity;
            productTransactionRow.ValuePerUnit = storeCreditNoteRow.Price;

            // conversion
            if (productTransactionRow.MainMeasureUnitId == productTransactionRow.AlternativeMeasureUnitId)
            {
                // When main and alternative units are the same, no conversion is needed: the
                // invoice uses the main unit, quantity and price as they are.
                productTransactionRow.InvoiceMeasureUnitId = productTransactionRow.MainMeasureUnitId;
                productTransactionRow.AlternativeQuantity = productTransactionRow.MainQuantity;
                productTransactionRow.InvoiceQuantity = productTransactionRow.MainQuantity;
                productTransactionRow.InvoiceValuePerUnit = productTransactionRow.ValuePerUnit;
            }
            else if (ERP.Domain.Helpers.MeasureUnitsHelpers.TryConvert(
                productTransactionRow.LinkedProductId.Value,
                productTransactionRow.MainMeasureUnitId,
                productTransactionRow.AlternativeMeasureUnitId,
                productTransactionRow.Dimension1,
                productTransactionRow.Dimension2,
                productTransactionRow.Grammage ?? 0,
                productTransactionRow.MainQuantity,
                out decimal convertionResult
                ))
            {
                // get decimals number from productgroup of productTransaction.LinkedProduct
                var decimalsNumber = MathExtensions.IsNullOrZero(productTransactionRow.LinkedProductId) ? 2 : dbContext.Products.AsNoTracking().Include("ProductGroup").Where(x => x.Id == productTransactionRow.LinkedProductId).First().ProductGroup.DecimalsNumber;
                // The converted quantity is rounded to the DecimalsNumber of the linked product's
                // group, or to 2 places when there is no linked product id.
                productTransactionRow.AlternativeQuantity = Math.Round(convertionResult, decimalsNumber);

                // calculate invoice quantity and valuePerUnit
                productTransactionRow.InvoiceMeasureUnitId = productTransactionRow.AlternativeMeasureUnitId;
                productTransactionRow.InvoiceQuantity = productTransactionRow.AlternativeQuantity;
                // The price is rescaled so that the row total stays the same, and is rounded to 7
                // places. For example, 100 main units at 2 each, converted to 50 alternative
                // units, gives 2 × 100 / 50 = 4 per alternative unit. A zero alternative quantity
                // gives a price of 0 instead of dividing by zero.
                productTransactionRow.InvoiceValuePerUnit = productTransactionRow.AlternativeQuantity == 0
                            ? 0
                            : Math.Round(
                                (productTransactionRow.ValuePerUnit ?? 0)
                                * productTransactionRow.MainQuantity
                                / productTransactionRow.AlternativeQuantity
                                , 7);
            }
            else
            {
                // When the units differ and TryConvert fails, the row is rejected, because there
                // would be no invoice quantity.
                throw new SapException("Error", "cannot convert from main to alternative MU");
            }

            return productTransactionRow;
        }
    }
}
