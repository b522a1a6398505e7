/*
 * Defines the per-row detail record of the SLO20OFC layout and its 48-column CsvHelper map, with
 * indexes 0 to 47 following the property order. The class has no constructor or defaults, so each
 * column holds whatever the caller sets. Unset strings and nullable numbers come out as empty
 * fields, while non-nullable numbers come out as 0.
 */
using CsvHelper.Configuration;
using System;
using System.Linq.Expressions;

namespace CyroNor.Drarotix.SLO20OFC
{
    public class COFD
    {
        #region Properties

        public string SegmentId { get; set; }

        /// <summary>
        /// RowNumber is an int, so an unset row writes 0 rather than an empty field.
        /// </summary>
        public int RowNumber { get; set; }

        public string ProductCode { get; set; }

        public string Variant { get; set; }

        public string Sscc { get; set; }

        public string SerialNumber { get; set; }

        public string CustomsDepositId { get; set; }

        public string Lot { get; set; }

        public string AdditionalProductDescription { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public DateTime? ProductionDate { get; set; }

        /// <summary>
        /// Measure units come in triples of code, quantity and arrived quantity. The triple repeats
        /// for the main, alternative, base, box, corrugated, stock and customer units, and only the
        /// main unit uses whole-number quantities.
        /// </summary>
        public string MainMeasureUnitCode { get; set; }

        public int MainMeasureUnitQuantity { get; set; }

        public int MainMeasureUnitArrivedQuantity { get; set; }

        /// <summary>
        /// From the alternative unit onward, quantities are decimal, so fractional amounts keep
        /// their decimals in the file.
        /// </summary>
        public string AlternativeMeasureUnitCode { get; set; }

        public decimal AlternativeMeasureUnitQuantity { get; set; }

        public decimal AlternativeMeasureUnitArrivedQuantity { get; set; }

        public string BaseMeasureUnitCode { get; set; }

        public decimal BaseMeasureUnitQuantity { get; set; }

        public decimal BaseMeasureUnitArrivedQuantity { get; set; }

        public string BoxMeasureUnitCode { get; set; }

        public decimal BoxMeasureUnitQuantity { get; set; }

        public decimal BoxMeasureUnitArrivedQuantity { get; set; }

        public string CorrugatedMeasureUnitCode { get; set; }

        public decimal CorrugatedMeasureUnitQuantity { get; set; }

        public decimal CorrugatedMeasureUnitArrivedQuantity { get; set; }

        public string StockMeasureUnitCode { get; set; }

        public decimal StockMeasureUnitQuantity { get; set; }

        public decimal StockMeasureUnitArrivedQuantity { get; set; }

        public string CustomerMeasureUnitCode { get; set; }

        public decimal CustomerMeasureUnitQuantity { get; set; }

        public decimal CustomerMeasureUnitArrivedQuantity { get; set; }

        /// <summary>
        /// Gross weight and arrived gross weight are non-nullable and write 0 when unset. The
        /// nullable net weight, insurance and amount columns stay empty instead.
        /// </summary>
        public decimal GrossWeight { get; set; }

        public decimal? NetWeight { get; set; }

        public decimal? InsuranceAmount { get; set; }

        public decimal? Amount { get; set; }

        /// <summary>
        /// A null flag leaves the column empty; otherwise the boolean is written through
        /// CsvHelper's default conversion.
        /// </summary>
        public bool? IsBlocked { get; set; }

        /// <summary>
        /// Density, out-of-shape and out-of-weight are plain strings, so whatever text the caller
        /// sets is written unchanged.
        /// </summary>
        public string Density { get; set; }

        public string OutOfShape { get; set; }

        public string OutOfWeight { get; set; }

        public decimal ArrivedGrossWeight { get; set; }

        public decimal? ArrivedNetWeight { get; set; }

        public decimal? ArrivedInsuranceAmount { get; set; }

        public string Status { get; set; }

        public string Super { get; set; }

        /// <summary>
        /// The temperature bounds are nullable decimals and stay empty when unset.
        /// </summary>
        public decimal? MinTemperature { get; set; }

        public decimal? MaxTemperature { get; set; }

        public string Class { get; set; }

        #endregion Properties
    }

