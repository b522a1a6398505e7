/*
 * Holds the CSV settings shared by the Evrarex writers, plus two CsvHelper converters that read
 * compact date and time fields. Each converter turns an empty field, a "0" or an unparseable text
 * into null rather than throwing. Writing defers to CsvHelper's default conversion.
 */
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using System;
using System.Globalization;

namespace CyroNor.Evrarex
{
    public class EvrarexUtils
    {
        /// <summary>
        /// Each access returns a new configuration. It uses the invariant culture, so decimals are
        /// written with a point, a semicolon delimiter, and no header line, so a file starts
        /// directly with its first segment.
        /// </summary>
        public static CsvConfiguration CsvConfiguration => new CsvConfiguration(CultureInfo.InvariantCulture) { TrimOptions = TrimOptions.Trim, Delimiter = ";", HasHeaderRecord = false, };
    }
    public class EvrarexDateConverter : DefaultTypeConverter
    {
        const string dateFormat = "yyyyMMdd";
        public override object ConvertFromString(string text, CsvHelper.IReaderRow row, MemberMapData memberMapData)
        {
            if (string.IsNullOrEmpty(text)) return null;
            if (text == "0") return null;
            // The text must match exactly eight digits in year, month, day order. A field of the
            // wrong length returns null.
            if (DateTime.TryParseExact(text, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)) return date;
            return null;
        }
        public override string ConvertToString(object value, CsvHelper.IWriterRow row, MemberMapData memberMapData)
        {
            return base.ConvertToString(value, row, memberMapData);
        }
    }
    public class EvrarexTimeConverter : DefaultTypeConverter
    {
        const string timeFormat = "HHmmss";
        public override object ConvertFromString(string text, CsvHelper.IReaderRow row, MemberMapData memberMapData)
        {
            if (string.IsNullOrEmpty(text)) return null;
            if (text == "0") return null;
            // An "HHmmss" value has no date part, so the parsed DateTime carries the current date.
            // For example, "143000" gives 14:30:00 on today's date.
            if (DateTime.TryParseExact(text, timeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)) return date;
            return null;
        }
        public override string ConvertToString(object value, CsvHelper.IWriterRow row, MemberMapData memberMapData)
        {
            return base.ConvertToString(value, row, memberMapData);
        }
    }
}
