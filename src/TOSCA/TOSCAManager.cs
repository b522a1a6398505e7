/*
 * Builds a semicolon-separated CSV of outbound pallet quantities for one product transaction and
 * uploads it over SFTP. SendToTOSCA checks the settings and goes on only if a positive pallet
 * movement or pallet row has a product carrying a TOSCA_Prodotto field. It then calls
 * _sendOutbounds, which gets the file from _getOutboundFilePath and _generateDocument and uploads
 * it. _createdHeader and _createFile share one List<string> buffer and StringBuilder: each fills
 * the buffer, appends one joined line and clears it. Failures come back as a message string. An
 * empty string means there was nothing to send or the upload succeeded.
 */
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.Configuration.Attributes;
using CyroNor.ZenneRia;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.EntityManager;
using ERP.Domain.Utilities.String;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ERP.Domain.DataAccess;
using ERP.Domain.ViewManager;
using Microsoft.Identity.Client;
using ERP.Domain.Components;
using System.Configuration;
using CyroNor.Components;

namespace CyroNor.TOSCA
{
    public class TOSCAManager
    {
        /// <summary>
        /// Every setting below is read on each access, so changes apply to the next send.
        /// </summary>
        public static bool IsConnected => AppSettings.GetValue<bool>("CyroNor.TOSCA.IsConnected");

        public static string Location1_FENLELIO => AppSettings.GetValue("CyroNor.TOSCA.Location1_FENLELIO");

        public static string Location1_InvoiceCustomer => AppSettings.GetValue("CyroNor.TOSCA.Location1_InvoiceCustomer");

        public static string AttachmentPath => AppSettings.GetValue("CyroNor.TOSCA.AttachmentPath");

        public static string FTPUser => AppSettings.GetValue("CyroNor.TOSCA.Ftp.User");

        public static string FTPPassword => AppSettings.GetValue("CyroNor.TOSCA.Ftp.Password");

        public static string FTPServer => AppSettings.GetValue("CyroNor.TOSCA.Ftp.Server");

        public static string FTPHostKey => AppSettings.GetValue("CyroNor.TOSCA.Ftp.HostKey");

        public static string FTPPath => AppSettings.GetValue("CyroNor.TOSCA.Ftp.Path");

