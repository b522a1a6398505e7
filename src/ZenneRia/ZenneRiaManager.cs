/*
 * Exports product transactions for one configured customer as files and uploads them over SFTP.
 * SendOutbounds first checks the settings through IsActive. It then asks _getOutboundFilePath for
 * each transaction; that method reloads the transaction, checks its invoice customer against
 * CustomerCode, and writes a JSON file, a fixed-width text file or both into AttachmentPath. The
 * collected paths are uploaded to FTPPath. Only when every upload succeeds and no file is missing
 * is one ProductTransactionSync row saved per transaction. Settings are read through
 * AppSettings.GetValue on every property access, and results come back as strings, where an empty
 * string means success.
 */
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Utilities.MathExtensions;
using ERP.Domain.Utilities.String;
using Newtonsoft.Json;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CyroNor.Components;

namespace CyroNor.ZenneRia
{
    /// <summary>
    /// All members are static, and the class keeps no fields of its own, so every call works only
    /// from settings and the database.
    /// </summary>
    public class ZenneRiaManager
    {
        /// <summary>
        /// Master switch. IsActive turns it into a message, while _getOutboundFilePath throws an
        /// exception when it is false.
        /// </summary>
        public static bool IsConnected => ERP.Domain.Components.AppSettings.GetValue<bool>("CyroNor.ZenneRia.IsConnected");
        public static string CustomerCode => ERP.Domain.Components.AppSettings.GetValue("CyroNor.ZenneRia.CustomerCode");
        /// <summary>
        /// Written into ProductTransactionSync.Type, so sync rows from this export can be told
        /// apart from other export types.
        /// </summary>
        public static string Type => "ZenneRia";
        /// <summary>
        /// Local folder for generated files. Names are built from document date and number, so
        /// exporting the same transaction again overwrites the earlier file.
        /// </summary>
        public static string AttachmentPath => ERP.Domain.Components.AppSettings.GetValue("CyroNor.ZenneRia.AttachmentPath");

        public static string FTPUser => ERP.Domain.Components.AppSettings.GetValue("CyroNor.ZenneRia.FTP.User");
        public static string FTPPassword => ERP.Domain.Components.AppSettings.GetValue("CyroNor.ZenneRia.FTP.Password");
        public static string FTPServer => ERP.Domain.Components.AppSettings.GetValue("CyroNor.ZenneRia.FTP.Server");
        public static string FTPHostKey => ERP.Domain.Components.AppSettings.GetValue("CyroNor.ZenneRia.FTP.HostKey");
        public static string FTPPath => ERP.Domain.Components.AppSettings.GetValue("CyroNor.ZenneRia.FTP.Path");
        /// <summary>
        /// The two format flags are independent. When both are false, no file is produced, nothing
        /// is uploaded, no sync rows are written and SendOutbounds returns an empty string.
        /// </summary>
        public static bool ShouldUseJSONFormat => ERP.Domain.Components.AppSettings.GetValue<bool>("CyroNor.ZenneRia.ShouldUseJSONFormat");
        public static bool ShouldUseTXTFormat => ERP.Domain.Components.AppSettings.GetValue<bool>("CyroNor.ZenneRia.ShouldUseTXTFormat");

