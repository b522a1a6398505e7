/*
 * Turns customer purchase orders into DynaOrdOrder objects from two sources and updates the
 * second. The mail path downloads recent messages, saves each attachment to a temporary folder,
 * and reads it line by line. Each line is cut into named fixed-width fields, and codes are
 * resolved to ERP ids such as customer, flute, paper, quality, unit and score type. The AI path
 * reads unprocessed orders from a MongoDB collection, and other methods mark a stored order
 * processed or delete it. The mail parser keeps one static row counter, which is reset at the
 * first line of every file.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using MimeKit;

using System.IO;
using System.Threading.Tasks;
using System;
using System.Linq;
using System.Configuration;
using System.Globalization;
using MongoDB.Driver;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Components;
using CyroNor.Components;

using Infralution.Localization.Wpf.Properties;

namespace CyroNor.WebOrd.Requests.Orders
{
    /// <summary>
    /// All members are static, so the fallback row counter below is shared by every order parsed in
    /// the process.
    /// </summary>
    public class DynaOrdOrders
    {
        /// <summary>
		/// Qui parte il nuovo metodo che usa gli MIME
		/// </summary>
		public static async Task<List<DynaOrdOrder>> GetOrders(int daysFilter)
        {
			// Files skipped because their lines are too short are gathered here and are not
			// returned.
			List<Exception> exceptions = new List<Exception>();
			List<DynaOrdOrder> result = new List<DynaOrdOrder>();

			try
			{
				MailRepository mailRepository = new MailRepository(
					AppSettings.GetValue("Webord.MailSettings.POP"),
					AppSettings.GetValue<int>("Webord.MailSettings.PopPort"),
					AppSettings.GetValue("Webord.MailSettings.Sender"),
					AppSettings.GetValue("Webord.MailSettings.Password"));

				List<MimeMessage> messages = await mailRepository.DownloadOrderMessages(daysFilter);

				// The folder name ends in the current file time, so each call gets its own folder
				// under the system temp path.
				var tempDwnld = new DirectoryInfo(Path.Combine(Path.GetTempPath(), $"{"DynaOrd"}{DateTime.Now.ToFileTime()}"));
				tempDwnld.Create();

				foreach (MimeMessage message in messages)
				{
					foreach (MimeEntity attachment in message.Attachments)
					{
						//Se non è presente il FileName nel content disposition, usa come nome il ContentType.Name (caso in cui il file è allegato all'interno della mail).
						//Gli ordini allegati nel corpo della mail sono MessagePart e non hanno il FileName.
						var filename = Path.GetFileName(attachment.ContentDisposition?.FileName == null ? attachment.ContentType.Name : attachment.ContentDisposition.FileName);
						// Path.GetFileName drops any folder part from the name, and an empty
						// result gets a random hex name so the file can still be written.
						if (string.IsNullOrEmpty(filename))
							filename = Guid.NewGuid().ToString("N");
						string fullFileName = Path.GetFullPath(Path.Combine(tempDwnld.FullName, filename));
						// The resolved path must begin with the temp folder plus a separator, so a
						// name that resolves outside it is dropped unread. Comparing with the
						// separator also keeps a sibling folder that shares the prefix from
						// matching.
						if (!fullFileName.StartsWith(tempDwnld.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
						{
							attachment.Dispose();
							continue;
						}
						
						using (FileStream fs = File.Create(fullFileName))
						{
							// A forwarded message is saved whole in its RFC 822 form, and any
							// other attachment is cast to MimePart and saved with its transfer
							// encoding decoded.
							if (attachment is MessagePart)
							{
								var rfc822 = (MessagePart)attachment;
								rfc822.Message.WriteTo(fs);
							}
							else
							{
								var part = (MimePart)attachment;
								part.Content.DecodeTo(fs);
							}
						}

						DynaOrdOrder docAttachedProcessed = null;
						try
						{
							// A line shorter than the field layout makes Substring throw
							// ArgumentOutOfRangeException, and only that exception is caught here.
							// Any other parse or database error ends the whole call through the
							// outer catch.
							docAttachedProcessed = BuildOrder(fullFileName, message.MessageId);
						}
						catch (ArgumentOutOfRangeException ex)
						{
							// A file not in the fixed-width order layout is skipped.
							exceptions.Add(new Exception("ERROR LOADING DOCUMENTS", ex));
						}

						if (docAttachedProcessed != null)
							result.Add(docAttachedProcessed);
						attachment.Dispose();
					}
					message.Dispose();
				}
				
				// Deletes the temp folder recursively, together with every saved attachment, after
				// all messages are read.
				tempDwnld.Delete(true);
			}
			catch (Exception ex)
			{
				// A failure while downloading or reading the mails reaches the caller, so a partial
				// list is never taken for the whole. Files skipped above are only collected.
				throw new Exception("ERROR LOADING DOCUMENTS", ex);
			}

			// Returns a new list holding the same orders.
			return result.ToList();
		}

		public static DynaOrdOrder BuildOrder(string filename, string messageId)
		{
			string line = string.Empty;
			// Marks the first line as not yet read, so that line supplies both the header and the
			// first order row.
			bool headerProcessed = true;
			DynaOrdOrder result = null;
			using (StreamReader reader = new StreamReader(filename))
			{
				while ((line = reader.ReadLine()) != null)
				{
					Dictionary<string, string> row = _toDictionary(line);
					if (headerProcessed)
					{
						headerProcessed = false;
						// Resets the shared counter before the first row of each file, so fallback
						// numbering starts at 1 again for every file.
						_countedRowNumber = 1;
						result = _parseHeader(row);
						result.MessageId = messageId;
					}
					DynaOrdOrderRow orderRow = _parseRow(row);
					// _parseRow as shown always builds a row, so every line of the file, the first
					// included, becomes an order row.
					if (orderRow != null)
						result.Rows.Add(orderRow);
					
				}
			}
			// An empty file leaves result null, and no order is returned for it.
			if (result == null)
				return null;
			result.Interface = WebOrdInterface.Mail;
			return result;
		}

		private static DynaOrdOrder _parseHeader(Dictionary<string, string> row)
		{
			using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
			{
				DynaOrdOrder webOrd = new DynaOrdOrder();
				string customerName = row["CustomerName"];
				string customerVat = row["CustomerVatNumber"];
				webOrd.CustomerName = customerName.TrimEnd();
				// The VAT number is trimmed before matching, and the first customer with that
				// number wins; with no match the id is the default value.
				webOrd.CustomerId = dbContext.Customers.Where(x => x.VatNumber == customerVat.Trim()).Select(x => x.Id).FirstOrDefault();
				// Leading zeros are removed for display, so "0000012345" becomes "12345" and an
				// all-zero field becomes empty. The padded text is kept next to it.
				webOrd.CustomerReference = row["PurchaseOrderDocumentNumber"].TrimStart('0');
				webOrd.UntrimmedCustomerReference = row["PurchaseOrderDocumentNumber"];
				return webOrd;
				
			}
		}

		private static DynaOrdOrderRow _parseRow(Dictionary<string, string> row)
		{
			// Every line opens its own database context for its lookups.
			using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
			{
				DynaOrdOrderRow result = new DynaOrdOrderRow();
				result.PurchaseOrderRequestReference = row["PurchaseOrderRequestReference"].TrimStart('0').Trim();
				result.CustomerReference = row["PurchaseOrderDocumentNumber"].TrimStart('0');

				int rowNumber;
				// When the row-number field doesn't parse as an int, the file's running count is
				// used. The count grows on every line either way, so the third line falls back to
				// 3.
				if (int.TryParse(row["PurchaseOrderRowNumber"], out rowNumber))
					result.CustomerReferenceRow = rowNumber;
				else
					result.CustomerReferenceRow = _countedRowNumber;
				_countedRowNumber++;

				DateTime referenceDate;
				// Dates must be exactly yyyyMMdd, and a field that doesn't parse leaves the
				// property unset.
				if (DateTime.TryParseExact(row["PurchaseOrderDocumentDate"], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out referenceDate))
					result.CustomerReferenceDate = referenceDate;

				int width;
				if (int.TryParse(row["SheetWidth"], out width))
					result.SheetWidth = width;
				int length;
				if (int.TryParse(row["SheetLength"], out length))
					result.SheetLength = length;

				decimal quantity;
				// Unlike the dates, the quantity is parsed with the current culture.
				if (decimal.TryParse(row["Quantity"], out quantity))
					result.Quantity = quantity;

				DateTime deliveryDate;
				if (DateTime.TryParseExact(row["PurchaseOrderDeliveryDate"], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out deliveryDate))
					result.DeliveryDate = deliveryDate;

				if (WebordManager._isFenlelio)
				{
					// Trailing zeros are stripped so the padded field can match a certification
					// code. Only the Fenlelio installation reads this field.
					string fscCode = row["FSCCert"].TrimEnd('0'); ;
					Certification cert = dbContext.Certifications.Where(x => x.Code == fscCode).FirstOrDefault();
					if (cert != null)
						result.CertificationId = cert.Id;
				}


				string fluteCode = row["FluteDefinitionCode"].Trim();
				// Each paper code is kept in two adjacent fields, joined with all spaces removed,
				// so "UK" and "2" give "UK2".
				string outerlinerCode = (row["OuterlinerCode1"] + row["OuterlinerCode2"]).Replace(" ", "");
				string flute1Code = (row["Flute1Code1"] + row["Flute1Code2"]).Replace(" ", "");
				string innerliner1Code = (row["Innerliner1Code1"] + row["Innerliner1Code2"]).Replace(" ", "");
				string flute2Code = (row["Flute2Code1"] + row["Flute2Code2"]).Replace(" ", "");
				string innerliner2Code = (row["Innerliner2Code1"] + row["Innerliner2Code2"]).Replace(" ", "");
				string flute3Code = (row["Flute3Code1"] + row["Flute3Code2"]).Replace(" ", "");
				string innerliner3Code = (row["Innerliner3Code1"] + row["Innerliner3Code2"]).Replace(" ", "");

                //Se la mail arriva da prilevo e il cliente è Lorrirel vado a sostituire i codici carta e gestisco la FSC
                if (AppSettings.GetValue("Webord.MailSettings.Sender").Contains("prilevo") && row["CustomerName"].Contains("Lorrirel"))
                {
					// Every A in the flute code becomes C; for example, the flute code "A" becomes
					// "C".
					fluteCode = fluteCode.Replace("A", "C");

					// S is replaced before UK2 on every layer. UK2 holds no S, so both rules apply
					// independently and "SUK2" becomes "ML1".
					outerlinerCode = outerlinerCode.Replace("S", "M");
					outerlinerCode = outerlinerCode.Replace("UK2", "L1");
					flute1Code = flute1Code.Replace("S", "M");
					flute1Code = flute1Code.Replace("UK2", "L1");
					innerliner1Code = innerliner1Code.Replace("S", "M");
					innerliner1Code = innerliner1Code.Replace("UK2", "L1");
					flute2Code = flute2Code.Replace("S", "M");
					flute2Code = flute2Code.Replace("UK2", "L1");
					innerliner2Code = innerliner2Code.Replace("S", "M");
					innerliner2Code = innerliner2Code.Replace("UK2", "L1");
					flute3Code = flute3Code.Replace("S", "M");
					flute3Code = flute3Code.Replace("UK2", "L1");
					innerliner3Code = innerliner3Code.Replace("S", "M");
					innerliner3Code = innerliner3Code.Replace("UK2", "L1");

					// A layer still equal to K2 or KB2 after replacement selects FSCM100, and any
					// other mix selects FSCR100. This runs after the FSCCert lookup, so a
					// certification found here replaces it.
					if (outerlinerCode == "K2" || outerlinerCode == "KB2" || 
						flute1Code == "K2" || flute1Code == "KB2" || 
						innerliner1Code == "K2" || innerliner1Code == "KB2" ||
						flute2Code == "K2" || flute2Code == "KB2" ||
						innerliner2Code == "K2" || innerliner2Code == "KB2" ||
						flute3Code == "K2" || flute3Code == "KB2" ||
						innerliner3Code == "K2" || innerliner3Code == "KB2")
					{
						Certification cert = dbContext.Certifications.Where(x => x.Code == "FSCM100").FirstOrDefault();
						if (cert != null)
							result.CertificationId = cert.Id;
					}
					else
					{
						Certification cert = dbContext.Certifications.Where(x => x.Code == "FSCR100").FirstOrDefault();
						if (cert != null)
							result.CertificationId = cert.Id;
					}
				}

				// The stored flute code is compared with its spaces removed, in the same form as
				// the codes read from the file, and deleted flutes are skipped.
				FluteDefinition flute = dbContext.FluteDefinitions.Where(x => x.Code.Replace(" ", "") == fluteCode && !x.IsDeleted).FirstOrDefault();

				// Each paper layer is looked up separately among paper types that are not deleted,
				// compared with spaces removed.
				int? outerlinerId = dbContext.PaperTypes.AsNoTracking().Where(x => x.Code.Replace(" ", "") == outerlinerCode && !x.IsDeleted).Select(x => x.Id).FirstOrDefault();
				int? flute1Id = dbContext.PaperTypes.AsNoTracking().Where(x => x.Code.Replace(" ", "") == flute1Code && !x.IsDeleted).Select(x => x.Id).FirstOrDefault();
				int? innerliner1Id = dbContext.PaperTypes.AsNoTracking().Where(x => x.Code.Replace(" ", "") == innerliner1Code && !x.IsDeleted).Select(x => x.Id).FirstOrDefault();
				int? flute2Id = dbContext.PaperTypes.AsNoTracking().Where(x => x.Code.Replace(" ", "") == flute2Code && !x.IsDeleted).Select(x => x.Id).FirstOrDefault();
				int? innerliner2Id = dbContext.PaperTypes.AsNoTracking().Where(x => x.Code.Replace(" ", "") == innerliner2Code && !x.IsDeleted).Select(x => x.Id).FirstOrDefault();
				int? flute3Id = dbContext.PaperTypes.AsNoTracking().Where(x => x.Code.Replace(" ", "") == flute3Code && !x.IsDeleted).Select(x => x.Id).FirstOrDefault();
				int? innerliner3Id = dbContext.PaperTypes.AsNoTracking().Where(x => x.Code.Replace(" ", "") == innerliner3Code && !x.IsDeleted).Select(x => x.Id).FirstOrDefault();

				// A flute that is not found gives FluteId 0 and position 0.
				result.FluteId = flute != null ? flute.Id : 0;

				// Keeps the joined codes as read, for example "C - M L1 M", whether or not any of
				// them was found.
				result.QualityPapers = fluteCode + " - " + outerlinerCode + " " + flute1Code + " " + innerliner1Code + " " + flute2Code + " " + innerliner2Code + " " + flute3Code + " " + innerliner3Code;

				Quality compareQuality = new Quality();
				compareQuality.OuterlinerId = outerlinerId;
				compareQuality.FluteId = result.FluteId;
				// The flute position decides which slots the file's layers fill. Position 1 copies
				// all six layers in order. Position 2 or 3 moves only the first flute and
				// innerliner pair into that numbered slot. Any other position leaves only the
				// outerliner and flute set.
				int position = flute != null ? flute.Position : 0;
				switch (position)
				{
				    case 1:
				        compareQuality.Flute1Id = flute1Id;
				        compareQuality.Innerliner1Id = innerliner1Id;
				        compareQuality.Flute2Id = flute2Id;
				        compareQuality.Innerliner2Id = innerliner2Id;
				        compareQuality.Flute3Id = flute3Id;
				        compareQuality.Innerliner3Id = innerliner3Id;
				        break;
				    case 2:
				        compareQuality.Flute2Id = flute1Id;
				        compareQuality.Innerliner2Id = innerliner1Id;
				        break;
				    case 3:
				        compareQuality.Flute3Id = flute1Id;
				        compareQuality.Innerliner3Id = innerliner1Id;
				        break;
				}

				// A flute or innerliner id of 0 is compared as null here, so a layer that was not
				// found must match an empty slot. The outerliner id is compared as it is. The
				// first matching production quality that is not deleted is taken.
				int productionQualityId = dbContext.Qualities.AsNoTracking().Where(x =>
					x.IsProductionQuality && !x.IsDeleted &&
					x.FluteId == compareQuality.FluteId && x.OuterlinerId == compareQuality.OuterlinerId &&
					x.Flute1Id == (compareQuality.Flute1Id == 0 ? null : compareQuality.Flute1Id) && x.Innerliner1Id == (compareQuality.Innerliner1Id == 0 ? null : compareQuality.Innerliner1Id) &&
					x.Flute2Id == (compareQuality.Flute2Id == 0 ? null : compareQuality.Flute2Id) && x.Innerliner2Id == (compareQuality.Innerliner2Id == 0 ? null : compareQuality.Innerliner2Id) &&
					x.Flute3Id == (compareQuality.Flute3Id == 0 ? null : compareQuality.Flute3Id) && x.Innerliner3Id == (compareQuality.Innerliner3Id == 0 ? null : compareQuality.Innerliner3Id)).Select(x => x.Id)
					.FirstOrDefault();
				result.ProductionQualityId = productionQualityId;
				// The original id starts equal to the matched one, so a later change of quality
				// can still be compared with the parsed match.
				result.OriginalProductionQualityId = productionQualityId;




				string measureUnitCode = row["PriceMeasureUnit"].Trim();

				// The five note fields are joined and trimmed, so notes made only of spaces become
				// empty.
				result.Notes = (row["Note1"] + row["Note2"] + row["Note3"] + row["Note4"] + row["Note5"]).Trim();
				if (string.IsNullOrWhiteSpace(result.Notes))
					result.Notes = string.Empty;
				result.MeasureUnitCode = measureUnitCode;
				result.MeasureUnitId = dbContext.MeasureUnits.AsNoTracking().Where(x => x.Code == measureUnitCode && !x.IsDeleted).Select(x => x.Id).FirstOrDefault();

				decimal price;
				decimal decimalPrice;
				// A price is set only when both parts parse. The decimal part is divided by ten to
				// the power of its trimmed width, so "12" with "50" gives 12.50 and "12" with "05"
				// gives 12.05.
				if (decimal.TryParse(row["PriceIntPart"], out price) && decimal.TryParse(row["PriceDecimalPart"], out decimalPrice))
				{
					decimalPrice = decimalPrice / (decimal)Math.Pow(10, row["PriceDecimalPart"].Trim().Length);
					result.Price = price + decimalPrice;
				}

				string pieceName = "ScoreNValue";
				// Score fields are read as Score1Value, Score2Value and so on, and the loop stops
				// at the first index missing from the dictionary. Zero or unparsable values add no
				// score.
				for (int i = 1; row.ContainsKey(pieceName.Replace("N", i.ToString())); i++)
				{
					int value;
					if (int.TryParse(row[pieceName.Replace("N", i.ToString())], out value) && value != 0)
					{
						string type = row["ScoreNType".Replace("N", i.ToString())];
						int typeId = dbContext.ScoreTypes.Where(x => x.Code == type && !x.IsDeleted).Select(x => x.Id).FirstOrDefault();
						// A type code that isn't found falls back to the default score type, and
						// to 0 if there is none.
						if (typeId == 0)
							typeId = dbContext.ScoreTypes.Where(x => x.IsDefault && !x.IsDeleted).Select(x => x.Id).FirstOrDefault();
						result.Scores.Add(new DynaOrdScore() { TypeId = typeId, Value = value });
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Cuts a line into consecutive fields, one per OrderFieldNames value in enum order, and
		/// each width comes from _fieldsLength at the value's int index. Enum values must therefore
		/// run from 0 in field order. A line longer than the sum of all widths keeps its extra
		/// characters unread, and a shorter one throws.
		/// </summary>
		private static Dictionary<string, string> _toDictionary(string row)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            int currentIndex = 0;
            foreach (OrderFieldNames name in Enum.GetValues(typeof(OrderFieldNames)))
            {
                int length = _fieldsLength[(int)name];
                result.Add(name.ToString(), row.Substring(currentIndex, length));
                currentIndex += length;
            }
            return result;
        }
        #region "New AI Mongo DB Managament"
        private static string databaseName = "Jalvovik_Data";
		private static string collectionName = "Webords_AI";

		/// <summary>
		/// Every error, and a missing Mongo server, gives an empty list, so a caller can't tell a
		/// failure from having no orders.
		/// </summary>
		public static async Task<List<DynaOrdOrder>> Get_AI_Orders(int days = 40)
		{
			try
			{
				var col = _getAIWebordDocumentContext();
				if (col == null)
					return new List<DynaOrdOrder>();

				var filter = _getFilter(days);
				// Orders come back sorted by customer name, and each one is tagged as coming from
				// the AI interface.
				List<DynaOrdOrder> orders = col.Find(filter).SortBy(x => x.CustomerName).ToList();
				orders.ForEach(x => x.Interface = WebOrdInterface.AI);

				return orders;
			}
			catch (Exception exception)
			{
				return new List<DynaOrdOrder>();
			}
		}

		/// <summary>
		/// Returns null when MongoManager reports no Mongo server. Otherwise it builds a new client
		/// from the "Mongo" connection string on every call.
		/// </summary>
		private static IMongoCollection<DynaOrdOrder> _getAIWebordDocumentContext()
		{
			if (!MongoManager.IsThereAnyMongo())
				return null;

			var connectionString = ConfigurationManager.ConnectionStrings["Mongo"].ConnectionString;
			var client = new MongoClient(connectionString);
			var database = client.GetDatabase(databaseName);
			var collection = database.GetCollection<DynaOrdOrder>(collectionName);

			return collection;
		}

		/// <summary>
		/// Matches orders not yet processed whose reference date is on or after today minus the
		/// given days, or is null. With 40 days, an order dated 41 days ago is left out, and an
		/// order with no date is always kept.
		/// </summary>
		private static FilterDefinition<DynaOrdOrder> _getFilter(int days)
		{
			FilterDefinition<DynaOrdOrder> filter = Builders<DynaOrdOrder>.Filter.Eq(x => x.IsProcessed, false);
			DateTime fromDate = DateTime.Today.Date.AddDays(-days);
			FilterDefinition<DynaOrdOrder> dateCondition = Builders<DynaOrdOrder>.Filter.Or(
					Builders<DynaOrdOrder>.Filter.Gte(x => x.CustomerReferenceDate, fromDate),
					Builders<DynaOrdOrder>.Filter.Eq(x => x.CustomerReferenceDate, null)
				);
			filter &= dateCondition;
			return filter;
		}

		/// <summary>
		/// Returns an empty string on success, or otherwise a message for the caller to show.
		/// </summary>
		public static string UpdateMongoDocument(DynaOrdOrder importedDynaOrdOrder)
		{
			try
			{
				IMongoCollection<DynaOrdOrder> collection = _getAIWebordDocumentContext();
				if (collection == null)
					return string.Format(Resources.DynaOrdOrders_MongoNotFound_Text);

				DynaOrdOrder orders = collection.Find(x => x._id == importedDynaOrdOrder._id).FirstOrDefault();
				if (orders == null)
					return string.Format(Resources.DynaOrdOrders_DocumentNotFound_Text);

                foreach (var row in importedDynaOrdOrder.Rows)
                {
					// Rows that carry a new quality code have their code and description replaced
					// before saving. This changes the rows of the order passed in.
					if (!string.IsNullOrEmpty(row.NewQualityCode))
					{
						row.QualityCode = row.NewQualityCode;
						row.QualityDescription = row.NewQualityDescription;
					}
                }

				orders.IsProcessed = true;
				orders.CustomerName = importedDynaOrdOrder.CustomerName;
				orders.CustomerId = importedDynaOrdOrder.CustomerId;
				orders.Rows = importedDynaOrdOrder.Rows;

				var filter = Builders<DynaOrdOrder>.Filter.Eq(x => x._id, orders._id);
				// Only the customer id, customer name, rows and processed flag are written, and
				// every other stored field keeps its value.
				var update = Builders<DynaOrdOrder>.Update
					.Set(x => x.CustomerId, orders.CustomerId)
					.Set(x => x.CustomerName, orders.CustomerName)
					.Set(x => x.Rows, orders.Rows)
					.Set(x => x.IsProcessed, orders.IsProcessed);

				collection.UpdateOne(filter, update);

				return string.Empty;
			}
			catch (Exception exxx)
			{
				return exxx.Message;
			}
		}

		/// <summary>
		/// Deletes the stored order whose _id matches the one passed in. Like the update, it
		/// returns an empty string on success and a message otherwise.
		/// </summary>
		public static string DeleteMongoDocument(DynaOrdOrder importedDynaOrdOrder)
		{
			try
			{
				IMongoCollection<DynaOrdOrder> collection = _getAIWebordDocumentContext();
				if (collection == null)
					return string.Format(Resources.DynaOrdOrders_MongoNotFound_Text);

				DynaOrdOrder order = collection.Find(x => x._id == importedDynaOrdOrder._id).FirstOrDefault();
				if (order == null)
					return string.Format(Resources.DynaOrdOrders_DocumentNotFound_Text);

				var filter = Builders<DynaOrdOrder>.Filter.Eq(x => x._id, order._id);
				collection.DeleteOne(filter);

				return string.Empty;
			}
			catch (Exception exxx)
			{
				return exxx.Message;
			}
		}
        #endregion

		#region Variables
		/// <summary>
		/// Each entry is the character width of the OrderFieldNames field at the same index.
		/// Changing one width shifts every later field, and the sum is the shortest line
		/// _toDictionary accepts.
		/// </summary>
		private static List<int> _fieldsLength = new List<int>()
        {
            11,5,11,5,40,2,8,4,8,8,20,2,8,10,
            3,3,2,1,3,2,1,3,2,1,3,2,1,3,2,1,3,2,1,3,2,1,
            5,4,4,1,3,6,
            3,3,5,5,4,4,4,
            1,4,1,4,1,4,1,4,1,4,1,4,1,4,1,4,1,4,1,4,1,4,1,4,1,4,1,4,1,4,1,4,1,4,1,4,1,4,1,
            1,1,6,
            30,30,30,
            2,4,1,1,1,
            20,60,60,60,60,40
        };

		/// <summary>
		/// Holds the fallback number for the next row. BuildOrder resets it to 1 at the first line
		/// of a file, and _parseRow increments it on every line.
		/// </summary>
		private static int _countedRowNumber = 1;
		#endregion
	}
}
