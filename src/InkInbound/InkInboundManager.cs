/*
 * Downloads semicolon-separated text files from an SFTP folder and turns them into inbound goods
 * documents in the ERP database. ImportInbounds copies each file that has an extension into
 * ImportPath, deletes it on the server and passes the local copy to CreateInbound. CreateInbound
 * parses lines with _toList, groups them by NUMERO_DDT, builds a header with _parseHeader and rows
 * with _parseRow, and saves each header unless a matching one exists. Problems are gathered per
 * file as InkInboundErrorItem objects, which CreateErrorAttachment writes to a text file.
 */
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Components;
using ERP.Domain.Utilities.String;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CyroNor.Components;

namespace CyroNor.InkInbound
{
	/// <summary>
	/// Importazione dei documenti di entrata da file di testo scaricati via SFTP
	/// </summary>
	public static class InkInboundManager
	{
		#region Parameters
		public static bool IsConnected => AppSettings.GetValue<bool>("CyroNor.InkInbound.IsConnected");
		public static string InboundTransactionTypeCode => AppSettings.GetValue<string>("CyroNor.InkInbound.InboundTransactionTypeCode");
		public static string ErrorFilePath => AppSettings.GetValue<string>("CyroNor.InkInbound.ErrorFilePath");

		public static string FTPUser => AppSettings.GetValue("CyroNor.InkInbound.Ftp.User");
		public static string FTPPassword => AppSettings.GetValue("CyroNor.InkInbound.Ftp.Password");
		public static string FTPServer => AppSettings.GetValue("CyroNor.InkInbound.Ftp.Server");
		public static string FTPHostKey => AppSettings.GetValue("CyroNor.InkInbound.Ftp.HostKey");
		public static string FTPPath => AppSettings.GetValue("CyroNor.InkInbound.Ftp.Path");
		public static string ImportPath => AppSettings.GetValue("CyroNor.InkInbound.Ftp.ImportPath");
		#endregion

		/// <summary>
		/// One parsed line of an input file. Property names must match the InkInboundItemEnum
		/// member names because _toList looks properties up by name. OriginalRow keeps the raw line
		/// for error reports.
		/// </summary>
		public class InkInboundItem
		{
			public string NUMERO_DDT { get; set; }
			public int RIGA { get; set; }
			public DateTime DATA_BOLLA { get; set; }
			public string ORD_FORN { get; set; }
			public string COD_FORNITORE { get; set; }
			public string COD_ART { get; set; }
			public string LOTTO_FORNITORE { get; set; }
			public decimal QTA { get; set; }
			public string OriginalRow { get; set; }
		}

		#region Nested Classes
		/// <summary>
		/// Errors for one imported file; ErrorRows is created on first read, so callers can add to
		/// it without a null check.
		/// </summary>
		public class InkInboundErrorItem
		{
			public string FileName { get; set; }
			private List<InkInboundRowErrorItem> _errorRows;
			public List<InkInboundRowErrorItem> ErrorRows
			{
				get
				{
					if (_errorRows == null)
					{
						_errorRows = new List<InkInboundRowErrorItem>();
					}
					return _errorRows;
				}

				set
				{
					_errorRows = value;
				}
			}
		}

		public class InkInboundRowErrorItem
        {
			public string Row { get; set; }

			private List<string> _errors;
			public List<string> Errors
			{
				get
				{
					if (_errors == null)
					{
						_errors = new List<string>();
					}
					return _errors;
				}

				set
				{
					_errors = value;
				}
			}
		}
		#endregion

		/// <summary>
		/// True only when the connection flag is set and every string setting except FTPHostKey is
		/// non-empty.
		/// </summary>
		public static bool IsInkInboundEnabled
		{
			get
			{
				return IsConnected && !string.IsNullOrEmpty(InboundTransactionTypeCode) && !string.IsNullOrEmpty(ErrorFilePath)
				   && !string.IsNullOrEmpty(FTPUser) && !string.IsNullOrEmpty(FTPPath)
				   && !string.IsNullOrEmpty(FTPServer) && !string.IsNullOrEmpty(FTPPassword) && !string.IsNullOrEmpty(ImportPath);
			}
		}

