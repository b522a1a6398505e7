/*
 * Two CsvHelper converters read compact numeric fields. One reads dates as yyyyMMdd and the other
 * reads times as HHmmss. An empty field, a "0" or text that does not parse becomes null instead of
 * an error. Writing is passed unchanged to the default converter.
 */
using ERP.Database;
using System;
using System.Globalization;

using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;

namespace CyroNor.Drarotix
{
	public class DrarotixDateConverter : DefaultTypeConverter
	{
		private const string dateFormat = "yyyyMMdd";

		public override object ConvertFromString(string text, IReaderRow row, MemberMapData memberMapData)
		{
			if (string.IsNullOrEmpty(text)) return null;

			// A field holding only "0" means there is no value and is read as null, not as a parse
			// failure.
			if (text == "0") return null;

			if (DateTime.TryParseExact(text, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateValue))
				return dateValue;

			return null;
		}

		public override string ConvertToString(object value, IWriterRow row, MemberMapData memberMapData)
		{
			return base.ConvertToString(value, row, memberMapData);
		}
	}

	public class DrarotixTimeConverter : DefaultTypeConverter
	{
		private const string timeFormat = "HHmmss";

		public override object ConvertFromString(string text, IReaderRow row, MemberMapData memberMapData)
		{
			if (string.IsNullOrEmpty(text)) return null;

			if (text == "0") return null;

			// With a time-only format the parsed DateTime takes the current date, so "143005"
			// becomes today at 14:30:05.
			if (DateTime.TryParseExact(text, timeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateValue))
				return dateValue;

			return null;
		}

		public override string ConvertToString(object value, IWriterRow row, MemberMapData memberMapData)
		{
			return base.ConvertToString(value, row, memberMapData);
		}
	}
}