    /// <summary>
    /// Each Map call binds one property to a fixed column position. Inserting a field in the middle
    /// means renumbering every index after it to keep the layout.
    /// </summary>
    public sealed class COFDMap : ClassMap<COFD>
    {
        #region Constructors

        public COFDMap()
        {
            Map(m => m.SegmentId).Index(0);
            Map(m => m.RowNumber).Index(1);
            Map(m => m.ProductCode).Index(2);
            Map(m => m.Variant).Index(3);
            Map(m => m.Sscc).Index(4);
            Map(m => m.SerialNumber).Index(5);
            Map(m => m.CustomsDepositId).Index(6);
            Map(m => m.Lot).Index(7);
            Map(m => m.AdditionalProductDescription).Index(8);
            // Both date columns go through DrarotixDateConverter with an eight-digit
            // year-month-day format option; every other column uses CsvHelper's default
            // converters.
            Map(m => m.ExpirationDate).Index(9).TypeConverterOption.Format("yyyyMMdd").TypeConverter<DrarotixDateConverter>();
            Map(m => m.ProductionDate).Index(10).TypeConverterOption.Format("yyyyMMdd").TypeConverter<DrarotixDateConverter>();
            Map(m => m.MainMeasureUnitCode).Index(11);
            Map(m => m.MainMeasureUnitQuantity).Index(12);
            Map(m => m.MainMeasureUnitArrivedQuantity).Index(13);
            Map(m => m.AlternativeMeasureUnitCode).Index(14);
            Map(m => m.AlternativeMeasureUnitQuantity).Index(15);
            Map(m => m.AlternativeMeasureUnitArrivedQuantity).Index(16);
            Map(m => m.BaseMeasureUnitCode).Index(17);
            Map(m => m.BaseMeasureUnitQuantity).Index(18);
            Map(m => m.BaseMeasureUnitArrivedQuantity).Index(19);
            Map(m => m.BoxMeasureUnitCode).Index(20);
            Map(m => m.BoxMeasureUnitQuantity).Index(21);
            Map(m => m.BoxMeasureUnitArrivedQuantity).Index(22);
            Map(m => m.CorrugatedMeasureUnitCode).Index(23);
            Map(m => m.CorrugatedMeasureUnitQuantity).Index(24);
            Map(m => m.CorrugatedMeasureUnitArrivedQuantity).Index(25);
            Map(m => m.StockMeasureUnitCode).Index(26);
            Map(m => m.StockMeasureUnitQuantity).Index(27);
            Map(m => m.StockMeasureUnitArrivedQuantity).Index(28);
            Map(m => m.CustomerMeasureUnitCode).Index(29);
            Map(m => m.CustomerMeasureUnitQuantity).Index(30);
            Map(m => m.CustomerMeasureUnitArrivedQuantity).Index(31);
            Map(m => m.GrossWeight).Index(32);
            Map(m => m.NetWeight).Index(33);
            Map(m => m.InsuranceAmount).Index(34);
            Map(m => m.Amount).Index(35);
            Map(m => m.IsBlocked).Index(36);
            Map(m => m.Density).Index(37);
            Map(m => m.OutOfShape).Index(38);
            Map(m => m.OutOfWeight).Index(39);
            Map(m => m.ArrivedGrossWeight).Index(40);
            Map(m => m.ArrivedNetWeight).Index(41);
            Map(m => m.ArrivedInsuranceAmount).Index(42);
            Map(m => m.Status).Index(43);
            Map(m => m.Super).Index(44);
            Map(m => m.MinTemperature).Index(45);
            Map(m => m.MaxTemperature).Index(46);
            // Class occupies the last position, so any added column starts at index 48.
            Map(m => m.Class).Index(47);
        }

        #endregion Constructors
    }
}
