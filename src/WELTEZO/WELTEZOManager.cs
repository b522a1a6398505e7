/*
 * Imports customer order sheets delivered over SFTP. DownloadAndParseOrders checks the required
 * settings. _importOrders then copies each remote file into AttachmentPath, removes it from the
 * server and parses the copy with ParseFile. ParseFile reads one sheet of an .xls workbook, maps
 * each non-empty row by column position into a WELTEZOItem, and inserts one MongoDB document per
 * row as it goes. DownloadFiles is a separate download path that sorts files into subfolders, and
 * CreateErrorExport writes items together with their Errors into a styled workbook in
 * AttachmentPath.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading.Tasks;
using MongoDB.Driver;
using ERP.Domain.Components;
using System.Linq;
using Renci.SshNet;
using MiniExcelLibs;
using System.IO;
using System.Data;
using ERP.Database;
using CyroNor.Esolver.Requests;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Utilities.String;
using SpreadsheetLight;
using System.Drawing;
using System.Dynamic;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Data.OleDb;
using System.Threading;
using CyroNor.Components;

namespace CyroNor.WELTEZO
{
    /// <summary>
    /// Static helper for the WELTEZO order import: pulls order sheets over SFTP, parses each row
    /// into a WELTEZOItem, stores each row in MongoDB and writes an error workbook.
    /// </summary>
    public class WELTEZOManager
    {
        #region SETTINGS

        /// <summary>
        /// Each setting is read through AppSettings every time the property is accessed; nothing is
        /// cached in this class.
        /// </summary>
        public static bool IsConnected => AppSettings.GetValue<bool>("CyroNor.WELTEZO.IsConnected");
        public static string CustomerCode => AppSettings.GetValue("CyroNor.WELTEZO.CustomerCode");
        public static string AttachmentPath => AppSettings.GetValue("CyroNor.WELTEZO.AttachmentPath");
        public static string FTPUser => AppSettings.GetValue("CyroNor.WELTEZO.FTP.User");
        public static string FTPPassword => AppSettings.GetValue("CyroNor.WELTEZO.FTP.Password");
        public static string FTPServer => AppSettings.GetValue("CyroNor.WELTEZO.FTP.Server");
        public static string FTPHostKey => AppSettings.GetValue("CyroNor.WELTEZO.FTP.HostKey");
        public static string FTPPath => AppSettings.GetValue("CyroNor.WELTEZO.FTP.Path");

        #endregion

        public async static Task<List<List<WELTEZOItem>>> DownloadAndParseOrders()
        {
            try
            {
                // The checks run in this order and only the first failing one is reported, so
                // missing settings surface one at a time.
                if (!IsConnected)
                    throw new Exception("Habilite WELTEZO en la configuración de Jalvovik");
                if (string.IsNullOrEmpty(AttachmentPath))
                    throw new Exception("Por favor configure WELTEZO AttachmentPath");
                if (string.IsNullOrEmpty(FTPPath))
                    throw new Exception("Por favor configure WELTEZO FTPPath");
                if (string.IsNullOrEmpty(FTPUser))
                    throw new Exception("Por favor configure WELTEZO FTPUser");
                if (string.IsNullOrEmpty(FTPServer))
                    throw new Exception("Por favor configure WELTEZO FTPServer");
                if (string.IsNullOrEmpty(FTPPassword))
                    throw new Exception("Por favor configure WELTEZO FTPPassword");

                return await _importOrders();
            }
            catch (Exception ex)
            {
                // Rethrowing as a plain Exception keeps only the message: the original type, such
                // as EsolverExceptions with its entries, and its stack trace are not passed on.
                // _importOrders and ParseFile rethrow the same way.
                throw new Exception(ex.Message);
            }
        }

        private async static Task<List<List<WELTEZOItem>>> _importOrders()
        {
            try
            {
                using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
                {
                    dbContext.Configuration.LazyLoadingEnabled = true;
                    List<string> files = new List<string>();

                    #region Downloading files from FTP

                    // Connects on port 22; TrustOnly is applied to the client before Connect.
                    using (SftpClient connection = new SftpClient(FTPServer, 22, FTPUser, FTPPassword))
                    {
                        connection.TrustOnly(FTPHostKey);
                        connection.Connect();
                        // Only entries whose full name has an extension are taken, so names
                        // without one, such as plain folder names, are skipped; each file is saved
                        // in AttachmentPath under its bare file name.
                        foreach (string file in connection.ListDirectory(FTPPath).Select(x => x.FullName).ToList().Where(x => Path.GetExtension(x) != string.Empty).ToList())
                        {
                            using (var stream = File.Create(Path.Combine(AttachmentPath, Path.GetFileName(file))))
                            {
                                connection.DownloadFile(file, stream);
                                files.Add(Path.Combine(AttachmentPath, Path.GetFileName(file)));
                                // The remote file is deleted right after its download, so from
                                // here on the copy in AttachmentPath is the only one, and a later
                                // parsing failure does not put it back.
                                connection.DeleteFile(file);
                            }
                        }
                        connection.Disconnect();
                    }

                    #endregion

                    if (files.Any())
                    {
                        List<List<WELTEZOItem>> parsedOrders = new List<List<WELTEZOItem>>();
                        foreach (string file in files)
                        {
                            var orderItems = await ParseFile(file);
                            // Workbooks that yield null or no items are left out, so the outer
                            // list holds one inner list per workbook that produced rows; an
                            // exception from ParseFile ends the whole import.
                            if (orderItems != null && orderItems.Any())
                                parsedOrders.Add(orderItems);
                        }

                        files.Clear();
                        return parsedOrders;
                    }

                    // When nothing was downloaded, the method returns null rather than an empty
                    // list, so callers must check for null.
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public async static Task<List<string>> DownloadFiles(CancellationToken _currentCancellationToken)
        {
            // The token is passed only to Task.Run, so it can stop the work only before it starts;
            // once it is running, the download loop does not check it.
            return await Task.Run(() =>
            {
                List<string> files = new List<string>();
                using (SftpClient connection = new SftpClient(FTPServer, 22, FTPUser, FTPPassword))
                {
                    connection.TrustOnly(FTPHostKey);
                    connection.Connect();
                    var allFiles = connection.ListDirectory(FTPPath).Select(x => x.FullName).ToList().Where(x => Path.GetExtension(x) != string.Empty).ToList();
                    if (allFiles.Any())
                    {
                        foreach (string file in allFiles)
                        {
                            var fileName = Path.GetFileName(file);
                            // The third '_'-separated part of the file name picks the subfolder,
                            // so A_B_C_D.xls goes to AttachmentPath\C; a name with fewer than two
                            // underscores makes the indexer throw IndexOutOfRangeException.
                            var containerName = fileName.Split('_')[2];
                            // CreateDirectory returns the existing folder when it is already
                            // there, so files that share the third part end up in the same folder.
                            var dir = Directory.CreateDirectory(Path.Combine(AttachmentPath, containerName));
                            using (var stream = File.Create(Path.Combine(dir.FullName, Path.GetFileName(file))))
                            {
                                connection.DownloadFile(file, stream);
                                files.Add(Path.Combine(dir.FullName, Path.GetFileName(file)));
                                connection.DeleteFile(file);
                            }
                        }
                    }
                    connection.Disconnect();
                }
                // Local paths in download order, or an empty list when the remote folder held no
                // file with an extension.
                return files;

            }, _currentCancellationToken);
        }

        #region Excel Parser

        public async static Task<List<WELTEZOItem>> ParseFile(string file)
        {
            try
            {
                DataTable dt = new DataTable();
                OleDbConnectionStringBuilder csbuilder = new OleDbConnectionStringBuilder();
                // Jet 4.0 with "Excel 8.0" reads the older .xls format; HDR=YES treats the first
                // sheet row as column names, and IMEX=1 reads mixed-type columns as text.
                csbuilder.Provider = "Microsoft.Jet.OLEDB.4.0";
                csbuilder.DataSource = file;
                csbuilder.Add("Extended Properties", "Excel 8.0;HDR=YES;IMEX=1;");
                using (OleDbConnection cn = new OleDbConnection(csbuilder.ConnectionString))
                {
                    cn.Open();
                    DataTable tblSchema = cn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                    // Reads only the table named in the first row of the provider's table list; an
                    // empty list makes Rows[0] throw.
                    using (OleDbDataAdapter da = new OleDbDataAdapter("SELECT * FROM [" + tblSchema.Rows[0].Field<string>("TABLE_NAME") + "]", cn))
                    {
                        da.Fill(dt);
                    }
                    cn.Close();
                    // Drops rows whose cells are all DBNull; CopyToDataTable throws on an empty
                    // sequence, so in that case Clone gives the same columns with no rows.
                    var nonEmptyRows = dt.Rows.Cast<DataRow>().Where(row => !row.ItemArray.All(field => field is DBNull)).ToList();
                    var res = nonEmptyRows.Any() ? nonEmptyRows.CopyToDataTable() : dt.Clone();
                    // index counts the kept data rows from 1 and is not the sheet row number: with
                    // the header on row 1 and a blank row 2 removed, index 1 is sheet row 3.
                    int index = 1;
                    if (res.Rows.Count > 0)
                    {
                        List<WELTEZOItem> items = new List<WELTEZOItem>();
                        foreach (DataRow row in res.Rows)
                        {
                            WELTEZOItem item = new WELTEZOItem();

                            // Columns are read by position, not by header name. The highest index
                            // read is 25, so each row needs at least 26 columns or ItemArray
                            // throws; positions 13 to 16, 18, 20 and 22 to 24 are not mapped.
                            item.CustomerCode = row.ItemArray[0].ToString()?.Trim();
                            // Parsed with the current culture; a date that does not parse stops
                            // the whole file with the row index in the message, and rows handled
                            // before it stay inserted in MongoDB.
                            if (DateTime.TryParse(row.ItemArray[1].ToString()?.Trim(), out DateTime date))
                            {
                                item.Date = date;
                            }
                            else
                            {
                                throw new Exception($"valor incorrecto en el campo PFECHA, fila {index}");
                            }
                            item.CallOff = row.ItemArray[2].ToString()?.Trim();
                            item.DestinationCode = row.ItemArray[3].ToString()?.Trim();
                            item.DestinationName = row.ItemArray[4].ToString()?.Trim();
                            item.CustomerReference = row.ItemArray[5].ToString()?.Trim();
                            item.OrderType = row.ItemArray[6].ToString()?.Trim();
                            item.LicensePlate = row.ItemArray[7].ToString()?.Trim();
                            item.ConductorName = row.ItemArray[8].ToString()?.Trim();
                            item.DestinationAddress = row.ItemArray[9].ToString()?.Trim();
                            item.ProductCustomerReference = row.ItemArray[10].ToString()?.Trim();
                            item.ProductDescription = row.ItemArray[11].ToString()?.Trim();
                            // The text is not trimmed, but decimal.TryParse's default number style
                            // accepts leading and trailing white space; the decimal separator
                            // follows the current culture.
                            if (decimal.TryParse(row.ItemArray[12].ToString(), out decimal qty))
                            {
                                item.Quantity = qty;
                            }
                            else
                            {
                                throw new Exception($"valor incorrecto en el campo PCSOLI, fila {index}");
                            }
                            item.DeliveryNote = row.ItemArray[17].ToString()?.Trim();
                            item.IVA = row.ItemArray[19].ToString()?.Trim();
                            item.TransportTime = row.ItemArray[21].ToString()?.Trim();
                            item.DrivingLicense = row.ItemArray[25].ToString()?.Trim();

                            items.Add(item);
                            // Each row is stored in MongoDB right after it is mapped, one insert
                            // per row, before any later row is checked.
                            await UploadToMongo(item, row, file);
                            index++;
                        }
                        return items;
                    }
                    // null when the sheet had no non-empty data rows.
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Builds one sheet with a bold header row in row 1 and one row per item from row 2 on,
        /// puts each item's Errors in the last column, and returns the full path of the saved
        /// .xlsx.
        /// </summary>
        public async static Task<string> CreateErrorExport(List<WELTEZOItem> items)
        {
            using (SLDocument sl = new SLDocument())
            {
                #region STYLES

                SLStyle headerStyle = new SLStyle();
                headerStyle.Font.Bold = true;
                headerStyle.Font.FontSize = 13;
                _setBaseStyle(headerStyle);
                SLStyle dateStyle = new SLStyle();
                dateStyle.FormatCode = "yyyy-MM-dd";
                dateStyle.Font.FontSize = 11;
                _setBaseStyle(dateStyle);
                SLStyle generalStyle = new SLStyle();
                generalStyle.FormatCode = "0";
                generalStyle.Font.FontSize = 11;
                _setBaseStyle(generalStyle);

                #endregion

                #region HEADERS

                // The order of these 18 names fixes the column of each body value below; a header
                // inserted here without moving the matching SetCellValue columns misaligns the
                // sheet.
                List<string> headers = new List<string>
                {
"PRUC",
"PFECHA",
"PNGUIA",
"PCFINC",
"PNFINC",
"PNORDE",
"PTORDE",
"PPLACA",
"PTRANS",
"PDENTR",
"PCAITM",
"PDAITM",
"PCSOLI",
"POBSER",
"PCALIC",
"PFHPED",
"PTCED","ERRORS"
                };
                foreach (string header in headers)
                {
                    // IndexOf returns the first match, so the column equals the position plus 1
                    // only while the names stay distinct, as they are here.
                    sl.SetCellValue(1, headers.IndexOf(header) + 1, header);
                    sl.SetCellStyle(1, headers.IndexOf(header) + 1, headerStyle);
                }

                #endregion

                #region BODY

                int currentRow = 2;
                headerStyle.Font.Bold = false;
                headerStyle.Font.FontSize = 11;
                foreach (var item in items)
                {
                    sl.SetCellValue(currentRow, 1, item.CustomerCode);
                    // The date is written as day/month/year text.
                    sl.SetCellValue(currentRow, 2, item.Date.ToString("dd/MM/yyyy"));
                    sl.SetCellValue(currentRow, 3, item.CallOff);
                    sl.SetCellValue(currentRow, 4, item.DestinationCode);
                    sl.SetCellValue(currentRow, 5, item.DestinationName);
                    sl.SetCellValue(currentRow, 6, item.CustomerReference);
                    sl.SetCellValue(currentRow, 7, item.OrderType);
                    sl.SetCellValue(currentRow, 8, item.LicensePlate);
                    sl.SetCellValue(currentRow, 9, item.ConductorName);
                    sl.SetCellValue(currentRow, 10, item.DestinationAddress);
                    sl.SetCellValue(currentRow, 11, item.ProductCustomerReference);
                    sl.SetCellValue(currentRow, 12, item.ProductDescription);
                    // N0 rounds to a whole number and uses the current culture's group separator,
                    // so 1234.6 becomes "1,235" under en-US.
                    sl.SetCellValue(currentRow, 13, item.Quantity.ToString("N0"));
                    sl.SetCellValue(currentRow, 14, item.DeliveryNote);
                    sl.SetCellValue(currentRow, 15, item.IVA);
                    sl.SetCellValue(currentRow, 16, item.TransportTime);
                    sl.SetCellValue(currentRow, 17, item.DrivingLicense);
                    // An item with no errors gets an empty cell, because Errors is never null.
                    sl.SetCellValue(currentRow, 18, string.Join(" - ", item.Errors));
                    
                    #region Apply Styles

                    sl.SetCellStyle(currentRow, 1, generalStyle); // PRUC
                    sl.SetCellStyle(currentRow, 2, dateStyle); // PFECHA
                    sl.SetCellStyle(currentRow, 3, generalStyle); // PNGUIA
                    sl.SetCellStyle(currentRow, 4, generalStyle); // PCFINC
                    sl.SetCellStyle(currentRow, 5, generalStyle); // PNFINC
                    sl.SetCellStyle(currentRow, 6, generalStyle); // PNORDE
                    sl.SetCellStyle(currentRow, 7, generalStyle); // PTORDE
                    sl.SetCellStyle(currentRow, 8, generalStyle); // PPLACA
                    sl.SetCellStyle(currentRow, 9, generalStyle); // PTRANS
                    sl.SetCellStyle(currentRow, 10, generalStyle); // PDENTR
                    sl.SetCellStyle(currentRow, 11, generalStyle); // PCAITM
                    sl.SetCellStyle(currentRow, 12, generalStyle); // PDAITM
                    sl.SetCellStyle(currentRow, 13, generalStyle); // PCSOLI
                    sl.SetCellStyle(currentRow, 14, generalStyle); // POBSER
                    sl.SetCellStyle(currentRow, 15, generalStyle); // PCALIC
                    sl.SetCellStyle(currentRow, 16, generalStyle); // PFHPED
                    sl.SetCellStyle(currentRow, 17, generalStyle); // PTCED
                    sl.SetCellStyle(currentRow, 18, generalStyle); // ERRORS

                    #endregion

                    currentRow++;
                }

                #endregion

                #region Autofit

                foreach (string header in headers)
                {
                    sl.AutoFitColumn(headers.IndexOf(header) + 1);
                }

                #endregion

                // The timestamp keeps names apart across seconds; within the same second, the loop
                // below adds a counter.
                var name = $"Export_Errors_WELTEZO_IMPORT-{DateTime.Now.ToString("yyyyMMddHHmmss")}";
                name = name.MakeValidFileName();
                var path = Path.Combine(AttachmentPath, name);
                if (File.Exists(path + ".xlsx"))
                {
                    int num = 1;

                    // If X.xlsx exists, path becomes X_(1); if X_(1).xlsx also exists, "_(1)" is
                    // replaced to give X_(2), and so on until a free name is found.
                    while (File.Exists(path + ".xlsx"))
                    {
                        if (path.Contains($"_({num - 1})"))
                            path = path.Replace($"_({num - 1})", $"_({num})");
                        else
                            path = $"{path}_({num})";
                        num++;
                    }
                }

                // The extension is added only after the search, because the loop tests path with
                // ".xlsx" appended.
                path += ".xlsx";

                sl.SaveAs(path);
                sl.Dispose();
                return path;
            }
        }

        /// <summary>
        /// Gives a style thin black borders on all four sides and centred text, so header and body
        /// cells share one look.
        /// </summary>
        private static void _setBaseStyle(SLStyle style)
        {
            style.SetTopBorder(DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin, System.Drawing.Color.Black);
            style.SetBottomBorder(DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin, System.Drawing.Color.Black);
            style.SetLeftBorder(DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin, System.Drawing.Color.Black);
            style.SetRightBorder(DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin, System.Drawing.Color.Black);
            style.SetHorizontalAlignment(DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Center);
        }
        #endregion

        /// <summary>
        /// Creates a client from the "Mongo" connection string on every call and inserts one
        /// document into the CYRONOR_WELTEZOItems collection of Jalvovik_Data; ParseFile calls it
        /// once per row.
        /// </summary>
        public async static Task UploadToMongo(WELTEZOItem item, DataRow originialItem, string filePath)
        {
            var connect = new MongoClient(ConfigurationManager.ConnectionStrings["Mongo"].ConnectionString);
            var database = connect.GetDatabase("Jalvovik_Data");
            var collection = database.GetCollection<MongoWELTEZOItem>("CYRONOR_WELTEZOItems");

            var doc = await _createMongoWELTEZOItem(item, originialItem, filePath);

            // A null document, caused by a null item or row or a blank path, is reported as an
            // exception instead of being skipped.
            if (doc != null)
                collection.InsertOne(doc);
            else
                throw new Exception("No se puede cargar en mongoDB");
        }

        private async static Task<MongoWELTEZOItem> _createMongoWELTEZOItem(WELTEZOItem item, DataRow originalItem, string filePath)
        {
            if (item == null || originalItem == null || string.IsNullOrWhiteSpace(filePath))
                return null;
            // Keys are the WELTEZOTable names and values are the raw cell texts, stored next to
            // the mapped item; Dictionary.Add throws if two enum values give the same name.
            Dictionary<string, string> OriginalDocument = new Dictionary<string, string>();
            foreach (WELTEZOTable item1 in Enum.GetValues(typeof(WELTEZOTable)))
            {
                // Each WELTEZOTable value is used as the column index, so every enum value must
                // be below the row's column count.
                OriginalDocument.Add(item1.ToString(), originalItem.ItemArray[(int)item1].ToString());
            }

            return new MongoWELTEZOItem()
            {
                FilePath = filePath,
                WELTEZOItem = item,
                OriginalValues = OriginalDocument
            };
        }



    }

    /// <summary>
    /// One order line as read from the sheet; Errors fills the last column of CreateErrorExport.
    /// </summary>
    public class WELTEZOItem
    {
        public string CustomerCode { get; set; }
        public DateTime Date { get; set; }
        public string CallOff { get; set; }
        public string DestinationCode { get; set; }
        public string DestinationName { get; set; }
        public string CustomerReference { get; set; }
        public string OrderType { get; set; }
        public string LicensePlate { get; set; }
        public string ConductorName { get; set; }
        public string DestinationAddress { get; set; }
        public string ProductCustomerReference { get; set; }
        public string ProductDescription { get; set; }
        public decimal Quantity { get; set; }
        public string DeliveryNote { get; set; }
        public string IVA { get; set; }
        public string TransportTime { get; set; }
        public string DrivingLicense { get; set; }

        private List<string> _errors;
        /// <summary>
        /// Created on first read and has no setter, so it is never null and callers add to it
        /// instead of replacing it.
        /// </summary>
        public List<string> Errors
        {
            get 
            {
                if (_errors == null)
                    _errors = new List<string>();
                return _errors; 
            }
        }

        public int GeneratedOrderId { get; set; }
        public int GeneratedTripId { get; set; }
    }

    /// <summary>
    /// The document shape stored by UploadToMongo: the source file path, the mapped item, and the
    /// original cell texts keyed by column name.
    /// </summary>
    public class MongoWELTEZOItem
    {
        public string FilePath { get; set; }
        public WELTEZOItem WELTEZOItem { get; set; }
        public Dictionary<string,string> OriginalValues { get; set; }
    }
}
