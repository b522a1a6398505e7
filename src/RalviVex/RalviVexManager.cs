/*
 * Exports each qualifying outbound product transaction for the configured RalviVex customer as a
 * styled .xlsx workbook and mails all the workbooks in one email. SendOutbounds checks the
 * settings, selects the ids of outbounds without a live "RalviVex" sync record, and for each id
 * _getOutboundFilePath loads the transaction in a lazy-loading context and calls
 * _generateDocument, which saves the workbook under AttachmentPath. _buildEmail attaches the files
 * and addresses them to the configured recipients. Sync records are saved only when at least one
 * file exists and the send succeeds, so a failed run selects the same transactions again.
 */
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Components;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Utilities.String;
using MimeKit;
using MimeKit.Text;
using SpreadsheetLight;
using System;
using System.Collections.Generic;
using System.Linq;
using static ERP.Domain.Utilities.MathExtensions.MathExtensions;

namespace CyroNor.RalviVex
{
    public class RalviVexManager
    {
        #region Settings
        /// <summary>
        /// Sync tag written to ProductTransactionSync.Type and matched by the selection query to
        /// skip transactions already sent.
        /// </summary>
        public static string Type => "RalviVex";
        public static bool IsConnected => AppSettings.GetValue<bool>("CyroNor.RalviVex.IsConnected");
        public static string CustomerCode => AppSettings.GetValue("CyroNor.RalviVex.CustomerCode");
        public static string AttachmentPath => AppSettings.GetValue("CyroNor.RalviVex.AttachmentPath");

        /// <summary>
        /// These mail settings are passed to MailSender when SendOutbounds starts, so they are read
        /// once per run.
        /// </summary>
        public static string Sender => AppSettings.GetValue("CyroNor.RalviVex.MailSettings.Sender");
        public static string SMTP => AppSettings.GetValue("CyroNor.RalviVex.MailSettings.SMTP");
        public static int Port => AppSettings.GetValue<int>("CyroNor.RalviVex.MailSettings.Port");
        public static string User => AppSettings.GetValue("CyroNor.RalviVex.MailSettings.User");
        public static string Password => AppSettings.GetValue("CyroNor.RalviVex.MailSettings.Password");
        public static bool IsSSLEnabled => AppSettings.GetValue<bool>("CyroNor.RalviVex.MailSettings.IsSSLEnabled");
        public static string Subject => AppSettings.GetValue("CyroNor.RalviVex.MailSettings.Subject");
        public static string Body => AppSettings.GetValue("CyroNor.RalviVex.MailSettings.Body");

        public static string RalviVexRecipientsString => AppSettings.GetValue("CyroNor.RalviVex.MailSettings.RalviVexRecipients");
        public static string InternalRecipientsString => AppSettings.GetValue("CyroNor.RalviVex.MailSettings.InternalRecipients");

        /// <summary>
        /// Split on ';' gives one entry per address, e.g. "x;y" becomes ["x", "y"];
        /// InternalRecipients is split the same way.
        /// </summary>
        public static List<string> RalviVexRecipients => RalviVexRecipientsString.Split(';').ToList();

        public static List<string> InternalRecipients => InternalRecipientsString.Split(';').ToList();