		/// <summary>
		/// Returns only the files that produced at least one error row, so a run with no problems
		/// returns an empty list.
		/// </summary>
		public static async Task<List<InkInboundErrorItem>> ImportInbounds()
		{
			var errorFiles = new List<InkInboundErrorItem>();
			var files = new List<string>();

			using (var client = new SftpClient(FTPServer, 22, FTPUser, FTPPassword))
			{
				client.TrustOnly(FTPHostKey);
				client.Connect();
				// Entries without an extension are skipped, which also drops the '.' and '..'
				// listings; full server paths are kept for download and delete.
				var filePaths = client.ListDirectory(FTPPath).ToList().Select(x => x.FullName).ToList().Where(x => Path.GetExtension(x) != string.Empty).ToList();
				foreach (string filePath in filePaths)
				{
					// The local copy takes the server file name, so a file of that name already in
					// ImportPath is overwritten.
					using (Stream fileStream = File.Create(Path.Combine(ImportPath, Path.GetFileName(filePath))))
					{
						client.DownloadFile(filePath, fileStream);
						files.Add(Path.Combine(ImportPath, Path.GetFileName(filePath)));

						// The server file is deleted right after download, before any parsing, so
						// a file that later fails to import remains only in ImportPath.
						client.DeleteFile(filePath);
					}
				}
				client.Disconnect();
			}


			foreach (string filename in files)
			{
				var response = CreateInbound(filename);
				// CreateInbound sets FileName to the path it was given, so in practice the filter
				// is whether any error rows were recorded.
				if (!string.IsNullOrEmpty(response.FileName))
				{
					if (response.ErrorRows != null && response.ErrorRows.Any())
					{
						errorFiles.Add(response);
					}
				}
			}
			return errorFiles;
		}

