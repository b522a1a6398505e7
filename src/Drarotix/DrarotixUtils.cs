/*
 * Shared CSV settings, with a semicolon delimiter, trimming and no header row, built as a new
 * instance on each access.
 */
using CsvHelper.Configuration;
using System.Globalization;

namespace CyroNor.Drarotix
{
	public class DrarotixUtils
	{
		public static CsvConfiguration CsvConfiguration => new CsvConfiguration(CultureInfo.InvariantCulture)
		{
			TrimOptions = CsvHelper.Configuration.TrimOptions.Trim,
			Delimiter = ";",
			HasHeaderRecord = false
		};
	}
}
