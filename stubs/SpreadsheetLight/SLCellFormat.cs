// Part of the stand-in for the SpreadsheetLight package, which the registry does not serve:
// the copy of an SLStyle that a cell keeps, and its parts as the stylesheet stores them.
using DocumentFormat.OpenXml.Spreadsheet;

namespace SpreadsheetLight
{
    internal sealed record SLCellFormat(string FormatCode, SLFontKey Font, SLFillKey Fill, SLBorderKey Border, HorizontalAlignmentValues? HorizontalAlignment)
    {
        public static readonly SLCellFormat Default = new SLStyle().Snapshot();
    }

    internal sealed record SLFontKey(bool Bold, double Size);

    internal sealed record SLFillKey(PatternValues? Pattern, int Foreground, int Background)
    {
        public static readonly SLFillKey None = new SLFillKey(null, 0, 0);
    }

    internal sealed record SLBorderSide(BorderStyleValues? Style, int Color)
    {
        public static readonly SLBorderSide None = new SLBorderSide(null, 0);
    }

    internal sealed record SLBorderKey(SLBorderSide Left, SLBorderSide Right, SLBorderSide Top, SLBorderSide Bottom)
    {
        public static readonly SLBorderKey None = new SLBorderKey(SLBorderSide.None, SLBorderSide.None, SLBorderSide.None, SLBorderSide.None);
    }
}
