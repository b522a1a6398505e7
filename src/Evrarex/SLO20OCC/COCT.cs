/*
 * Holds the order-header segment, 22 positional columns, and the map that reads or writes it.
 * Dates and times are kept as DateTime values. They pass through EvrarexDateConverter with
 * yyyyMMdd and EvrarexTimeConverter with HHmmss, while codes, types and notes stay strings.
 */
using CsvHelper.Configuration;
using CsvHelper.Configuration.Attributes;
using System;

namespace CyroNor.Evrarex.SLO20OCC
{
    #region "COCT"
    public class COCT
    {
        public string SegmentId { get; set; }
        public string CustomerCode { get; set; }
        public string CustomerType { get; set; }
        public string TransactionType { get; set; }
        public string DocumentNumber { get; set; }
        public DateTime DocumentDate { get; set; }
        public DateTime? IssueDate { get; set; }
        public string Priority { get; set; }
        public string DepositCode { get; set; }
        public string OrderType { get; set; }
        public string DeliveryType { get; set; }
        public string HeaderNotes { get; set; }
        public string GoodsNature { get; set; }
        public DateTime? RequestDate { get; set; }
        /// <summary>
        /// Time columns are also DateTime?, so a date and its time arrive as two separate values
        /// that a caller must combine.
        /// </summary>
        public DateTime? RequestTime { get; set; }
        public DateTime? ElaborationDate { get; set; }
        public DateTime? ElaborationTime { get; set; }
        public DateTime? ClosingDate { get; set; }
        public DateTime? ClosingTime { get; set; }
        public string EvrarexCode { get; set; }
        public int? OrderYear { get; set; }
        public int? OrderProgresive { get; set; }
        public COCT()
        {

        }
    }
    public sealed class COCTMap : ClassMap<COCT>
    {
        public COCTMap()
        {
            Map(m => m.SegmentId).Index(0);
            Map(m => m.CustomerCode).Index(1);
            Map(m => m.CustomerType).Index(2);
            Map(m => m.TransactionType).Index(3);
            Map(m => m.DocumentNumber).Index(4);
            // The format is attached along with the custom converter, so how yyyyMMdd is applied
            // depends on EvrarexDateConverter.
            Map(m => m.DocumentDate).Index(5).TypeConverterOption.Format("yyyyMMdd").TypeConverter<EvrarexDateConverter>();
            Map(m => m.IssueDate).Index(6).TypeConverterOption.Format("yyyyMMdd").TypeConverter<EvrarexDateConverter>();
            Map(m => m.Priority).Index(7);
            Map(m => m.DepositCode).Index(8);
            Map(m => m.OrderType).Index(9);
            Map(m => m.DeliveryType).Index(10);
            Map(m => m.HeaderNotes).Index(11);
            Map(m => m.GoodsNature).Index(12);
            Map(m => m.RequestDate).Index(13).TypeConverterOption.Format("yyyyMMdd").TypeConverter<EvrarexDateConverter>();
            // Each time column follows its date column: RequestDate at 13 with RequestTime at 14,
            // elaboration at 15 and 16, and closing at 17 and 18.
            Map(m => m.RequestTime).Index(14).TypeConverterOption.Format("HHmmss").TypeConverter<EvrarexTimeConverter>();
            Map(m => m.ElaborationDate).Index(15).TypeConverterOption.Format("yyyyMMdd").TypeConverter<EvrarexDateConverter>();
            Map(m => m.ElaborationTime).Index(16).TypeConverterOption.Format("HHmmss").TypeConverter<EvrarexTimeConverter>();
            Map(m => m.ClosingDate).Index(17).TypeConverterOption.Format("yyyyMMdd").TypeConverter<EvrarexDateConverter>();
            Map(m => m.ClosingTime).Index(18).TypeConverterOption.Format("HHmmss").TypeConverter<EvrarexTimeConverter>();
            Map(m => m.EvrarexCode).Index(19);
            Map(m => m.OrderYear).Index(20);
            Map(m => m.OrderProgresive).Index(21);
        }
    }
    #endregion
}
