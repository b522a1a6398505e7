// Stands in for SLDocument of the SpreadsheetLight package, which the registry does not serve.
// Only the members the program calls: a workbook of one worksheet kept in memory (values, cell
// styles, column widths) and written as a real .xlsx file through DocumentFormat.OpenXml.
using System;
using System.Collections.Generic;
using System.Globalization;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace SpreadsheetLight
{
    public class SLDocument : IDisposable
    {
        /// <summary>
        /// Name of the worksheet a new document starts with.
        /// </summary>
        public const string DefaultFirstSheetName = "Sheet1";

        private const int MaxRow = 1048576;
        private const int MaxColumn = 16384;
        private const int MaxSheetNameLength = 31;
        private const double MaxColumnWidth = 255;
        // Added to the text width so the text clears the cell's borders.
        private const double ColumnWidthPadding = 1.5;

        private enum SLCellKind
        {
            Empty,
            Text,
            Number,
            Date
        }

        private sealed class SLCell
        {
            public SLCellKind Kind = SLCellKind.Empty;
            // The text, or the number in invariant form as the file stores it.
            public string Value;
            public decimal NumberValue;
            public DateTime DateValue;
            public SLCellFormat Format = SLCellFormat.Default;
        }

        private readonly SortedDictionary<int, SortedDictionary<int, SLCell>> _rows = new SortedDictionary<int, SortedDictionary<int, SLCell>>();
        private readonly SortedDictionary<int, double> _columnWidths = new SortedDictionary<int, double>();
        private string _sheetName = DefaultFirstSheetName;
        private bool _disposed;

        public SLDocument()
        {
        }

        public void SetCellValue(int rowIndex, int columnIndex, string data)
        {
            SLCell cell = _cell(rowIndex, columnIndex);
            cell.Kind = SLCellKind.Text;
            cell.Value = data ?? string.Empty;
        }

        public void SetCellValue(int rowIndex, int columnIndex, int data)
        {
            _setNumber(_cell(rowIndex, columnIndex), data);
        }

        public void SetCellValue(int rowIndex, int columnIndex, decimal data)
        {
            _setNumber(_cell(rowIndex, columnIndex), data);
        }

        /// <summary>
        /// Stores the date as Excel's serial number; the cell's number format decides how it shows.
        /// </summary>
        public void SetCellValue(int rowIndex, int columnIndex, DateTime data)
        {
            SLCell cell = _cell(rowIndex, columnIndex);
            cell.Kind = SLCellKind.Date;
            cell.DateValue = data;
            cell.Value = data.ToOADate().ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gives the cell the style's properties as they are now.
        /// </summary>
        public void SetCellStyle(int rowIndex, int columnIndex, SLStyle style)
        {
            if (style == null)
                throw new ArgumentNullException(nameof(style));

            _cell(rowIndex, columnIndex).Format = style.Snapshot();
        }

        /// <summary>
        /// Sets the column's width to fit the longest value shown in it, taking each cell's font
        /// size and weight into account. A column without values keeps the default width.
        /// </summary>
        public void AutoFitColumn(int columnIndex)
        {
            _checkPosition(1, columnIndex);

            double width = 0;
            foreach (SortedDictionary<int, SLCell> row in _rows.Values)
            {
                SLCell cell;
                if (!row.TryGetValue(columnIndex, out cell) || cell.Kind == SLCellKind.Empty)
                    continue;

                double characters = _displayText(cell).Length * cell.Format.Font.Size / SLStyle.DefaultFontSize;
                if (cell.Format.Font.Bold)
                    characters *= 1.1;
                width = Math.Max(width, characters + ColumnWidthPadding);
            }

            if (width > 0)
                _columnWidths[columnIndex] = Math.Min(Math.Round(width, 2), MaxColumnWidth);
        }

        /// <summary>
        /// Renames the worksheet. Returns false, leaving the name as it was, when no worksheet has
        /// the old name or the new name is not a valid worksheet name (1 to 31 characters, none of
        /// : \ / ? * [ ], not starting or ending with an apostrophe).
        /// </summary>
        public bool RenameWorksheet(string worksheetName, string newWorksheetName)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);

            if (!string.Equals(worksheetName, _sheetName, StringComparison.OrdinalIgnoreCase))
                return false;
            if (string.IsNullOrWhiteSpace(newWorksheetName) || newWorksheetName.Length > MaxSheetNameLength)
                return false;
            if (newWorksheetName.IndexOfAny(new[] { ':', '\\', '/', '?', '*', '[', ']' }) >= 0)
                return false;
            if (newWorksheetName.StartsWith("'", StringComparison.Ordinal) || newWorksheetName.EndsWith("'", StringComparison.Ordinal))
                return false;

            _sheetName = newWorksheetName;
            return true;
        }

        /// <summary>
        /// Writes the workbook to the file, replacing one that is there. The folder must exist.
        /// </summary>
        public void SaveAs(string fileName)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);

            using (SpreadsheetDocument package = SpreadsheetDocument.Create(fileName, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart workbookPart = package.AddWorkbookPart();
                WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                var styles = new SLStylesheetBuilder();
                var sharedStrings = new List<string>();
                var sharedStringIndexes = new Dictionary<string, int>(StringComparer.Ordinal);
                int sharedStringCount = 0;

                var sheetData = new SheetData();
                foreach (KeyValuePair<int, SortedDictionary<int, SLCell>> row in _rows)
                {
                    var rowElement = new Row { RowIndex = (uint)row.Key };
                    foreach (KeyValuePair<int, SLCell> column in row.Value)
                    {
                        SLCell cell = column.Value;
                        var cellElement = new Cell { CellReference = _columnName(column.Key) + row.Key.ToString(CultureInfo.InvariantCulture) };

                        uint styleIndex = styles.GetStyleIndex(cell.Format, cell.Kind == SLCellKind.Date);
                        if (styleIndex != 0)
                            cellElement.StyleIndex = styleIndex;

                        if (cell.Kind == SLCellKind.Text)
                        {
                            int index;
                            if (!sharedStringIndexes.TryGetValue(cell.Value, out index))
                            {
                                index = sharedStrings.Count;
                                sharedStrings.Add(cell.Value);
                                sharedStringIndexes.Add(cell.Value, index);
                            }
                            sharedStringCount++;
                            cellElement.DataType = CellValues.SharedString;
                            cellElement.CellValue = new CellValue(index.ToString(CultureInfo.InvariantCulture));
                        }
                        else if (cell.Kind != SLCellKind.Empty)
                        {
                            cellElement.CellValue = new CellValue(cell.Value);
                        }
                        rowElement.Append(cellElement);
                    }
                    sheetData.Append(rowElement);
                }

                var worksheet = new Worksheet();
                if (_columnWidths.Count > 0)
                {
                    var columns = new Columns();
                    foreach (KeyValuePair<int, double> width in _columnWidths)
                        columns.Append(new Column { Min = (uint)width.Key, Max = (uint)width.Key, Width = width.Value, CustomWidth = true, BestFit = true });
                    worksheet.Append(columns);
                }
                worksheet.Append(sheetData);
                worksheetPart.Worksheet = worksheet;

                var sharedStringTable = new SharedStringTable { Count = (uint)sharedStringCount, UniqueCount = (uint)sharedStrings.Count };
                foreach (string text in sharedStrings)
                {
                    var textElement = new Text(text);
                    if (text.Length > 0 && (char.IsWhiteSpace(text[0]) || char.IsWhiteSpace(text[text.Length - 1])))
                        textElement.Space = SpaceProcessingModeValues.Preserve;
                    sharedStringTable.Append(new SharedStringItem(textElement));
                }
                workbookPart.AddNewPart<SharedStringTablePart>().SharedStringTable = sharedStringTable;
                workbookPart.AddNewPart<WorkbookStylesPart>().Stylesheet = styles.Build();

                workbookPart.Workbook = new Workbook(new Sheets(new Sheet
                {
                    Name = _sheetName,
                    SheetId = 1,
                    Id = workbookPart.GetIdOfPart(worksheetPart)
                }));
            }
        }

        public void Dispose()
        {
            _rows.Clear();
            _columnWidths.Clear();
            _disposed = true;
        }

        private SLCell _cell(int rowIndex, int columnIndex)
        {
            _checkPosition(rowIndex, columnIndex);

            SortedDictionary<int, SLCell> row;
            if (!_rows.TryGetValue(rowIndex, out row))
            {
                row = new SortedDictionary<int, SLCell>();
                _rows.Add(rowIndex, row);
            }

            SLCell cell;
            if (!row.TryGetValue(columnIndex, out cell))
            {
                cell = new SLCell();
                row.Add(columnIndex, cell);
            }
            return cell;
        }

        private void _checkPosition(int rowIndex, int columnIndex)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);

            if (rowIndex < 1 || rowIndex > MaxRow)
                throw new ArgumentOutOfRangeException(nameof(rowIndex), rowIndex, "Rows are numbered from 1 to " + MaxRow + ".");
            if (columnIndex < 1 || columnIndex > MaxColumn)
                throw new ArgumentOutOfRangeException(nameof(columnIndex), columnIndex, "Columns are numbered from 1 to " + MaxColumn + ".");
        }

        private static void _setNumber(SLCell cell, decimal data)
        {
            cell.Kind = SLCellKind.Number;
            cell.NumberValue = data;
            cell.Value = data.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The text the cell shows, near enough to size its column: text as it is, numbers and
        /// dates through the cell's format code where .NET reads it the same way.
        /// </summary>
        private static string _displayText(SLCell cell)
        {
            string formatCode = cell.Format.FormatCode;
            try
            {
                switch (cell.Kind)
                {
                    case SLCellKind.Number:
                        return formatCode == SLStyle.GeneralFormatCode ? cell.Value : cell.NumberValue.ToString(formatCode, CultureInfo.InvariantCulture);
                    case SLCellKind.Date:
                        return cell.DateValue.ToString(formatCode == SLStyle.GeneralFormatCode ? "dd/MM/yyyy" : formatCode, CultureInfo.InvariantCulture);
                    default:
                        return cell.Value ?? string.Empty;
                }
            }
            catch (FormatException)
            {
                return cell.Value;
            }
        }

        /// <summary>
        /// Column letters for a 1-based column number: 1 is A, 27 is AA.
        /// </summary>
        private static string _columnName(int columnIndex)
        {
            string name = string.Empty;
            while (columnIndex > 0)
            {
                int remainder = (columnIndex - 1) % 26;
                name = (char)('A' + remainder) + name;
                columnIndex = (columnIndex - 1) / 26;
            }
            return name;
        }
    }
}
