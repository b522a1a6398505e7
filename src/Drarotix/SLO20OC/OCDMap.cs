/*
 * Defines the CSV layout of the OCD row segment with CsvHelper. Its 21 properties go into columns
 * 0 to 20 in declaration order, and decimal places are fixed for each quantity, weight and money
 * field.
 */
#region

using CsvHelper.Configuration;

#endregion

namespace CyroNor.Drarotix.SLO20OC {
    public sealed class OCDMap : ClassMap<OCD> {
        public OCDMap() {
            // When it is read, an empty segment tag becomes "OCD".
            Map(m => m.SegmentId).Index(0).Default("OCD");
            Map(m => m.RowNumber).Index(1);
            Map(m => m.ProductCode).Index(2);
            Map(m => m.Variant).Index(3);
            Map(m => m.Sscc).Index(4);
            Map(m => m.SerialNumber).Index(5);
            Map(m => m.CustomsDepositId).Index(6);
            Map(m => m.Lot).Index(7);
            Map(m => m.AdditionalProductDescription).Index(8);
            Map(m => m.PalletType).Index(9);
            // When it is read, an empty field becomes 1 rather than 0.
            Map(m => m.MeasureUnitQuantity).Index(10).Default(1);
            // Quantity keeps three decimals, so 2 is written as "2.000".
            Map(m => m.Quantity)
                .Index(11)
                .TypeConverterOption.Format("F3");
            Map(m => m.GrossWeight)
                .Index(12)
                .TypeConverterOption.Format("F3");
            // Net weight keeps five decimals, so 1.5 is written as "1.50000".
            Map(m => m.NetWeight)
                .Index(13)
                .TypeConverterOption.Format("F5");
            Map(m => m.InsuranceAmount)
                .Index(14)
                .TypeConverterOption.Format("F2");
            Map(m => m.Price)
                .Index(15)
                .TypeConverterOption.Format("F2");
            Map(m => m.Code).Index(16);
            Map(m => m.Amount)
                .Index(17)
                .TypeConverterOption.Format("F2");
            Map(m => m.FoldingCartonNumber).Index(18);
            Map(m => m.FoldingCartonBarcode).Index(19);
            Map(m => m.RequestType).Index(20);
        }
    }
}
