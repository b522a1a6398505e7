/*
 * Maps CSV columns with Italian headers onto Article properties through CsvHelper; an empty
 * customer-code field is filled with EvrarexManager.CustomerCode instead.
 */
using CsvHelper.Configuration;

namespace CyroNor.Evrarex.Articles
{
    public sealed class ArticleMap : ClassMap<Article>
    {
        public ArticleMap()
        {
            Map(m => m.CustomerCode).Name("Cd Cliente").Default(EvrarexManager.CustomerCode);
            Map(m => m.ProductCode).Name("Cd Articolo");
            Map(m => m.Description).Name("Descrizione");
            Map(m => m.ProductCategory).Name("Categoria Articolo");
            Map(m => m.PalletType).Name("Um Base");
            Map(m => m.MeasureUnitCode).Name("Um Stoccaggio");
        }
    }
}
