/*
 * Exports accounted outbound transactions of one configured customer as semicolon-separated CSV
 * files, uploads each file by FTP and records a sync entry so that a transaction is selected only
 * once. SendAll picks the transactions, groups them by invoice number and hands each group's ids
 * to _getInvoiceFilePath. That method reloads them in its own context and calls _generateDocument.
 * _generateDocument writes one line per non-deleted row from _getRowData plus a closing line from
 * _getConaiData, saves the file under AttachmentPath and returns its path. After every upload,
 * SendAll adds sync records for all selected ids and saves them in a single call.
 */
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Factories;
using ERP.Domain.Utilities.DataComparison;
using ERP.Domain.Utilities.MathExtensions;
using ERP.Domain.Utilities.String;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace CyroNor.Melmetec.Interfaces
{
    public static class MelmetecInvoices
    {
        /// <summary>
        /// Tags this export's sync records: the query in SendAll skips transactions that already
        /// have a non-deleted sync of this type, and the records added at the end carry it.
        /// </summary>
        public static string Type { get { return "MelmetecInvoices"; } }

        // CONFIG
        public static string AttachmentPath { get { return AppSettings.GetValue("CyroNor.Melmetec.Invoices.AttachmentPath"); } }
        /// <summary>
        /// The FTP settings are read through AppSettings on each access and are combined per file
        /// when SendAll uploads.
        /// </summary>
        public static string FTPUser { get { return AppSettings.GetValue("CyroNor.Melmetec.Invoices.FTP.User"); } }
        public static string FTPPassword { get { return AppSettings.GetValue("CyroNor.Melmetec.Invoices.FTP.Password"); } }
        public static string FTPServer { get { return AppSettings.GetValue("CyroNor.Melmetec.Invoices.FTP.Server"); } }

        public static void SendAll()
        {
            // FILE GENERATION
            if (!MelmetecManager.IsConnected)
                throw new Exception("Please enable Melmetec in the Jalvovik Settings");
            if (string.IsNullOrEmpty(MelmetecManager.CustomerCode))
                throw new Exception("Please set Melmetec CustomerCode");
            if (string.IsNullOrEmpty(AttachmentPath))
                throw new Exception("Please set Melmetec AttachmentPath");
            var attachmentPaths = new List<string>();
            using (var dbContext = new ERP.Database.ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                // Both ids come from settings, so the query matches whichever transaction
                // treatment and state those settings point to.
                var outboundId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TransactionTypeTreatments:Outbound");
                var stateId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductTransactionStates:Accounted");
                // The query is deferred and runs at the ToList below. Credit notes, transactions
                // without a customer and those with no non-deleted row are left out.
                var invoice = dbContext.ProductTransactions
                    .Where(x => 
                            x.TransactionType.TreatmentId == outboundId
                            && x.CustomerId != null 
                            && x.Customer.Code == MelmetecManager.CustomerCode
                            && !x.ProductTransactionSyncs.Any(y => !y.IsDeleted && y.Type == Type)
                            && x.ProductTransactionRows.Any(y => !y.IsDeleted)
                            && x.StateId == stateId
                            && !x.TransactionType.IsCreditNote);
                // Transactions that share an invoice number form one group and so one file. For
                // example, ids 10 and 11 with invoice number 500 give a single CSV holding rows of
                // both.
                var invoiceIdsGrouped = invoice.Select(x => new { x.Id, x.InvoiceNumber }).GroupBy(x => x.InvoiceNumber).ToList();
                foreach (var invoiceIdInvoiceNumberGroup in invoiceIdsGrouped)
                {
                    var filepath = _getInvoiceFilePath(invoiceIdInvoiceNumberGroup.Select(x => x.Id).ToList());
                    if (!string.IsNullOrEmpty(filepath))
                    {
                        attachmentPaths.Add(filepath);
                    }
                }

                // FTP SENDING
                if (attachmentPaths.Any())
                {
                    // Each group adds exactly one path, because _getInvoiceFilePath either returns
                    // the generated path or throws.
                    foreach (var attachmentPath in attachmentPaths)
                    {
                        FileInfo file = new FileInfo(attachmentPath);
                        WebClient client = new WebClient();
                        client.Credentials = new NetworkCredential(FTPUser, FTPPassword);
                        client.UploadFile("ftp://"+ FTPServer + "/" + file.Name, file.FullName);
                    }
                }

                // SAVE SYNC
                foreach (var invoiceIdInvoiceNumberGroup in invoiceIdsGrouped)
                {
                    // Every id of every group is marked. If any generation or upload throws first,
                    // SaveChanges is never reached, so the next call selects all of these
                    // transactions again.
                    foreach (var id in invoiceIdInvoiceNumberGroup.Select(x => x.Id))
                    {
                        dbContext.ProductTransactionSyncs.Add(new ProductTransactionSync { ProductTransactionId = id, Type = Type, TimeStamp = DateTime.Now });
                    }
                }
                dbContext.SaveChanges();
            }

        }

        private static string _getInvoiceFilePath(List<int> productTransactionIds)
        {
            if (!MelmetecManager.IsConnected)
                throw new Exception("Please enable Melmetec in the Jalvovik Settings");
            using (var dbContext = new ERP.Database.ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                // Lazy loading lets the generation methods reach Customer, rows, products, their
                // references and the parent transaction through navigation properties of this
                // context.
                dbContext.Configuration.LazyLoadingEnabled = true;
                var invoices = dbContext.ProductTransactions.Where(x => productTransactionIds.Contains(x.Id)).ToList();
                // Only the first transaction is checked. The group shares one invoice number, and
                // SendAll has already filtered on the customer code.
                if (invoices.First().CustomerId.IsNullOrZero())
                {
                    throw new Exception("Melmetec: this ProductTransaction has no customer");
                }
                if (invoices.First().Customer.Code != MelmetecManager.CustomerCode)
                {
                    throw new Exception("Melmetec: this ProductTransaction has other customer");
                }

                try
                {
                    // Rows of all transactions in the group are flattened into one list, without
                    // deleted rows. Any failure is rethrown wrapped, with the original kept as the
                    // inner exception.
                    return _generateDocument(invoices.SelectMany(x => x.ProductTransactionRows).Where(x => !x.IsDeleted).ToList(), dbContext);
                }
                catch (Exception ex)
                {
                    throw new Exception("Error generating Melmetec ProductTransaction", ex);
                }
            }
        }
        private static string _generateDocument(List<ProductTransactionRow> productTransactionRows, ERP.Database.ErpDatabaseContainer dbContext)
        {
            var builder = new StringBuilder();
            int rowNumber = 1;
            // Lines are ordered by transaction, then row. rowNumber counts the lines written, so
            // three rows get 1 to 3, and the closing line receives 4.
            foreach (var ptr in productTransactionRows.OrderBy(x => x.ProductTransactionId).ThenBy(x => x.RowNumber))
            {
                builder.AppendLine(string.Join(";", _getRowData(ptr, rowNumber)));
                rowNumber++;
            }
            builder.AppendLine(string.Join(";", _getConaiData(productTransactionRows, rowNumber, dbContext)));
            // The name is the invoice date as yyyyMMdd, then the invoice number, then "01". For
            // example, invoice number 123 gives "<yyyyMMdd>-123-01", and MakeValidFileName adjusts
            // it before ".csv" is added.
            var fileNameWithoutExtension = string.Format("{0:yyyyMMdd}-{1}-01", productTransactionRows.First().ProductTransaction.InvoiceDate, productTransactionRows.First().ProductTransaction.InvoiceNumber);
            fileNameWithoutExtension = fileNameWithoutExtension.MakeValidFileName();
            var fileNameWithExtension = fileNameWithoutExtension + ".csv";
            var filePath = Path.Combine(AttachmentPath, fileNameWithExtension);
            using (StreamWriter sw = new StreamWriter(filePath))
            {
                sw.Write(builder.ToString());
            }

            return filePath;
        }
        private static List<string> _getRowData(ProductTransactionRow productTransactionRow, int rowNumber)
        {
            var retVal = new List<string>();

            // Any null part of the returned tuple becomes an empty field, or a quoted empty string
            // for the document number.
            var (documentNumberOfCarrieras, carrierasArticleRowIndex, documentRelationshipDate) = MelmetecDDTs.GetCustomerReferences(productTransactionRow);
            retVal.Add("\"" + (documentNumberOfCarrieras ?? string.Empty) + "\""); // VR. numero DDT Carriera
            retVal.Add(documentRelationshipDate?.ToString("yyyy-MM-dd") ?? string.Empty); // VR. data DDT Carriera
            // The two-digit format pads the index, so 5 becomes "05".
            retVal.Add(carrierasArticleRowIndex?.ToString("00") ?? string.Empty); // VR. numero riga
            retVal.Add("\"" + productTransactionRow.ProductTransaction.DocumentNumber + "\""); // VR. numero DDT
            retVal.Add(productTransactionRow.ProductTransaction.DocumentDate.ToString("yyyy-MM-dd")); // VD. data DDT
            retVal.Add(productTransactionRow.RowNumber.ToString("F0")); // VD. numero riga

            retVal.Add("\"" + productTransactionRow.ProductTransaction.InvoiceNumber + "\""); // VF. numero fattura
            retVal.Add(productTransactionRow.ProductTransaction.InvoiceDate.Value.ToString("yyyy-MM-dd")); // VF. data fattura
            // This is the running line number in the file, not the row's own RowNumber written
            // above.
            retVal.Add(rowNumber.ToString("F0")); // VF. numero riga PRODOTTO Ã¨ 1
            
            // The first non-deleted reference for this transaction's customer is used. Without
            // one, the field is a quoted empty string.
            var customerReference = productTransactionRow.Product.ProductCustomerReferences.Where(x => !x.IsDeleted && x.CustomerId == productTransactionRow.ProductTransaction.CustomerId).Select(x => x.Reference).DefaultIfEmpty("").FirstOrDefault();
            retVal.Add("\"" + customerReference + "\""); // Article Code
            retVal.Add("\"" + productTransactionRow.Description1 + "\""); // Description

            retVal.Add("\"CT\""); // Unit
            retVal.Add(productTransactionRow.InvoiceQuantity.Value.ToString("F0")); // Quantity
            // InvariantCulture keeps '.' as the decimal separator, so 12.5 is written as
            // "12.5000".
            retVal.Add(productTransactionRow.InvoiceValuePerUnit.Value.ToString("F4", CultureInfo.InvariantCulture)); // RIGA Unit Price
            retVal.Add(productTransactionRow.Discount1.GetValueOrDefault().ToString("F0")); // Discount Percentage
            retVal.Add("\"NI08\""); // VATCode
            return retVal;
        }
        private static List<string> _getConaiData(List<ProductTransactionRow> productTransactionRows, int rowNumber, ERP.Database.ErpDatabaseContainer dbContext)
        {
            var retVal = new List<string>();


            // The closing line keeps the same column layout as a row line, with fixed text in the
            // columns that do not apply.
            retVal.Add("\"CONAIZENNERIA\""); // VR. numero DDT Carriera
            retVal.Add("\"CONAIZENNERIA\""); // VR. data DDT Carriera
            retVal.Add("\"CONAIZENNERIA\""); // VR. numero riga
            retVal.Add("\"CONAIZENNERIA\""); // VR. data riga

            retVal.Add(productTransactionRows.First().ProductTransaction.InvoiceDate.Value.ToString("yyyy-MM-dd")); // VD. data DDT
            // rowNumber arrives as one past the last row line, so this line continues the
            // numbering.
            retVal.Add(rowNumber.ToString("F0")); // VD. numero riga

            retVal.Add("\"" + productTransactionRows.First().ProductTransaction.InvoiceNumber + "\""); // VF. numero fattura
            retVal.Add(productTransactionRows.First().ProductTransaction.InvoiceDate.Value.ToString("yyyy-MM-dd")); // VF. data fattura
            retVal.Add(rowNumber.ToString("F0")); // VF. numero riga PRODOTTO Ã¨ 1

            retVal.Add("\"CONAIZENNERIA\"");  // Article Code
            retVal.Add("\"CONAIZENNERIA\""); // Description

            retVal.Add("\"TO\"");  // Unit
            // The sum is divided by 1,000,000. For example, ConaiWeight 250 with MainQuantity 4000
            // gives 1,000,000, hence 1.
            var weightKg = productTransactionRows.Sum(x => (x.ConaiWeight.Value * x.MainQuantity)) / 1000000;
            // A null ConaiCeiling counts as 100, giving a factor of 1, so the quantity equals the
            // weight, for example "1.0000".
            var ceiling = (productTransactionRows.First().ProductTransaction.Customer.ConaiCeiling ?? 100) / 100;
            retVal.Add((weightKg * ceiling).ToString("F4", CultureInfo.InvariantCulture)); // Quantity

            // Only the first row's ConaiId is used, and null becomes 0.
            var conaiId = productTransactionRows.First().ConaiId.GetValueOrDefault();

            // This takes the price of the newest non-deleted entry by Date for that codification.
            var lastConaiCodePriceDate = dbContext.ConaiCodificationPrices
                .Where(x => x.ConaiCodificationId == conaiId && !x.IsDeleted)
                .OrderByDescending(x => x.Date)
                .Select(x => x.Price)
                .FirstOrDefault();



            // If no price entry exists, FirstOrDefault yields the type's default, which is written
            // as "0.0000".
            retVal.Add(lastConaiCodePriceDate.ToString("F4", CultureInfo.InvariantCulture)); // RIGA Unit Price try from server

            retVal.Add(0.ToString("F0")); // Discount Percentage
            retVal.Add("\"NI08\""); // VATCode
            return retVal;
        }
    }
}
