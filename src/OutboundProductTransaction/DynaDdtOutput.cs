/*
 * Builds a fixed-width text delivery file for an outbound product transaction and can mail that
 * file as an attachment. SendEmail calls CreateDDTFile. CreateDDTFile checks the DdtOutput
 * settings, has _getOutboundFilePath load the transaction and pass it to _generateDocument, and
 * then records a ProductTransactionSync row. _generateDocument writes one line per non-deleted row
 * into a file under AttachmentPath, named by _buildDDTName. _buildEmail turns that file name into
 * a mail subject containing "c-", "-sp-" and "txt", which are the terms WebordManager's inbound
 * mail search filters on.
 */
namespace CyroNor.OutboundProductTransaction
{
    using ERP.Database;
    using ERP.Domain;
    using ERP.Domain.Components;
    using ERP.Domain.Utilities.MathExtensions;
    using ERP.Domain.Utilities.String;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net.Mail;
    using System.Text;

    /// <summary>
    /// Holds no fields. Each property reads AppSettings at the moment it is accessed.
    /// </summary>
    public static class DynaDdtOutput
    {
        //  PROPERTIES..........................................................

        public static bool IsConnected
        {
            // CreateDDTFile checks this first. When it is false, no file is written and an
            // exception is thrown.
            get { return AppSettings.GetValue<bool>("Webord.DdtOutput.IsConnected"); }
        }

        public static string AttachmentPath
        {
            // Folder the generated .txt files are written into. A null or empty value makes
            // CreateDDTFile throw before any database work.
            get { return AppSettings.GetValue("Webord.DdtOutput.AttachmentPath"); }
        }

        public static string Type
        {
            // Stored as the Type of each ProductTransactionSync row that CreateDDTFile adds for an
            // exported transaction.
            get { return "DynaDdtOutput"; }
        }

        //  MAIL METHODS..........................................................

        public static bool SendEmail(int productTransactionId, List<string> recipients)
        {
            // Any exception from file creation, opening or sending is caught here, so callers only
            // ever see true or false.
            try
            {
                // The file is written and the sync row saved before anything is mailed, so the
                // sync row stays even when sending later returns false.
                string customerDdtFilePath = CreateDDTFile(productTransactionId);

                // Opens the generated file with the program the shell associates with its
                // extension.
                Process.Start(new ProcessStartInfo(customerDdtFilePath) { UseShellExecute = true });

                if (customerDdtFilePath != null)
                {
                    // SMTP host, port, credentials and SSL flag all come from Webord.MailSettings
                    // keys. The same sender and password keys decide
                    // WebordManager.IsDynaOrdEnabled.
                    MailSender sender = new MailSender(AppSettings.GetValue("Webord.MailSettings.Sender"), AppSettings.GetValue("Webord.MailSettings.SMTP"), AppSettings.GetValue<int>("Webord.MailSettings.Port"), AppSettings.GetValue("Webord.MailSettings.User"), AppSettings.GetValue("Webord.MailSettings.Password"), AppSettings.GetValue<bool>("Webord.MailSettings.IsSSLEnabled"));
                    Email mail = _buildEmail(recipients, customerDdtFilePath);

                    // The result of MailSender.Send is passed straight back to the caller.
                    return sender.Send(mail);
                }
            }
            catch (Exception)
            {
            }

            // Reached when the path is null or when any step above threw.
            return false;
        }

        //  METHODS..........................................................