        public static void SendOutbounds()
        {
            if (!IsConnected)
            {
                throw new Exception("Please enable RalviVex in the Jalvovik Settings");
            }

            if (string.IsNullOrEmpty(CustomerCode))
            {
                throw new Exception("Please set RalviVex CustomerCode");
            }

            if (string.IsNullOrEmpty(AttachmentPath))
            {
                throw new Exception("Please set RalviVex AttachmentPath");
            }

            // The sender is created after the settings checks, so it is not built when a setting
            // is missing.
            var emailSender = new MailSender(Sender, SMTP, Port, User, Password, IsSSLEnabled);
            var attachments = new List<string>();
            using (var db = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // Get outbounds not sent.
                var outboundId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TransactionTypeTreatments:Outbound");
                var stateId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductTransactionStates:Editing");
                var productTransactionIds = db.ProductTransactions.Where(x => x.TransactionType.TreatmentId == outboundId && x.CustomerId != null && x.Customer.Code == CustomerCode && !x.ProductTransactionSyncs.Any(y => !y.IsDeleted && y.Type == Type) && x.ProductTransactionRows.Any(y => !y.IsDeleted) && x.StateId != stateId && !x.TransactionType.IsCreditNote).Select(x => x.Id).ToList();
                // Each selected id produces one workbook on disk; its path is collected for the
                // email.
                foreach (var productTransactionId in productTransactionIds)
                {
                    var attachment = _getOutboundFilePath(productTransactionId);
                    if (!string.IsNullOrEmpty(attachment))
                    {
                        attachments.Add(attachment);
                    }
                }

                // With no files nothing is sent and no sync records are written, unlike an export
                // that always records syncs.
                if (attachments.Any())
                {
                    var email = _buildEmail(attachments);
                    // A false result throws before any sync row is added, so none of these
                    // transactions is marked as sent.
                    if (!emailSender.Send(email))
                    {
                        throw new Exception("Error in RalviVex email send");
                    }

                    // Every selected id is marked, since each one contributed a workbook to the
                    // email just sent.
                    foreach (var productTransactionId in productTransactionIds)
                    {
                        // Mark the as sent.
                        db.ProductTransactionSyncs.Add(new ProductTransactionSync { ProductTransactionId = productTransactionId, Type = Type, TimeStamp = DateTime.Now });
                    }

                   db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Loads one transaction in its own context with lazy loading, checks that its customer
        /// exists and matches CustomerCode, and returns the workbook path; failures in generation
        /// are wrapped with the cause kept as InnerException.
        /// </summary>
        private static string _getOutboundFilePath(int productTransactionId)
        {
            using (var db = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // _generateDocument reads Delivery, SalesOrderRow, Order and Product lazily; the
                // workbook is built before this context is disposed.
                db.Configuration.LazyLoadingEnabled = true;
                var productTransaction = db.ProductTransactions.Where(x => x.Id == productTransactionId).First();
                if (productTransaction.CustomerId.IsNullOrZero())
                {
                    throw new Exception("RalviVex: this ProductTransaction has no customer");
                }
                if (productTransaction.Customer.Code != CustomerCode)
                {
                    throw new Exception("RalviVex: this ProductTransaction has other customer");
                }

                try
                {
                    var document = _generateDocument(productTransaction);

                    return document;
                }
                catch (Exception ex)
                {
                    throw new Exception("Error sending ProductTransaction to RalviVex", ex);
                }
            }
        }

        /// <summary>
        /// Writes a header row and one row per non-deleted transaction row in RowNumber order into
        /// a new workbook, saves it under AttachmentPath and returns the path.
        /// </summary>
        private static string _generateDocument(ProductTransaction productTransaction)
        {
            using (SLDocument sl = new SLDocument())
            {
                // Header Style
                SLStyle headerStyle = new SLStyle();
                headerStyle.Font.Bold = true;
                headerStyle.Font.FontSize = 13;
                _setBaseStyle(headerStyle);

                // Default Style
                SLStyle defaultStyle = new SLStyle();
                // Used only for column 2, the document date, so the cell shows yyyy-MM-dd.
                defaultStyle.FormatCode = "yyyy-MM-dd";
                defaultStyle.Font.FontSize = 11;
                _setBaseStyle(defaultStyle);

                // Quantities Style
                SLStyle quantitiesStyle = new SLStyle();
                // Format "0" shows the quantity in column 6 without decimals.
                quantitiesStyle.FormatCode = "0";
                quantitiesStyle.Font.FontSize = 11;
                _setBaseStyle(quantitiesStyle);

                var headers = new List<string> { "NUMERO DDT", "DATA DDT", "NUMERO ORDINE RALVIVEX", "POSIZIONE ORDINE", "CODICE ARTICOLO", "QUANTITA", "LOTTO" };
                foreach (var currentHeader in headers)
                {
                    // IndexOf plus one gives the 1-based column: "NUMERO DDT" goes to column 1,
                    // "LOTTO" to column 7; the header names are distinct, so each maps to its own
                    // column.
                    sl.SetCellValue(1, headers.IndexOf(currentHeader) + 1, currentHeader);
                    sl.SetCellStyle(1, headers.IndexOf(currentHeader) + 1, headerStyle);
                }

                // Data starts on row 2, directly below the header row.
                var rowIndexer = 2;
                // headerStyle is reused for the plain text cells of the data rows, so bold and
                // size are reset once the header row is written.
                headerStyle.Font.Bold = false;
                headerStyle.Font.FontSize = 11;

                foreach (var productTransactionRow in productTransaction.ProductTransactionRows.Where(x => !x.IsDeleted).OrderBy(x => x.RowNumber))
                {
                    // All three styles get a fill matching the row's parity before any cell of the
                    // row is styled, so every cell in a row shares one background.
                    _setRowBackground(rowIndexer, headerStyle);
                    _setRowBackground(rowIndexer, defaultStyle);
                    _setRowBackground(rowIndexer, quantitiesStyle);

                    // Joins the order's document number with the sales order row number plus one,
                    // padded to two digits: "SO10" and row 2 give "SO1003"; without a delivery
                    // both parts are empty and the cell is "".
                    var productTransactionRowReference = $"{productTransactionRow.Delivery?.SalesOrderRow?.Order?.DocumentNumber}{productTransactionRow.Delivery?.SalesOrderRow?.RowNumber + 1:00}" ?? string.Empty;
                    var productReference = productTransactionRow.Product.ProductCustomerReferences.Where(x => !x.IsDeleted && x.CustomerId == productTransactionRow.ProductTransaction.CustomerId).Select(x => x.Reference).DefaultIfEmpty().FirstOrDefault() ?? "";
                    // Prefers the sales order row's customer reference row, then the order's,
                    // padded to three digits, so 7 becomes "007"; with neither the cell stays
                    // empty.
                    var orderReference = productTransactionRow?.Delivery?.SalesOrderRow?.CustomerReferenceRow != null ? $"{productTransactionRow.Delivery.SalesOrderRow.CustomerReferenceRow:000}" :
                                         productTransactionRow?.Delivery?.SalesOrderRow?.Order?.CustomerReferenceRow != null ? $"{productTransactionRow.Delivery.SalesOrderRow.Order.CustomerReferenceRow:000}" : string.Empty;

                    sl.SetCellValue(rowIndexer, 1, productTransaction.DocumentNumber);
                    sl.SetCellValue(rowIndexer, 2, productTransaction.DocumentDate);
                    sl.SetCellValue(rowIndexer, 3, productTransactionRow.Delivery?.SalesOrderRow?.CustomerReference ?? string.Empty);
                    sl.SetCellValue(rowIndexer, 4, orderReference);
                    sl.SetCellValue(rowIndexer, 5, productReference);
                    sl.SetCellValue(rowIndexer, 6, productTransactionRow.MainQuantity);
                    sl.SetCellValue(rowIndexer, 7, productTransactionRowReference);
                    sl.SetCellStyle(rowIndexer, 1, headerStyle);
                    sl.SetCellStyle(rowIndexer, 2, defaultStyle);
                    sl.SetCellStyle(rowIndexer, 3, headerStyle);
                    sl.SetCellStyle(rowIndexer, 4, headerStyle);
                    sl.SetCellStyle(rowIndexer, 5, headerStyle);
                    sl.SetCellStyle(rowIndexer, 6, quantitiesStyle);
                    sl.SetCellStyle(rowIndexer, 7, headerStyle);
                    rowIndexer++;
                }

                // Columns are fitted after all rows are written so their widths account for the
                // data as well as the headers.
                foreach (var currentHeader in headers)
                {
                    sl.AutoFitColumn(headers.IndexOf(currentHeader) + 1);
                }

                // Document number 45 gives 45-D.xlsx, D being the document date as yyyyMMdd, after
                // MakeValidFileName adjusts characters not allowed in file names.
                var filename = productTransaction.DocumentNumber + "-" + productTransaction.DocumentDate.ToString("yyyyMMdd");
                filename = filename.MakeValidFileName();
                var path = System.IO.Path.Combine(AttachmentPath, $"{filename}.xlsx");
                sl.SaveAs(path);
                return path;
            }
        }

        /// <summary>
        /// Even rows, including the first data row 2, get a LightGray pattern fill; odd rows get a
        /// solid fill in a different colour.
        /// </summary>
        private static void _setRowBackground(int rowNumber, SLStyle style)
        {
            if (rowNumber % 2 == 0)
            {
                style.SetPatternFill(DocumentFormat.OpenXml.Spreadsheet.PatternValues.LightGray, System.Drawing.Color.FromArgb(100, System.Drawing.Color.FromArgb(195, 233, 248)), System.Drawing.Color.White);
            }
            else
            {
                style.SetPatternFill(DocumentFormat.OpenXml.Spreadsheet.PatternValues.Solid, System.Drawing.Color.FromArgb(200, System.Drawing.Color.FromArgb(216, 224, 227)), System.Drawing.Color.White);
            }
        }

        /// <summary>
        /// Gives every style a thin black border on all four sides, so header and data cells form a
        /// grid.
        /// </summary>
        private static void _setBaseStyle(SLStyle style)
        {
            style.SetTopBorder(DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin, System.Drawing.Color.Black);
            style.SetBottomBorder(DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin, System.Drawing.Color.Black);
            style.SetLeftBorder(DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin, System.Drawing.Color.Black);
            style.SetRightBorder(DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin, System.Drawing.Color.Black);
        }

        /// <summary>
        /// Builds one email carrying every generated file, addressed to the RalviVex recipients
        /// and, when configured, the internal ones.
        /// </summary>
        private static Email _buildEmail(List<string> attachments)
        {
            var email = new Email();
            email.Recipients.AddRange(RalviVexRecipients);
            // Internal recipients are added only when their setting is non-empty, so an empty
            // setting adds no entries.
            if (!string.IsNullOrEmpty(InternalRecipientsString))
                email.Recipients.AddRange(InternalRecipients);

            email.Subject = Subject;
            email.Body = Body;

            // Cleared first so the email carries exactly the files passed in; each path becomes
            // one System.Net.Mail.Attachment.
            email.Attachments.Clear();
            foreach (var attachment in attachments)
            {
                email.Attachments.Add(new System.Net.Mail.Attachment(attachment));
            }
            return email;
        }

        #endregion

    }
}
