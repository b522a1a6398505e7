using ERP.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Data.Entity;
using ERP.Domain;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Components;
using Renci.SshNet;
using ZetaLongPaths;
using SpreadsheetLight;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Drawing;
using ERP.Domain.Utilities.String;
using ERP.Domain.Utilities.Database;
using ERP.Domain.Utilities;
using ERP.Database.Static;
using CyroNor.Components;

namespace CyroNor.Pelvinex
{
    public class PelvinexManager
    {
        #region Enums

        /// <summary>
        /// Zero-based column positions in an imported sheet, cast to int to index row.ItemArray in
        /// _parseFile. There are twelve members, Documento = 0 through Lotto = 11, and _parseFile
        /// accepts only sheets with exactly twelve columns. Reordering or inserting a member shifts
        /// every index after it.
        /// </summary>
        public enum PelvinexTable
        {
            Documento,
            NumDoc_Cli,
            DataREGISTRAZIONE,
            CodCli,
            RagSocCli,
            CodDest,
            CodDestSada,
            RagSocDest,
            PrgRiga,
            Codart,
            Qtà1,
            Lotto
        }

        #endregion

        #region Properties

        /// <summary>
        /// Like every setting below, this is read from AppSettings on each access with no caching,
        /// so a changed setting takes effect on the next call.
        /// </summary>
        public static bool IsConnected 
        {
            get
            {
                return AppSettings.GetValue<bool>("CyroNor.Pelvinex.IsConnected");
            }
        }
        public static string CustomerCode
        {
            get
            {
                return AppSettings.GetValue("CyroNor.Pelvinex.CustomerCode");
            }
        }
        public static string SupplierCode
        {
            get
            {
                return AppSettings.GetValue("CyroNor.Pelvinex.SupplierCode");
            }
        }
        public static string AttachmentPath
        {
            get
            {
                return AppSettings.GetValue("CyroNor.Pelvinex.AttachmentPath");
            }
        }
        public static string FTPUser
        {
            get
            {
                return AppSettings.GetValue("CyroNor.Pelvinex.FTP.User");
            }
        }
        public static string FTPPassword
        {
            get
            {
                return AppSettings.GetValue("CyroNor.Pelvinex.FTP.Password");
            }
        }
        public static string FTPServer
        {
            get
            {
                return AppSettings.GetValue("CyroNor.Pelvinex.FTP.Server");
            }
        }
        /// <summary>
        /// Used only by the SFTP download, where it is passed to TrustOnly before connecting;
        /// _isReady does not check it or FTPImportPath.
        /// </summary>
        public static string FTPHostKey
        {
            get
            {
                return AppSettings.GetValue("CyroNor.Pelvinex.FTP.HostKey");
            }
        }
        public static string FTPPath
        {
            get
            {
                return AppSettings.GetValue("CyroNor.Pelvinex.FTP.Path");
            }
        }
        public static string FTPImportPath
        {
            get
            {
                return AppSettings.GetValue("CyroNor.Pelvinex.FTP.ImportPath");
            }
        }
        /// <summary>
        /// Checks the settings in a fixed order and returns the message for the first one that is
        /// off or blank. Example: with IsConnected true and CustomerCode blank, the result is the
        /// CustomerCode message and later settings are not checked. An empty string means every
        /// checked setting is present, and callers test for that with IsNullOrWhiteSpace.
        /// </summary>
        private static async Task<string> _isReady() 
        {
            if (!IsConnected)
                return "Please enable Pelvinex in the Jalvovik Settings";
            if (String.IsNullOrEmpty(CustomerCode))
                return "Please set Pelvinex CustomerCode";
            if (String.IsNullOrEmpty(SupplierCode))
                return "Please set Pelvinex SupplierCode";
            if (String.IsNullOrEmpty(AttachmentPath))
                return "Please set Pelvinex AttachmentPath";
            if (String.IsNullOrEmpty(FTPPath))
                return "Please set Pelvinex FTPPath";
            if (String.IsNullOrEmpty(FTPUser))
                return "Please set Pelvinex FTPUser";
            if (String.IsNullOrEmpty(FTPServer))
                return "Please set Pelvinex FTPServer";
            if (String.IsNullOrEmpty(FTPPassword))
                return "Please set Pelvinex FTPPassword";
            return String.Empty;
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Returns the readiness message when a setting is missing, otherwise the outcome of
        /// generation and upload. An empty string covers both a successful upload and a transaction
        /// with no rows, where nothing is sent.
        /// </summary>
        public static async Task<string> GenerateDocumentAndUpload(int productTransactionId)
        {
            string validity = await _isReady();
            if (String.IsNullOrWhiteSpace(validity))
            {
                return await _generateDocumentAndUpload(productTransactionId);
            }
            return validity;
        }
        /// <summary>
        /// Exceptions from building the file or uploading it come back as their Message text
        /// instead of propagating. When _generateDocument returns an empty path (no rows), the
        /// upload step is skipped and the result is still empty.
        /// </summary>
        private static async Task<string> _generateDocumentAndUpload(int productTransactionId)
        {
            try
            {
                string file = await _generateDocument(productTransactionId);
                if (!String.IsNullOrWhiteSpace(file))
                {
                    await _uploadFile(file);
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return String.Empty;
        }
    
        /// <summary>
        /// Runs on a thread-pool thread and returns the full path of the saved .xlsx, or an empty
        /// string when the transaction has no rows. Row 1 holds the headers and the data starts at
        /// row 2. The column order comes from headerProps and must match the hard-coded column
        /// numbers in the row loop.
        /// </summary>
        private static async Task<string> _generateDocument(int productTransactionId)
        {
            return await Task.Run(() =>
            {
                using (SLDocument sl = new SLDocument())
                {
                    using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
                    {
                        // The query is deferred; the projection below becomes a single database
                        // query when ToList runs, so the navigation chains are resolved in SQL and
                        // not in memory.
                        IQueryable<ProductTransactionRow> rows = dbContext.ProductTransactionRows.Where(x => x.ProductTransactionId == productTransactionId);
                        // Causale is "VENDITA" when the transaction type has no
                        // SubcontractorTreatmentId and "C/LAVORO" when it has one. With a
                        // SubcontractorTreatmentId, Lotto and RigaOrdine come from the delivery's
                        // sales order; without one, they come from the production order. If the
                        // needed link is absent, they fall back to an empty string and 0.
                        // RigaOrdine is the source row number plus one, so an order row numbered 3
                        // gives 4. Descart joins the three product descriptions with two spaces
                        // between them.
                        List<PelvinexItem> pelvinexItems = rows.Select(x => new PelvinexItem
                        {
                            Causale = (x.ProductTransaction.TransactionType.SubcontractorTreatmentId == null) ? "VENDITA" : "C/LAVORO",
                            NumDoc_Cli = x.ProductTransaction.DocumentNumber,
                            DataInvio = x.ProductTransaction.TransportDateTime,
                            DataDocumento = x.ProductTransaction.DocumentDate,
                            NoteDoc = String.Empty,
                            PrgRiga = x.RowNumber,
                            TypeR = 0,
                            Codart = x.Product.Code,
                            Descart = x.Product.Description1 + "  " + x.Product.Description2 + "  " + x.Product.Description3,
                            Um1 = x.MainMeasureUnit.Code,
                            Qtà1 = x.MainQuantity,
                            Lotto = ((x.ProductTransaction.TransactionType.SubcontractorTreatmentId != null) ? ((x.Delivery != null)
                            ? x.Delivery.SalesOrderRow.Order.DocumentNumber
                            : (String.Empty)) : ((x.ProductionOrderRow != null)
                            ? x.ProductionOrderRow.Order.DocumentNumber
                            : (String.Empty))),
                            TransactionType = x.ProductTransaction.TransactionType,
                            RigaOrdine = ((x.ProductTransaction.TransactionType.SubcontractorTreatmentId != null)
                                ? ((x.Delivery != null) ? x.Delivery.SalesOrderRow.RowNumber + 1 : 0)
                                : ((x.ProductionOrderRow != null) ? x.ProductionOrderRow.RowNumber + 1 : 0))
                        }).ToList();

                        //STILE INTESTAZIONE
                        SLStyle header = new SLStyle();
                        // Header style: bold 13 pt text on top of the shared borders and centring
                        // applied by _setBaseStyle.
                        header.Font.Bold = true;
                        header.Font.FontSize = 13;
                        _setBaseStyle(header);

                        //STILE COLONNA DATE
                        SLStyle style = new SLStyle();
                        style.FormatCode = "yyyy-MM-dd";
                        style.Font.FontSize = 11;
                        _setBaseStyle(style);

                        //STILE GENERICO
                        SLStyle style2 = new SLStyle();
                        // Style for all non-date data cells; the two date columns use the style
                        // defined above.
                        style2.FormatCode = "0";
                        style2.Font.FontSize = 11;
                        _setBaseStyle(style2);

                        // Header text is the property name itself. Column number is the position
                        // in this list plus one, so Causale is column 1 and Lotto is column 12,
                        // matching the SetCellValue calls in the row loop.
                        List<string> headerProps = new List<string>() {
                            nameof(PelvinexItem.Causale),
                            nameof(PelvinexItem.NumDoc_Cli),
                            nameof(PelvinexItem.DataInvio),
                            nameof(PelvinexItem.DataDocumento),
                            nameof(PelvinexItem.NoteDoc),
                            nameof(PelvinexItem.PrgRiga),
                            nameof(PelvinexItem.TypeR),
                            nameof(PelvinexItem.Codart),
                            nameof(PelvinexItem.Descart),
                            nameof(PelvinexItem.Um1),
                            nameof(PelvinexItem.Qtà1),
                            nameof(PelvinexItem.Lotto)
                        };
                        foreach (string item in headerProps)
                        {
                            sl.SetCellValue(1, headerProps.IndexOf(item) + 1, item);
                            sl.SetCellStyle(1, headerProps.IndexOf(item) + 1, header);
                        }

                        //RIGHE CON VALORI
                        int x = 2;
                        // With no rows, the sheet is never renamed, nothing is saved, and the
                        // method falls through to return an empty string.
                        if (pelvinexItems.Any())
                        {
                            // The default sheet takes the Causale of the first row, so the whole
                            // workbook is labelled by the first row's transaction type.
                            sl.RenameWorksheet(SLDocument.DefaultFirstSheetName, pelvinexItems.First().Causale);
                            foreach (PelvinexItem item in pelvinexItems)
                            {
                                sl.SetCellValue(x, 1, item.Causale);
                                sl.SetCellValue(x, 2, item.NumDoc_Cli);
                                // Dates are written as dd/MM/yyyy text; a missing transport date
                                // leaves an empty cell.
                                sl.SetCellValue(x, 3, item.DataInvio.HasValue ? item.DataInvio.Value.ToString("dd/MM/yyyy") : String.Empty);
                                sl.SetCellValue(x, 4, item.DataDocumento.ToString("dd/MM/yyyy"));
                                sl.SetCellValue(x, 5, item.NoteDoc);
                                sl.SetCellValue(x, 6, item.PrgRiga);
                                sl.SetCellValue(x, 7, item.TypeR);
                                sl.SetCellValue(x, 8, item.Codart);
                                sl.SetCellValue(x, 9, item.Descart);
                                // Keeps at most the first two characters of the unit code. "CONF"
                                // becomes "CO", and "M" stays "M".
                                sl.SetCellValue(x, 10, item.Um1.Substring(0, item.Um1.Length < 2 ? item.Um1.Length : 2));
                                // N0 rounds to a whole number and adds group separators from the
                                // current culture, then any "." is stripped. Under a culture that
                                // groups with "." (for example it-IT), 1234.6 becomes "1.235" and
                                // then "1235". A culture that groups with "," keeps the comma.
                                sl.SetCellValue(x, 11, item.Qtà1.ToString("N0").Replace(".", ""));
                                // The lot is the order document number plus a two-digit row
                                // suffix. Lotto "4512" with RigaOrdine 4 gives "4512.04". An empty
                                // lot gives an empty cell, even when RigaOrdine is non-zero.
                                sl.SetCellValue(x, 12, (String.IsNullOrWhiteSpace(item.Lotto)) ? String.Empty : item.Lotto + "." + item.RigaOrdine.ToString("00"));

                                //STILE RIGHE
                                sl.SetCellStyle(x, 1, style2);
                                sl.SetCellStyle(x, 2, style2);
                                sl.SetCellStyle(x, 3, style);
                                sl.SetCellStyle(x, 4, style);
                                sl.SetCellStyle(x, 5, style2);
                                sl.SetCellStyle(x, 6, style2);
                                sl.SetCellStyle(x, 7, style2);
                                sl.SetCellStyle(x, 8, style2);
                                sl.SetCellStyle(x, 9,style2);
                                sl.SetCellStyle(x, 10, style2);
                                sl.SetCellStyle(x, 11, style2);
                                sl.SetCellStyle(x, 12, style2);

                                x++;
                            }
                            //AUTOFIT COLONNE
                            foreach (string item in headerProps)
                            {
                                // Runs after all values are written, so the widths reflect the
                                // data as well as the headers.
                                sl.AutoFitColumn(headerProps.IndexOf(item) + 1);
                            }

                            //GENERA NOME FILE
                            string filename = $"{(!pelvinexItems.First().TransactionType.SubcontractorTreatmentId.HasValue ? "C-DDTCLCAR-INT" : "C-ORDINE")}_{pelvinexItems.First().NumDoc_Cli}_({pelvinexItems.First().DataDocumento:dd-MM-yyyy})";
                            filename = filename.MakeValidFileName();

                            //ATTRIBUISCI PERCORSO COMPLETO FILE
                            string path = Path.Combine(AttachmentPath, filename);

                            //EVITA SEGMENTO NOME FILE GIà ESISTENTE
                            if (File.Exists(path + ".xlsx"))
                            {
                                int sequence = 1;
                                while (File.Exists(path + ".xlsx"))
                                {
                                    // On the first pass, sequence - 1 is 0, so the test looks for
                                    // "_(0)"; a plain base name falls to the else branch and gets
                                    // "_(1)" appended.
                                    if (path.Contains($"_({sequence - 1})"))
                                    {
                                        path = path.Replace($"_({sequence - 1})", $"_({sequence})");
                                    }
                                    else
                                    {
                                        path = $"{path}_({sequence})";
                                    }
                                    sequence++;
                                }
                            }
                            path += ".xlsx";

                            //GENERA FILE
                            sl.SaveAs(path);

                            //DISPOSE DOCUMENTO
                            sl.Dispose();

                            //RETURN NOME COMPLETO DEL FILE GENERATO
                            return path;
                        }
                        return String.Empty;
                    }
                }
            });
        }
        
        private static async Task _uploadFile(string filePath)
        {
            await Task.Run(() =>
            {
                FileInfo file = new FileInfo(filePath);
                if (file.Exists)
                {
                    try
                    {
                        WebClient client = new WebClient();
                        client.Credentials = new NetworkCredential(FTPUser.Trim(),
                                                                   FTPPassword.Trim());
                        string url = "ftp://" + FTPServer.Trim() + "/" + FTPPath.Trim() + "/" + file.Name;
                        client.UploadFile(url, file.FullName);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("PELVINEX: ERRORE CARICAMENTO FILE " + file.Name + ": " + ex.Message);
                    }
                }
                else
                {
                    throw new Exception("Pelvinex: File non trovato");
                }
            });
        }

        /// <summary>
        /// On a readiness failure this returns two empty lists instead of the readiness message, so
        /// the caller sees the same result as an empty import folder. Items holds one list per
        /// successfully parsed file; Errors pairs each failing local file path with its exception
        /// message.
        /// </summary>
        public static async Task<(List<List<PelvinexItem>> Items, List<(string Filename, string ErrorMessage)> Errors)> DownloadAndParseFiles()
        {
            string validity = await _isReady();
            if (String.IsNullOrWhiteSpace(validity))
            {
                return await _downloadAndParseFiles();
            }
            return (new List<List<PelvinexItem>>(), new List<(string Filename, string ErrorMessage)>());
        }
        private static async Task<(List<List<PelvinexItem>> Items, List<(string Filename, string ErrorMessage)> Errors)> _downloadAndParseFiles()
        {
            return await Task.Run(() =>
            {
                List<string> filenames = new List<string>();
                // SFTP connection on the fixed port 22; TrustOnly is applied with FTPHostKey
                // before Connect, and the listing and downloads below all share this one session.
                using (SftpClient sftp = new SftpClient(FTPServer, 22, FTPUser, FTPPassword))
                {
                    sftp.TrustOnly(FTPHostKey);
                    sftp.Connect();

                    // Keeps the full remote names of entries with an extension. This drops "." and
                    // "..", and any entry without an extension, whose extension comes back empty.
                    List<string> files = sftp.ListDirectory(FTPImportPath).Select(x => x.FullName).ToList().Where(x => Path.GetExtension(x) != String.Empty).ToList();
                    foreach (string item in files)
                    {
                        // File.Create overwrites a local file with the same name in
                        // AttachmentPath. The remote file is deleted right after its download,
                        // before any parsing, so a file that later fails to parse survives only as
                        // the local copy.
                        using (Stream fileStream = File.Create(Path.Combine(AttachmentPath, Path.GetFileName(item))))
                        {
                            sftp.DownloadFile(item, fileStream);
                            filenames.Add(Path.Combine(AttachmentPath, Path.GetFileName(item)));
                            sftp.DeleteFile(item);
                        }
                    }
                    sftp.Disconnect();
                }
                // Each file is parsed on its own, so one failure does not stop the others. Files
                // that yield null or no rows are dropped without an entry in either list.
                if (filenames.Any())
                {
                    List<List<PelvinexItem>> finalist = new List<List<PelvinexItem>>();
                    List<(string, string)> errors = new List<(string, string)>();
                    foreach (string file in filenames)
                    {
                        try
                        {
                            List<PelvinexItem> list = _parseFile(file);
                            if (list != null && list.Any())
                            {
                                finalist.Add(list);
                            }
                        }
                        catch (Exception ex)
                        {
                            errors.Add((file, ex.Message));
                            continue;
                        }
                    }
                    filenames.Clear();
                    return (finalist, errors);
                }
                return (new List<List<PelvinexItem>>(), new List<(string Filename, string ErrorMessage)>());
            });
        }
        /// <summary>
        /// Opens the workbook with the Jet 4.0 provider as an Excel 8.0 (.xls) source; IMEX=1 reads
        /// mixed-type columns as text. Returns null when no non-empty rows remain or the sheet does
        /// not have exactly twelve columns. It throws on the first row whose date or quantity
        /// cannot be parsed, and DownloadAndParseFiles records that as the file's error.
        /// </summary>
        private static List<PelvinexItem> _parseFile(string file)
        {
            DataTable Tb = new DataTable();
            OleDbConnectionStringBuilder csbuilder = new OleDbConnectionStringBuilder();
            csbuilder.Provider = "Microsoft.Jet.OLEDB.4.0";
            csbuilder.DataSource = file;
            csbuilder.Add("Extended Properties", "Excel 8.0;HDR=YES;IMEX=1;");

            using (OleDbConnection conn = new OleDbConnection(csbuilder.ConnectionString))
            {
                conn.Open();
                DataTable sheets = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });

                // Only the first table in the schema list is read; its name already ends with "$"
                // and addresses the sheet. With HDR=YES the first row becomes column names and is not
                // returned as data.
                using (var adapter = new OleDbDataAdapter("SELECT * FROM [" + sheets.Rows[0].Field<string>("TABLE_NAME") + "]", conn))
                {
                    adapter.Fill(Tb);
                }

                conn.Close();

                //Rimuovi righe a null
                DataTable filteredTb = Tb.Rows.Cast<DataRow>().Where(row => !row.ItemArray.All(field => field is DBNull)).CopyToDataTable();

                // rowIndex counts data rows starting from 1 (the header row is already consumed by
                // HDR=YES). A bad date in the third data row is therefore reported as "riga 3".
                int rowIndex = 0;
                // Column count must equal the twelve PelvinexTable positions; any other width
                // yields null, not an error.
                if (filteredTb.Rows.Count > 0 && filteredTb.Columns.Count == 12)
                {
                    List<PelvinexItem> pelvinexItems = new List<PelvinexItem>();
                    rowIndex++;
                    foreach (DataRow row in filteredTb.Rows)
                    {

                        // Only seven of the twelve columns are read: document, document number,
                        // date, destination code (CodDestSada), article, quantity and lot. The
                        // Documento column fills Causale.
                        PelvinexItem item = new PelvinexItem
                        {
                            Causale = row.ItemArray[(int)PelvinexTable.Documento].ToString()?.Trim(),
                            NumDoc_Cli = row.ItemArray[(int)PelvinexTable.NumDoc_Cli].ToString()?.Trim(),
                            CodDestSada = row.ItemArray[(int)PelvinexTable.CodDestSada].ToString().Trim(),
                            Codart = row.ItemArray[(int)PelvinexTable.Codart].ToString().Trim(),
                            Lotto = row.ItemArray[(int)PelvinexTable.Lotto].ToString().Trim()
                        };
                        // DateTime.TryParse uses the current culture, so the accepted day/month
                        // order depends on the machine running the import. The parsed value is
                        // stored as DataDocumento.
                        if (DateTime.TryParse(row.ItemArray[(int)PelvinexTable.DataREGISTRAZIONE].ToString(), out DateTime date))
                        {
                            item.DataDocumento = date;
                        }
                        else
                        {
                            throw new Exception($"Errore conversione data documento (riga {rowIndex})");
                        }
                        // decimal.TryParse also uses the current culture; an empty quantity cell
                        // fails here and aborts the whole file.
                        if (decimal.TryParse(row.ItemArray[(int)PelvinexTable.Qtà1].ToString(), out decimal quantity))
                        {
                            item.Qtà1 = quantity;
                        }
                        else
                        {
                            throw new Exception($"Errore conversione quantità documento (riga {rowIndex})");
                        }
                        pelvinexItems.Add(item);

                        //INCREMENTA
                        rowIndex++;
                    }
                    return pelvinexItems;
                }
            }
            return null;
        }

        #endregion

        #region Public Static Methods
        
        /// <summary>
        /// Builds a new, unsaved ProductTransaction header for one parsed item. It attaches a new
        /// TransactionType with fixed values on every call, and reads related records through
        /// dbContext. A blank or unmatched customer code adds "Codice Cliente NON TROVATO" to
        /// item.Errors and returns null, as does a blank destination code. Saving the result is
        /// left to the caller.
        /// </summary>
        public static ProductTransaction CreateProductTransaction
        (
            PelvinexItem item,
            ErpDatabaseContainer dbContext
        )
        {
            ProductTransaction productTransaction = new ProductTransaction();
            productTransaction.TransactionType = new TransactionType
            {
                TrayAssemblyActionType = (int)TrayAssemblyActionTypes.AssembledToAssembleBis,
                TreatmentId = 28,
                Code = "999999",
                ExternalCode = "999999",
                Description = "CYRONOR PELVINEX",
            };
            productTransaction.DocumentNumber = item.NumDoc_Cli;
            productTransaction.DocumentDate = item.DataDocumento;

            //CUSTOMER 
            if (String.IsNullOrWhiteSpace(item.CodiceCliente))
            {
                item.Errors.Add("Codice Cliente NON TROVATO");
                return null;
            }
            // Only a non-deleted, active customer whose Code equals CodiceCliente is accepted; the
            // first match wins.
            productTransaction.Customer = dbContext.Customers.Where(x => !x.IsDeleted && x.IsActive && x.Code == item.CodiceCliente).FirstOrDefault();
            if (productTransaction.Customer == null)
            {
                item.Errors.Add("Codice Cliente NON TROVATO");
                return null;
            }

            //DESTINATION 
            if (String.IsNullOrWhiteSpace(item.CodiceDestino))
            {
                item.Errors.Add("Codice Destino NON TROVATO");
                return null;
            }
            // Unlike the customer, a destination code that matches nothing does not stop creation;
            // Destination stays null.
            productTransaction.Destination = dbContext.Destinations.Where(x => !x.IsDeleted && x.IsActive && x.Code == item.CodiceDestino).FirstOrDefault();

            // The deposit is chosen by the SupplierCode setting. The following payment, deadline,
            // carriage, transport and currency values come from the ids stored on the customer
            // just found.
            productTransaction.Deposit = dbContext.Deposits.Where(x => !x.IsDeleted && x.Code == SupplierCode).FirstOrDefault();
            productTransaction.PaymentMethod = dbContext.PaymentMethods.Where(x => !x.IsDeleted && x.Id == productTransaction.Customer.PaymentMethodId).FirstOrDefault();
            productTransaction.Deadline = dbContext.Deadlines.Where(x => !x.IsDeleted && x.Id == productTransaction.Customer.DeadlineId).FirstOrDefault();
            productTransaction.CarriageType = dbContext.CarriageTypes.Where(x => !x.IsDeleted && x.Id == productTransaction.Customer.CarriageTypeId).FirstOrDefault();
            productTransaction.TransportType = dbContext.TransportTypes.Where(x => !x.IsDeleted && x.Id == productTransaction.Customer.TransportTypeId).FirstOrDefault();
            productTransaction.Currency = dbContext.Currencies.Where(x => !x.IsDeleted && x.Id == productTransaction.Customer.CurrencyId).FirstOrDefault();
            // Discount1 takes the customer's Discount2 value, or 0 when that is null, and
            // Discount2 is set to 0.
            productTransaction.Discount1 = productTransaction.Customer.Discount2 ?? 0.00M;
            productTransaction.Discount2 = 0.00M;
            // The state record's id comes from a setting. Its ComboBox navigation is loaded with
            // it, and a missing or deleted record leaves the state null.
            int stateId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductTransactionStates:Printed");
            productTransaction.StateIdComboBoxItem = dbContext.ComboBoxItems.Where(x => !x.IsDeleted && x.Id == stateId).Include(nameof(ComboBoxItem.ComboBox)).FirstOrDefault();

            return productTransaction;
        }
        /// <summary>
        /// Builds one unsaved transaction row for an item, checking the product first and then the
        /// delivery. The first failed lookup adds one message to item.Errors and returns null. On
        /// success, the main, alternative and invoice quantities all equal Qtà1. The invoice unit
        /// is the product's main unit, and the alternative unit is the product's alternative unit.
        /// </summary>
        public static ProductTransactionRow CreateProductTransactionRow
        (
            PelvinexItem item,
            int rownumber,
            ErpDatabaseContainer dbContext
        )
        {
            ProductTransactionRow row = new ProductTransactionRow();
            row.RowNumber = rownumber;
            row.IsClosed = false;
            row.IsSuspended = false;
            row.CreationDate = DateTime.Now;
            row.IsPalletMovement = false;
            row.IsAssembled = true;

            //PRODUCT & RELATED
            int productId = dbContext.Boms.Where(x => !x.IsDeleted && x.Product.Code == item.Codart).Select(x => x.ProductId).FirstOrDefault();
            row.Product = dbContext.Products.Where(x => x.Id == productId)
                .Include(nameof(Product.ProductGroup))
                .Include(nameof(Product.ProductCategory))
                .Include(nameof(Product.MainMeasureUnit))
                .Include(nameof(Product.AlternativeMeasureUnit))
                .Include(nameof(Product.Vat))
                .Include(nameof(Product.ProductStatus))
                .FirstOrDefault();
            if (row.Product == null)
            {
                item.Errors.Add("PRODOTTO NON TROVATO");
                return null;
            }

            row.Description1 = row.Product.Description1;
            row.Description2 = row.Product.Description2;
            row.Description3 = row.Product.Description3;
            row.ProductCategory = dbContext.ProductCategories.Where(x => x.Id == row.Product.ProductCategoryId).FirstOrDefault();
            row.Vat = dbContext.Vats.Where(x => x.Id == row.Product.VatId).FirstOrDefault();
            row.ConaiCodification = dbContext.ConaiCodifications.Where(x => x.Id == row.Product.ConaiId).FirstOrDefault();
            row.ConaiWeight = row.Product.ConaiWeight;
            row.Certification = dbContext.Certifications.Where(x => x.Id == row.Product.CertificationId).Include(nameof(Certification.TypeIdComboBoxItem) + "." + nameof(ComboBoxItem.ComboBox)).FirstOrDefault();
            
            //DELIVERY
            int salesorderrowid = dbContext.SalesOrderRows.Where(x => !x.IsDeleted && x.RowNumber == item.RigaOrdine && x.Order.DocumentNumber == item.NumeroDocOrdine).Select(x => x.Id).FirstOrDefault();
            // The delivery's mode, destination and order customer are loaded in the same query so
            // they are available on the new row without further queries.
            row.Delivery = dbContext.Deliveries.Where(x => !x.IsDeleted && x.SalesOrderRowId == salesorderrowid)
                .Include("DeliveryMode")
                .Include("Destination")
                .Include("SalesOrderRow.Order.Customer")
                .FirstOrDefault();
            if (row.Delivery == null)
            {
                item.Errors.Add("DELIVERY NON TROVATA");
                return null;
            }

            row.MainQuantity = item.Qtà1;
            row.AlternativeQuantity = item.Qtà1;
            row.InvoiceQuantity = item.Qtà1;

            row.MainMeasureUnit = dbContext.MeasureUnits.Where(x => x.Id == row.Product.MainMeasureUnitId).FirstOrDefault();
            row.AlternativeMeasureUnit = dbContext.MeasureUnits.Where(x => x.Id == row.Product.AlternativeMeasureUnitId).FirstOrDefault();
            row.InvoiceMeasureUnit = dbContext.MeasureUnits.Where(x => x.Id == row.Product.MainMeasureUnitId).FirstOrDefault();

            return row;
        }

        #endregion

        #region AS-400

        /// <summary>
        /// Runs the caller's query text through QueryLauncher, writes the result with ToExcel under
        /// AttachmentPath with the base name "clienti-destini", and uploads it over FTP. Returns
        /// the readiness message, an error message, or an empty string on success.
        /// </summary>
        public static async Task<string> GenerateCustomersDestinationsFileAndUpload(string query)
        {
            string validity = await _isReady();
            if (String.IsNullOrWhiteSpace(validity))
            {
                validity = await _generateCustomersDestinationsFileAndUpload(query);
            }
            return validity;
        }
        /// <summary>
        /// Any failure, including the explicit throw when ToExcel returns null, is caught and
        /// returned as its Message. A null result set returns an empty string without creating or
        /// uploading a file.
        /// </summary>
        private static async Task<string> _generateCustomersDestinationsFileAndUpload(string query)
        {
            return await Task.Run(async () =>
            {
                try
                {
                    using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
                    {
                        List<Dictionary<string, object>> rows = await dbContext.QueryLauncher(query).ConfigureAwait(true);
                        if (rows != null)
                        {
                            string path = ZlpPathHelper.Combine(AttachmentPath, "clienti-destini");
                            string filePath = rows.ToExcel(path, false);
                            if (filePath != null)
                            {
                                await _uploadFile(filePath);
                                return String.Empty;
                            }
                            throw new Exception("ERRORE GENERAZIONE FILE CLIENTI-DESTINI PELVINEX");
                        }
                    }
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
                return String.Empty;
            });
        }

        /// <summary>
        /// Writes one row per item, with that item's errors in the last column, saves the workbook
        /// under AttachmentPath and returns its full path without uploading it. The name carries a
        /// timestamp to the second, so the numbered suffix loop is reached only when two exports
        /// share the same second.
        /// </summary>
        public static async Task<string> CreateErrorExport(List<PelvinexItem> items)
        {
            return await Task.Run(() =>
            {
                using (SLDocument sl = new SLDocument())
                {
                    //STILE INTESTAZIONE
                    SLStyle header = new SLStyle();
                    header.Font.Bold = true;
                    header.Font.FontSize = 13;
                    _setBaseStyle(header);

                    //STILE COLONNA DATE
                    SLStyle style = new SLStyle();
                    style.FormatCode = "yyyy-MM-dd";
                    style.Font.FontSize = 11;
                    _setBaseStyle(style);

                    //STILE GENERICO
                    SLStyle style2 = new SLStyle();
                    style2.FormatCode = "0";
                    style2.Font.FontSize = 11;
                    _setBaseStyle(style2);

                    List<string> headerProps = new List<string>() {
                        nameof(PelvinexItem.Causale),
                        nameof(PelvinexItem.NumDoc_Cli),
                        "DataREGISTRAZIONE",
                        nameof(PelvinexItem.CodDestSada),
                        nameof(PelvinexItem.Codart),
                        nameof(PelvinexItem.Qtà1),
                        nameof(PelvinexItem.Lotto),
                        "ERRORI"
                    };
                    foreach (string item in headerProps)
                    {
                        sl.SetCellValue(1, headerProps.IndexOf(item) + 1, item);
                        sl.SetCellStyle(1, headerProps.IndexOf(item) + 1, header);
                    }

                    //RIGHE CON VALORI
                    int x = 2;
                    // These changes to the header style come after the header cells were styled;
                    // the data rows below use style and style2.
                    header.Font.Bold = false;
                    header.Font.FontSize = 11;
                    foreach (PelvinexItem item in items)
                    {
                        sl.SetCellValue(x, 1, item.Causale);
                        sl.SetCellValue(x, 2, item.NumDoc_Cli);
                        // Column 3 is headed "DataREGISTRAZIONE" but holds DataDocumento, which is
                        // where _parseFile stored the parsed registration date.
                        sl.SetCellValue(x, 3, item.DataDocumento.ToString("dd/MM/yyyy"));
                        sl.SetCellValue(x, 4, item.CodDestSada);
                        sl.SetCellValue(x, 5, item.Codart);
                        // Unlike the outbound document, the quantity is written here as the raw
                        // decimal and not as reformatted text.
                        sl.SetCellValue(x, 6, item.Qtà1);
                        sl.SetCellValue(x, 7, item.Lotto);
                        // All messages for the item go into one cell. ["PRODOTTO NON TROVATO",
                        // "DELIVERY NON TROVATA"] becomes "PRODOTTO NON TROVATO - DELIVERY NON
                        // TROVATA", and an item with no errors gets an empty cell.
                        sl.SetCellValue(x, 8, String.Join(" - ", item.Errors));

                        //STILE RIGHE
                        sl.SetCellStyle(x, 1, style2);
                        sl.SetCellStyle(x, 2, style2);
                        sl.SetCellStyle(x, 3, style);
                        sl.SetCellStyle(x, 4, style2);
                        sl.SetCellStyle(x, 5, style2);
                        sl.SetCellStyle(x, 6, style2);
                        sl.SetCellStyle(x, 7, style2);
                        sl.SetCellStyle(x, 8, style2);

                        x++;
                    }
                    //AUTOFIT COLONNE
                    foreach (string item in headerProps)
                    {
                        sl.AutoFitColumn(headerProps.IndexOf(item) + 1);
                    }

                    //GENERA NOME FILE
                    string filename = $"Export_Errors_PELVINEX_IMPORT-{DateTime.Now.ToString("yyyyMMddHHmmss")}";
                    filename = filename.MakeValidFileName();

                    //ATTRIBUISCI PERCORSO COMPLETO FILE
                    string path = Path.Combine(AttachmentPath, filename);

                    //EVITA SEGMENTO NOME FILE GIà ESISTENTE
                    if (File.Exists(path + ".xlsx"))
                    {
                        int sequence = 1;
                        while (File.Exists(path + ".xlsx"))
                        {
                            if (path.Contains($"_({sequence - 1})"))
                            {
                                path = path.Replace($"_({sequence - 1})", $"_({sequence})");
                            }
                            else
                            {
                                path = $"{path}_({sequence})";
                            }
                            sequence++;
                        }
                    }
                    path += ".xlsx";

                    //GENERA FILE
                    sl.SaveAs(path);

                    //DISPOSE DOCUMENTO
                    sl.Dispose();

                    //RETURN NOME COMPLETO DEL FILE GENERATO
                    return path;
                }
            });
        }

        /// <summary>
        /// Changes the passed style in place, adding thin black borders on all four sides and
        /// centred horizontal alignment. Every header and data style in both workbook builders goes
        /// through it, so changing it restyles every cell both builders write.
        /// </summary>
        private static void _setBaseStyle(SLStyle style)
        {
            style.SetTopBorder(BorderStyleValues.Thin, System.Drawing.Color.Black);
            style.SetBottomBorder(BorderStyleValues.Thin, System.Drawing.Color.Black);
            style.SetLeftBorder(BorderStyleValues.Thin, System.Drawing.Color.Black);
            style.SetRightBorder(BorderStyleValues.Thin, System.Drawing.Color.Black);
            style.SetHorizontalAlignment(DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Center);
        }

        #endregion
    }
}