        public static string CreateDDTFile(int productTransactionId, string mongoConnectionString = null)
        {
            // Both settings are checked before a database context is opened, so a misconfigured
            // installation fails without writing a sync record.
            if (!IsConnected)
            {
                throw new Exception("Please enable DynaDdtOutput in the Jalvovik Settings");
            }

            if (string.IsNullOrEmpty(AttachmentPath))
            {
                throw new Exception("Please set DynaDdtOutput AttachmentPath");
            }

            // This context is used only to save the sync record. _getOutboundFilePath opens its
            // own context to load the transaction.
            using (ErpDatabaseContainer entities = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                entities.Configuration.LazyLoadingEnabled = true;

                string customerDdtFilePath = string.Empty;
                // An id of 0 is rejected with an exception before any file is produced.
                if (productTransactionId != 0)
                {
                    customerDdtFilePath = _getOutboundFilePath(productTransactionId);
                }
                else
                {
                    throw new Exception("ZenneRia: No Transaction Provided");
                }

                // Added only after the file was generated. If generation throws, no sync row is
                // created.
                entities.ProductTransactionSyncs.Add(new ProductTransactionSync
                    {
                        ProductTransactionId = productTransactionId,
                        Type = Type,
                        TimeStamp = DateTime.Now,
                    });

                entities.SaveChanges();

                return customerDdtFilePath;
            }
        }

        /// <summary>
        /// Loads the transaction and generates the file while this context is still open. Lazy
        /// loading therefore works as _generateDocument walks Customer, rows, deliveries, sales
        /// order rows, products and units.
        /// </summary>
        private static string _getOutboundFilePath(int productTransactionId)
        {
            using (ErpDatabaseContainer entities = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                entities.Configuration.LazyLoadingEnabled = true;

                // First throws when no transaction has this id.
                var productTransaction = entities.ProductTransactions.Where(x => x.Id == productTransactionId).First();

                // A null or zero CustomerId stops generation, because both the records and the
                // file name read from the customer.
                if (productTransaction.CustomerId.IsNullOrZero())
                {
                    throw new Exception("DynaDdtOutput: this ProductTransaction has no customer");
                }

                try
                {
                    string filePath = _generateDocument(productTransaction);
                    return filePath;
                }
                catch (Exception ex)
                {
                    // Any generation error is rethrown with a fixed message, and the original is
                    // kept as the inner exception.
                    throw new Exception("Error generating DynaDdtOutput ProductTransaction", ex);
                }
            }
        }

