/*
 * Reads an inbound SLO20OFC file back into one COFT header and a list of COFD detail lines. Read
 * delegates to _read, which registers a ClassMap per segment type, then reads the file record by
 * record and uses the first field to decide what kind of segment each record is. BGM and END
 * records are recognised but discarded, COFT records are mapped to COFT, and COFD records are kept
 * only when their Status is "V". Reading is synchronous and the file is closed before the result
 * is returned.
 */
using CsvHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CyroNor.Drarotix.SLO20OFC
{
    public class SLO20OFC 
    {
        /// <summary>
        /// All maps are registered up front because segment types are mixed in one file and
        /// GetRecord&lt;T&gt; picks the map for T as each record is read.
        /// </summary>
        private static (COFT coft, List<COFD> coftList) _read(string fileName)
        {
            using (var streamReader = new StreamReader(fileName))
            using (var csvReader = new CsvReader(streamReader, DrarotixUtils.CsvConfiguration))
            {
                csvReader.Context.RegisterClassMap<BGMMap>();
                csvReader.Context.RegisterClassMap<COFTMap>();
                csvReader.Context.RegisterClassMap<COFDMap>();
                csvReader.Context.RegisterClassMap<ENDMap>();

                // Stays null when the file has no COFT record, and callers receive that null in
                // the tuple.
                COFT coft = null;
                var cofdList = new List<COFD>();
                while (csvReader.Read())
                {
                    // A record whose first field matches none of the four cases falls through the
                    // switch and is ignored.
                    switch (csvReader.GetField(0))
                    {
                        case "COFT":
                            // When several COFT records are present, each overwrites the previous
                            // one, so the last one in the file is returned.
                            coft = csvReader.GetRecord<COFT>();
                            break;
                        case "COFD":
                            var cofd = csvReader.GetRecord<COFD>();
                            // Any other Status, including null, empty or lowercase "v", drops the
                            // record, since the comparison is exact and case-sensitive.
                            if (cofd.Status == "V")
                                cofdList.Add(cofd);
                            break;
                        case "BGM":
                            break;
                        case "END":
                            break;
                    }
                }

                // The list is never null; a file without kept COFD lines returns an empty list.
                return (coft, cofdList);
            }
        }

        /// <summary>
        /// Returns exactly what _read produces; errors from opening or parsing the file propagate
        /// to the caller.
        /// </summary>
        public static (COFT coft, List<COFD> cofdList) Read(string fileName)
        {
            return _read(fileName);
        }
    }

    /// <summary>
    /// Read-side header type with no constructor defaults; _read never maps a record to it, so its
    /// values are not returned.
    /// </summary>
    public class BGM
    {
        public string SegmentId { get; set; }
        public string MessageId { get; set; }
        public string SubjectId { get; set; }
        public string Subject2Id { get; set; }

        public BGM()
        {
        }
    }

    public sealed class BGMMap : CsvHelper.Configuration.ClassMap<BGM>
    {
        public BGMMap()
        {
            Map(m => m.SegmentId).Index(0);
            Map(m => m.MessageId).Index(1);
            Map(m => m.SubjectId).Index(2);
            Map(m => m.Subject2Id).Index(3);
        }
    }

    /// <summary>
    /// Confirmation header read by index across 29 columns; besides the order fields it carries
    /// request, done, transport and end date and time pairs plus DrarotixCode, Year and
    /// InternalOrder.
    /// </summary>
    public class COFT
    {
        public string SegmentId { get; set; }
        public string CustomerCode { get; set; }
        public string CustomerType { get; set; }
        public string OrderType { get; set; }
        public string TransactionType { get; set; }
        public string DocumentNumber { get; set; }
        public DateTime DocumentDate { get; set; }
        public string Priority { get; set; }
        public string SupplierCode { get; set; }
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
        public string DrarotixCode { get; set; }
        public int Year { get; set; }
        public int InternalOrder { get; set; }

        public COFT()
        {
        }
    }

    public sealed class COFTMap : CsvHelper.Configuration.ClassMap<COFT>
    {
        public COFTMap()
        {
            Map(m => m.SegmentId).Index(0);
            Map(m => m.CustomerCode).Index(1);
            Map(m => m.CustomerType).Index(2);
            Map(m => m.OrderType).Index(3);
            Map(m => m.TransactionType).Index(4);
            Map(m => m.DocumentNumber).Index(5);
            // Dates and times come in as separate yyyyMMdd and HHmmss columns and are parsed with
            // the Drarotix converters instead of the default DateTime conversion.
            Map(m => m.DocumentDate).Index(6).TypeConverterOption.Format("yyyyMMdd").TypeConverter<DrarotixDateConverter>();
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
            Map(m => m.RequestDate).Index(18).TypeConverterOption.Format("yyyyMMdd").TypeConverter<DrarotixDateConverter>();
            Map(m => m.RequestTime).Index(19).TypeConverterOption.Format("HHmmss").TypeConverter<DrarotixTimeConverter>();
            Map(m => m.DoneDate).Index(20).TypeConverterOption.Format("yyyyMMdd").TypeConverter<DrarotixDateConverter>();
            Map(m => m.DoneTime).Index(21).TypeConverterOption.Format("HHmmss").TypeConverter<DrarotixTimeConverter>();
            Map(m => m.TransportDate).Index(22).TypeConverterOption.Format("yyyyMMdd").TypeConverter<DrarotixDateConverter>();
            Map(m => m.TransportTime).Index(23).TypeConverterOption.Format("HHmmss").TypeConverter<DrarotixTimeConverter>();
            Map(m => m.EndDate).Index(24).TypeConverterOption.Format("yyyyMMdd").TypeConverter<DrarotixDateConverter>();
            Map(m => m.EndTime).Index(25).TypeConverterOption.Format("HHmmss").TypeConverter<DrarotixTimeConverter>();
            Map(m => m.DrarotixCode).Index(26);
            // Year and InternalOrder are plain int, so their columns must hold integers for
            // GetRecord<COFT> to succeed.
            Map(m => m.Year).Index(27);
            Map(m => m.InternalOrder).Index(28);
        }
    }
}
