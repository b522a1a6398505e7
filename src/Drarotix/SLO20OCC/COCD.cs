/*
 * Carries one COCD row line: product identifiers, a series of unit-code and quantity pairs,
 * weights, amounts and handling attributes. COCDMap binds each property to a fixed column, so the
 * order of properties here does not affect the file layout; only the order of the Map calls does.
 */
namespace CyroNor.Drarotix.SLO20OCC
{
    public class COCD
    {
        public string   SegmentId                   { get; set; }
        /// <summary>
        /// Declared as a non-nullable int, unlike EDIReference and the temperature fields, so every
        /// row must supply a whole number in this column.
        /// </summary>
        public int      RowNumber                   { get; set; }
        public string   ProductCode                 { get; set; }
        public string   Variant                     { get; set; }
        public string   Sscc                        { get; set; }
        public string   SerialNumber                { get; set; }
        public string   CustomsDepositId            { get; set; }
        public string   Lot                         { get; set; }
        public string   AdditionalProductDescription { get; set; }
        public string   MainMeasureUnitCode         { get; set; }
        /// <summary>
        /// Each unit code is followed by its quantity. All quantities in this block are
        /// non-nullable except AlternativeQuantity, so each of them needs a value on every row.
        /// </summary>
        public decimal  MainQuantity                { get; set; }
        public string   AlternativeMeasureUnitCode  { get; set; }
        public decimal? AlternativeQuantity         { get; set; }
        public string   BaseMeasureUnitCode         { get; set; }
        public decimal  BaseQuantity                { get; set; }
        public string   PackMeasureUnitCode         { get; set; }
        public decimal  PackQuantity                { get; set; }
        public string   FoldingCartonMeasureUnitCode { get; set; }
        public decimal  FoldingCartonQuantity       { get; set; }
        public string   StockMeasureUnitCode        { get; set; }
        public decimal  StockQuantity               { get; set; }
        public string   DepositMeasureUnitCode      { get; set; }
        public decimal  DepositQuantity             { get; set; }
        /// <summary>
        /// Weights, amounts and the integer attributes below are nullable, so an empty column
        /// leaves them null rather than zero.
        /// </summary>
        public decimal? GrossWeight                 { get; set; }
        public decimal? NetWeight                   { get; set; }
        public decimal? InsuranceAmount             { get; set; }
        public decimal? Price                       { get; set; }
        public decimal? Amount                      { get; set; }
        public string   Status                      { get; set; }
        public int?     EDIReference                { get; set; }
        public int?     Density                     { get; set; }
        public int?     MinTemp                     { get; set; }
        public int?     MaxTemp                     { get; set; }
        public string   Fragility                   { get; set; }
    }
}
