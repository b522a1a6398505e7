/*
 * Models the OCDM header segment of the file. The constructor fills only the destination block and
 * fits each text to a fixed width, and OCDMMap gives every property its column from 0 to 38.
 * Delivery, amount, date and flag properties stay null until the caller sets them.
 */
#region

using System;

#endregion

namespace CyroNor.Drarotix.SLO20OC {
    public class OCDM {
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

        /// <summary>
        /// Takes the destination block only; each field except the code is padded with spaces or
        /// cut to its width so that the columns line up.
        /// </summary>
        public OCDM(string destinationCode,
                    string destinationName1,
                    string destinationName2,
                    string destinationAddress,
                    string destinationCap,
                    string destinationCity,
                    string destinationProvince,
                    string destinationCountry) {
            SegmentId = "OCDM";
            // The code is copied as given, with no width applied.
            DestinationCode = destinationCode;
            // Name1 is required: unlike the fields after it, a null value throws here rather than
            // passing through.
            DestinationName1 = destinationName1.PadRight(35).Substring(0, 35);
            // The ?. chain leaves a null argument null, so the column is written empty instead of
            // as 35 spaces.
            DestinationName2 = destinationName2?.PadRight(35).Substring(0, 35);
            DestinationAddress = destinationAddress?.PadRight(35).Substring(0, 35);
            DestinationCap = destinationCap?.PadRight(8).Substring(0, 8);
            DestinationCity = destinationCity?.PadRight(25).Substring(0, 25);
            // Province is fixed at two characters: "ABC" becomes "AB" and "A" becomes "A ".
            DestinationProvince = destinationProvince?.PadRight(2).Substring(0, 2);
            DestinationCountry = destinationCountry?.PadRight(20).Substring(0, 20);
        }
    }
}
