/*
 * Exports each qualifying outbound product transaction for the configured Lordarix customer as a
 * pipe-delimited .csv file and uploads the files by FTP. SendOutbounds checks the settings,
 * selects the ids of outbounds that have no live "Lordarix" sync record, and passes each id to
 * _getOutboundFilePath. That method loads the transaction in its own lazy-loading context, checks
 * its customer again and calls _generateDocument, which writes the file under AttachmentPath and
 * returns its path. After all uploads, one sync record per selected id is saved, so those
 * transactions are not selected again.
 */
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Components;
using ERP.Domain.ComboBoxItems;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Utilities.String;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using static ERP.Domain.Utilities.MathExtensions.MathExtensions;

namespace CyroNor.Lordarix
{
    public class LordarixManager
    {
        #region Settings
        /// <summary>
        /// Sync tag written to ProductTransactionSync.Type and matched by the selection query; a
        /// transaction with a non-deleted sync of this type is skipped.
        /// </summary>
        public static string Type => "Lordarix";
        /// <summary>
        /// Each settings property calls AppSettings.GetValue on every access, so a changed setting
        /// takes effect on the next read.
        /// </summary>
        public static bool IsConnected => AppSettings.GetValue<bool>("CyroNor.Lordarix.IsConnected");
        public static string CustomerCode => AppSettings.GetValue("CyroNor.Lordarix.CustomerCode");
        public static string AttachmentPath => AppSettings.GetValue("CyroNor.Lordarix.AttachmentPath");

        public static string FTPUser => AppSettings.GetValue("CyroNor.Lordarix.FTP.User");
        public static string FTPPassword => AppSettings.GetValue("CyroNor.Lordarix.FTP.Password");
        public static string FTPServer => AppSettings.GetValue("CyroNor.Lordarix.FTP.Server");
        #endregion

