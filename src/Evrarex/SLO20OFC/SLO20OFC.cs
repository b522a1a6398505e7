/*
 * Reads a delimited file in which every row begins with a segment tag, and turns it into one order
 * header (COFT) plus its detail rows (COFD). CsvHelper class maps bind each column by position,
 * and the first column always holds the tag itself. The read loop checks that tag on every row and
 * picks the map for it. BGM and END rows are recognised but thrown away. The classes also carry a
 * MongoDB attribute, so stored documents that have extra fields still load.
 */
using ERP.Domain.Maps.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using CsvHelper;
using CsvHelper.Configuration;

using CsvHelper.Configuration.Attributes;
using MongoDB.Bson.Serialization.Attributes;
using EvrarexUtils = CyroNor.Evrarex.EvrarexUtils;
using static CyroNor.Evrarex.EvrarexUtils;
using CsvHelper.TypeConversion;

namespace CyroNor.Evrarex.SLO20OFC
{
    public class SLO20OFC
    {
        /// <summary>
        /// Reads the whole file in one forward pass and returns the header together with the
        /// filtered details. The header is null when no COFT row appears. The list is empty but
        /// never null when no detail row qualifies.
        /// </summary>
        private static (COFT, List<COFD>) _read(string fileName)
        {
            COFT cof = null;
            List<COFD> cofd = new List<COFD>();

            // The using blocks close the stream even if a row fails to convert. A path that does
            // not exist throws from the StreamReader constructor before any parsing starts.
            using (var reader = new StreamReader(fileName))
            using (var csv = new CsvReader(reader, EvrarexUtils.CsvConfiguration))
            {
                // All four maps are registered before the first Read. GetRecord<T> then finds the
                // map for each record type, so the maps decide the column order, not a header row.
                csv.Context.RegisterClassMap<BGMMap>();
                csv.Context.RegisterClassMap<COFTMap>();
                csv.Context.RegisterClassMap<COFDMap>();
                csv.Context.RegisterClassMap<ENDMap>();

                while (csv.Read())
                {
                    // Column 0 is the segment tag, matched exactly and case-sensitively. The
                    // switch has no default, so a row with any other tag is skipped without error.
                    switch (csv.GetField(0))
                    {
                        case "COFT":
                            // Each COFT row replaces the one before it. If a file holds two
                            // headers, only the later one is returned, while details from both are
                            // kept.
                            cof = csv.GetRecord<COFT>();
                            break;
                        case "COFD":
                            // The record is fully converted before the status check. A detail row
                            // with a bad number or date therefore throws even if it would have
                            // been filtered out.
                            COFD cofdRecord = csv.GetRecord<COFD>();

                            // Valorizzo solo quelle con status = V
                            if (cofdRecord.Status == "V")
                                cofd.Add(cofdRecord);

                            // The check is ordinal: a status of "v", " V" or an empty field leaves
                            // the row out.
                            break;
                        // BGM and END rows are read past without calling GetRecord, so their
                        // content is never converted or checked.
                        case "BGM":
                            break;
                        case "END":
                            break;
                    }
                }
            }

            return (cof, cofd);
        }

        /// <summary>
        /// Public entry point that just delegates to _read; it adds no checks of its own.
        /// </summary>
        public static (COFT, List<COFD>) Read(string fileName)
            => _read(fileName);
    }

    /// <summary>
    /// When a document is deserialized from MongoDB, fields with no matching property are ignored
    /// instead of raising an error.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class BGM
    {
        public string SegmentId { get; set; }
        public string MessageId { get; set; }
        public string SubjectId { get; set; }
        public string Subject2Id { get; set; }
    }

    /// <summary>
    /// Maps the four leading columns by position. _read registers this map but never materializes a
    /// BGM.
    /// </summary>
    public sealed class BGMMap : ClassMap<BGM>
    {
        public BGMMap()
        {
            Map(m => m.SegmentId).Index(0);
            Map(m => m.MessageId).Index(1);
            Map(m => m.SubjectId).Index(2);
            Map(m => m.Subject2Id).Index(3);
        }
    }

    [BsonIgnoreExtraElements]
    public class COFT
    {
        public string SegmentId { get; set; }

        public string CustomerCode { get; set; }

        public string CustomerType { get; set; }

        public string OrderType { get; set; }

        public string TransactionType { get; set; }
        public string DocumentNumber { get; set; }
        /// <summary>
        /// DocumentDate is not nullable, unlike the other dates, so this column must always yield a
        /// value through the date converter.
        /// </summary>
        public DateTime DocumentDate { get; set; }

        public string Priority { get; set; }
        public string SupplierCode { get; set; }
        /// <summary>
        /// Nullable, so CsvHelper's nullable handling can leave it null for an empty field, while
        /// Year and InternalOrder below need parsable integers.
        /// </summary>
        public int? UdcNumber { get; set; }
        public string Appearance { get; set; }
        public string CarrierCode { get; set; }
        public string DepositCode { get; set; }
        public string HeaderNotes { get; set; }
        public string GoodsNature { get; set; }
        public string BlockedGoods { get; set; }
        public bool? IsEditable { get; set; }
        public string AdditionalId { get; set; }
        public DateTime? RequestDate { get; set; }
        public DateTime? RequestTime { get; set; }
        public DateTime? DoneDate { get; set; }
        public DateTime? DoneTime { get; set; }
        public DateTime? TransportDate { get; set; }
        public DateTime? TransportTime { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime? EndTime { get; set; }
        public string EvrarexCode { get; set; }
        public int Year { get; set; }
        public int InternalOrder { get; set; }
    }

