/*
 * Holds one price-list entry for an item: a price and currency, two extra price and currency
 * pairs, a base list with a factor, and unit prices kept as a string array.
 */
namespace CyroNor.ApiSAP.Objects.Product
{
    public class Itemprice
    {
        public int PriceList { get; set; }
        public decimal Price { get; set; }
        public string Currency { get; set; }
        public decimal AdditionalPrice1 { get; set; }
        public string AdditionalCurrency1 { get; set; }
        public decimal AdditionalPrice2 { get; set; }
        public string AdditionalCurrency2 { get; set; }
        public int BasePriceList { get; set; }
        public decimal Factor { get; set; }
        public string[] UoMPrices { get; set; }
    }
}