		/// <summary>
		/// Parsing is all-or-nothing for a file: the first line that fails returns a single error
		/// row and nothing is saved. After that each document is handled on its own, so one failing
		/// document does not stop the others.
		/// </summary>
		public static InkInboundErrorItem CreateInbound(string filename)
		{
			using (StreamReader file = new StreamReader(filename))
			{
				// Oggetto contente le righe con errori
				var response = new InkInboundErrorItem();
				response.FileName = filename;

				// Lista di tutte le righe ed errori relativi
				var errorLines = new List<string>();

				var rows = new List<InkInboundItem>();
				string row = string.Empty;

				try
				{
					// Creazione oggetto da file
					while ((row = file.ReadLine()) != null)
					{
						if (string.IsNullOrWhiteSpace(row.Trim()))
						{
							continue;
						}
						var item = _toList(row);
						if (item == null)
						{
							throw new Exception("Impossibile elaborare il file, formato errato( " + row + " )");
						}
						rows.Add(item);
					}
				}
				catch (Exception exc)
				{
					// row still holds the line being parsed, so the error names the offending
					// line.
					errorLines.Add("Errore creazione oggetto(" + exc.Message + ")");
					response.ErrorRows.Add(new InkInboundRowErrorItem() { Row = row, Errors = errorLines });
					return response;
				}

				// Raggruppo le righe per numero di documento
				var transactions = rows.GroupBy(x => x.NUMERO_DDT);
				foreach (var t in transactions)
				{
					// Errori file specifico
					var fileErrors = new InkInboundRowErrorItem();

					#region Creazione Testata

					ProductTransaction header = null; // Creazione Testata
					try
					{
						// The header comes from the group's first line only, so the date and order
						// number on later lines of the group do not affect it.
						header = _parseHeader(t.First());
					}
					catch (Exception exc)
					{
						fileErrors.Row = t.First().OriginalRow;
						fileErrors.Errors.Add("Errore generazione testata da file " + filename + " (" + exc.Message + ")");
						response.ErrorRows.Add(fileErrors);
						// A failed header skips the whole group, and none of its lines become
						// rows.
						continue;
					}

					#endregion Creazione Testata

					#region Creazione Righe

					// A failing line is left out and its message recorded, but the document is
					// still saved with the rows that succeeded; fileErrors.Row keeps only the last
					// failing line.
					foreach (var ts in t.ToList())
					{
						ProductTransactionRow productraw = null;
						try
						{
							productraw = _parseRow(ts, header);
						}
						catch (Exception exc)
						{
							fileErrors.Row = ts.OriginalRow;
							fileErrors.Errors.Add("Errore generazione riga documento " + header.DocumentNumber + " (" + exc.Message + ")");
							continue;
						}

						header.ProductTransactionRows.Add(productraw);
					}

					#endregion Creazione Righe

					#region Salvataggio Header

					using (var context = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
					{
						// A document counts as already imported when supplier, date, number and
						// transaction type match a non-deleted record; a re-sent file is then
						// skipped without an error.
						bool exists = context.ProductTransactions.Any(x => x.SupplierId == header.SupplierId && x.DocumentDate == header.DocumentDate && !x.IsDeleted && x.DocumentNumber == header.DocumentNumber && x.TransactionTypeId == header.TransactionTypeId);
						if (!exists)
						{
							context.ProductTransactions.Add(header);
							// SaveChanges counts the header and its rows: nothing written is a save error.
							if (context.SaveChanges() == 0)
							{
								fileErrors.Row = t.First().OriginalRow;
								fileErrors.Errors.Add("Errore salvataggio documento" + header.DocumentNumber);
							}
						}
					}

					#endregion Salvataggio Header

					if(fileErrors.Errors.Any())
                    {
						response.ErrorRows.Add(fileErrors);
                    }
				}

				return response;
			}
		}

		/// <summary>
		/// Builds the header in its own database context from the line's DDT, date and purchase
		/// order, taking payment, transport, currency and discounts from the order and its
		/// Supplier.
		/// </summary>
		private static ProductTransaction _parseHeader(InkInboundItem row)
		{
			using (var context = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
			{
				var header = new ERP.Database.ProductTransaction();

				var ddt = row.NUMERO_DDT;
				var date = row.DATA_BOLLA;

				// An unknown transaction type code leaves TransactionTypeId at 0 instead of
				// failing here.
				header.TransactionTypeId = context.TransactionTypes.FirstOrDefault(x => !x.IsDeleted && x.Code == InboundTransactionTypeCode)?.Id ?? 0;
				header.StateId = 14; // AUTOCERTIFICATO
				header.DocumentNumber = ddt;
				header.DocumentDate = date;

				var purchaseOrder = context.PurchaseOrders.Include("Supplier").Where(x => !x.IsDeleted && x.DocumentNumber == row.ORD_FORN).FirstOrDefault();
				header.SupplierId = purchaseOrder.SupplierId;
				// The supplier's default plant, or null when none is marked as default.
				header.PlantId = context.SuppliersPlants.Where(x => x.SupplierId == purchaseOrder.SupplierId && !x.IsDeleted && x.IsDefault)?.FirstOrDefault()?.PlantId;

				header.PaymentMethodId = purchaseOrder.Supplier.PaymentMethodId;
				header.DeadlineId = purchaseOrder.Supplier.DeadlineId;
				header.CarriageTypeId = purchaseOrder.Supplier.CarriageTypeId;
				header.TransportTypeId = purchaseOrder.Supplier.TransportTypeId;
				header.Discount1 = purchaseOrder.Discount1;
				header.Discount2 = purchaseOrder.Discount2;

				header.CurrencyId = purchaseOrder.Supplier.CurrencyId;

				header.UserId = 1;

				// The newest rate for the currency is used; with no rate on record the value is 0.
				var exchangeRates = context.ExchangeRates.Where(x => !x.IsDeleted && x.CurrencyId == header.CurrencyId).OrderByDescending(x => x.Date);
				if (exchangeRates.Any())
				{
					header.ExchangeRateValue = exchangeRates.First().ExchangeRateValue;
				}
				else
				{
					header.ExchangeRateValue = 0m;
				}

				return header;
			}
		}

		/// <summary>
		/// Finds the purchase order row by order number and product code, then copies product data,
		/// prices, discounts and units from it.
		/// </summary>
		private static ProductTransactionRow _parseRow(InkInboundItem inkInboundItemRow, ProductTransaction productTransaction)
		{
			using (var context = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
			{
				var row = new ProductTransactionRow();

				// Retrieve Purchase Order
				var purchaseOrder = context.PurchaseOrders.Include("Supplier").Include("PurchaseOrderRows.Product").Where(x => !x.IsDeleted && x.DocumentNumber == inkInboundItemRow.ORD_FORN).FirstOrDefault();
				if (purchaseOrder == null)
				{
					throw new Exception($"Ordine a fornitore non trovato (Ord.:{inkInboundItemRow.ORD_FORN})");
				}

				// The first order row with a matching product code is used; RIGA only feeds the
				// row number and the message, so two order rows for the same product resolve to
				// the first one loaded.
				var purchaseOrderRow = purchaseOrder.PurchaseOrderRows.Where(x => x.Product.Code == inkInboundItemRow.COD_ART).FirstOrDefault();
				if (purchaseOrderRow == null)
				{
					throw new Exception($"Riga Ordine a fornitore non trovata (Articolo:{inkInboundItemRow.COD_ART}, Riga:{inkInboundItemRow.RIGA})");
				}

				// Each row overwrites the header's DepositId, so the order of the last line that
				// parses decides the deposit.
				productTransaction.DepositId = purchaseOrder.DepositId;

				row.RowNumber = inkInboundItemRow.RIGA;
				row.SupplierLot = inkInboundItemRow.LOTTO_FORNITORE;
				row.UdcNumber = 0;

				row.ProductCategoryId = purchaseOrderRow.ProductCategoryId;
				row.ProductId = purchaseOrderRow.ProductId;
				row.Description1 = purchaseOrderRow.Product.Description1;
				row.Description2 = purchaseOrderRow.Product.Description2;
				row.Description3 = purchaseOrderRow.Product.Description3;
				row.Dimension1 = purchaseOrderRow.Product.Dimension1.GetValueOrDefault();
				row.Dimension2 = purchaseOrderRow.Product.Dimension2.GetValueOrDefault();
				row.Dimension3 = purchaseOrderRow.Product.Dimension3.GetValueOrDefault();
				row.Grammage = purchaseOrderRow.Product.Grammage;

				row.VatId = purchaseOrderRow.Product.VatId;

				row.PurchaseOrderRowId = purchaseOrderRow.Id;
				row.Discount1 = purchaseOrderRow.Discount1;
				row.Discount2 = purchaseOrderRow.Discount2;
				row.DiscountAmount = purchaseOrderRow.DiscountAmount;

				row.PreExpensePerUnit = purchaseOrderRow.PreExpensePerUnit;
				row.CostCenterId = purchaseOrderRow.CostCenterId;

				row.ProductionOrderRowId = purchaseOrderRow.ProductionOrderRowId;

				row.MainMeasureUnitId = purchaseOrderRow.MainMeasureUnitId;
				row.AlternativeMeasureUnitId = purchaseOrderRow.AlternativeMeasureUnitId;
				row.InvoiceMeasureUnitId = purchaseOrderRow.InvoiceMeasureUnitId;

				row.ValuePerUnit = purchaseOrderRow.ValuePerUnit;
				row.InvoiceValuePerUnit = purchaseOrderRow.InvoiceValuePerUnit;

				// Main, alternative and invoice quantities all take QTA with no unit conversion;
				// e.g. QTA 12.5 gives 12.5 in each.
				row.MainQuantity = inkInboundItemRow.QTA;
				row.AlternativeQuantity = row.MainQuantity;
				row.InvoiceQuantity = row.MainQuantity;

				row.IsClosed = purchaseOrderRow.IsClosed;

				row.IsSuspended = true;
				return row;
			}
		}

		/// <summary>
		/// Metodo per la creazione del file di annotazione
		/// </summary>
		public static string CreateErrorAttachment(List<InkInboundErrorItem> errors)
		{
			// The name is InkInboundError_ followed by the current time as file-time ticks, made
			// file-name safe by MakeValidFileName.
			string attachmentFileName = string.Format("{0}{1}", "InkInboundError_", DateTime.Now.ToFileTime());
			attachmentFileName = attachmentFileName.MakeValidFileName();
			var path = Path.Combine(ErrorFilePath, attachmentFileName);
			int i = 1;
			// Adds or bumps a _(n) suffix until the name is free: base, then base_(1), then
			// base_(2), and so on.
			while (File.Exists(path))
			{
				if (path.Contains($"_({i - 1})"))
				{
					path = path.Replace($"_({i - 1})", $"_({i})");
					i++;
					continue;
				}
				path = $"{path}_({i})";
				i++;
			}
			path = path + ".txt";

			using (FileStream fs = new FileStream(path, FileMode.Append))
			using (StreamWriter writer = new StreamWriter(fs))
			{
				foreach (var error in errors)
				{
					// Each file block is the file name between two runs of 15 asterisks, then a
					// Riga and an Errori line per error row, closed by 35 asterisks.
					writer.WriteLine(("*".PadLeft(15, '*')) + error.FileName + "*".PadLeft(15, '*'));
					if (error.ErrorRows != null && error.ErrorRows.Any())
					{
						foreach (var errorRow in error.ErrorRows)
						{
							writer.WriteLine("Riga: " + errorRow.Row);
							writer.WriteLine("Errori: " + string.Join(" | ", errorRow.Errors));
						}
					}
					writer.WriteLine("*".PadLeft(35, '*'));
				}
			}

			return path;
		}

		/// <summary>
		/// Splits a line on ';' and assigns fields by position: each enum value's index selects the
		/// column and its name selects the property, converting by property type. Numbers and dates
		/// parse with the current culture. Fewer than eight fields, or a bad number or date,
		/// throws, and CreateInbound reports it as a file error.
		/// </summary>
		private static InkInboundItem _toList(string row)
		{
			var values = row.Split(';').ToList();

			if (values.Any())
			{
				var item = new InkInboundItem();
				item.OriginalRow = row;
				foreach (var enu in (InkInboundItemEnum[])Enum.GetValues(typeof(InkInboundItemEnum)))
				{
					if (typeof(InkInboundItem).GetProperty(enu.ToString()).PropertyType == typeof(string))
					{
						// Double quotes become spaces and are then trimmed, so "ABC" becomes ABC.
						typeof(InkInboundItem).GetProperty(enu.ToString()).SetValue(item, values[(int)enu].Replace('"', ' ').Trim());
					}
					if (typeof(InkInboundItem).GetProperty(enu.ToString()).PropertyType == typeof(decimal))
					{
						typeof(InkInboundItem).GetProperty(enu.ToString()).SetValue(item, decimal.Parse(values[(int)enu]));
					}
					if (typeof(InkInboundItem).GetProperty(enu.ToString()).PropertyType == typeof(int))
					{
						typeof(InkInboundItem).GetProperty(enu.ToString()).SetValue(item, int.Parse(values[(int)enu]));
					}
					if (typeof(InkInboundItem).GetProperty(enu.ToString()).PropertyType == typeof(DateTime))
					{
						typeof(InkInboundItem).GetProperty(enu.ToString()).SetValue(item, DateTime.Parse(values[(int)enu]).Date);
					}
				}
				return item;
			}
			return null;
		}

		/// <summary>
		/// Member order is the column order in the file: NUMERO_DDT is column 0 and QTA is column
		/// 7, so reordering members changes which column feeds which property.
		/// </summary>
		public enum InkInboundItemEnum
		{
			NUMERO_DDT,
			RIGA,
			DATA_BOLLA,
			ORD_FORN,
			COD_FORNITORE,
			COD_ART,
			LOTTO_FORNITORE,
			QTA
		}
	}
}