    /// <summary>
    /// Positions 0 to 28 must follow the column order of a COFT row. Inserting or removing a column
    /// shifts every later field onto the wrong property.
    /// </summary>
    public sealed class COFTMap : ClassMap<COFT>
    {
        public COFTMap()
        {
            Map(m => m.SegmentId).Index(0);
            Map(m => m.CustomerCode).Index(1);
            Map(m => m.CustomerType).Index(2);
            Map(m => m.OrderType).Index(3);
            Map(m => m.TransactionType).Index(4);
            Map(m => m.DocumentNumber).Index(5);
            // The format option gives EvrarexDateConverter an eight-digit pattern with the year
            // first. How it handles empty input is decided by that converter.
            Map(m => m.DocumentDate).Index(6).TypeConverterOption.Format("yyyyMMdd").TypeConverter<EvrarexDateConverter>();
            Map(m => m.Priority).Index(7);
            Map(m => m.SupplierCode).Index(8);
            Map(m => m.UdcNumber).Index(9);
            Map(m => m.Appearance).Index(10);
            Map(m => m.CarrierCode).Index(11);
            Map(m => m.DepositCode).Index(12);
            Map(m => m.HeaderNotes).Index(13);
            Map(m => m.GoodsNature).Index(14);
            Map(m => m.BlockedGoods).Index(15);
            Map(m => m.IsEditable).Index(16);
            Map(m => m.AdditionalId).Index(17);
            Map(m => m.RequestDate).Index(18).TypeConverterOption.Format("yyyyMMdd").TypeConverter<EvrarexDateConverter>();
            // Date and time travel in separate columns. Each time uses a six-digit
            // hours-minutes-seconds pattern through EvrarexTimeConverter and lands in its own
            // DateTime? property, apart from the matching date.
            Map(m => m.RequestTime).Index(19).TypeConverterOption.Format("HHmmss").TypeConverter<EvrarexTimeConverter>();
            Map(m => m.DoneDate).Index(20).TypeConverterOption.Format("yyyyMMdd").TypeConverter<EvrarexDateConverter>();
            Map(m => m.DoneTime).Index(21).TypeConverterOption.Format("HHmmss").TypeConverter<EvrarexTimeConverter>();
            Map(m => m.TransportDate).Index(22).TypeConverterOption.Format("yyyyMMdd").TypeConverter<EvrarexDateConverter>();
            Map(m => m.TransportTime).Index(23).TypeConverterOption.Format("HHmmss").TypeConverter<EvrarexTimeConverter>();
            Map(m => m.EndDate).Index(24).TypeConverterOption.Format("yyyyMMdd").TypeConverter<EvrarexDateConverter>();
            Map(m => m.EndTime).Index(25).TypeConverterOption.Format("HHmmss").TypeConverter<EvrarexTimeConverter>();
            Map(m => m.EvrarexCode).Index(26);
            Map(m => m.Year).Index(27);
            Map(m => m.InternalOrder).Index(28);
        }
    }

    /// <summary>
    /// One detail line of the order. The quantities come in pairs, ordered and arrived, for each
    /// measure unit.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class COFD
    {
        public string SegmentId { get; set; }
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
        public string MainMeasureUnitCode { get; set; }
        /// <summary>
        /// The main-unit quantities are int while every other quantity is decimal. Text with a
        /// decimal part in these two columns fails conversion.
        /// </summary>
        public int MainMeasureUnitQuantity { get; set; }
        public int MainMeasureUnitArrivedQuantity { get; set; }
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
        public decimal GrossWeight { get; set; }
        public decimal? NetWeight { get; set; }
        public decimal? InsuranceAmount { get; set; }
        public decimal? Amount { get; set; }
        public bool? IsBlocked { get; set; }
        public string Density { get; set; }
        public string OutOfShape { get; set; }
        public string OutOfWeight { get; set; }
        public decimal ArrivedGrossWeight { get; set; }
        public decimal? ArrivedNetWeight { get; set; }
        public decimal? ArrivedInsuranceAmount { get; set; }
        /// <summary>
        /// Read from column 43. _read keeps only rows where this is exactly "V".
        /// </summary>
        public string Status { get; set; }
        public string Super { get; set; }
        public decimal? MinTemperature { get; set; }
        public decimal? MaxTemperature { get; set; }
        public string Class { get; set; }

    }

    /// <summary>
    /// Covers positions 0 to 47, 48 columns in all. Each unit comes as a code followed by its two
    /// quantities, from index 11 to 31.
    /// </summary>
    public sealed class COFDMap : ClassMap<COFD>
    {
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
            // Expiration and production dates use the same eight-digit converter setup as the
            // header dates. Detail rows have no time columns.
            Map(m => m.ExpirationDate).Index(9).TypeConverterOption.Format("yyyyMMdd").TypeConverter<EvrarexDateConverter>();
            Map(m => m.ProductionDate).Index(10).TypeConverterOption.Format("yyyyMMdd").TypeConverter<EvrarexDateConverter>();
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
            // Status sits at index 43, the position that the filter in _read depends on.
            Map(m => m.Status).Index(43);
            Map(m => m.Super).Index(44);
            Map(m => m.MinTemperature).Index(45);
            Map(m => m.MaxTemperature).Index(46);
            Map(m => m.Class).Index(47);
        }
    }

    /// <summary>
    /// The END row carries only its tag, and the read loop never converts it.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class END
    {
        public string SegmentId { get; set; }
    }

    public sealed class ENDMap : ClassMap<END>
    {
        public ENDMap()
        {
            Map(m => m.SegmentId).Index(0);
        }
    }
}
