// Part of the stand-in for the SpreadsheetLight package, which the registry does not serve:
// turns the formats the cells keep into the workbook's stylesheet, each distinct font, fill,
// border, number format and cell format written once.
using System.Collections.Generic;
using System.Globalization;
using DocumentFormat.OpenXml.Spreadsheet;

namespace SpreadsheetLight
{
    /// <summary>
    /// Registers the formats SLDocument.SaveAs hands it cell by cell, deduplicating by record and
    /// tuple value equality, and returns each cell's position in the cell-format list. The
    /// constructor seeds position 0 of every list with the defaults, so an unstyled cell gets index
    /// 0 and SaveAs writes no s attribute for it. Custom format codes get ids 164, 165 and so on in
    /// first-seen order, while General maps to 0, or 14 for a date. Build must follow the last
    /// GetStyleIndex call, since the indexes already returned point into the lists it writes.
    /// </summary>
    internal sealed class SLStylesheetBuilder
    {
        // Number formats from 164 on are the workbook's own; 0 is General and 14 the built-in
        // short date.
        private const uint FirstCustomNumberFormatId = 164;
        private const uint GeneralNumberFormatId = 0;
        private const uint ShortDateNumberFormatId = 14;

        private readonly Dictionary<string, uint> _numberFormats = new Dictionary<string, uint>();
        private readonly List<SLFontKey> _fonts = new List<SLFontKey>();
        private readonly List<SLFillKey> _fills = new List<SLFillKey>();
        private readonly List<SLBorderKey> _borders = new List<SLBorderKey>();
        private readonly List<(uint NumberFormatId, int FontId, int FillId, int BorderId, HorizontalAlignmentValues? Alignment)> _cellFormats =
            new List<(uint NumberFormatId, int FontId, int FillId, int BorderId, HorizontalAlignmentValues? Alignment)>();

        public SLStylesheetBuilder()
        {
            _fonts.Add(SLCellFormat.Default.Font);
            // The first two fills are reserved by the format: none and gray125.
            _fills.Add(SLFillKey.None);
            _fills.Add(new SLFillKey(PatternValues.Gray125, 0, 0));
            _borders.Add(SLBorderKey.None);
            _cellFormats.Add((GeneralNumberFormatId, 0, 0, 0, null));
        }

        /// <summary>
        /// Index of the cell format (the cell's s attribute) for the format. A date whose format
        /// shows values as they are gets the built-in short date, so it reads as a date.
        /// </summary>
        public uint GetStyleIndex(SLCellFormat format, bool isDate)
        {
            uint numberFormatId;
            if (format.FormatCode == SLStyle.GeneralFormatCode)
            {
                numberFormatId = isDate ? ShortDateNumberFormatId : GeneralNumberFormatId;
            }
            else if (!_numberFormats.TryGetValue(format.FormatCode, out numberFormatId))
            {
                numberFormatId = FirstCustomNumberFormatId + (uint)_numberFormats.Count;
                _numberFormats.Add(format.FormatCode, numberFormatId);
            }

            var cellFormat = (numberFormatId, _indexOf(_fonts, format.Font), _indexOf(_fills, format.Fill), _indexOf(_borders, format.Border), format.HorizontalAlignment);
            int index = _cellFormats.IndexOf(cellFormat);
            if (index < 0)
            {
                index = _cellFormats.Count;
                _cellFormats.Add(cellFormat);
            }
            return (uint)index;
        }

        public Stylesheet Build()
        {
            var stylesheet = new Stylesheet();

            if (_numberFormats.Count > 0)
            {
                var numberingFormats = new NumberingFormats { Count = (uint)_numberFormats.Count };
                foreach (KeyValuePair<string, uint> numberFormat in _numberFormats)
                    numberingFormats.Append(new NumberingFormat { NumberFormatId = numberFormat.Value, FormatCode = numberFormat.Key });
                stylesheet.Append(numberingFormats);
            }

            var fonts = new Fonts { Count = (uint)_fonts.Count };
            foreach (SLFontKey font in _fonts)
            {
                var element = new Font();
                if (font.Bold)
                    element.Append(new Bold());
                element.Append(new FontSize { Val = font.Size });
                element.Append(new FontName { Val = "Calibri" });
                element.Append(new FontFamilyNumbering { Val = 2 });
                fonts.Append(element);
            }
            stylesheet.Append(fonts);

            var fills = new Fills { Count = (uint)_fills.Count };
            foreach (SLFillKey fill in _fills)
            {
                var patternFill = new PatternFill { PatternType = fill.Pattern ?? PatternValues.None };
                if (fill.Pattern.HasValue && fill.Pattern.Value != PatternValues.None && fill.Pattern.Value != PatternValues.Gray125)
                {
                    patternFill.Append(new ForegroundColor { Rgb = _argb(fill.Foreground) });
                    patternFill.Append(new BackgroundColor { Rgb = _argb(fill.Background) });
                }
                fills.Append(new Fill(patternFill));
            }
            stylesheet.Append(fills);

            var borders = new Borders { Count = (uint)_borders.Count };
            foreach (SLBorderKey border in _borders)
            {
                borders.Append(new Border(
                    _side(new LeftBorder(), border.Left),
                    _side(new RightBorder(), border.Right),
                    _side(new TopBorder(), border.Top),
                    _side(new BottomBorder(), border.Bottom),
                    new DiagonalBorder()));
            }
            stylesheet.Append(borders);

            stylesheet.Append(new CellStyleFormats(new CellFormat { NumberFormatId = 0, FontId = 0, FillId = 0, BorderId = 0 }) { Count = 1 });

            var cellFormats = new CellFormats { Count = (uint)_cellFormats.Count };
            foreach (var cellFormat in _cellFormats)
            {
                var element = new CellFormat
                {
                    NumberFormatId = cellFormat.NumberFormatId,
                    FontId = (uint)cellFormat.FontId,
                    FillId = (uint)cellFormat.FillId,
                    BorderId = (uint)cellFormat.BorderId,
                    FormatId = 0
                };
                if (cellFormat.NumberFormatId != GeneralNumberFormatId)
                    element.ApplyNumberFormat = true;
                if (cellFormat.FontId != 0)
                    element.ApplyFont = true;
                if (cellFormat.FillId != 0)
                    element.ApplyFill = true;
                if (cellFormat.BorderId != 0)
                    element.ApplyBorder = true;
                if (cellFormat.Alignment.HasValue)
                {
                    element.ApplyAlignment = true;
                    element.Append(new Alignment { Horizontal = cellFormat.Alignment.Value });
                }
                cellFormats.Append(element);
            }
            stylesheet.Append(cellFormats);

            stylesheet.Append(new CellStyles(new CellStyle { Name = "Normal", FormatId = 0, BuiltinId = 0 }) { Count = 1 });
            return stylesheet;
        }

        private static int _indexOf<T>(List<T> list, T item)
        {
            int index = list.IndexOf(item);
            if (index < 0)
            {
                index = list.Count;
                list.Add(item);
            }
            return index;
        }

        private static T _side<T>(T element, SLBorderSide side) where T : BorderPropertiesType
        {
            if (side.Style.HasValue)
            {
                element.Style = side.Style.Value;
                element.Append(new Color { Rgb = _argb(side.Color) });
            }
            return element;
        }

        private static string _argb(int argb)
        {
            return ((uint)argb).ToString("X8", CultureInfo.InvariantCulture);
        }
    }
}
