/*
 * Binds COCD properties to CSV columns by position. A counter increments after each Map call, so
 * SegmentId is column 0 and Fragility is column 33, and inserting or removing a line renumbers
 * every column after it. Decimal fields carry a fixed-point format that sets how many decimals are
 * written, while text and integer fields use the default conversion.
 */
using CsvHelper.Configuration;

namespace CyroNor.Drarotix.SLO20OCC
{
    public sealed class COCDMap : ClassMap<COCD>
    {
        public COCDMap()
        {
            var columnIndex = 0;
            Map(m => m.SegmentId).Index(columnIndex++);
            Map(m => m.RowNumber).Index(columnIndex++);
            Map(m => m.ProductCode).Index(columnIndex++);
            Map(m => m.Variant).Index(columnIndex++);
            Map(m => m.Sscc).Index(columnIndex++);
            Map(m => m.SerialNumber).Index(columnIndex++);
            Map(m => m.CustomsDepositId).Index(columnIndex++);
            Map(m => m.Lot).Index(columnIndex++);
            Map(m => m.AdditionalProductDescription).Index(columnIndex++);
            Map(m => m.MainMeasureUnitCode).Index(columnIndex++);
            // F3 writes three decimals, so a MainQuantity of 12.5 becomes 12.500 and 7 becomes
            // 7.000; the decimal separator follows the configured culture.
            Map(m => m.MainQuantity).Index(columnIndex++).TypeConverterOption.Format("F3");
            Map(m => m.AlternativeMeasureUnitCode).Index(columnIndex++);
            Map(m => m.AlternativeQuantity).Index(columnIndex++).TypeConverterOption.Format("F3");
            Map(m => m.BaseMeasureUnitCode).Index(columnIndex++);
            Map(m => m.BaseQuantity).Index(columnIndex++).TypeConverterOption.Format("F3");
            Map(m => m.PackMeasureUnitCode).Index(columnIndex++);
            Map(m => m.PackQuantity).Index(columnIndex++).TypeConverterOption.Format("F3");
            Map(m => m.FoldingCartonMeasureUnitCode).Index(columnIndex++);
            Map(m => m.FoldingCartonQuantity).Index(columnIndex++).TypeConverterOption.Format("F3");
            Map(m => m.StockMeasureUnitCode).Index(columnIndex++);
            Map(m => m.StockQuantity).Index(columnIndex++).TypeConverterOption.Format("F3");
            Map(m => m.DepositMeasureUnitCode).Index(columnIndex++);
            Map(m => m.DepositQuantity).Index(columnIndex++).TypeConverterOption.Format("F3");
            Map(m => m.GrossWeight).Index(columnIndex++).TypeConverterOption.Format("F3");
            // NetWeight alone uses five decimals, so 0.25 is written as 0.25000, while GrossWeight
            // above keeps three.
            Map(m => m.NetWeight).Index(columnIndex++).TypeConverterOption.Format("F5");
            // The monetary fields use two decimals, so an Amount of 3.456 is written as 3.46 after
            // rounding.
            Map(m => m.InsuranceAmount).Index(columnIndex++).TypeConverterOption.Format("F2");
            Map(m => m.Price).Index(columnIndex++).TypeConverterOption.Format("F2");
            Map(m => m.Amount).Index(columnIndex++).TypeConverterOption.Format("F2");
            Map(m => m.Status).Index(columnIndex++);
            // The integer columns from here to the end have no format option and rely on the
            // default nullable int conversion.
            Map(m => m.EDIReference).Index(columnIndex++);
            Map(m => m.Density).Index(columnIndex++);
            Map(m => m.MinTemp).Index(columnIndex++);
            Map(m => m.MaxTemp).Index(columnIndex++);
            Map(m => m.Fragility).Index(columnIndex++);
        }
    }
}
