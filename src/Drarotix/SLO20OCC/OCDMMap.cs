/*
 * Binds OCDM properties to 39 CSV columns by position, counting up from 0 with each Map call, so
 * inserting a line shifts every later column. Amounts and the exchange rate carry fixed-point
 * formats. MaxDate and MaxHour use explicit date and time patterns with the default converter
 * rather than the custom converters attached in COCTMap.
 */
using CsvHelper.Configuration;

namespace CyroNor.Drarotix.SLO20OCC
{
    public sealed class OCDMMap : ClassMap<OCDM>
    {
        public OCDMMap()
        {
            var columnIndex = 0;
            Map(m => m.SegmentId).Index(columnIndex++);
            Map(m => m.DestinationCode).Index(columnIndex++);
            Map(m => m.DestinationName1).Index(columnIndex++);
            Map(m => m.DestinationName2).Index(columnIndex++);
            Map(m => m.DestinationAddress).Index(columnIndex++);
            Map(m => m.DestinationCap).Index(columnIndex++);
            Map(m => m.DestinationCity).Index(columnIndex++);
            Map(m => m.DestinationProvince).Index(columnIndex++);
            Map(m => m.DestinationCountry).Index(columnIndex++);
            Map(m => m.InvoiceCode).Index(columnIndex++);
            Map(m => m.DeliveryCode).Index(columnIndex++);
            Map(m => m.DeliveryName1).Index(columnIndex++);
            Map(m => m.DeliveryName2).Index(columnIndex++);
            Map(m => m.DeliveryAddress).Index(columnIndex++);
            Map(m => m.DeliveryCap).Index(columnIndex++);
            Map(m => m.DeliveryCity).Index(columnIndex++);
            Map(m => m.DeliveryProvince).Index(columnIndex++);
            Map(m => m.DeliveryCountry).Index(columnIndex++);
            Map(m => m.DivisionCode).Index(columnIndex++);
            // F6 gives six decimals for the exchange rate and F2 two for the check and order
            // amounts, so an OrderAmount of 150 is written as 150.00.
            Map(m => m.InvoiceExchangeRate).Index(columnIndex++).TypeConverterOption.Format("F6");
            Map(m => m.CheckAmount).Index(columnIndex++).TypeConverterOption.Format("F2");
            Map(m => m.OrderAmount).Index(columnIndex++).TypeConverterOption.Format("F2");
            Map(m => m.Code).Index(columnIndex++);
            Map(m => m.PaymentCode).Index(columnIndex++);
            Map(m => m.UdcNumber).Index(columnIndex++);
            Map(m => m.Appearance).Index(columnIndex++);
            Map(m => m.CarrierCode).Index(columnIndex++);
            Map(m => m.ServiceCode).Index(columnIndex++);
            Map(m => m.ReturnCode).Index(columnIndex++);
            // IsDateBlocking and ShouldPrintPrice go through the default nullable bool conversion,
            // with no format option.
            Map(m => m.IsDateBlocking).Index(columnIndex++);
            // MaxDate uses the eight-digit yyyyMMdd pattern and MaxHour the six-digit HHmmss
            // pattern, both without separators.
            Map(m => m.MaxDate).Index(columnIndex++).TypeConverterOption.Format("yyyyMMdd");
            Map(m => m.MaxHour).Index(columnIndex++).TypeConverterOption.Format("HHmmss");
            Map(m => m.ShouldPrintPrice).Index(columnIndex++);
            Map(m => m.TransactionType).Index(columnIndex++);
            Map(m => m.LineCode).Index(columnIndex++);
            Map(m => m.Tracking).Index(columnIndex++);
            Map(m => m.AdditionalProductDescription).Index(columnIndex++);
            Map(m => m.DocumentNumber).Index(columnIndex++);
            // DocumentDate has no format option, so it relies on the default DateTime conversion
            // under the configured culture.
            Map(m => m.DocumentDate).Index(columnIndex++);
        }
    }
}