        /// <summary>
        /// Any exception raised by the setting checks or the database queries is caught and its
        /// message returned, so callers must inspect the string rather than catch.
        /// </summary>
        public static async Task<string> SendToTOSCA(int productTransactionId)
        {
            try
            {
                if (!IsConnected)
                    throw new Exception("Please enable TOSCA in the Jalvovik Settings");

                if (string.IsNullOrEmpty(Location1_FENLELIO))
                    throw new Exception("Please set TOSCA Location1_FENLELIO");

                if (string.IsNullOrEmpty(Location1_InvoiceCustomer))
                    throw new Exception("Please set TOSCA Location1_InvoiceCustomer");

                if (string.IsNullOrEmpty(AttachmentPath))
                    throw new Exception("Please set TOSCA AttachmentPath");

                if (string.IsNullOrEmpty(FTPUser))
                    throw new Exception("Please set TOSCA FTPUser");

                if (string.IsNullOrEmpty(FTPServer))
                    throw new Exception("Please set TOSCA FTPServer");

                if (string.IsNullOrEmpty(FTPPassword))
                    throw new Exception("Please set TOSCA FTPPassword");

                // _generateDocument reaches PalletMovements, ProductTransactionRows,
                // InvoiceCustomer and Product through navigation properties. Lazy loading is
                // enabled for that, and this context stays open until the upload has finished.
                using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
                {
                    dbContext.Configuration.LazyLoadingEnabled = true;

                    // Both lists hold product ids, possibly repeated. One comes from non-deleted
                    // movements with positive Quantity, the other from non-deleted rows flagged
                    // IsPalletMovement with positive MainQuantity.
                    var productPalletMovements = dbContext.PalletMovements
                        .Where(x => !x.IsDeleted && x.ProductTransactionId == productTransactionId && x.Quantity > 0)
                        .Select(x => x.ProductId)
                        .ToList();
                    var productTransactionRowPalletMovements = dbContext.ProductTransactionRows
                        .Where(x => !x.IsDeleted && x.ProductTransactionId == productTransactionId && x.MainQuantity > 0 && x.IsPalletMovement)
                        .Select(x => x.ProductId)
                        .ToList();

                    // A single mapped product is enough to proceed. Any unmapped product among
                    // them then throws later in _generateDocument, and that error comes back as
                    // the returned message.
                    if ((productPalletMovements.Any() || productTransactionRowPalletMovements.Any()) && dbContext.AdditionalFields.Any(x => !x.IsDeleted && x.AdditionalFieldDefinition.Name == "TOSCA_Prodotto" && (productPalletMovements.Contains(x.RecordId) || productTransactionRowPalletMovements.Contains(x.RecordId))))
                        return await _sendOutbounds(productTransactionId, dbContext);
                    else
                        return string.Empty;
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Uploads only when a path came back and no error text did. A generation error is returned
        /// unchanged, and on success Item2 is the empty string returned.
        /// </summary>
        private static async Task<string> _sendOutbounds(int productTransactionId, ErpDatabaseContainer dbContext)
        {
            var result = await _getOutboundFilePath(productTransactionId, dbContext);
            if (!string.IsNullOrWhiteSpace(result.Item1) && string.IsNullOrWhiteSpace(result.Item2))
            {
                try
                {
                    // The port is fixed at 22, and TrustOnly is called on the client before
                    // Connect.
                    using (var client = new SftpClient(FTPServer, 22, FTPUser, FTPPassword))
                    {
                        client.TrustOnly(FTPHostKey);
                        client.Connect();

                        var fileInfo = new FileInfo(result.Item1);
                        using (var reader = File.OpenRead(fileInfo.FullName))
                        {
                            // The remote path is the trimmed FTPPath, a '/', and the local file
                            // name. For example, " /in " and TOSCA_x.csv give "/in/TOSCA_x.csv".
                            var destination = FTPPath.Trim() + "/" + fileInfo.Name;
                            client.UploadFile(reader, destination);
                        }

                        client.Disconnect();
                    }
                }
                catch (Exception ex)
                {
                    // Any connection, file or upload error becomes this fixed message. The CSV
                    // already written under AttachmentPath is left in place.
                    return "Errore caricamento file verso TOSCA";
                }

            }
            return result.Item2;
        }

        /// <summary>
        /// Returns (path, empty) on success or (empty, message) on failure. First throws when no
        /// transaction has the id, and that ends up in the catch as an error message.
        /// </summary>
        private static async Task<(string, string)> _getOutboundFilePath(int productTransactionId, ErpDatabaseContainer dbContext)
        {
            try
            {
                var productTransaction = dbContext.ProductTransactions.Where(x => x.Id == productTransactionId).First();

                var path = await _generateDocument(productTransaction, dbContext);
                return (path, string.Empty);
            }
            catch (Exception ex)
            {
                return (string.Empty, "Error generating TOSCA ProductTransaction: " + ex.Message);
            }
        }

        private static async Task<string> _generateDocument(ProductTransaction productTransaction, ErpDatabaseContainer dbContext)
        {
            var stringBuilder = new StringBuilder();
            var data = new List<string>();

            if (!productTransaction.DestinationId.HasValue)
                throw new Exception("Destino non presente");

            // The TOSCA_Destino value for the destination fills Location_2 on every line. A
            // missing value aborts before any file is written.
            var destinationAdditional = dbContext.AdditionalFields.Where(x => !x.IsDeleted && x.AdditionalFieldDefinition.Name == "TOSCA_Destino" && x.RecordId == productTransaction.DestinationId).Select(x => x.Value).FirstOrDefault();
            if (destinationAdditional == null)
                throw new Exception("Campo aggiuntivo TOSCA_Destino non popolato/non trovato");

            // These filters repeat the ones in SendToTOSCA but run in memory over the lazily
            // loaded collections.
            var palletMovements = productTransaction.PalletMovements.Where(x => !x.IsDeleted && x.Quantity > 0).ToList();
            var productTransactionRows = productTransaction.ProductTransactionRows.Where(x => !x.IsDeleted && x.MainQuantity > 0 && x.IsPalletMovement).ToList();

            // The header must come first. Its seven names match, in order, the seven values
            // _createFile writes for each item.
            await _createdHeader(data, stringBuilder);

            foreach (var palletMovement in palletMovements)
            {
                var toscaItem = new ToscaItem();
                // Customer code equal to ZenneRiaManager.CustomerCode selects the
                // Location1_InvoiceCustomer sender, any other customer or none selects
                // Location1_FENLELIO.
                toscaItem.Location_1 = productTransaction.InvoiceCustomer != null && productTransaction.InvoiceCustomer.Code == ZenneRiaManager.CustomerCode ?
                    Location1_InvoiceCustomer :
                    Location1_FENLELIO;
                toscaItem.Location_2 = destinationAdditional;
                // The '/' in this format is replaced by the current culture's date separator.
                toscaItem.Date = productTransaction.DocumentDate.ToString("dd/MM/yyyy");
                toscaItem.Reference = productTransaction.DocumentNumber;

                var productID = dbContext.AdditionalFields.Where(x => !x.IsDeleted && x.AdditionalFieldDefinition.Name == "TOSCA_Prodotto" && x.RecordId == palletMovement.ProductId).Select(x => x.Value).FirstOrDefault();
                if (productID == null)
                    throw new Exception("Campo aggiuntivo TOSCA_Prodotto non popolato/trovato (" + palletMovement.Product.Code + " - " + palletMovement.Product.Description1 + ")");

                toscaItem.Item = productID;
                // F0 formats the quantity with no decimals, so 12.4 becomes "12" and 3 becomes
                // "3".
                toscaItem.Quantity = palletMovement.Quantity.ToString("F0");
                await _createFile(data, stringBuilder, toscaItem);
            }

            // Rows are written after all pallet movements, so a product present in both sources
            // gives two lines.
            foreach (var productTransactionRow in productTransactionRows)
            {
                var toscaItem = new ToscaItem();
                toscaItem.Location_1 = productTransaction.InvoiceCustomer != null && productTransaction.InvoiceCustomer.Code == ZenneRiaManager.CustomerCode ?
                    Location1_InvoiceCustomer :
                    Location1_FENLELIO;
                toscaItem.Location_2 = destinationAdditional;
                toscaItem.Date = productTransaction.DocumentDate.ToString("dd/MM/yyyy");
                toscaItem.Reference = productTransaction.DocumentNumber;

                var productID = dbContext.AdditionalFields.Where(x => !x.IsDeleted && x.AdditionalFieldDefinition.Name == "TOSCA_Prodotto" && x.RecordId == productTransactionRow.ProductId).Select(x => x.Value).FirstOrDefault();
                if (productID == null)
                    throw new Exception("Campo aggiuntivo TOSCA_Prodotto non popolato/trovato (" + productTransactionRow.Product.Code + " - " + productTransactionRow.Product.Description1 + ")");

                toscaItem.Item = productID;
                toscaItem.Quantity = productTransactionRow.MainQuantity.ToString("F0");
                await _createFile(data, stringBuilder, toscaItem);
            }

            // DateTime.Now is formatted with the current culture. The whole name is passed through
            // MakeValidFileName before the directory and extension are added. The timestamp
            // separates sends of one document made at different seconds.
            var fileName = $"TOSCA_{productTransaction.DocumentDate:yyyyMMdd}-{productTransaction.DocumentNumber}-{DateTime.Now}";
            fileName = fileName.MakeValidFileName();
            var filePath = Path.Combine(AttachmentPath, fileName + ".csv");

            // StreamWriter(path) creates or overwrites the file and writes UTF-8 without a byte
            // order mark.
            using (StreamWriter sw = new StreamWriter(filePath))
            {
                sw.Write(stringBuilder.ToString());
                sw.Close();
            }

            return filePath;
        }

        /// <summary>
        /// Nothing is awaited, so this completes synchronously. The buffer must be empty on entry
        /// and is cleared again afterwards for _createFile.
        /// </summary>
        private static async Task _createdHeader(List<string> data, StringBuilder stringBuilder)
        {
            data.Add("Location_1");
            data.Add("Location_2");
            data.Add("Date");
            data.Add("Direction");
            data.Add("Reference");
            data.Add("Item");
            data.Add("Quantity");

            stringBuilder.AppendLine(string.Join(";", data));
            data.Clear();
        }

        /// <summary>
        /// Values are joined with ';' and no quoting. Each value must therefore be free of ';' and
        /// line breaks for the line to keep seven columns. A null value becomes an empty field.
        /// </summary>
        private static async Task _createFile(List<string> data, StringBuilder stringBuilder, ToscaItem toscaItem)
        {
            data.Add(toscaItem.Location_1);
            data.Add(toscaItem.Location_2);
            data.Add(toscaItem.Date);
            data.Add(toscaItem.Direction);
            data.Add(toscaItem.Reference);
            data.Add(toscaItem.Item);
            data.Add(toscaItem.Quantity);

            stringBuilder.AppendLine(string.Join(";", data));
            data.Clear();
        }

        /// <summary>
        /// Carries one CSV line. Direction is fixed to OUT for every line and has no setter.
        /// </summary>
        public class ToscaItem
        {
            public string Location_1 { get; set; }
            public string Location_2 { get; set; }
            public string Date { get; set; }
            public string Direction { get; } = "OUT";
            public string Reference { get; set; }
            public string Item { get; set; }
            public string Quantity { get; set; }
        }

    }
}
