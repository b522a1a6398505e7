/*
 * Turns ERP products into fixed-width article records and writes them as a semicolon-separated CSV
 * file with a header row. Write loads the requested products through _getArticles, which maps each
 * one with _getArticle and the constructor, then serialises them with the column names from
 * ArticleMap. It returns the path of the new file, and DrarotixManager uploads that file as the
 * article list for a deposit.
 */
using System;
using System.Collections.Generic;
using CsvHelper;
using CsvHelper.Configuration;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using ERP.Database;
using ERP.Domain;
using System.Data.Entity;

namespace CyroNor.Drarotix.Articles
{
	public class Article
	{
		public string CustomerCode { get; set; }

		public string ProductCode { get; set; }

		public string Description { get; set; }

		public string ProductCategory { get; set; }

		public string PalletType { get; set; }

		public string MeasureUnitCode { get; set; }

		/// <summary>
		/// Each field is padded and then cut, so it is always exactly its width: "ABC" as a product
		/// code becomes "ABC" plus 27 spaces, and a 40-character description keeps its first 35. A
		/// null argument throws, because PadRight is called on it.
		/// </summary>
		public Article(string productCode, string description, string productCategory, string palletType, string mainMeasureUnit)
		{
			CustomerCode = DrarotixManager.CustomerCode;
			ProductCode = productCode.PadRight(30).Substring(0, 30);
			Description = description.PadRight(35).Substring(0, 35);
			ProductCategory = productCategory.PadRight(10).Substring(0, 10);
			PalletType = palletType.PadRight(2).Substring(0, 2);
			MeasureUnitCode = mainMeasureUnit.PadRight(2).Substring(0, 2);
		}

		public static async Task<string> Write(List<int> productIds)
		{
			// The file goes in an "Article" subfolder under the attachment path, and its name
			// carries a timestamp to the second. The folder must already exist, or the
			// StreamWriter throws.
			var saveFileName = Path.Combine(DrarotixManager.AttachmentPath, "Article", $"Article{DateTime.Now:ddMMyyyyHHmmss}.csv");
			var logicScheduledTasks = await _getArticles(productIds);

			using (var textWriter = new StreamWriter(saveFileName))
			{
				var csvConfiguration = new CsvConfiguration(CultureInfo.InvariantCulture)
				{
					TrimOptions = CsvHelper.Configuration.TrimOptions.Trim,
					Delimiter = ";",
					HasHeaderRecord = true
				};

				using (var csvWriter = new CsvWriter(textWriter, csvConfiguration))
				{
					// The class map supplies the header names and the column order for the
					// records.
					csvWriter.Context.RegisterClassMap<ArticleMap>();
					csvWriter.WriteRecords(logicScheduledTasks);
				}
			}

			return saveFileName;
		}

		private static async Task<List<Article>> _getArticles(List<int> productIds)
		{
			using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
			{
				// _getArticle follows ProductGroup, Material and MainMeasureUnit, which load
				// lazily, so all mapping happens inside this using block while the context is
				// open.
				dbContext.Configuration.LazyLoadingEnabled = true;

				var products = await dbContext.Products
					.Where(x => productIds.Contains(x.Id))
					.AsNoTracking()
					.ToListAsync();

				List<Article> articles = new List<Article>();

				foreach (var product in products)
				{
					articles.Add(_getArticle(product));
				}

				return articles;
			}
		}

		private static Article _getArticle(Product product)
		{
			var id = product.ProductGroup.Code + product.Code;
			var description = product.Description1;
			// The category and the pallet type each compare the material's product type name with
			// a fixed literal, and any other name falls to the second value.
			var category = product.ProductGroup.Material.ProductTypeIdComboBoxItem.Name == "Prodotto Finito" ? "SADAFIN" : "SADAPRIM";
			var type = product.ProductGroup.Material.ProductTypeIdComboBoxItem.Name == "Carta in Bobina" ? "BB" : "PL";
			// A main measure unit of Type 0 is always written as "PZ", and every other type uses
			// the unit's external code.
			var measure = product.MainMeasureUnit.Type == 0 ? "PZ" : product.MainMeasureUnit.ExternalCode;

			return new Article(id, description, category, type, measure);
		}
	}

	public sealed class ArticleMap : ClassMap<Article>
	{
		public ArticleMap()
		{
			// The customer code column is also given the configured customer code as its default
			// value.
			Map(m => m.CustomerCode).Name("Cd Cliente").Default(DrarotixManager.CustomerCode, false);
			Map(m => m.ProductCode).Name("Cd Articolo");
			Map(m => m.Description).Name("Descrizione");
			Map(m => m.ProductCategory).Name("Categoria Articolo");
			Map(m => m.PalletType).Name("Um Base");
			Map(m => m.MeasureUnitCode).Name("Um Stoccaggio");
		}
	}
}
