/*
 * Holds one OCDM record: destination and delivery party details, invoice and order amounts,
 * carrier and service codes, delivery-date limits and document references. Every value-type
 * property here is nullable, so an empty column is read as null; all remaining fields are strings.
 * OCDMMap sets the column order, and that order follows the order of declaration here.
 */
using System;

namespace CyroNor.Drarotix.SLO20OCC
{
    public class OCDM
    {
        public string       SegmentId                       { get; set; }
        /// <summary>
        /// Destination and Delivery each have the same eight-field block (code, two names, address,
        /// Cap, city, province, country), in this order.
        /// </summary>
        public string       DestinationCode                 { get; set; }
        public string       DestinationName1                { get; set; }
        public string       DestinationName2                { get; set; }
        public string       DestinationAddress              { get; set; }
        public string       DestinationCap                  { get; set; }
        public string       DestinationCity                 { get; set; }
        public string       DestinationProvince             { get; set; }
        public string       DestinationCountry              { get; set; }
        public string       InvoiceCode                     { get; set; }
        public string       DeliveryCode                    { get; set; }
        public string       DeliveryName1                   { get; set; }
        public string       DeliveryName2                   { get; set; }
        public string       DeliveryAddress                 { get; set; }
        public string       DeliveryCap                     { get; set; }
        public string       DeliveryCity                    { get; set; }
        public string       DeliveryProvince                { get; set; }
        public string       DeliveryCountry                 { get; set; }
        public string       DivisionCode                    { get; set; }
        /// <summary>
        /// Kept as text, so the value keeps the form it had in the file.
        /// </summary>
        public string       InvoiceExchangeRate             { get; set; }
        public decimal?     CheckAmount                     { get; set; }
        public decimal?     OrderAmount                     { get; set; }
        public string       Code                            { get; set; }
        public string       PaymentCode                     { get; set; }
        public int?         UdcNumber                       { get; set; }
        public string       Appearance                      { get; set; }
        public string       CarrierCode                     { get; set; }
        public string       ServiceCode                     { get; set; }
        public string       ReturnCode                      { get; set; }
        /// <summary>
        /// Nullable flags: an empty column leaves them null, which is distinct from false.
        /// </summary>
        public bool?        IsDateBlocking                  { get; set; }
        /// <summary>
        /// The date and hour of this limit are separate DateTime? values, read with the yyyyMMdd
        /// and HHmmss patterns set in OCDMMap.
        /// </summary>
        public DateTime?    MaxDate                         { get; set; }
        public DateTime?    MaxHour                         { get; set; }
        public bool?        ShouldPrintPrice                { get; set; }
        public string       TransactionType                 { get; set; }
        public string       LineCode                        { get; set; }
        public string       Tracking                        { get; set; }
        public string       AdditionalProductDescription    { get; set; }
        public string       DocumentNumber                  { get; set; }
        public DateTime?    DocumentDate                    { get; set; }
    }
}
