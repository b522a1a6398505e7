/*
 * Describes the destination and delivery segment as 39 positional columns, with a ClassMap that
 * binds each property to its index. The columns cover the destination party, the delivery party,
 * amounts, carrier and service codes, flags and the document reference. Both parties list name1,
 * name2, address, postal code, city, province and country in the same order, at 2–8 and 11–17,
 * after their codes at 1 and 10.
 */
using CsvHelper.Configuration;
using CsvHelper.Configuration.Attributes;
using System;

namespace CyroNor.Evrarex.SLO20OCC
{
    #region "OCDM"
    public class OCDM
    {
        public string SegmentId { get; set; }
        public string DestinationCode { get; set; }
        public string DestinationName1 { get; set; }
        public string DestinationName2 { get; set; }
        public string DestinationAddress { get; set; }
        public string DestinationCap { get; set; }
        public string DestinationCity { get; set; }
        public string DestinationProvince { get; set; }
        public string DestinationCountry { get; set; }
        public string InvoiceCode { get; set; }
        public string DeliveryCode { get; set; }
        public string DeliveryName1 { get; set; }
        public string DeliveryName2 { get; set; }
        public string DeliveryAddress { get; set; }
        public string DeliveryCap { get; set; }
        public string DeliveryCity { get; set; }
        public string DeliveryProvince { get; set; }
        public string DeliveryCountry { get; set; }
        public string DivisionCode { get; set; }
        public string InvoiceExchangeRate { get; set; }
        public decimal? CheckAmount { get; set; }
        public decimal? OrderAmount { get; set; }
        public string Code { get; set; }
        public string PaymentCode { get; set; }
        public int? UdcNumber { get; set; }
        public string Appearance { get; set; }
        public string CarrierCode { get; set; }
        public string ServiceCode { get; set; }
        public string ReturnCode { get; set; }
        public bool? IsDateBlocking { get; set; }
        public DateTime? MaxDate { get; set; }
        public DateTime? MaxHour { get; set; }
        public bool? ShouldPrintPrice { get; set; }
        public string TransactionType { get; set; }
        public string LineCode { get; set; }
        public string Tracking { get; set; }
        public string AdditionalProductDescription { get; set; }
        public string DocumentNumber { get; set; }
        public DateTime? DocumentDate { get; set; }
        public OCDM()
        {

        }

    }
    public sealed class OCDMMap : ClassMap<OCDM>
    {
        public OCDMMap()
        {
            // Indices follow declaration order, so adding a column in the middle means renumbering
            // every mapping after it.
            Map(m => m.SegmentId).Index(0);
            Map(m => m.DestinationCode).Index(1);
            Map(m => m.DestinationName1).Index(2);
            Map(m => m.DestinationName2).Index(3);
            Map(m => m.DestinationAddress).Index(4);
            Map(m => m.DestinationCap).Index(5);
            Map(m => m.DestinationCity).Index(6);
            Map(m => m.DestinationProvince).Index(7);
            Map(m => m.DestinationCountry).Index(8);
            Map(m => m.InvoiceCode).Index(9);
            Map(m => m.DeliveryCode).Index(10);
            Map(m => m.DeliveryName1).Index(11);
            Map(m => m.DeliveryName2).Index(12);
            Map(m => m.DeliveryAddress).Index(13);
            Map(m => m.DeliveryCap).Index(14);
            Map(m => m.DeliveryCity).Index(15);
            Map(m => m.DeliveryProvince).Index(16);
            Map(m => m.DeliveryCountry).Index(17);
            Map(m => m.DivisionCode).Index(18);
            Map(m => m.InvoiceExchangeRate).Index(19).TypeConverterOption.Format("F6");
            // Check and order amounts are written with two decimals, so 99.999 becomes 100.00.
            Map(m => m.CheckAmount).Index(20).TypeConverterOption.Format("F2");
            Map(m => m.OrderAmount).Index(21).TypeConverterOption.Format("F2");
            Map(m => m.Code).Index(22);
            Map(m => m.PaymentCode).Index(23);
            Map(m => m.UdcNumber).Index(24);
            Map(m => m.Appearance).Index(25);
            Map(m => m.CarrierCode).Index(26);
            Map(m => m.ServiceCode).Index(27);
            Map(m => m.ReturnCode).Index(28);
            // Boolean columns use CsvHelper's default Boolean conversion, and an empty field
            // becomes null because the properties are nullable.
            Map(m => m.IsDateBlocking).Index(29);
            // Unlike the header segment, these date and hour columns use CsvHelper's standard
            // DateTime conversion with the given format rather than the Evrarex converters.
            // MaxHour is a DateTime? whose time of day carries the value.
            Map(m => m.MaxDate).Index(30).TypeConverterOption.Format("yyyyMMdd");
            Map(m => m.MaxHour).Index(31).TypeConverterOption.Format("HHmmss");
            Map(m => m.ShouldPrintPrice).Index(32);
            Map(m => m.TransactionType).Index(33);
            Map(m => m.LineCode).Index(34);
            Map(m => m.Tracking).Index(35);
            Map(m => m.AdditionalProductDescription).Index(36);
            Map(m => m.DocumentNumber).Index(37);
            // DocumentDate has no format, so it is parsed and written in the culture's default
            // date pattern rather than yyyyMMdd.
            Map(m => m.DocumentDate).Index(38);
        }
    }
    #endregion
}
