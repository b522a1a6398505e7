/*
 * Defines the detail-row segment as 34 positional columns, from SegmentId at index 0 to Fragility
 * at index 33, and the ClassMap that binds each property to its index. Each measure-unit code sits
 * just before its quantity. Quantities, weights and money columns carry fixed decimal formats.
 * Nullable properties map an empty column to null, while the non-nullable quantities and RowNumber
 * need a parseable value.
 */
using CsvHelper.Configuration;
using CsvHelper.Configuration.Attributes;

namespace CyroNor.Evrarex.SLO20OCC
{

    #region "COCD"
    public class COCD
    {
        public string SegmentId { get; set; }
        /// <summary>
        /// Taken as written in the file; EvrarexOutboundRow instead lowers its row number by one.
        /// </summary>
        public int RowNumber { get; set; }
        public string ProductCode { get; set; }
        public string Variant { get; set; }
        public string Sscc { get; set; }
        public string SerialNumber { get; set; }
        public string CustomsDepositId { get; set; }
        public string Lot { get; set; }
        public string AdditionalProductDescription { get; set; }
        public string MainMeasureUnitCode { get; set; }
        public decimal MainQuantity { get; set; }
        public string AlternativeMeasureUnitCode { get; set; }
        public decimal? AlternativeQuantity { get; set; }
        public string BaseMeasureUnitCode { get; set; }
        public decimal BaseQuantity { get; set; }
        public string PackMeasureUnitCode { get; set; }
        public decimal PackQuantity { get; set; }
        public string FoldingCartonMeasureUnitCode { get; set; }
        public decimal FoldingCartonQuantity { get; set; }
        public string StockMeasureUnitCode { get; set; }
        public decimal StockQuantity { get; set; }
        public string DepositMeasureUnitCode { get; set; }
        public decimal DepositQuantity { get; set; }
        public decimal? GrossWeight { get; set; }
        public decimal? NetWeight { get; set; }
        public decimal? InsuranceAmount { get; set; }
        public decimal? Price { get; set; }
        public decimal? Amount { get; set; }
        public string Status { get; set; }
        public int? EDIReference { get; set; }
        public int? Density { get; set; }
        public int? MinTemp { get; set; }
        public int? MaxTemp { get; set; }
        public string Fragility { get; set; }
        public COCD()
        {

        }
    }
    public sealed class COCDMap : ClassMap<COCD>
    {
        public COCDMap()
        {
            // Indices follow the file layout and declaration order, so inserting a column means
            // renumbering every later mapping.
            Map(m => m.SegmentId).Index(0);
            Map(m => m.RowNumber).Index(1);
            Map(m => m.ProductCode).Index(2);
            Map(m => m.Variant).Index(3);
            Map(m => m.Sscc).Index(4);
            Map(m => m.SerialNumber).Index(5);
            Map(m => m.CustomsDepositId).Index(6);
            Map(m => m.Lot).Index(7);
            Map(m => m.AdditionalProductDescription).Index(8);
            Map(m => m.MainMeasureUnitCode).Index(9);
            // F3 writes three decimals, so with an invariant culture 12.5 becomes 12.500. Every
            // quantity column below uses the same format.
            Map(m => m.MainQuantity).Index(10).TypeConverterOption.Format("F3");
            Map(m => m.AlternativeMeasureUnitCode).Index(11);
            Map(m => m.AlternativeQuantity).Index(12).TypeConverterOption.Format("F3");
            Map(m => m.BaseMeasureUnitCode).Index(13);
            Map(m => m.BaseQuantity).Index(14).TypeConverterOption.Format("F3");
            Map(m => m.PackMeasureUnitCode).Index(15);
            Map(m => m.PackQuantity).Index(16).TypeConverterOption.Format("F3");
            Map(m => m.FoldingCartonMeasureUnitCode).Index(17);
            Map(m => m.FoldingCartonQuantity).Index(18).TypeConverterOption.Format("F3");
            Map(m => m.StockMeasureUnitCode).Index(19);
            Map(m => m.StockQuantity).Index(20).TypeConverterOption.Format("F3");
            Map(m => m.DepositMeasureUnitCode).Index(21);
            Map(m => m.DepositQuantity).Index(22).TypeConverterOption.Format("F3");
            Map(m => m.GrossWeight).Index(23).TypeConverterOption.Format("F3");
            // Net weight alone uses five decimals, so 0.1234567 is written as 0.12346, while gross
            // weight keeps three.
            Map(m => m.NetWeight).Index(24).TypeConverterOption.Format("F5");
            // Insurance, price and amount are written with two decimals, so 3.456 becomes 3.46.
            Map(m => m.InsuranceAmount).Index(25).TypeConverterOption.Format("F2");
            Map(m => m.Price).Index(26).TypeConverterOption.Format("F2");
            Map(m => m.Amount).Index(27).TypeConverterOption.Format("F2");
            Map(m => m.Status).Index(28);
            // From here on the integer and text columns carry no format, and an empty integer
            // field maps to null.
            Map(m => m.EDIReference).Index(29);
            Map(m => m.Density).Index(30);
            Map(m => m.MinTemp).Index(31);
            Map(m => m.MaxTemp).Index(32);
            Map(m => m.Fragility).Index(33);

        }
    }
    #endregion
}
