// Stands in for SLStyle of the SpreadsheetLight package, which the registry does not serve.
// Only the members the program calls. A style is a set of cell properties; SLDocument.SetCellStyle
// copies them into the cell, so changing the style afterwards does not touch cells already styled.
using DocumentFormat.OpenXml.Spreadsheet;
using DrawingColor = System.Drawing.Color;

namespace SpreadsheetLight
{
    public class SLStyle
    {
        internal const double DefaultFontSize = 11;
        internal const string GeneralFormatCode = "General";

        private PatternValues? _fillPattern;
        private int _fillForeground;
        private int _fillBackground;
        private SLBorderSide _topBorder = SLBorderSide.None;
        private SLBorderSide _bottomBorder = SLBorderSide.None;
        private SLBorderSide _leftBorder = SLBorderSide.None;
        private SLBorderSide _rightBorder = SLBorderSide.None;
        private HorizontalAlignmentValues? _horizontalAlignment;

        public SLStyle()
        {
            Font = new SLFont();
            FormatCode = GeneralFormatCode;
        }

        public SLFont Font { get; }

        /// <summary>
        /// Excel number format code, e.g. "0" or "yyyy-MM-dd"; "General" shows the value as it is.
        /// </summary>
        public string FormatCode { get; set; }

        public void SetPatternFill(PatternValues patternType, DrawingColor foregroundColor, DrawingColor backgroundColor)
        {
            _fillPattern = patternType;
            _fillForeground = foregroundColor.ToArgb();
            _fillBackground = backgroundColor.ToArgb();
        }

        public void SetTopBorder(BorderStyleValues borderStyle, DrawingColor borderColor)
        {
            _topBorder = new SLBorderSide(borderStyle, borderColor.ToArgb());
        }

        public void SetBottomBorder(BorderStyleValues borderStyle, DrawingColor borderColor)
        {
            _bottomBorder = new SLBorderSide(borderStyle, borderColor.ToArgb());
        }

        public void SetLeftBorder(BorderStyleValues borderStyle, DrawingColor borderColor)
        {
            _leftBorder = new SLBorderSide(borderStyle, borderColor.ToArgb());
        }

        public void SetRightBorder(BorderStyleValues borderStyle, DrawingColor borderColor)
        {
            _rightBorder = new SLBorderSide(borderStyle, borderColor.ToArgb());
        }

        public void SetHorizontalAlignment(HorizontalAlignmentValues horizontalAlignment)
        {
            _horizontalAlignment = horizontalAlignment;
        }

        /// <summary>
        /// The style's properties as they are now, as a value that compares equal to another
        /// snapshot with the same properties.
        /// </summary>
        internal SLCellFormat Snapshot()
        {
            string formatCode = string.IsNullOrEmpty(FormatCode) ? GeneralFormatCode : FormatCode;
            return new SLCellFormat(
                formatCode,
                new SLFontKey(Font.Bold, Font.FontSize),
                _fillPattern.HasValue ? new SLFillKey(_fillPattern, _fillForeground, _fillBackground) : SLFillKey.None,
                new SLBorderKey(_leftBorder, _rightBorder, _topBorder, _bottomBorder),
                _horizontalAlignment);
        }
    }
}
