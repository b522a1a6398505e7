/*
 * Turns ERP products into fixed-width article records and writes them to a semicolon-separated CSV
 * file. Write loads the products through _getArticles, which converts each one with _getArticle
 * while the database context is open. It then writes them with ArticleMap and returns the file
 * path. The constructor pads or cuts every field to a set length, so each column has a constant
 * width.
 */
using CsvHelper;
using CsvHelper.Configuration;
using ERP.Database;
using ERP.Domain;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.Evrarex.Articles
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
        /// Each value is padded with spaces and then cut to its width, so "AB" becomes AB plus 28
        /// spaces and a 40-character code keeps its first 30. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public Article(string productCode, string description, string productCategory, string palletType, string mainMeasureUnit)
        {
            this.CustomerCode = EvrarexManager.CustomerCode;
            this.ProductCode = productCode.PadRight(30).Substring(0, 30);
            this.Description = description.PadRight(35).Substring(0, 35);
            this.ProductCategory = productCategory.PadRight(10).Substring(0, 10);
            this.PalletType = palletType.PadRight(2).Substring(0, 2);
            this.MeasureUnitCode = mainMeasureUnit.PadRight(2).Substring(0, 2);
        }
        public static async Task<string> Write(List<int> productIds)
        {
            // The name carries the time only to the second, so two calls in the same second target
            // the same file, which StreamWriter(path) replaces. The Article folder must already
            // exist.
            string filePath = System.IO.Path.Combine(EvrarexManager.AttachmentPath, "Article", $"Article{DateTime.Now:ddMMyyyyHHmmss}.csv");

            List<Article> articles = await _getArticles(productIds);
            using (StreamWriter writer = new StreamWriter(filePath))
            using (CsvWriter csvWriter = new CsvWriter(writer, new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                TrimOptions = TrimOptions.Trim,
                HasHeaderRecord = true,
                Delimiter = ";",
            }))
            {
                csvWriter.Context.RegisterClassMap<ArticleMap>();
                csvWriter.WriteRecords(articles);
            }
            return filePath;
        }
        private static async Task<List<Article>> _getArticles(List<int> productIds)
        {
            using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                dbContext.Configuration.LazyLoadingEnabled = true;
                // Ids with no matching product are skipped. _getArticle reads ProductGroup,
                // Material and MainMeasureUnit, so it runs here, before the context is disposed.
                List<Product> products = await dbContext.Products.Where(x => productIds.Contains(x.Id)).AsNoTracking().ToListAsync();
                List<Article> articles = new List<Article>();
                foreach (var item in products)
                {
                    articles.Add(_getArticle(item));
                }
                return articles;
            }
        }
        private static Article _getArticle(Product product)
        {
            string productCode = product.ProductGroup.Code + product.Code;
            string description = product.Description1;
            // Only the exact, case-sensitive name "Prodotto Finito" gives SADAFIN, and every other
            // name gives SADAPRIM.
            string productCategory = product.ProductGroup.Material.ProductTypeIdComboBoxItem.Name == "Prodotto Finito" ? "SADAFIN" : "SADAPRIM";
            string palletType = product.ProductGroup.Material.ProductTypeIdComboBoxItem.Name == "Carta in Bobina" ? "BB" : "PL";
            // Length-based units become PZ, and other units use ExternalCode cut to two
            // characters.
            string mainMeasureUnit = product.MainMeasureUnit.Type == MeasureUnit.MeasureTypes.LengthMeasureType ? "PZ" : product.MainMeasureUnit.ExternalCode;
            return new Article(productCode, description, productCategory, palletType, mainMeasureUnit);
        }
    }
}
