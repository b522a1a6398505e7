// Stands in for SLFont of the SpreadsheetLight package, which the registry does not serve.
// Only the members the program calls: the font of an SLStyle.
namespace SpreadsheetLight
{
    public class SLFont
    {
        internal SLFont()
        {
            Bold = false;
            FontSize = SLStyle.DefaultFontSize;
        }

        public bool Bold { get; set; }

        /// <summary>
        /// Size in points.
        /// </summary>
        public double FontSize { get; set; }
    }
}