        /// <summary>
        /// Returns the message for the first missing setting, checked in this fixed order, or an
        /// empty string when all are present. For example, if the export is enabled but both
        /// CustomerCode and FTPUser are empty, only the CustomerCode message is returned.
        /// </summary>
        public static string IsActive()
        {
            if (!IsConnected)
            {
                return "Please enable ZenneRia in the Jalvovik Settings";
            }
            if (string.IsNullOrEmpty(CustomerCode))
            {
                return "Please set ZenneRia CustomerCode";
            }
            if (string.IsNullOrEmpty(AttachmentPath))
            {
                return "Please set ZenneRia AttachmentPath";
            }
            if (string.IsNullOrEmpty(FTPPath))
            {
                return "Please set ZenneRia FTPPath";
            }
            if (string.IsNullOrEmpty(FTPUser))
            {
                return "Please set ZenneRia FTPUser";
            }
            if (string.IsNullOrEmpty(FTPServer))
            {
                return "Please set ZenneRia FTPServer";
            }
            if (string.IsNullOrEmpty(FTPPassword))
            {
                return "Please set ZenneRia FTPPassword";
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns an empty string on success and otherwise a message, and never throws. All files
        /// are generated before any upload starts, so an exception while generating a later
        /// transaction stops the batch. Files already written for earlier transactions stay in
        /// AttachmentPath without being uploaded.
        /// </summary>
        public static async Task<string> SendOutbounds(List<ProductTransaction> productTransactions)
        {
            try
            {
                string CheckRequirements = IsActive();
                if (!string.IsNullOrWhiteSpace(CheckRequirements))
                {
                    return CheckRequirements;
                }

                if (productTransactions == null || !productTransactions.Any())
                {
                    return "ZenneRia: No Transaction Provided";
                }
                // This context is used only to save the sync rows; _getOutboundFilePath opens its
                // own context for each transaction.
                using (var context = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
                {
                    context.Configuration.LazyLoadingEnabled = true;
                    List<string> productTransactionFilePath = new List<string>();
                    foreach (ProductTransaction productTransaction in productTransactions)
                    {
                        // Only the Id is passed, so the transaction is reloaded from the database
                        // and any unsaved in-memory changes to it do not reach the files.
                        List<string> fileGenerated = _getOutboundFilePath(productTransaction.Id);
                        if (fileGenerated != null && fileGenerated.Any())
                        {
                            productTransactionFilePath.AddRange(fileGenerated);
                        }
                    }
                    // Because the format flags are global, either every transaction produced files
                    // or none did; with none, the method skips straight to returning success.
                    if (productTransactionFilePath.Any())
                    {
                        var errors = new List<string>();
                        // The port is fixed at 22; the server, user and password all come from
                        // settings.
                        using (var client = new SftpClient(FTPServer, 22, FTPUser, FTPPassword))
                        {
                            client.TrustOnly(FTPHostKey);
                            client.Connect();
                            // Files go up in list order, which puts each transaction's JSON file
                            // before its text file.
                            foreach (string path in productTransactionFilePath)
                            {
                                FileInfo fileInfo = new FileInfo(path);
                                if (fileInfo.Exists)
                                {
                                    try
                                    {
                                        using (FileStream fs = System.IO.File.OpenRead(fileInfo.FullName))
                                        {
                                            // FTPPath is trimmed before joining, so a setting of
                                            // "/in " yields "/in/" followed by the local file
                                            // name.
                                            string uploadFilePath = FTPPath.Trim() + "/" + fileInfo.Name;
                                            client.UploadFile(fs, uploadFilePath);
                                        }
                                    }
                                    catch (Exception exe)
                                    {
                                        // An upload failure returns at once. Remaining files are
                                        // not sent, no sync rows are written, and files already
                                        // uploaded stay on the server.
                                        client.Disconnect();
                                        return $"ERROR UPLOAD {fileInfo.Name}: {exe.Message}";
                                    }
                                }
                                else
                                {
                                    // A missing local file does not stop the loop. All missing
                                    // names are reported together after the other files are
                                    // uploaded, and sync rows are then skipped.
                                    errors.Add($"File {fileInfo.Name} not Found");
                                }
                            }
                            client.Disconnect();
                        }
                        if (errors.Any())
                        {
                            return string.Join(";\n", errors);
                        }
                        // One sync row is written for each transaction passed in, stamped with
                        // local time.
                        foreach (ProductTransaction productTransaction in productTransactions)
                        {
                            context.ProductTransactionSyncs.Add(new ProductTransactionSync()
                            {
                                ProductTransactionId = productTransaction.Id,
                                Type = Type,
                                TimeStamp = DateTime.Now
                            });
                        }
                        // A single SaveChanges stores the batch's sync rows together after all
                        // uploads have finished.
                        context.SaveChanges();
                    }
                }
                return string.Empty;
            }
            catch (Exception exe)
            {
                // Only the top-level Message is returned. For a generation error this is the
                // wrapper text "Error generating ZenneRia ProductTransaction", and the inner cause
                // does not appear.
                return $"ZenneRia Errore: {exe.Message}";
            }
        }

        /// <summary>
        /// Validates one transaction and writes its files, throwing an exception rather than
        /// returning a message. First() throws when the Id does not exist. Lazy loading lets the
        /// generators reach Customer, rows, deliveries, orders and destination on access, which
        /// works only because both generators run inside this using block while the context is
        /// open.
        /// </summary>
        private static List<string> _getOutboundFilePath(int productTransactionId)
        {
            if (!IsConnected)
            {
                throw new Exception("Please enable ZenneRia in the Jalvovik Settings");
            }
            using (var context = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                context.Configuration.LazyLoadingEnabled = true;
                var productTransaction = context.ProductTransactions
                    .Where(x => x.Id == productTransactionId)
                    .First();
                // A transaction whose CustomerId IsNullOrZero is rejected before any file is
                // written.
                if (productTransaction.CustomerId.IsNullOrZero())
                {
                    throw new Exception("ZenneRia: this ProductTransaction has no customer");
                }
                // The check uses InvoiceCustomer.Code with an exact, case-sensitive string
                // comparison. The files themselves write Customer.PrivateCode.
                if (productTransaction.InvoiceCustomer == null || productTransaction.InvoiceCustomer.Code != CustomerCode)
                {
                    throw new Exception("ZenneRia: this ProductTransaction has other customer");
                }
                try
                {
                    List<string> listToReturn = new List<string>();
                    // JSON is generated first, which fixes the order of the returned paths.
                    if (ShouldUseJSONFormat)
                    {
                        listToReturn.Add(_generateJSONDocument(productTransaction));
                    }
                    if (ShouldUseTXTFormat)
                    {
                        listToReturn.Add(_generateDocument(productTransaction));
                    }
                    return listToReturn;
                }
                catch (Exception exe)
                {
                    // The original exception is kept as InnerException.
                    throw new Exception("Error generating ZenneRia ProductTransaction", exe);
                }
            }
        }

        /// <summary>
        /// Builds one fixed-width record per non-deleted row, ending each with CRLF, and writes
        /// them to a ".ven" file. PadLeft and PadRight never shorten, so a value longer than its
        /// width widens the record and shifts every later field. Only the descriptions and the
        /// address are cut explicitly.
        /// </summary>
        private static string _generateDocument(ProductTransaction productTransaction)
        {
            StringBuilder sb = new StringBuilder();
            foreach (ProductTransactionRow row in productTransaction.ProductTransactionRows.Where(x => !x.IsDeleted))
            {
                // The customer's PrivateCode is left-aligned in 5 characters.
                sb.Append(productTransaction.Customer.PrivateCode.PadRight(5, ' '));
                sb.Append(productTransaction.DocumentDate.ToString("yyyyMMdd"));
                // The document number is zero-filled on the left, so "123" becomes "000123".
                sb.Append(productTransaction.DocumentNumber.PadLeft(6, '0'));
                // The row number is written plus one in 4 digits, so a RowNumber of 0 becomes
                // "0001".
                sb.Append((row.RowNumber + 1).ToString("0000"));
                // The header discounts are written without scaling, followed by a literal '+'. A
                // value of 12 becomes "0012+", and 12.6 rounds to "0013+".
                sb.Append(productTransaction.Discount1.GetValueOrDefault().ToString("0000+"));
                sb.Append(productTransaction.Discount2.GetValueOrDefault().ToString("0000+"));
                sb.Append(productTransaction.Currency.Code.PadRight(3, ' '));
                // Without a payment date, 8 spaces keep the following fields aligned.
                if (productTransaction.PaymentDate.HasValue)
                {
                    sb.Append(productTransaction.PaymentDate.Value.ToString("yyyyMMdd"));
                }
                else
                {
                    sb.Append("".PadLeft(8, ' '));
                }
                // The agent code is zero-filled to 5 characters, or written as "00000" when there
                // is no agent.
                if (productTransaction.SalesAgentId.HasValue)
                {
                    sb.Append(productTransaction.SalesAgent.Code.PadLeft(5, '0'));
                }
                else
                {
                    sb.Append("".PadLeft(5, '0'));
                }
                sb.Append("".PadLeft(5, '0'));
                // The carriage and transport codes are each right-aligned in 2 characters.
                sb.Append(productTransaction.CarriageType.Code.PadLeft(2, ' '));
                sb.Append(productTransaction.TransportType.Code.PadLeft(2, ' '));
                // Ten constant 12-character zero fields follow.
                sb.Append("00000000000+");
                sb.Append("00000000000+");
                sb.Append("00000000000+");
                sb.Append("00000000000+");
                sb.Append("00000000000+");
                sb.Append("00000000000+");
                sb.Append("00000000000+");
                sb.Append("00000000000+");
                sb.Append("00000000000+");
                sb.Append("00000000000+");
                sb.Append("".PadLeft(6, ' '));
                sb.Append("0000");
                sb.Append("".PadLeft(8, ' '));
                // Uses the earliest-created BOM of the product. When its Type is 0, the code sits
                // in an 8-character slot between 2 and 10 spaces; otherwise, or with no BOM, it is
                // right-aligned in 20 characters. Both layouts total 20 characters for codes of up
                // to 8 characters.
                Bom bom = row.Product.Boms.OrderBy(x => x.CreatedAt).FirstOrDefault();
                if (bom != null && bom.Type == 0)
                {
                    sb.Append("".PadLeft(2, ' ') + row.Product.Code.PadLeft(8, ' ') + "".PadLeft(10, ' '));
                }
                else
                {
                    sb.Append(row.Product.Code.PadLeft(20, ' '));
                }
                sb.Append(row.Product.ProductCategory.Code.PadLeft(2, ' '));
                // 'S' marks a closed row and a space marks an open one.
                sb.Append(row.IsClosed ? 'S' : ' ');
                sb.Append(row.MainMeasureUnit.Code.PadLeft(2, ' '));
                // Quantities are scaled by 10000 into 17 digits plus '+', so 2.5 becomes
                // "00000000000025000+". Decimals beyond the fourth are rounded away by the
                // formatting.
                sb.Append((row.MainQuantity * 10000).ToString("00000000000000000+"));
                sb.Append((row.UdcNumber * 10000).ToString("00000000000000000+"));
                // The second measure unit comes from the delivery's sales order row; otherwise the
                // field is 2 spaces.
                if (row.Delivery != null)
                {
                    if (row.Delivery.SalesOrderRow != null)
                    {
                        sb.Append(row.Delivery.SalesOrderRow.MeasureUnit.Code.PadLeft(2, ' '));
                    }
                    else
                    {
                        sb.Append("".PadLeft(2, ' '));
                    }
                }
                else
                {
                    sb.Append("".PadLeft(2, ' '));
                }
                // A missing invoice quantity is written as zero, using the same scaling as the
                // main quantity.
                sb.Append((row.InvoiceQuantity.GetValueOrDefault(0) * 10000).ToString("00000000000000000+"));
                // The price comes from the delivery's own price when it is nonzero, then from the
                // sales order row, and otherwise is zero. It is scaled by 10000000, so 1.25
                // becomes "00000000012500000+".
                if (row.Delivery != null)
                {
                    if (!row.Delivery.Price.IsNullOrZero())
                    {
                        sb.Append((row.Delivery.Price.GetValueOrDefault(0) * 10000000).ToString("00000000000000000+"));
                    }
                    else if (row.Delivery.SalesOrderRow != null)
                    {
                        sb.Append((row.Delivery.SalesOrderRow.Price * 10000000).ToString("00000000000000000+"));
                    }
                    else
                    {
                        sb.Append("00000000000000000+");
                    }
                }
                else
                {
                    sb.Append("00000000000000000+");
                }
                sb.Append("00000000000000000+");
                sb.Append("0000+");
                // Row discounts are scaled by 100, unlike the header discounts, so 12.5 becomes
                // "1250+".
                sb.Append((row.Discount1.GetValueOrDefault() * 100).ToString("0000+"));
                sb.Append((row.Discount2.GetValueOrDefault() * 100).ToString("0000+"));
                // Each description is cut to 25 characters and padded back to 25. A blank
                // description gives 25 spaces.
                sb.Append(!string.IsNullOrWhiteSpace(row.Description1) ? row.Description1.Substring(0, row.Description1.Length > 25 ? 25 : row.Description1.Length).PadRight(25, ' ') : " ".PadRight(25, ' '));
                sb.Append(!string.IsNullOrWhiteSpace(row.Description2) ? row.Description2.Substring(0, row.Description2.Length > 25 ? 25 : row.Description2.Length).PadRight(25, ' ') : " ".PadRight(25, ' '));
                sb.Append(!string.IsNullOrWhiteSpace(row.Description3) ? row.Description3.Substring(0, row.Description3.Length > 25 ? 25 : row.Description3.Length).PadRight(25, ' ') : " ".PadRight(25, ' '));
                //Dimensions
                sb.Append("0000000");
                sb.Append("0000000");
                sb.Append("0000000");
                sb.Append("0000000");
                //End Dimensions
                sb.Append("".PadLeft(240, ' '));
                // The value per unit uses the same 10000000 scaling as the price.
                sb.Append((row.ValuePerUnit.GetValueOrDefault(0) * 10000000).ToString("00000000000000000+"));
                sb.Append("000000010000000000+");
                // The CONAI code is not padded, so the record width follows its length; "0" is
                // written when there is no codification.
                sb.Append(row.ConaiCodification != null ? row.ConaiCodification.Code : "0");
                // The weight is scaled by 1000 into 11 digits with no sign, so 0.35 becomes
                // "00000000350".
                sb.Append((row.ConaiWeight.GetValueOrDefault(0) * 1000).ToString("00000000000"));
                // The destination name is padded to 40 characters but not cut.
                sb.Append(productTransaction.Destination.Name1.PadRight(40, ' '));
                // Line breaks in the address become spaces before it is cut to 40 characters and
                // padded back to 40.
                sb.Append(productTransaction.Destination.Address.Replace("\n", " ").Replace("\r", " ").Substring(0, productTransaction.Destination.Address.Replace("\n", " ").Replace("\r", " ").Length > 40 ? 40 : productTransaction.Destination.Address.Replace("\n", " ").Replace("\r", " ").Length).PadRight(40, ' '));
                // The city name and the province code, joined by a space, are padded to 40
                // characters.
                sb.Append((productTransaction.Destination.City.Name + " " + productTransaction.Destination.City.Province.Code).PadRight(40, ' '));
                // The destination's external code is zero-filled to 5 characters.
                sb.Append(productTransaction.Destination.ExternalCode.PadLeft(5, '0'));
                // The reference source is picked in order: the delivery itself, then its sales
                // order row, then that row's order. A level qualifies if it has reference text, a
                // reference row or a reference date. The result is written as "reference -
                // calloff", so reference "PO7" with call-off "C2" gives "PO7 - C2" padded to 40.
                // With only a date set, the output is " - " followed by the call-off.
                if (row.DeliveryId.HasValue)
                {
                    if (!string.IsNullOrWhiteSpace(row.Delivery.CustomerReference) || row.Delivery.CustomerReferenceRow.HasValue || row.Delivery.CustomerReferenceDate.HasValue)
                    {
                        string transportCustomerReferenceRow = (!string.IsNullOrWhiteSpace(row.Delivery.CustomerReference) ? row.Delivery.CustomerReference : "") + " - " + (!string.IsNullOrWhiteSpace(row.Delivery.CallOffReference) ? row.Delivery.CallOffReference : "");
                        sb.Append(transportCustomerReferenceRow.PadRight(40, ' '));
                    }
                    else if (row.Delivery.SalesOrderRowId.HasValue)
                    {
                        if (!string.IsNullOrWhiteSpace(row.Delivery.SalesOrderRow.CustomerReference) || row.Delivery.SalesOrderRow.CustomerReferenceRow.HasValue || row.Delivery.SalesOrderRow.CustomerReferenceDate.HasValue)
                        {
                            string transportCustomerReferenceRow = (!string.IsNullOrWhiteSpace(row.Delivery.SalesOrderRow.CustomerReference) ? row.Delivery.SalesOrderRow.CustomerReference : "") + " - " + (!string.IsNullOrWhiteSpace(row.Delivery.CallOffReference) ? row.Delivery.CallOffReference : "");
                            sb.Append(transportCustomerReferenceRow.PadRight(40, ' '));
                        }
                        else if (row.Delivery.SalesOrderRow.Order != null)
                        {
                            if (!string.IsNullOrWhiteSpace(row.Delivery.SalesOrderRow.Order.CustomerReference) || row.Delivery.SalesOrderRow.Order.CustomerReferenceRow.HasValue || row.Delivery.SalesOrderRow.Order.CustomerReferenceDate.HasValue)
                            {
                                string orderCustomerReferenceRow = (!string.IsNullOrWhiteSpace(row.Delivery.SalesOrderRow.Order.CustomerReference) ? row.Delivery.SalesOrderRow.Order.CustomerReference : "") + " - " + (!string.IsNullOrWhiteSpace(row.Delivery.CallOffReference) ? row.Delivery.CallOffReference : "");
                                sb.Append(orderCustomerReferenceRow.PadRight(40, ' '));
                            }
                            else
                            {
                                // " ".PadLeft(40) yields exactly 40 spaces, the same width as the
                                // other branches.
                                sb.Append(" ".PadLeft(40, ' '));
                            }
                        }
                        else
                        {
                            sb.Append(" ".PadLeft(40, ' '));
                        }
                    }
                    else
                    {
                        sb.Append(" ".PadLeft(40, ' '));
                    }
                }
                else
                {
                    sb.Append(" ".PadLeft(40, ' '));
                }
                sb.Append("".PadLeft(85, ' '));
                sb.Append("000000000000000");
                //Udc
                var lotUDC = row.ProductTransactionRowPallets.Where(x => x.Quantity != 0 && !x.IsDeleted).Select(x => new
                {
                    Quantity = x.Quantity,
                    Udc = row.ProductTransactionRowPallets.Count(collectionItem => collectionItem.Quantity == x.Quantity && !collectionItem.IsDeleted)
                }).Distinct().OrderByDescending(x => x.Udc).ThenByDescending(x => x.Quantity).Take(3).ToList();
                // Each group writes a 16-character block. Missing groups are padded with zero
                // blocks, so three blocks are always written.
                foreach (var lot in lotUDC)
                {
                    // A block holds the pallet count, two zero fields and the quantity per pallet,
                    // so {3, 50} becomes "0003000000000050".
                    sb.Append(lot.Udc.ToString("0000"));
                    sb.Append("0000");
                    sb.Append("0000");
                    sb.Append(lot.Quantity.ToString("0000"));
                }
                for (int i = lotUDC.Count; i < 3; i++)
                {
                    sb.Append("0000");
                    sb.Append("0000");
                    sb.Append("0000");
                    sb.Append("0000");
                }
                //End Udc
                sb.Append("".PadLeft(653, ' '));
                sb.Append("\r");
                sb.Append("\n");
            }
            // The name is "yyyyMMdd-DocumentNumber" passed through MakeValidFileName, the same
            // base name the JSON file uses.
            string filename = string.Format("{0:yyyyMMdd}-{1}", productTransaction.DocumentDate, productTransaction.DocumentNumber);
            filename = filename.MakeValidFileName();
            string filepath = Path.Combine(AttachmentPath, filename + ".ven");
            // StreamWriter(path) creates or overwrites the file and writes UTF-8.
            using (StreamWriter writer = new StreamWriter(filepath))
            {
                writer.Write(sb.ToString());
            }
            return filepath;
        }

        /// <summary>
        /// Builds one ZenneRiaJSONObject per non-deleted row and serializes the list as a JSON
        /// array with default Newtonsoft settings. Unlike the text file, its values are not padded,
        /// and it adds invoice number, invoice date and certification. It takes PREZZO_UNIT2 from
        /// InvoiceValuePerUnit rather than ValuePerUnit.
        /// </summary>
        private static string _generateJSONDocument(ProductTransaction productTransaction)
        {
            List<ZenneRiaJSONObject> rowsToReturn = new List<ZenneRiaJSONObject>();
            foreach (ProductTransactionRow row in productTransaction.ProductTransactionRows.Where(x => !x.IsDeleted))
            {
                ZenneRiaJSONObject obj = new ZenneRiaJSONObject();
                obj.COD_CLIENTE = productTransaction.Customer.PrivateCode;
                obj.DATA_BOLLA = productTransaction.DocumentDate.ToString("yyyyMMdd");
                obj.NUM_BOLLA = productTransaction.DocumentNumber;
                obj.NUM_FATT = productTransaction.InvoiceNumber != null ? productTransaction.InvoiceNumber : string.Empty;
                obj.DATA_FATT = productTransaction.InvoiceDate.HasValue ? productTransaction.InvoiceDate.Value.ToString("yyyyMMdd") : string.Empty;
                // AGENTE receives the numeric SalesAgentId, or 0 without an agent, rather than the
                // agent code written in the text file.
                obj.AGENTE = productTransaction.SalesAgentId.GetValueOrDefault();
                obj.COD_ART_CLI = row.Product.Code;
                obj.CAT_MERC = row.Product.ProductCategory.Code;
                obj.QTY1_UM = row.MainMeasureUnit.Code;
                // The scaled quantity is formatted to a whole number and parsed back, which rounds
                // it: 2.5 becomes 25000 and 0.0001 becomes 1. The zero padding disappears after
                // the parse.
                obj.QTY1 = Int64.Parse((row.MainQuantity * 10000).ToString("00000"));
                // Int32.Parse throws OverflowException once UdcNumber times 10000 exceeds the int
                // range. This is reported through the wrapping in _getOutboundFilePath.
                obj.NUM_COLLI = Int32.Parse((row.UdcNumber * 10000).ToString("00000"));
                if (row.Delivery != null)
                {
                    if (row.Delivery.SalesOrderRow != null)
                    {
                        obj.QTY2_UM = row.Delivery.SalesOrderRow.MeasureUnit.Code;
                    }
                    else
                    {
                        obj.QTY2_UM = "";
                    }
                }
                else
                {
                    obj.QTY2_UM = "";
                }
                // A missing invoice quantity becomes 0 after the same 10000 scaling.
                obj.QTY2 = Int64.Parse((row.InvoiceQuantity.GetValueOrDefault(0) * 10000).ToString("00000"));
                // The price follows the same order as in the text file, delivery price first and
                // then the sales order row, scaled by 10000000 into a long.
                if (row.Delivery != null)
                {
                    if (!row.Delivery.Price.IsNullOrZero())
                    {
                        obj.PREZZO_UNIT = Int64.Parse((row.Delivery.Price.GetValueOrDefault(0) * 10000000).ToString("0000000"));
                    }
                    else if (row.Delivery.SalesOrderRow != null)
                    {
                        obj.PREZZO_UNIT = Int64.Parse((row.Delivery.SalesOrderRow.Price * 10000000).ToString("0000000"));
                    }
                    else
                    {
                        obj.PREZZO_UNIT = 0;
                    }
                }
                else
                {
                    obj.PREZZO_UNIT = 0;
                }
                // Descriptions 1 and 2 are padded to 25 characters. Description 3 is cut but not
                // padded, so DESC_ART holds 50 characters plus up to 25, and exactly 75 when the
                // third is blank.
                obj.DESC_ART = "";
                if (!string.IsNullOrWhiteSpace(row.Description1))
                {
                    obj.DESC_ART += row.Description1.Substring(0, row.Description1.Length > 25 ? 25 : row.Description1.Length).PadRight(25, ' ');
                }
                else
                {
                    obj.DESC_ART += " ".PadRight(25, ' ');
                }
                if (!string.IsNullOrWhiteSpace(row.Description2))
                {
                    obj.DESC_ART += row.Description2.Substring(0, row.Description2.Length > 25 ? 25 : row.Description2.Length).PadRight(25, ' ');
                }
                else
                {
                    obj.DESC_ART += " ".PadRight(25, ' ');
                }
                if (!string.IsNullOrWhiteSpace(row.Description3))
                {
                    obj.DESC_ART += row.Description3.Substring(0, row.Description3.Length > 25 ? 25 : row.Description3.Length);
                }
                else
                {
                    obj.DESC_ART += " ".PadRight(25, ' ');
                }
                // The 28 zeros match the four 7-digit dimension fields of the text file.
                obj.DIMENSIONI = "0000000000000000000000000000";
                obj.PREZZO_UNIT2 = Int64.Parse((row.InvoiceValuePerUnit.GetValueOrDefault(0) * 10000000).ToString("0000000"));
                obj.FLAG_CONAI = row.ConaiCodification != null ? row.ConaiCodification.Code : "0";
                // The weight stays an 11-digit string, scaled by 1000 as in the text file.
                obj.GRAMMATURA = (row.ConaiWeight.GetValueOrDefault(0) * 1000).ToString("00000000000");
                if (row.Certification != null)
                {
                    // Joined as "Description - RegistrationCode"; the field is empty when there is
                    // no certification.
                    obj.CERTIFICAZIONE = row.Certification.Description + " - " + row.Certification.RegistrationCode;
                }
                else
                {
                    obj.CERTIFICAZIONE = String.Empty;
                }
                obj.NOME_DEST = productTransaction.Destination.Name1;
                // Line breaks become spaces, and the address is not cut to a length.
                obj.IND_DEST = productTransaction.Destination.Address.Replace("\n", " ").Replace("\r", " ");
                obj.CITTA_DEST = productTransaction.Destination.City.Name + " " + productTransaction.Destination.City.Province.Code;
                obj.COD_DEST = productTransaction.Destination.ExternalCode;
                // The reference level is chosen in the same order as in the text file.
                // NUMPOS_ORD_CLI is set only when the chosen level has a reference row, passed
                // through Left(6), and otherwise keeps the object's default. The call-off is
                // joined with " - " only when present: "PO7" with no call-off stays "PO7".
                string fullCustomerReference = "";
                if (row.DeliveryId.HasValue)
                {
                    if (!string.IsNullOrWhiteSpace(row.Delivery.CustomerReference) || row.Delivery.CustomerReferenceRow.HasValue || row.Delivery.CustomerReferenceDate.HasValue)
                    {
                        if (row.Delivery.CustomerReferenceRow.HasValue)
                        {
                            obj.NUMPOS_ORD_CLI = row.Delivery.CustomerReferenceRow.Value.ToString().Left(6);
                        }
                        fullCustomerReference = !string.IsNullOrWhiteSpace(row.Delivery.CustomerReference) ? row.Delivery.CustomerReference : "";
                    }
                    else
                    if (row.Delivery.SalesOrderRowId.HasValue)
                    {
                        if (!string.IsNullOrWhiteSpace(row.Delivery.SalesOrderRow.CustomerReference) || row.Delivery.SalesOrderRow.CustomerReferenceRow.HasValue || row.Delivery.SalesOrderRow.CustomerReferenceDate.HasValue)
                        {
                            if (row.Delivery.SalesOrderRow.CustomerReferenceRow.HasValue)
                            {
                                obj.NUMPOS_ORD_CLI = row.Delivery.SalesOrderRow.CustomerReferenceRow.Value.ToString().Left(6);
                            }
                            fullCustomerReference = !string.IsNullOrWhiteSpace(row.Delivery.SalesOrderRow.CustomerReference) ? row.Delivery.SalesOrderRow.CustomerReference : "";
                        }
                        else
                        if (row.Delivery.SalesOrderRow.Order != null)
                        {
                            if (!string.IsNullOrWhiteSpace(row.Delivery.SalesOrderRow.Order.CustomerReference) || row.Delivery.SalesOrderRow.Order.CustomerReferenceRow.HasValue || row.Delivery.SalesOrderRow.Order.CustomerReferenceDate.HasValue)
                            {
                                if (row.Delivery.SalesOrderRow.Order.CustomerReferenceRow.HasValue)
                                {
                                    obj.NUMPOS_ORD_CLI = row.Delivery.SalesOrderRow.Order.CustomerReferenceRow.Value.ToString().Left(6);
                                }
                                fullCustomerReference = !string.IsNullOrWhiteSpace(row.Delivery.SalesOrderRow.Order.CustomerReference) ? row.Delivery.SalesOrderRow.Order.CustomerReference : "";
                            }
                        }
                    }
                    // The call-off is appended whenever the row has a delivery, even when no level
                    // qualified. A call-off of "C2" with no references gives " - C2", where the
                    // text file writes 40 spaces.
                    if (!string.IsNullOrWhiteSpace(row.Delivery.CallOffReference))
                    {
                        fullCustomerReference = fullCustomerReference + " - " + row.Delivery.CallOffReference;
                    }
                }
                obj.NUMORD_CLI = fullCustomerReference;
                rowsToReturn.Add(obj);
            }
            // The base name is the same as the text file's, with a ".json" extension.
            string filename = string.Format("{0:yyyyMMdd}-{1}", productTransaction.DocumentDate, productTransaction.DocumentNumber);
            filename = filename.MakeValidFileName();
            string filepath = Path.Combine(AttachmentPath, filename + ".json");
            // File.CreateText creates or overwrites the file and writes UTF-8.
            using (StreamWriter file = System.IO.File.CreateText(filepath))
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(file, rowsToReturn);
            }
            return filepath;
        }
    }
}