        public static void SendOutbounds()
        {
            if (!IsConnected)
            {
                throw new Exception("Please enable Lordarix in the Jalvovik Settings");
            }

            if (string.IsNullOrEmpty(CustomerCode))
            {
                throw new Exception("Please set Lordarix CustomerCode");
            }

            if (string.IsNullOrEmpty(AttachmentPath))
            {
                throw new Exception("Please set Lordarix AttachmentPath");
            }

            var attachments = new List<string>();
            using (var db = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // Get outbounds not sent.
                var outboundId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TransactionTypeTreatments:Outbound");
                var stateId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductTransactionStates:Editing");
                // Uses the same qualifying rules as the RalviVex export, but filters on the
                // "Lordarix" sync type.
                var productTransactionIds = db.ProductTransactions.Where(x => x.TransactionType.TreatmentId == outboundId && x.CustomerId != null && x.Customer.Code == CustomerCode && !x.ProductTransactionSyncs.Any(y => !y.IsDeleted && y.Type == Type) && x.ProductTransactionRows.Any(y => !y.IsDeleted) && x.StateId != stateId && !x.TransactionType.IsCreditNote).Select(x => x.Id).ToList();
                // The ids were materialized with ToList, so the query has already run; each id is
                // handled with its own database context inside _getOutboundFilePath.
                foreach (var productTransactionId in productTransactionIds)
                {
                    var attachment = _getOutboundFilePath(productTransactionId);
                    if (!string.IsNullOrEmpty(attachment))
                    {
                        attachments.Add(attachment);
                    }
                }

                if (attachments.Any())
                {
                    foreach (var attachment in attachments)
                    {
                        var fileInfo = new FileInfo(attachment);
                        var client = new WebClient();
                        client.Credentials = new NetworkCredential(FTPUser, FTPPassword);
                        client.UploadFile($"ftp://{FTPServer}/{fileInfo.Name}", fileInfo.FullName);
                    }
                }

                // Sync rows are added only after every upload has returned; an exception in file
                // generation or upload leaves SaveChanges unreached, so the same transactions are
                // selected on the next run.
                foreach (var productTransactionId in productTransactionIds)
                {
                    // Mark the as sent.
                    db.ProductTransactionSyncs.Add(new ProductTransactionSync { ProductTransactionId = productTransactionId, Type = Type, TimeStamp = DateTime.Now });
                }

                // A single SaveChanges commits the sync rows for all selected ids together.
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Loads one transaction, confirms it belongs to the configured customer and returns the
        /// path of the file generated for it; generation errors are rethrown wrapped.
        /// </summary>
        private static string _getOutboundFilePath(int productTransactionId)
        {
            if (!IsConnected)
            {
                throw new Exception("Please enable Lordarix in the Jalvovik Settings");
            }

            using (var db = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // _generateDocument walks navigation properties such as Delivery, Product and
                // MainMeasureUnit, which load lazily; this works because the document is built
                // before this context is disposed.
                db.Configuration.LazyLoadingEnabled = true;
                // First throws if no transaction has this id.
                var productTransaction = db.ProductTransactions.Where(x => x.Id == productTransactionId).First();
                // The customer is checked again here, so a direct call with an id of another
                // customer is refused even though the query already filtered on CustomerCode.
                if (productTransaction.CustomerId.IsNullOrZero())
                {
                    throw new Exception("Lordarix: this ProductTransaction has no customer");
                }
                if (productTransaction.Customer.Code != CustomerCode)
                {
                    throw new Exception("Lordarix: this ProductTransaction has other customer");
                }

                try
                {
                    var document = _generateDocument(productTransaction);

                    return document;
                }
                catch (Exception ex)
                {
                    // The original exception is kept as InnerException so its cause stays visible
                    // to the caller.
                    throw new Exception("Error generating Lordarix ProductTransaction", ex);
                }
            }
        }

        /// <summary>
        /// Builds a header line of 13 column names, then one line per non-deleted row in RowNumber
        /// order, each with the same 13 fields joined by "|", writes it to AttachmentPath and
        /// returns the full path.
        /// </summary>
        private static string _generateDocument(ProductTransaction productTransaction)
        {
            var headers = new List<string> { "NumeroDoc", "Sezionale", "DataDocumento", "NumOrdine",
                                             "DataOrdine", "TipoArticolo", "CodiceArticolo", "Colli", "DescrizArticolo",
                                             "DescrizAggArt", "Qta", "UM", "Annotazioni" };
            var content = new StringBuilder();
            content.AppendLine(string.Join("|", headers));
            foreach (var productTransactionRow in productTransaction.ProductTransactionRows.Where(x => !x.IsDeleted).OrderBy(x => x.RowNumber))
            {
                var currentRow = new List<string>();
                currentRow.Add(productTransaction.DocumentNumber); // NumeroDoc
                currentRow.Add("01"); // Sezionale
                currentRow.Add(productTransaction.DocumentDate.ToString("yyyyMMdd")); // DataDocumento
                // Empty when the row has no delivery or the delivery has no sales order row; the
                // order date below follows the same rule.
                currentRow.Add(productTransactionRow.Delivery?.SalesOrderRow?.CustomerReference ?? string.Empty); // NumOrdine
                currentRow.Add(productTransactionRow.Delivery?.SalesOrderRow?.CustomerReferenceDate?.ToString("yyyyMMdd") ?? string.Empty); // DataOrdine
                // Rows whose product's material type is FinishedGood are "ARTICOLO"; every other
                // type is "MANUALE".
                var productTypeText = "ARTICOLO";
                if (productTransactionRow.Product.ProductGroup.Material.ProductTypeId == ProductGroupProductTypes.FinishedGood)
                {
                    productTypeText = "ARTICOLO";
                }
                else
                {
                    productTypeText = "MANUALE";
                }
                currentRow.Add(productTypeText); // TipoArticolo
                // Takes the first non-deleted reference registered for this transaction's
                // customer; with none, DefaultIfEmpty yields null and ?? turns it into "".
                var customerProductCode = productTransactionRow.Product.ProductCustomerReferences.Where(x => !x.IsDeleted && x.CustomerId == productTransactionRow.ProductTransaction.CustomerId).Select(x => x.Reference).DefaultIfEmpty().FirstOrDefault()
                    ?? ""; // CodiceArticolo
                currentRow.Add(customerProductCode);
                // "F0" prints no decimals, e.g. 12.6 packages becomes "13"; quantity below is
                // formatted the same way.
                currentRow.Add(productTransactionRow.UdcNumber.ToString("F0")); // Colli
                currentRow.Add(productTransactionRow.Description1); // DescrizArticolo
                currentRow.Add(productTransactionRow.Description2); // DescrizAggArt
                currentRow.Add(productTransactionRow.MainQuantity.ToString("F0")); // Qta
                currentRow.Add(productTransactionRow.MainMeasureUnit.Code); // UM
                currentRow.Add(string.Empty); // Annotazioni
                content.AppendLine(string.Join("|", currentRow));
            }


            // For document number 45 the name is D-45-01, where D is the document date as
            // yyyyMMdd; MakeValidFileName then adjusts characters not allowed in file names.
            var filename = $"{productTransaction.DocumentDate:yyyyMMdd}-{productTransaction.DocumentNumber}-01";
            filename = filename.MakeValidFileName();
            var path = Path.Combine(AttachmentPath, $"{filename}.csv");
            // StreamWriter creates the file or overwrites an existing one, so exporting the same
            // document twice replaces the earlier file.
            using (var outputFile = new StreamWriter(path))
            {
                outputFile.Write(content.ToString());
            }
            return path;
        }
    }
   
}