        /// <summary>
        /// Builds the whole content in memory, one line per row, and writes it to disk once at the
        /// end. A transaction with no non-deleted rows yields an empty file.
        /// </summary>
        private static string _generateDocument(ProductTransaction productTransaction)
        {
            StringBuilder sb = new StringBuilder();

            // Deleted rows are skipped and the rest are written in RowNumber order, so the output
            // order does not depend on database order.
            foreach (var productTransactionRow in productTransaction.ProductTransactionRows.Where(x => !x.IsDeleted).OrderBy(x => x.RowNumber))
            {
                // Codice Cliente
                sb.Append(!string.IsNullOrWhiteSpace(productTransaction.Customer.VatNumber) ? productTransaction.Customer.VatNumber.PadRight(16, ' ') : productTransaction.Customer.FiscalCode.PadRight(16, ' '));

                //Codice Fiscale
                var partitaIva = AppSettings.GetValue<string>("AdministrativeInformations.PartitaIva");
                // The issuing company's VAT number is preferred, and the fiscal code setting is
                // used only when it is blank. This is the same rule as for the customer field
                // above.
                var fiscalCode = AppSettings.GetValue<string>("AdministrativeInformations.CodiceFiscale");
                // Left-aligned and space-filled to 16 characters. For example, an 11-character
                // value is followed by five spaces.
                sb.Append(!string.IsNullOrWhiteSpace(partitaIva) ? partitaIva.PadRight(16, ' ') : fiscalCode.PadRight(16, ' '));

                //Societa emittente
                var companyName = AppSettings.GetValue<string>("AdministrativeInformations.HeadquartersInformation.Name1");
                // PadRight only adds spaces. A name shorter than 40 is filled to 40, and a longer
                // name is written in full.
                sb.Append(companyName.PadRight(40, ' '));

                //Tipo di documi
                sb.Append("SP");

                //Codice Documento
                if (!string.IsNullOrWhiteSpace(productTransaction.TransactionType.Code) &&
                    (productTransaction.TransactionType.TreatmentId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TransactionTypeTreatments:Outbound")))
                {
                    // The two-digit code is used only for types whose treatment matches the
                    // outbound setting. For example, code 5 becomes 05.
                    sb.Append(productTransaction.TransactionType.Code.PadLeft(2, '0'));
                }
                else
                {
                    // A blank code or a type with another treatment writes 00.
                    sb.Append("00");
                }

                //Numero del documento
                sb.Append(productTransaction.DocumentNumber.PadLeft(8, '0'));

                //Riga di essa
                sb.Append(productTransactionRow.RowNumber.ToString().PadLeft(4, '0'));

                //Data di emissione
                sb.Append(productTransaction.DocumentDate.ToString("yyyyMMdd"));

                //Ordine Cliente
                if (productTransactionRow.DeliveryId != null)
                {
                    // Order reference fallback: delivery, then sales order row, then order. When
                    // the delivery has no sales order row, or that row has no order, eight zeros
                    // are appended.
                    if (!string.IsNullOrWhiteSpace(productTransactionRow.Delivery.CustomerReference))
                    {
                        // The delivery's own reference comes first. For example, reference 4512 is
                        // written as 00004512.
                        sb.Append(productTransactionRow.Delivery.CustomerReference.PadLeft(8, '0'));
                    }
                    else if (productTransactionRow.Delivery.SalesOrderRowId.HasValue)
                    {
                        if (!string.IsNullOrWhiteSpace(productTransactionRow.Delivery.SalesOrderRow.CustomerReference))
                        {
                            // Used when the delivery reference is blank. It is zero-padded to
                            // eight characters like the delivery reference.
                            sb.Append(productTransactionRow.Delivery.SalesOrderRow.CustomerReference.PadLeft(8, '0'));
                        }
                        else if (productTransactionRow.Delivery.SalesOrderRow.Order != null)
                        {
                            if (!string.IsNullOrWhiteSpace(productTransactionRow.Delivery.SalesOrderRow.Order.CustomerReference))
                            {
                                // Order-level reference, reached only when both the delivery
                                // reference and the sales order row reference are blank.
                                sb.Append(productTransactionRow.Delivery.SalesOrderRow.Order.CustomerReference.PadLeft(8, '0'));
                            }
                            else
                            {
                                sb.Append("".PadLeft(8, '0'));
                            }
                        }
                        else
                        {
                            sb.Append("".PadLeft(8, '0'));
                        }
                    }
                    else
                    {
                        sb.Append("".PadLeft(8, '0'));
                    }
                }
                else
                {
                    // Rows with no delivery write 00000000.
                    sb.Append("".PadLeft(8, '0'));
                }

                //Riga Ordine Cliente
                if (productTransactionRow.DeliveryId != null)
                {
                    // When the delivery exists but has no sales order row, four zeros are written.
                    if (productTransactionRow.Delivery.SalesOrderRowId.HasValue)
                    {
                        if (productTransactionRow.Delivery.SalesOrderRow.CustomerReferenceRow.HasValue)
                        {
                            // For example, a reference row of 7 is written as 0007.
                            sb.Append((productTransactionRow.Delivery.SalesOrderRow.CustomerReferenceRow.HasValue ? productTransactionRow.Delivery.SalesOrderRow.CustomerReferenceRow.Value.ToString().PadLeft(4, '0') : "".PadLeft(4, '0')));
                        }
                        else
                        {
                            sb.Append("".PadLeft(4, '0'));
                        }
                    }
                    else
                    {
                        sb.Append("".PadLeft(4, '0'));
                    }
                }
                else
                {
                    // Rows with no delivery write 0000.
                    sb.Append("".PadLeft(4, '0'));
                }

                //Riferimento
                if (productTransactionRow.DeliveryId != null)
                {
                    // The delivery level is chosen when any one of its reference, reference row or
                    // reference date is set. The sales order row, and then the order, are
                    // consulted only when all three are empty.
                    if (!string.IsNullOrWhiteSpace(productTransactionRow.Delivery.CustomerReference) ||
                        productTransactionRow.Delivery.CustomerReferenceRow != null ||
                        productTransactionRow.Delivery.CustomerReferenceDate != null)
                    {
                        // A blank reference falls back to the reference row, then to the
                        // reference date.
                        string delCusRef = (!string.IsNullOrWhiteSpace(productTransactionRow.Delivery.CustomerReference) ? productTransactionRow.Delivery.CustomerReference :
                                           productTransactionRow.Delivery.CustomerReferenceRow != null ? productTransactionRow.Delivery.CustomerReferenceRow.Value.ToString() :
                                           productTransactionRow.Delivery.CustomerReferenceDate != null ? productTransactionRow.Delivery.CustomerReferenceDate.Value.ToString("yyyyMMdd") : " ");
                        // Left-aligned in 20 characters. For example, a delivery with only a
                        // reference date gives the date as yyyyMMdd followed by 12 spaces.
                        sb.Append(delCusRef.PadRight(20, ' '));
                    }
                    else if (productTransactionRow.Delivery.SalesOrderRowId.HasValue)
                    {
                        if (!string.IsNullOrWhiteSpace(productTransactionRow.Delivery.SalesOrderRow.CustomerReference) ||
                            productTransactionRow.Delivery.SalesOrderRow.CustomerReferenceRow != null ||
                            productTransactionRow.Delivery.SalesOrderRow.CustomerReferenceDate != null)
                        {
                            // Same precedence as the delivery level: reference first, then
                            // reference row as digits, then date as yyyyMMdd.
                            string salOrdCusRef = (!string.IsNullOrWhiteSpace(productTransactionRow.Delivery.SalesOrderRow.CustomerReference) ? productTransactionRow.Delivery.SalesOrderRow.CustomerReference :
                                                  productTransactionRow.Delivery.SalesOrderRow.CustomerReferenceRow != null ? productTransactionRow.Delivery.SalesOrderRow.CustomerReferenceRow.Value.ToString() :
                                                  productTransactionRow.Delivery.SalesOrderRow.CustomerReferenceDate != null ? productTransactionRow.Delivery.SalesOrderRow.CustomerReferenceDate.Value.ToString("yyyyMMdd") : "");
                            sb.Append(salOrdCusRef.PadRight(20, ' '));
                        }
                        else if (productTransactionRow.Delivery.SalesOrderRow.Order != null)
                        {
                            if (!string.IsNullOrWhiteSpace(productTransactionRow.Delivery.SalesOrderRow.Order.CustomerReference) ||
                                productTransactionRow.Delivery.SalesOrderRow.Order.CustomerReferenceRow != null ||
                                productTransactionRow.Delivery.SalesOrderRow.Order.CustomerReferenceDate != null)
                            {
                                // Order level, reached only when the delivery and the sales order
                                // row both have no reference data.
                                string ordCusRef = (!string.IsNullOrWhiteSpace(productTransactionRow.Delivery.SalesOrderRow.Order.CustomerReference) ? productTransactionRow.Delivery.SalesOrderRow.Order.CustomerReference :
                                                    productTransactionRow.Delivery.SalesOrderRow.Order.CustomerReferenceRow != null ? productTransactionRow.Delivery.SalesOrderRow.Order.CustomerReferenceRow.Value.ToString() :
                                                    productTransactionRow.Delivery.SalesOrderRow.Order.CustomerReferenceDate != null ? productTransactionRow.Delivery.SalesOrderRow.Order.CustomerReferenceDate.Value.ToString("yyyyMMdd") : " ");
                                sb.Append(ordCusRef.PadRight(20, ' '));
                            }
                            else
                            {
                                sb.Append("".PadLeft(20, ' '));
                            }
                        }
                        else
                        {
                            sb.Append("".PadLeft(20, ' '));
                        }
                    }
                    else
                    {
                        sb.Append("".PadLeft(20, ' '));
                    }
                }
                else
                {
                    // Rows with no delivery get 20 blanks.
                    sb.Append("".PadLeft(20, ' '));
                }

                //Codice di Comodo
                sb.Append("".PadLeft(2, ' ') + productTransactionRow.Product.Code.PadLeft(8, ' ') + "".PadLeft(10, ' '));

                //Descrizioni prodotto
                //desc 1
                sb.Append(string.IsNullOrWhiteSpace(productTransactionRow.Description1) ? "".PadRight(25, ' ') : productTransactionRow.Description1.PadRight(25, ' ').Truncate(25));
                //desc 2
                sb.Append(string.IsNullOrWhiteSpace(productTransactionRow.Description2) ? "".PadRight(25, ' ') : productTransactionRow.Description2.PadRight(25, ' ').Truncate(25));
                //desc 3
                sb.Append(string.IsNullOrWhiteSpace(productTransactionRow.Description3) ? "".PadRight(25, ' ') : productTransactionRow.Description3.PadRight(25, ' ').Truncate(25));                //25

                //Dimensioni Prodotto
                sb.Append((productTransactionRow.Product.Dimension1 ?? 0).ToString().PadLeft(4, '0'));
                // A missing dimension is written as 0000. For example, 120 becomes 0120.
                sb.Append((productTransactionRow.Product.Dimension2 ?? 0).ToString().PadLeft(4, '0'));
                sb.Append((productTransactionRow.Product.Dimension3 ?? 0).ToString().PadLeft(4, '0')); //12

                //Grammatura
                sb.Append(productTransactionRow.Product.Grammage.ToString().PadLeft(4, '0'));

                //Um Magazzino
                sb.Append(productTransactionRow.MainMeasureUnit.Code.PadRight(3, ' '));
                // Scaled by 10000 so four decimals survive as integer digits. For example, 12.5
                // becomes 125000, written as 00000000000125000.
                sb.Append((productTransactionRow.MainQuantity * 10000).ToString("00000000000000000"));

                //numero Udc
                sb.Append(productTransactionRow.UdcNumber.ToString().PadLeft(4, '0'));

                //Unita di Fatturazione
                sb.Append(productTransactionRow.InvoiceMeasureUnit.Code.PadRight(3, ' '));
                // A null invoice quantity counts as 0, giving seventeen zeros.
                sb.Append(((productTransactionRow.InvoiceQuantity ?? 0) * 10000).ToString("00000000000000000"));

                //Codice valuta
                sb.Append(productTransaction.Currency.Code.PadRight(3, ' '));
                // Cast to decimal and scaled by 10000000, so seven decimals are kept. For example,
                // 0.35 becomes 3500000, written as 00000000003500000.
                sb.Append(((decimal)productTransactionRow.InvoiceValuePerUnit * 10000000).ToString("00000000000000000"));

                //CONAI
                sb.Append("0000");
                sb.Append("0000");
                // With the two four-digit fields above, the CONAI block is always 25 zeros.
                sb.Append("00000000000000000");

                //Grammatura Carta
                sb.Append(productTransactionRow.Grammage.HasValue ? productTransactionRow.Grammage.GetValueOrDefault(0).ToString("00000") : "".PadLeft(5, '0'));

                //Pallet
                var palletGroups =
                    productTransactionRow.ProductTransactionRowPallets.Where(x => x.Quantity != 0 && !x.IsDeleted)
                                         .Select(x => new
                                         {
                                             Quantity = x.Quantity,
                                             Udc = productTransactionRow.ProductTransactionRowPallets.Count(collectionItem => !collectionItem.IsDeleted && collectionItem.Quantity == x.Quantity),
                                         })
                                         .Distinct()
                                         .OrderByDescending(x => x.Udc)
                                         .ThenByDescending(x => x.Quantity)
                                         .Take(3)
                                         .ToList();

                // Exactly three pallet slots are written per line. Distinct collapses repeated
                // pallets because anonymous objects compare by their Quantity and Udc values.
                for (int i = 0; i < 3; i++)
                {
                    // Udc counts every non-deleted pallet row with that quantity. Groups are
                    // ordered by that count, then by quantity, and only the top three are kept.
                    if (i < palletGroups.Count)
                    {
                        // Count in four digits, then quantity in six. For example, three pallets
                        // of 50 give 0003000050.
                        sb.Append(palletGroups[i].Udc.ToString("0000"));
                        sb.Append(palletGroups[i].Quantity.ToString("000000"));
                    }
                    else
                    {
                        // Unused slots are zero-filled, so a row with one group still writes two
                        // slots of 0000000000.
                        sb.Append("0000");
                        sb.Append("000000");
                    }
                }

                // The certification code is written only for the license companies listed in
                // _isFenlelio; everyone else gets 20 blanks.
                if (WebOrd.WebordManager._isFenlelio)
                {
                    //Codice Certificazione
                    if (!productTransactionRow.CertificationId.IsNullOrZero())
                    {
                        // The code is filled on the right with '0' characters, not blanks. For
                        // example, AB12 becomes AB12 followed by sixteen zeros.
                        sb.Append(productTransactionRow.Certification.Code.PadRight(20, '0'));
                    }
                    else
                    {
                        // 20 blanks when the row has no certification.
                        sb.Append(string.Empty.PadRight(20));
                    }
                }
                else
                {
                    sb.Append(string.Empty.PadRight(20));
                }

                // Three 60-character blank fields follow the certification field.
                sb.Append("".PadLeft(60, ' '));
                sb.Append("".PadLeft(60, ' '));
                sb.Append("".PadLeft(60, ' '));

                //Closed flag
                sb.Append((productTransactionRow.IsClosed) ? 'S' : ' ');

                //New Line
                sb.Append("\r");
                // Together with the carriage return above, every line ends in CRLF, including the
                // last one.
                sb.Append("\n");
            }

            // The name is built from the customer code, document number and current time of day.
            // Two calls a moment apart therefore give different names.
            string documentName = _buildDDTName(productTransaction);

            documentName = documentName.MakeValidFileName();
            // The file goes directly under AttachmentPath with a .txt extension.
            string filePath = Path.Combine(AttachmentPath, $"{documentName}.txt");

            // StreamWriter creates or overwrites the file, using UTF-8 without a byte order mark.
            using (StreamWriter sw = new StreamWriter(filePath))
            {
                sw.Write(sb.ToString());
            }

            return filePath;
        }

        /// <summary>
        /// Append(string, start, count) copies exactly count characters, so each piece has a fixed
        /// width. For example, customer code 123, document 4567 and time 14:03:27.1234567 give
        /// c-00123-sp-004567.1403271234, which is 28 characters and matches the initial capacity.
        /// </summary>
        public static string _buildDDTName(ProductTransaction productTransaction)
        {
            StringBuilder sb = new StringBuilder(28);

            sb.Append("c", 0, 1);
            sb.Append("-", 0, 1);
            // A customer code longer than five characters keeps only its first five.
            sb.Append(productTransaction.Customer.Code.PadLeft(5, '0'), 0, 5);
            sb.Append("-", 0, 1);
            sb.Append("sp", 0, 2);
            sb.Append("-", 0, 1);
            sb.Append(productTransaction.DocumentNumber.PadLeft(6, '0'), 0, 6);
            sb.Append(".", 0, 1);
            // Colons and the dot are stripped from the time of day before the first ten characters
            // are taken. 14:03:27.1234567 becomes 1403271234.
            sb.Append((DateTime.Now.TimeOfDay).ToString().Replace(".", string.Empty).Replace(":", string.Empty), 0, 10);

            return sb.ToString();
        }

        private static Email _buildEmail(List<string> recipients, string filePath)
        {
            // The body text comes entirely from settings, and only the subject depends on the
            // file.
            string body = AppSettings.GetValue("Webord.DdtOutput.MailBody");

            // The .txt extension is removed and the remaining dot becomes a space. For example,
            // c-00123-sp-004567.1403271234.txt gives the subject c-00123-sp-004567 1403271234 txt
            // base64 att.
            string subject = $"{Path.GetFileName(filePath).Replace(".txt", string.Empty).Replace(".", " ")} txt base64 att";

            // The file is attached from its place under AttachmentPath and is not deleted here.
            List<Attachment> attachments = new List<Attachment> { new Attachment(filePath) };

            return new Email(recipients, subject, body, attachments);
        }
    }
}
