/*
 * Exports quote rows or sales order rows to a comma-separated file for Salesforce, and reads
 * returned files back to store Salesforce ids against the matching rows. On export, WriteOrder and
 * WriteQuote load rows from a fresh database context and turn each non-deleted row into a
 * SalesForceQuote, which computes its discounted net amount. _generateDocument then writes one
 * line per row under OutputAttachmentPath. On import, ReadQuotes hands each file in
 * InputAttachmentPath to _processFile, which parses lines by column position and calls
 * _updateQuote for lines carrying the configured PlantCode. _updateQuote tries a quote row first,
 * then a sales order row, records the Salesforce id in an additional field when none exists,
 * reports the matched id or zero through onRead, and its results decide whether the file moves to
 * Parsed or Errors.
 */
using ERP.Database;
using ERP.Domain.Composites;
using ERP.Domain.Components;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.DatabaseContextManager.Abstractions;
using ERP.Domain.Naming;
using ERP.Domain.Utilities.ArrayExtensions;
using ERP.Domain.Utilities.MathExtensions;
using ERP.Domain.Utilities.String;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZetaLongPaths;

namespace CyroNor.Salesforce.Interfaces
{
    /// <summary>
    /// Holds only static members; each setting property calls AppSettings.GetValue on every access
    /// rather than keeping a copy.
    /// </summary>
    public class SalesforceQuotes
    {
        #region Static

        public static string OutputAttachmentPath => AppSettings.GetValue("CyroNor.Salesforce.Quotes.OutputAttachmentPath");
        public static string InputAttachmentPath => AppSettings.GetValue("CyroNor.Salesforce.Quotes.InputAttachmentPath");
        /// <summary>
        /// Written into every exported line, and on import only lines whose plant column equals
        /// this value are applied.
        /// </summary>
        public static string PlantCode => AppSettings.GetValue("CyroNor.Salesforce.Quotes.PlantCode");

        public static string WriteOrder(int orderId)
        {
            using var databaseContainer =
                new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString);
            // The SalesForceQuote constructors walk Quote, Product, Customer, Commercial and
            // PaymentMethod navigations, which are loaded on demand from this context.
            databaseContainer.Configuration.LazyLoadingEnabled = true;

            // First throws when no order has this id, and that exception is outside the try, so it
            // is not wrapped.
            var order = databaseContainer.Orders.Where(x => x.Id == orderId).First();
            // Callers get null instead of a path when the order has no non-deleted rows.
            if(order.SalesOrderRows.Where(x => !x.IsDeleted).Any())
            {
                try
                {
                    // ToList builds every SalesForceQuote while the context is still open, because
                    // the lazy navigations cannot load after the using scope disposes it.
                    return _generateDocument(order.SalesOrderRows.Where(x => !x.IsDeleted).Select(x => new SalesForceQuote(x)).ToList());
                }
                catch (Exception exception)
                {
                    throw new Exception("Error generating Salesforce order", exception);
                }
            }

            return null;
        }

        public static string WriteQuote(int quoteId)
        {
            using var databaseContainer =
                new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString);
            databaseContainer.Configuration.LazyLoadingEnabled = true;

