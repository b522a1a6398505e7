/*
 * Checks that the packing-list integration is enabled and configured, builds an Excel workbook
 * with one row per pallet record of a warehouse transaction, saves it under the attachment folder
 * and sends it to an FTP server. GenerateDocumentAndUpload is the single public entry point. It
 * runs the readiness check, then _getOutboundFilePath, which wraps _generateDocument and turns
 * exceptions into an error string, and finally _uploadFile. Each step reports through a string: an
 * empty string means success and any other text is a message for the caller. Database reads,
 * workbook writing and the upload run inside Task.Run.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Components;
using ERP.Domain.Utilities.String;
using SpreadsheetLight;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace CyroNor.BRANOLIX
{
    /// <summary>
    /// Builds the BRANOLIX packing list for a warehouse transaction and uploads it by FTP. All
    /// settings are read from AppSettings on every access, so changes take effect without a
    /// restart.
    /// </summary>
    public class BRANOLIXManager
    {

        #region Properties

        /// <summary>
        /// Master switch, checked first by _isReady, so while it is false no other missing setting
        /// is reported.
        /// </summary>
        public static bool IsConnected
        {
            get { return AppSettings.GetValue<bool>("CyroNor.BRANOLIX.IsConnected"); }
        }

        public static string AttachmentPath
        {
            get { return AppSettings.GetValue("CyroNor.BRANOLIX.AttachmentPath"); }
        }

        public static string DepositCode
        {
            get { return AppSettings.GetValue("CyroNor.BRANOLIX.DepositCode"); }
        }

        public static string FTPUser
        {
            get { return AppSettings.GetValue("CyroNor.BRANOLIX.FTP.User"); }
        }

        public static string FTPPassword
        {
            get { return AppSettings.GetValue("CyroNor.BRANOLIX.FTP.Password"); }
        }

        public static string FTPServer
        {
            get { return AppSettings.GetValue("CyroNor.BRANOLIX.FTP.Server"); }
        }

        public static string FTPPath
        {
            get { return AppSettings.GetValue("CyroNor.BRANOLIX.FTP.Path"); }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Returns the message for the first failing check in the order shown, or an empty string
        /// when every check passes. It contains no await, so it completes synchronously.
        /// </summary>
        private static async Task<string> _isReady()
        {
            if (!IsConnected)
                return $"Please enable BRANOLIX in the Jalvovik Settings";

            if (string.IsNullOrEmpty(DepositCode))
                return $"Please set BRANOLIX DepositCode";

            if (string.IsNullOrEmpty(AttachmentPath))
                return $"Please set BRANOLIX AttachmentPath";

            if (string.IsNullOrEmpty(FTPPath))
                return $"Please set BRANOLIX FTPPath";

            if (string.IsNullOrEmpty(FTPUser))
                return $"Please set BRANOLIX FTPUser";

            if (string.IsNullOrEmpty(FTPServer))
                return $"Please set BRANOLIX FTPServer";

            if (string.IsNullOrEmpty(FTPPassword))
                return $"Please set BRANOLIX FTPPassword";

            return string.Empty;
        }

        public static async Task<string> GenerateDocumentAndUpload(int productTransactionId)
        {
            var message = await _isReady();
            // A non-blank readiness message is returned unchanged, so nothing is generated or
            // uploaded while the configuration is incomplete.
            if (!string.IsNullOrWhiteSpace(message))
            {
                return message;
            }
            // Item1 is the saved file path and Item2 an error message, and an error wins over a
            // path. Both are empty when the transaction has no undeleted pallet rows, which leads
            // to the final generic message. On the upload branch, the upload's own result (empty
            // on success) becomes the overall result.
            var resGenDoc = await _getOutboundFilePath(productTransactionId);
            if (!string.IsNullOrWhiteSpace(resGenDoc.Item2))
                return resGenDoc.Item2;
            else if (!string.IsNullOrWhiteSpace(resGenDoc.Item1))
                return await _uploadFile(resGenDoc.Item1);
            else
                return $"ERRORE GENERAZIONE FILE PER BRANOLIX";
        }

        #region Upload

        private static async Task<string> _uploadFile(string filePath)
        {
            // The WebClient upload is blocking, so it runs inside Task.Run. The lambda returns a
            // message on failure and an empty string on success.
            return await Task.Run(() =>
            {
                var info = new FileInfo(filePath);
                if (info.Exists)
                {
                    {
                        try
                        {
                            var webClient = new WebClient();
                            webClient.Credentials = new NetworkCredential(FTPUser.Trim(), FTPPassword.Trim());
                            string destinationPath = $@"ftp://{FTPServer.Trim()}/{FTPPath.Trim()}/{info.Name}";
                            webClient.UploadFile(destinationPath, info.FullName);
                        }
                        catch (Exception exc)
                        {
                            // An upload failure is returned as a message naming the file rather
                            // than thrown to the caller.
                            return $"BRANOLIX: ERRORE CARICAMENTO FILE {info.Name}: {exc.Message}";
                        }
                    }
                }
                else
                {
                    return $"BRANOLIX: File non trovato";
                }
                return string.Empty;
            });
        }
        #endregion


        #region OutboundFile
        private static async Task<Tuple<string, string>> _getOutboundFilePath(int productTransactionId)
        {
            try
            {
                // An exception thrown inside the task surfaces at the await and is caught below.
                // Database or workbook errors therefore come back as Item2 with an empty path.
                return await Task.Run(() =>
                {
                    using (new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
                    {
                        return new Tuple<string, string>(_generateDocument(productTransactionId), string.Empty);
                    }
                });
            }
            catch (Exception exc)
            {
                return new Tuple<string, string>(string.Empty, exc.Message);
            }
        }

        private static string _generateDocument(int productTransactionId)
        {
            using (SLDocument sl = new SLDocument())
            {
                using (var db = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
                {
                    sl.RenameWorksheet(SLDocument.DefaultFirstSheetName, "PackingList");

                    // Yields one output row per undeleted pallet record that belongs to any row of
                    // the transaction. No ordering is applied, so rows appear in the order the
                    // database returns them.
                    var query = db.ProductTransactionRowPallets
                        .Where(x => !x.IsDeleted && x.ProductTransactionRow.ProductTransactionId == productTransactionId);

                    // ProductReference is the product's reference for the customer of the
                    // production order behind the row. It is null when no undeleted reference
                    // exists for that customer.
                    var result = query
                        .Select(x => new
                        {
                            ProductReference = x.ProductTransactionRow.Product.ProductCustomerReferences
                                .Where(y => !y.IsDeleted && y.CustomerId == x.ProductTransactionRow.ProductionOrderRow.Order.CustomerId)
                                .Select(y => y.Reference)
                                .FirstOrDefault(),
                            PalletQuantity = x.Quantity,
                            Sscc = x.Pallet.Sscc,
                            OrderDocNumber = x.ProductTransactionRow.ProductionOrderRow.Order.DocumentNumber,
                            RowNumber = x.ProductTransactionRow.ProductionOrderRow.RowNumber + 1,
                            ProductDesc = x.ProductTransactionRow.Product.Description1,
                            LastBomRouting = x.ProductTransactionRow.Product.Boms
                                .FirstOrDefault(y => !y.IsDeleted).BomComponents
                                .Where(y => !y.IsDeleted && y.BomRouting != null)
                                .Select(y => y.BomRouting)
                                .OrderByDescending(y => y.Sequence)
                                .FirstOrDefault(),
                            MU_Type = x.ProductTransactionRow.MainMeasureUnit.Type,
                            ConaiWeight = x.ProductTransactionRow.ConaiWeight.HasValue ? x.ProductTransactionRow.ConaiWeight : (x.ProductTransactionRow.Product.ConaiWeight.HasValue ? x.ProductTransactionRow.Product.ConaiWeight : (x.ProductTransactionRow.Product.Boms
                                 .FirstOrDefault(y => !y.IsDeleted) != null ? x.ProductTransactionRow.Product.Boms.FirstOrDefault().BomDetail.ConaiWeight : 0)),
                            PalletType = x.ProductTransactionRow.Product.Boms
                                .FirstOrDefault(y => !y.IsDeleted).BomComponents
                                .Where(y => !y.IsDeleted && y.BomRouting != null)
                                .Select(y => y.BomRouting)
                                .OrderByDescending(y => y.Sequence)
                                .FirstOrDefault().PalletType,
                            DocumentNumber = x.ProductTransactionRow.ProductTransaction.DocumentNumber,
                            DocumentDate = x.ProductTransactionRow.ProductTransaction.DocumentDate,
                        });

                    // ToList runs the query here. Nullable numbers are replaced with 0 so every
                    // numeric cell receives a value.
                    var formatteds = result.Select(x => new BRANOLIXManagerItem
                    {
                        Barcode3 = ("(00)" + x.Sscc),
                        Art_Cliente = x.ProductReference,
                        Desc_Art_Cliente = x.ProductDesc,
                        Quantita = x.PalletQuantity,
                        H_Pallet = (x.LastBomRouting.PalletOverallHeight.HasValue ? x.LastBomRouting.PalletOverallHeight.Value : 0) / 10,
                        LL_Pallet = (x.LastBomRouting.PalletOverallLength.HasValue ? x.LastBomRouting.PalletOverallLength.Value : 0) / 10,
                        L_Pallet = (x.LastBomRouting.PalletOverallWidth.HasValue ? x.LastBomRouting.PalletOverallWidth.Value : 0) / 10,
                        MU_type = x.MU_Type,
                        ConaiWeight = x.ConaiWeight.HasValue ? x.ConaiWeight.Value : 0,
                        PalletWeight = (x.PalletType != null ? (x.PalletType.PalletWeight.HasValue ? x.PalletType.PalletWeight.Value : 0) : 0),
                        DocumentNumber = x.DocumentNumber,
                        DocumentDate = x.DocumentDate,
                        OrderDocNumber = x.OrderDocNumber,
                        RowNumber = x.RowNumber,
                    }).ToList();

                    // Each style gets thin black borders and centred text from _setBaseStyle. The
                    // header style is bold at size 13, and the data styles are size 11.
                    SLStyle headerStyle = new SLStyle();
                    headerStyle.Font.Bold = true;
                    headerStyle.Font.FontSize = 13;
                    _setBaseStyle(headerStyle);

                    SLStyle dateStyle = new SLStyle();
                    dateStyle.FormatCode = "yyyy-MM-dd"; // Formato Data
                    dateStyle.Font.FontSize = 11;
                    _setBaseStyle(dateStyle);

                    SLStyle valoresStyle = new SLStyle();
                    valoresStyle.FormatCode = "0"; // Solo valori interi
                    valoresStyle.Font.FontSize = 11;
                    _setBaseStyle(valoresStyle);

                    SLStyle alfaNumericStyle = new SLStyle();
                    alfaNumericStyle.Font.FontSize = 11;
                    _setBaseStyle(alfaNumericStyle);

                    /// Preparo intestazione excel
                    var headers = new List<string>() { "Numero Documento", "Data Documento", "Barcode1", "Barcode2", "Barcode3", "Lotto", "Articolo del cliente", "Descrizione articolo", "Quantità", "L Pallet", "LL Pallet", "H Pallet", "Peso" };
                    // headers.IndexOf gives each title's zero-based position, and adding one
                    // matches SpreadsheetLight's one-based columns, so the 13 titles fill columns
                    // 1 to 13 of row 1.
                    foreach (var item in headers)
                    {
                        sl.SetCellValue(1, headers.IndexOf(item) + 1, item);
                        sl.SetCellStyle(1, headers.IndexOf(item) + 1, headerStyle);
                    }

                    // Data rows start directly under the header row.
                    int rowIndex = 2;
                    headerStyle.Font.Bold = false;
                    headerStyle.Font.FontSize = 11;

                    // With no pallet rows, no file is saved and an empty string is returned, which
                    // the caller reports as a generation error.
                    if (formatteds.Any())
                    {
                        /// Scrivo i dati
                        foreach (var item in formatteds)
                        {
                            // The column order here must match the headers list. Columns 1 to 8
                            // take the text or date styles and columns 9 to 13 the integer style.
                            // The document date is written as text in dd/MM/yyyy form.
                            sl.SetCellValue(rowIndex, 1, item.DocumentNumber);
                            sl.SetCellValue(rowIndex, 2, item.DocumentDate.ToString("dd/MM/yyyy"));
                            sl.SetCellValue(rowIndex, 3, item.Barcode1);
                            sl.SetCellValue(rowIndex, 4, item.Barcode2);
                            sl.SetCellValue(rowIndex, 5, item.Barcode3);
                            sl.SetCellValue(rowIndex, 6, item.Lotto);
                            sl.SetCellValue(rowIndex, 7, item.Art_Cliente);
                            sl.SetCellValue(rowIndex, 8, item.Desc_Art_Cliente);
                            sl.SetCellValue(rowIndex, 9, item.Quantita);
                            sl.SetCellValue(rowIndex, 10, item.L_Pallet);
                            sl.SetCellValue(rowIndex, 11, item.LL_Pallet);
                            sl.SetCellValue(rowIndex, 12, item.H_Pallet);
                            sl.SetCellValue(rowIndex, 13, item.Peso);

                            // Stile Predefinito per colonne di testo
                            sl.SetCellStyle(rowIndex, 1, alfaNumericStyle);  // Numero Documento
                            sl.SetCellStyle(rowIndex, 2, dateStyle);         // Data Documento
                            sl.SetCellStyle(rowIndex, 3, alfaNumericStyle);  // Barcode
                            sl.SetCellStyle(rowIndex, 4, alfaNumericStyle);  // Barcode
                            sl.SetCellStyle(rowIndex, 5, alfaNumericStyle);  // Barcode
                            sl.SetCellStyle(rowIndex, 6, alfaNumericStyle);  // Lotto
                            sl.SetCellStyle(rowIndex, 7, alfaNumericStyle);  // Articolo del cliente
                            sl.SetCellStyle(rowIndex, 8, alfaNumericStyle);  // Descrizione articolo

                            // Stile numerico per le colonne specifiche
                            sl.SetCellStyle(rowIndex, 9, valoresStyle);  // Quantità
                            sl.SetCellStyle(rowIndex, 10, valoresStyle);  // L Pallet
                            sl.SetCellStyle(rowIndex, 11, valoresStyle); // LL Pallet
                            sl.SetCellStyle(rowIndex, 12, valoresStyle); // H Pallet
                            sl.SetCellStyle(rowIndex, 13, valoresStyle);  // Peso

                            rowIndex++;
                        }

                        // Aggiungi autofit per le colonne
                        foreach (var item in headers)
                        {
                            // Column widths are fitted only after all data rows are written, so
                            // the widths reflect the longest value in each column.
                            sl.AutoFitColumn(headers.IndexOf(item) + 1);
                        }

                        // The name is built from the first row's document number and date, so
                        // document 123 gives "123_(dd-MM-yyyy)". MakeValidFileName is applied
                        // before the name is joined to AttachmentPath.
                        string fileName = $"{formatteds.First().DocumentNumber}_({formatteds.First().DocumentDate.ToString("dd-MM-yyyy")})";
                        fileName = fileName.MakeValidFileName();
                        var initialPath = Path.Combine(AttachmentPath, fileName);
                        if (File.Exists(initialPath + ".xlsx"))
                        {
                            // Finds a free name by appending a counter. If "name.xlsx" exists it
                            // tries "name_(1).xlsx"; if that also exists, "_(1)" is replaced by
                            // "_(2)", and so on until no file has that name. On the first pass the
                            // Contains check looks for "_(0)" and fails, so the counter is
                            // appended instead of replaced.
                            int addNumber = 1;

                            while (File.Exists(initialPath + ".xlsx"))
                            {
                                if (initialPath.Contains($"_({addNumber - 1})"))
                                {
                                    initialPath = initialPath.Replace($"_({addNumber - 1})", $"_({addNumber})");
                                }
                                else
                                    initialPath = $"{initialPath}_({addNumber})";

                                addNumber++;
                            }
                        }

                        // The extension is added only here, so the saved file matches the last
                        // name checked in the loop above.
                        initialPath += ".xlsx";
                        sl.SaveAs(initialPath);
                        sl.Dispose();
                        // The returned full path is the file _uploadFile opens, and its file name
                        // becomes the remote name.
                        return initialPath;
                    }

                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Aggiunge le proprietà base allo Stile passato come parametro
        /// </summary>
        /// <param name="style"></param>
        private static void _setBaseStyle(SLStyle style)
        {
            // Shared by all four cell styles: a thin black border on each side and horizontal
            // centring.
            style.SetTopBorder(BorderStyleValues.Thin, System.Drawing.Color.Black);
            style.SetBottomBorder(BorderStyleValues.Thin, System.Drawing.Color.Black);
            style.SetLeftBorder(BorderStyleValues.Thin, System.Drawing.Color.Black);
            style.SetRightBorder(BorderStyleValues.Thin, System.Drawing.Color.Black);
            style.SetHorizontalAlignment(HorizontalAlignmentValues.Center);
        }

        #endregion

        #endregion

    }
}
