/*
 * Defines the CSV layout of the OCDM segment with CsvHelper. Each of the 39 properties gets a
 * fixed column index from 0 to 38 in declaration order, and number and date formats are set where
 * a field needs them.
 */
#region

using CsvHelper.Configuration;

#endregion

namespace CyroNor.Drarotix.SLO20OC {
    public sealed class OCDMMap : ClassMap<OCDM> {
        public OCDMMap() {
            // Column 0 carries the segment tag; when it is read, an empty field falls back to
            // "OCDM".
            Map(m => m.SegmentId).Index(0).Default("OCDM");
            Map(m => m.DestinationCode)
                .Index(1);
            Map(m => m.DestinationName1)
                .Index(2);
            Map(m => m.DestinationName2)
                .Index(3);
            Map(m => m.DestinationAddress)
                .Index(4);
            Map(m => m.DestinationCap)
                .Index(5);
            Map(m => m.DestinationCity)
                .Index(6);
            Map(m => m.DestinationProvince)
                .Index(7);
            Map(m => m.DestinationCountry)
                .Index(8);
            Map(m => m.InvoiceCode)
                .Index(9);
            Map(m => m.DeliveryCode)
                .Index(10);
            Map(m => m.DeliveryName1)
                .Index(11);
            Map(m => m.DeliveryName2)
                .Index(12);
            Map(m => m.DeliveryAddress)
                .Index(13);
            Map(m => m.DeliveryCap)
                .Index(14);
            Map(m => m.DeliveryCity)
                .Index(15);
            Map(m => m.DeliveryProvince)
                .Index(16);
            Map(m => m.DeliveryCountry)
                .Index(17);
            Map(m => m.DivisionCode)
                .Index(18);
            Map(m => m.InvoiceExchangeRate)
                .Index(19)
                .TypeConverterOption.Format("F6");
            // Amounts are written with two decimals, so 12.5 becomes "12.50" and 3 becomes "3.00";
            // a null amount gives an empty field.
            Map(m => m.CheckAmount)
                .Index(20)
                .TypeConverterOption.Format("F2");
            Map(m => m.OrderAmount)
                .Index(21)
                .TypeConverterOption.Format("F2");
            Map(m => m.Code)
                .Index(22);
            Map(m => m.PaymentCode)
                .Index(23);
            Map(m => m.UdcNumber)
                .Index(24);
            Map(m => m.Appearance)
                .Index(25);
            Map(m => m.CarrierCode)
                .Index(26);
            Map(m => m.ServiceCode)
                .Index(27);
            Map(m => m.ReturnCode)
                .Index(28);
            Map(m => m.IsDateBlocking)
                .Index(29);
            // Written as eight digits, four for the year and then two each for month and day, with
            // no separators.
            Map(m => m.MaxDate)
                .Index(30)
                .TypeConverterOption.Format("yyyyMMdd");
            // Only the time part of MaxHour is written, as six digits: hours on a 24-hour clock,
            // then minutes and seconds; its date part is dropped.
            Map(m => m.MaxHour)
                .Index(31)
                .TypeConverterOption.Format("HHmmss");
            Map(m => m.ShouldPrintPrice)
                .Index(32);
            Map(m => m.TransactionType)
                .Index(33);
            Map(m => m.LineCode)
                .Index(34);
            Map(m => m.Tracking)
                .Index(35);
            Map(m => m.AdditionalProductDescription)
                .Index(36);
            Map(m => m.DocumentNumber)
                .Index(37);
            // DocumentDate has no format set, so it is written in the converter's default date
            // form rather than the eight-digit form used for MaxDate.
            Map(m => m.DocumentDate)
                .Index(38);
        }
    }
}
