/*
 * Maps an OCD record to a CsvHelper row of 21 fixed-position columns. Each column's position comes
 * from its Index call, not from property order.
 */
namespace CyroNor.Evrarex.SLO20OC;

using CsvHelper.Configuration;

public sealed class OCDMap : ClassMap<OCD>
{
    public OCDMap()
    {
        // Column 0 carries the segment tag, and an empty field read back becomes OCD.
        this.Map(m => m.SegmentId).Index(0).Default("OCD");
        this.Map(m => m.RowNumber).Index(1);
        this.Map(m => m.ProductCode).Index(2);
        this.Map(m => m.Variant).Index(3);
        this.Map(m => m.Sscc).Index(4);
        this.Map(m => m.SerialNumber).Index(5);
        this.Map(m => m.CustomsDepositId).Index(6);
        this.Map(m => m.Lot).Index(7);
        this.Map(m => m.AdditionalProductDescription).Index(8);
        this.Map(m => m.PalletType).Index(9);
        // An empty field read back becomes 1.
        this.Map(m => m.MeasureUnitQuantity).Index(10).Default(1);
        // For numeric values, these format strings fix the decimal places on write, so F3 turns
        // 2.5 into 2.500.
        this.Map(m => m.Quantity).Index(11).TypeConverterOption.Format("F3");
        this.Map(m => m.GrossWeight).Index(12).TypeConverterOption.Format("F3");
        // Net weight keeps five decimals, so 0.1234567 is written as 0.12346.
        this.Map(m => m.NetWeight).Index(13).TypeConverterOption.Format("F5");
        this.Map(m => m.InsuranceAmount).Index(14).TypeConverterOption.Format("F2");
        this.Map(m => m.Price).Index(15).TypeConverterOption.Format("F2");
        this.Map(m => m.Code).Index(16);
        this.Map(m => m.Amount).Index(17).TypeConverterOption.Format("F2");
        this.Map(m => m.FoldingCartonNumber).Index(18);
        this.Map(m => m.FoldingCartonBarcode).Index(19);
        this.Map(m => m.RequestType).Index(20);
    }
}