            // With no non-deleted rows the list passed on is empty, and the exception raised
            // inside _generateDocument surfaces wrapped as the quote error below.
            var quote = databaseContainer.Quotes.Where(x => x.Id == quoteId).First();
            try
            {
                return _generateDocument(quote.QuoteRows.Where(x => !x.IsDeleted).Select(x => new SalesForceQuote(x)).ToList());
            }
            catch (Exception exception)
            {
                throw new Exception("Error generating Salesforce quote", exception);
            }
        }

        /// <summary>
        /// Requires a non-empty list, since the file name is taken from the first element; returns
        /// the full path of the written file.
        /// </summary>
        private static string _generateDocument(List<SalesForceQuote> salesforceQuotes)
        {
            // Values below are added in this same order, and ParsedQuote reads fields back by
            // position 0 to 9, so reordering or inserting a column breaks the import; Date and
            // Customer are not read back.
            var columns = new List<string>
            {
                "SALESFORCEID",
                "MONTO",
                "ID OPORTUNIDAD",
                "FICHA",
                "CATEGOARIA MERCANCIA",
                "OT",
                "1ERADESCRIPCION",
                "UN",
                "Cantidad",
                "OportunityOwner",
                "Date",
                "Customer"
            };

            var csv = new System.Text.StringBuilder();
            csv.AppendLine(string.Join(",", columns));
            foreach (var salesforceQuote in salesforceQuotes)
            {
                var values = new List<string>();
                values.Add(
                    salesforceQuote.SalesforceId);
                // Invariant culture always gives a dot separator and two decimals, so 1234.5 is
                // written as 1234.50 on any machine.
                values.Add(
                    salesforceQuote.Amount.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));
                values.Add(
                    salesforceQuote.QuoteNumber);
                values.Add(
                    salesforceQuote.ProductCode);
                values.Add(
                    salesforceQuote.ProductCategoryId?.ToString());
                values.Add(
                    salesforceQuote.CustomerReference);
                values.Add(
                    salesforceQuote.ProductDescription1);
                values.Add(
                    salesforceQuote.PlantCode);
                // F0 writes no decimals, so 3.00 becomes 3; the import matches rows on exact
                // quantity, so only whole quantities find their row again.
                values.Add(
                    salesforceQuote.Quantity.ToString("F0", System.Globalization.CultureInfo.InvariantCulture));
                values.Add(
                    salesforceQuote.CommercialId?.ToString());
                values.Add(
                    salesforceQuote.Date.ToString("yyyy-MM-dd"));
                values.Add(
                    salesforceQuote.CustomerSalesforceId?.ToString());

                csv.AppendLine(SalesforceManager.ToCsvLine(values));
            }

            // Rows sharing the first row's date and customer reference produce the same name, and
            // the StreamWriter below replaces any existing file with it.
            var fileName = $"{salesforceQuotes.First().Date:yyyyMMdd}-{salesforceQuotes.First().CustomerReference}";
            fileName = fileName.MakeValidFileName();

            var outputPath = Path.Combine(OutputAttachmentPath, fileName + ".csv");

            // This StreamWriter constructor creates or truncates the file but does not create
            // OutputAttachmentPath, which must already exist.
            using (var sw = new StreamWriter(outputPath))
            {
                sw.Write(csv.ToString());
            }

            return outputPath;
        }

        /// <summary>
        /// onRead receives the id of each matched quote row or sales order row, or 0 for a line
        /// that matched neither.
        /// </summary>
        public static void ReadQuotes(Action<int> onRead)
        {
            // GetFiles lists only the top folder and returns a fixed array, so moving files during
            // the loop is fine and the Parsed and Errors subfolders are not revisited.
            foreach (string file in Directory.GetFiles(InputAttachmentPath))
            {
                var fileInfo = new ZlpFileInfo(file);
                // An exception escaping _processFile, such as a line with too few fields, is not
                // caught here; it ends the loop and leaves that file in place.
                if (_processFile(file, onRead))
                {
                    var destFile = new ZlpFileInfo(Path.Combine(InputAttachmentPath, "Parsed", fileInfo.Name));
                    // overwrite replaces an earlier file of the same name already in the
                    // subfolder.
                    fileInfo.MoveTo(destFile, overwrite: true);
                }
                else
                {
                    var destFile = new ZlpFileInfo(Path.Combine(InputAttachmentPath, "Errors", fileInfo.Name));
                    fileInfo.MoveTo(destFile, overwrite: true);
                }
            }
        }

        private static bool _processFile(string filePath, Action<int> onRead)
        {
            // The first line is the header and is skipped. Fields are split on every comma outside
            // double quotes, and quote characters are then stripped, so column positions must
            // match the layout written by _generateDocument.
            var parsedQuotes = File.ReadAllLines(filePath).Skip(1).Select(v => new ParsedQuote(v)).ToList();

            var success = true;
            foreach (var parsedQuote in parsedQuotes)
            {
                if (parsedQuote.PlantCode == PlantCode)
                {
                    // The && short-circuits: after the first failed line, later matching lines are
                    // not applied and onRead is not called for them.
                    success = success && _updateQuote(parsedQuote, onRead);
                }
            }

            // A file with no lines for this plant returns true and is moved to Parsed.
            return success;
        }

        /// <summary>
        /// Opens its own context per line; the lookups are outside the try blocks, so a database
        /// error there propagates up to ReadQuotes instead of returning false.
        /// </summary>
        private static bool _updateQuote(ParsedQuote parsedQuote, Action<int> onRead)
        {
            using var databaseContainer =
                new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString);

            // The navigation conditions become part of the database query, so lazy loading is not
            // needed here; with several matches FirstOrDefault picks one without any ordering.
            var quoteRow = databaseContainer.QuoteRows.Where(x => x.Quote.DocumentNumber == parsedQuote.DocumentNumber
                                                                && x.Product.Code == parsedQuote.ProductCode
                                                                && x.Quantity == parsedQuote.Quantity && !x.IsDeleted).FirstOrDefault();

            if (quoteRow != null)
            {
                try
                {
                    var additionalField = databaseContainer.AdditionalFields.Where(x => x.AdditionalFieldDefinition.Table.EntityName == nameof(QuoteRow)
                                                                                       && x.RecordId == quoteRow.Id
                                                                                       && x.AdditionalFieldDefinition.Name == SalesforceManager.AdditionalFieldName).FirstOrDefault();

                    // An existing additional field is kept as it is, even if it holds a different
                    // Salesforce id from this line.
                    if (additionalField == null)
                    {
                        additionalField = new AdditionalField();
                        additionalField.Value = parsedQuote.SalesforceId;
                        // FirstOrDefault yields 0 when no definition with that name exists for the
                        // table.
                        additionalField.AdditionalFieldDefinitionId = databaseContainer.AdditionalFieldDefinitions.Where(x => x.Table.EntityName == nameof(QuoteRow) 
                                                                                                                                && x.Name == SalesforceManager.AdditionalFieldName).Select(x => x.Id).FirstOrDefault();
                        additionalField.RecordId = quoteRow.Id;
                        databaseContainer.AdditionalFields.Add(additionalField);

                        // Saves only when a field was added; a row that is already linked writes
                        // nothing.
                        databaseContainer.SaveImportChanges();
                    }

                    // The callback runs inside the try, so an exception it throws turns into false
                    // and sends the file to Errors.
                    onRead(quoteRow.Id);

                    return true;
                }
                catch(Exception)
                {
                    return false;
                }
            }

            // Split always returns at least one element, so an empty reference gives an empty
            // document number; for example P100.03 looks up order P100.
            var documentNumber = parsedQuote.CustomerReference.Split('.')[0];
            var salesOrderRow = databaseContainer.SalesOrderRows.Where(x => x.Order.DocumentNumber == documentNumber
                                                                            && x.Product.Code == parsedQuote.ProductCode
                                                                            && x.Quantity == parsedQuote.Quantity && !x.IsDeleted).FirstOrDefault();

            if (salesOrderRow != null)
            {
                try
                {
                    var additionalField = databaseContainer.AdditionalFields.Where(x => x.AdditionalFieldDefinition.Table.EntityName == nameof(SalesOrderRow)
                                                                                       && x.RecordId == salesOrderRow.Id
                                                                                       && x.AdditionalFieldDefinition.Name == SalesforceManager.AdditionalFieldName).FirstOrDefault();

                    if (additionalField == null)
                    {
                        additionalField = new AdditionalField();
                        additionalField.Value = parsedQuote.SalesforceId;
                        additionalField.AdditionalFieldDefinitionId = databaseContainer.AdditionalFieldDefinitions.Where(x => x.Table.EntityName == nameof(SalesOrderRow)
                                                                                                                                && x.Name == SalesforceManager.AdditionalFieldName).Select(x => x.Id).FirstOrDefault();
                        additionalField.RecordId = salesOrderRow.Id;
                        databaseContainer.AdditionalFields.Add(additionalField);

                        databaseContainer.SaveImportChanges();
                    }

                    onRead(salesOrderRow.Id);

                    return true;
                }
                catch(Exception)
                {
                    return false;
                }
            }

            // A line that matches neither table still counts as success, so it does not send the
            // file to Errors.
            onRead(0);

            return true;
        }

        #endregion Static
    }

    /// <summary>
    /// A snapshot of one quote row or sales order row in the exported column layout; both
    /// constructors need a live context with lazy loading.
    /// </summary>
    public class SalesForceQuote
    {
        #region Properties

        public string SalesforceId { get; set; }
        public decimal Amount { get; set; }
        public DateTime Date { get; set; }
        public string QuoteNumber { get; set; }
        public string ProductCode { get; set; }
        public int? ProductCategoryId { get; set; }
        public string CustomerReference { get; set; }
        public string ProductDescription1 { get; set; }
        /// <summary>
        /// Read from the settings on each access rather than stored per instance.
        /// </summary>
        public string PlantCode => SalesforceQuotes.PlantCode;
        public decimal Quantity { get; set; }
        public int? CommercialId { get; set; }
        public string CustomerSalesforceId { get; set; }

        #endregion Properties

        #region Constructors

        public SalesForceQuote(QuoteRow quoteRow)
        {
            SalesforceId = SalesforceManager.GetSalesforceId(quoteRow.Id, nameof(QuoteRow));
            Amount = _getNetAmount(quoteRow);
            QuoteNumber = quoteRow.Quote.DocumentNumber;
            ProductCode = quoteRow.Product.Code;
            ProductCategoryId = quoteRow.Product.ProductCategory?.Id;
            CustomerReference = quoteRow.Quote.CustomerReference;
            ProductDescription1 = quoteRow.Product.Description1;
            Quantity = quoteRow.Quantity;
            CommercialId = quoteRow.Quote.Customer.Commercial?.Id;
            Date = quoteRow.Quote.Date;
            // A quote without a customer asks for the Salesforce id of customer 0.
            CustomerSalesforceId = SalesforceManager.GetSalesforceId(quoteRow.Quote.CustomerId ?? 0, nameof(Customer));
        }

        public SalesForceQuote(SalesOrderRow salesOrderRow)
        {
            SalesforceId = SalesforceManager.GetSalesforceId(salesOrderRow.Id, nameof(SalesOrderRow));
            Amount = _getNetAmount(salesOrderRow);
            // Without a linked quote row the number is the order reference, for example order P100
            // with RowNumber 0 gives P100.01; otherwise it is the linked quote row's Salesforce
            // id.
            QuoteNumber = salesOrderRow.QuoteRowId.IsNullOrZero() ? $"{salesOrderRow.Order.DocumentNumber}.{(salesOrderRow.RowNumber + 1):00}" : SalesforceManager.GetSalesforceId(salesOrderRow.QuoteRowId.Value, nameof(QuoteRow));
            ProductCode = salesOrderRow.Product.Code;
            ProductCategoryId = salesOrderRow.Product.ProductCategory?.Id;
            // RowNumber is zero-based, so RowNumber 11 gives P100.12; the two-digit pad grows to
            // three digits from RowNumber 99, and the import splits this value at the first dot.
            CustomerReference = $"{salesOrderRow.Order.DocumentNumber}.{(salesOrderRow.RowNumber + 1):00}";
            ProductDescription1 = salesOrderRow.Product.Description1;
            Quantity = salesOrderRow.Quantity;
            CommercialId = salesOrderRow.Order.Customer.Commercial?.Id;
            Date = salesOrderRow.Order.Date;
            CustomerSalesforceId = SalesforceManager.GetSalesforceId(salesOrderRow.Order.CustomerId, nameof(Customer));
        }

        #endregion Constructors

        #region Private

        /// <summary>
        /// Each nonzero percentage is taken from the running amount, so discounts compound rather
        /// than add: price 10.5 and quantity 3 give 31.5, row Discount1 10 gives 28.35, quote
        /// Discount1 5 gives 26.9325, payment Discount1 2 gives 26.39385, rounded to 26.39. The
        /// quote must have a PaymentMethod.
        /// </summary>
        private static decimal _getNetAmount(QuoteRow quoteRow)
        {
            var amount1 = Math.Round(quoteRow.Price * quoteRow.Quantity, 4);
            var amount2 = amount1;
            if (quoteRow.Discount1 != decimal.Zero)
            {
                amount2 = amount1 - (amount1 / 100) * quoteRow.Discount1;
            }

            if (quoteRow.Discount2 != decimal.Zero)
            {
                amount2 = amount2 - ((amount2 / 100) * quoteRow.Discount2);
            }

            var amount3 = amount2;
            if (quoteRow.Quote.Discount1 != decimal.Zero)
            {
                amount3 = amount2 - ((amount2 / 100) * quoteRow.Quote.Discount1);
            }

            if (quoteRow.Quote.Discount2 != decimal.Zero)
            {
                amount3 -= ((amount3 / 100) * quoteRow.Quote.Discount2);
            }

            if (quoteRow.Quote.PaymentMethod.Discount1 != decimal.Zero)
            {
                amount3 -= ((amount3 / 100) * quoteRow.Quote.PaymentMethod.Discount1);
            }

            if (quoteRow.Quote.PaymentMethod.Discount2 != decimal.Zero)
            {
                amount3 -= ((amount3 / 100) * quoteRow.Quote.PaymentMethod.Discount2);
            }

            // Math.Round on decimal rounds halves to even, so 2.345 becomes 2.34.
            return Math.Round(amount3, 2);
        }

        /// <summary>
        /// Same cascade and rounding as the quote version, but the second pair of discounts and the
        /// payment method are read from the sales order row itself.
        /// </summary>
        private static decimal _getNetAmount(SalesOrderRow salesOrderRow)
        {
            var amount1 = Math.Round(salesOrderRow.Price * salesOrderRow.Quantity, 4);
            var amount2 = amount1;
            if (salesOrderRow.RowDiscount1 != decimal.Zero)
            {
                amount2 = amount1 - (amount1 / 100) * salesOrderRow.RowDiscount1;
            }

            if (salesOrderRow.RowDiscount2 != decimal.Zero)
            {
                amount2 = amount2 - ((amount2 / 100) * salesOrderRow.RowDiscount2);
            }

            var amount3 = amount2;
            if (salesOrderRow.Discount1 != decimal.Zero)
            {
                amount3 = amount2 - ((amount2 / 100) * salesOrderRow.Discount1);
            }

            if (salesOrderRow.Discount2 != decimal.Zero)
            {
                amount3 -= ((amount3 / 100) * salesOrderRow.Discount2);
            }

            if (salesOrderRow.PaymentMethod.Discount1 != decimal.Zero)
            {
                amount3 -= ((amount3 / 100) * salesOrderRow.PaymentMethod.Discount1);
            }

            if (salesOrderRow.PaymentMethod.Discount2 != decimal.Zero)
            {
                amount3 -= ((amount3 / 100) * salesOrderRow.PaymentMethod.Discount2);
            }

            return Math.Round(amount3, 2);
        }

        #endregion Private
    }

    /// <summary>
    /// Maps one imported line to values by position: 0 Salesforce id, 1 amount, 2 document number,
    /// 3 product code, 4 category, 5 customer reference, 6 description, 7 plant, 8 quantity, 9
    /// commercial.
    /// </summary>
    public class ParsedQuote
    {
        #region Properties

        public string SalesforceId;
        public decimal Amount;
        public string DocumentNumber { get; set; }
        public string ProductCode { get; set; }
        public int? ProductCategoryId { get; set; }
        public string CustomerReference { get; set; }
        public string ProductDescription1 { get; set; }
        public string PlantCode { get; set; }
        public decimal Quantity { get; set; }
        public int? CommercialId { get; set; }

        #endregion Properties

        #region Constructors

        public ParsedQuote(string csvLine)
        {
            var csvLines = SalesforceManager.SplitCsvLine(csvLine);

            SalesforceId = csvLines[0].Replace("\"", string.Empty);
            // TryParse uses the current culture and leaves 0 on failure, so both an empty and an
            // unparseable amount end up as zero.
            decimal.TryParse(csvLines[1].Replace("\"", string.Empty), out var amount);
            Amount = !string.IsNullOrEmpty(csvLines[1].Replace("\"", string.Empty))
                            ? amount
                            : decimal.Zero;
            DocumentNumber = csvLines[2].Replace("\"", string.Empty);
            ProductCode = csvLines[3].Replace("\"", string.Empty);
            // An empty field gives null, while a non-numeric one gives 0: "7" gives 7, "abc" gives
            // 0.
            int.TryParse(csvLines[4].Replace("\"", string.Empty), out var productCategoryId);
            ProductCategoryId = string.IsNullOrEmpty(csvLines[4].Replace("\"", string.Empty))
                            ? (int?)null
                            : productCategoryId;
            CustomerReference = csvLines[5].Replace("\"", string.Empty);
            ProductDescription1 = csvLines[6].Replace("\"", string.Empty);
            PlantCode = csvLines[7].Replace("\"", string.Empty);
            // The quantity parsed here is compared exactly with the database quantity when
            // matching rows in _updateQuote.
            decimal.TryParse(csvLines[8].Replace("\"", string.Empty), out var quantity);
            Quantity = !string.IsNullOrEmpty(csvLines[8].Replace("\"", string.Empty))
                            ? quantity
                            : decimal.Zero;
            int.TryParse(csvLines[9].Replace("\"", string.Empty), out var commercialId);
            CommercialId = string.IsNullOrEmpty(csvLines[9].Replace("\"", string.Empty))
                            ? (int?)null
                            : commercialId;
        }

        #endregion Constructors
    }
}
