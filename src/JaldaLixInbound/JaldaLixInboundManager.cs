/*
 * Reads pallet rows from an Excel sheet, using a JSON configuration of column templates. The
 * sheet's first row is matched against the templates to find out which columns hold which values.
 * Each later row whose paper code and first dimension equal the requested ones becomes a Pallet,
 * which is passed to the caller's callback.
 */
using ERP.Database;
using ERP.Domain.Components.Exporter;
using MiniExcelLibs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.JaldaLixInbound
{
	public class JaldaLixInboundManager
	{
		/// <summary>
		/// This checks only that the configuration file exists, not that it is valid.
		/// </summary>
		public static bool CanLoadPallets => File.Exists(Path.Combine(DynaAssetsManager.GetClientUtilitiesPath(), "JaldaLixInboundConfiguration.json"));

		public static async Task LoadPallets(string paperCode, decimal dimension1, string filePath, Action<Pallet> add)
		{
			var values = MiniExcel.Query(filePath).Cast<IDictionary<string, object>>();

			if (values.Any())
			{
				// The values of the first row are treated as column titles. They are joined with "
				// - " and must equal a template's FileColumnNames joined the same way, in the same
				// order.
				var currentColumns = values.FirstOrDefault().Select(x => x.Value?.ToString() ?? string.Empty).ToList();
				var currentColumnsString = string.Join(" - ", currentColumns);
				var config = _getConfigurations();

				// A configuration that is missing or cannot be read, or a header that matches no
				// template, adds no pallets and raises no error.
				if (config != null)
				{
					var fileTemplate = config.FileTemplates.FirstOrDefault(x => x.FileColumnNamesString == currentColumnsString);

					if (fileTemplate != null)
					{
						foreach (var dict in values.Skip(1))
						{
							// The paper code and dimension columns are read without a ContainsKey
							// check, so a template key that is missing throws. The optional
							// columns below fall back to an empty string or zero.
							var paperTypeCode = dict[fileTemplate.FileToPalletMap.PaperTypeCode]?.ToString() ?? string.Empty;
							var decimalValue = dict[fileTemplate.FileToPalletMap.Dimension1]?.ToString() ?? string.Empty;
							// A value that does not parse leaves dim1 at 0, so such a row still
							// matches when the requested dimension is 0.
							decimal.TryParse(decimalValue, out decimal dim1);

							if (paperTypeCode == paperCode && dim1 == dimension1)
							{
								var sscc = string.Empty;
								if (dict.ContainsKey(fileTemplate.FileToPalletMap.Sscc))
								{
									sscc = dict[fileTemplate.FileToPalletMap.Sscc]?.ToString() ?? string.Empty;
								}

								var barcode = string.Empty;
								if (dict.ContainsKey(fileTemplate.FileToPalletMap.Barcode))
								{
									barcode = dict[fileTemplate.FileToPalletMap.Barcode]?.ToString() ?? string.Empty;
								}

								var externalReference = string.Empty;
								if (dict.ContainsKey(fileTemplate.FileToPalletMap.ExternalReference))
								{
									externalReference = dict[fileTemplate.FileToPalletMap.ExternalReference]?.ToString() ?? string.Empty;
								}

								var quantity = 0m;
								if (dict.ContainsKey(fileTemplate.FileToPalletMap.Quantity))
								{
									var qt = dict[fileTemplate.FileToPalletMap.Quantity]?.ToString() ?? string.Empty;
									decimal.TryParse(qt, out quantity);
								}

								var pallet = new Pallet
								{
									Sscc = sscc.Trim(),
									Barcode = barcode.Trim(),
									ExternalReference = externalReference.Trim(),
									Quantity = quantity
								};

								// Pallets reach the callback one at a time, in sheet order, with
								// their text fields trimmed.
								add(pallet);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Any read or deserialisation error is turned into null, which LoadPallets treats as
		/// having no configuration.
		/// </summary>
		private static JaldaLixInboundConfiguration _getConfigurations()
		{
			try
			{
				var paths = Path.Combine(DynaAssetsManager.GetClientUtilitiesPath(), "JaldaLixInboundConfiguration.json");
				return JsonConvert.DeserializeObject<JaldaLixInboundConfiguration>(File.ReadAllText(paths));
			}
			catch (Exception)
			{
				return null;
			}
		}

		#region Sub-Classes

		private class JaldaLixInboundConfiguration
		{
			public List<FileTemplate> FileTemplates { get; set; }
		}

		private class FileTemplate
		{
			public List<string> FileColumnNames { get; set; }

			public string FileColumnNamesString => string.Join(" - ", FileColumnNames);

			public FileToPalletMap FileToPalletMap { get; set; }
		}

		/// <summary>
		/// Each property holds the dictionary key of the sheet column that supplies that Pallet
		/// value.
		/// </summary>
		private class FileToPalletMap
		{
			public string PaperTypeCode { get; set; }

			public string Dimension1 { get; set; }

			public string Sscc { get; set; }

			public string Barcode { get; set; }

			public string ExternalReference { get; set; }

			public string Quantity { get; set; }
		}

		#endregion Sub-Classes
	}
}
