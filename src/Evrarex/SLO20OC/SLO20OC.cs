/*
 * Builds the SLO20OC outbound CSV for a trip and returns the written file path with the deposit
 * code taken from the data. Write passes straight to _write, which writes one BGM header record,
 * then, for each group of the trip's warehouse rows, an OCT header, an OCDM destination record and
 * one OCD record per row, and ends with an END record. The helpers _getOCT, _getOCDM and _getOCD
 * each turn database rows into one record object. The ClassMap classes fix column order and date
 * formats, while the record constructors set constant segment values and pad or cut text to fixed
 * widths.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ERP.Database;
using System.Threading.Tasks;
using System;
using System.Linq;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using ERP.Attachments;
using ERP.Database;
using ERP.Domain.Utilities.MathExtensions;
using ERP.Domain.Utilities.StringUtilities;
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.Configuration;
using System.IO;
using System.Data.Entity;
using static MongoDB.Driver.WriteConcern;
using ERP.Domain;
using System.ComponentModel;

namespace CyroNor.Evrarex.SLO20OC
{
    public class SLO20OC
    {
        /// <summary>
        /// Writes the whole file in one pass and returns its path plus the first non-empty OCT
        /// deposit code seen; if no group yields one, the returned code stays string.Empty. The
        /// file is named after the trip's document number under the "SLO20OC" attachment folder,
        /// and StreamWriter replaces any file already at that path.
        /// </summary>
        private static async Task<(string filePath, string depositCode)> _write(ErpDatabaseContainer dbContext, Trip trip)
        {
            var filePath = Path.Combine(EvrarexManager.AttachmentPath, "SLO20OC", trip.DocumentNumber + ".csv");
            var depositCode = string.Empty;
            // Disposing the writers at the end of the using blocks flushes the CSV to disk, and
            // this also happens when an exception leaves the method partway through.
            using(var writer = new StreamWriter(filePath))
            {
                using(var csv = new CsvWriter(writer, EvrarexUtils.CsvConfiguration))
                {
                    // A class map is registered before each kind of record is written, so that
                    // record is laid out with its own column order and formats.
                    csv.Context.RegisterClassMap<BGMMap>();
                    var bgmItem = new BGM();
                    csv.WriteRecord(bgmItem);
                    csv.NextRecord();

                    // Only rows whose DepositId is in this list, and that are not deleted, are
                    // exported; rows stored at other deposits are left out of the file.
                    var depositIds = await EvrarexManager.GetDepositIds(dbContext);
                    // Rows sharing holder deposit, destination and plant form one order. For
                    // example, three rows to the same destination produce one OCT, one OCDM and
                    // three OCD records.
                    var tripRowGroups = trip.TripRows.Where(x => !x.IsDeleted && depositIds.Contains(x.DepositId)).GroupBy(x => new { x.HolderDepositId, x.DestinationId, x.PlantId });
                    foreach(var tripRowGroup in tripRowGroups)
                    {
                        csv.Context.RegisterClassMap<OCTMap>();
                        // The header and destination are built from the group's first row only;
                        // every row in a group shares HolderDepositId, DestinationId and PlantId,
                        // but the deposit used for the IDEvrarex lookup comes from that first row
                        // as well.
                        var octItem = _getOCT(dbContext, trip, tripRowGroup.First());
                        csv.WriteRecord(octItem);
                        csv.NextRecord();

                        // Only the first group's non-empty deposit code is kept, so later groups
                        // cannot change the code returned to the caller.
                        if (string.IsNullOrEmpty(depositCode))
                        {
                            depositCode = octItem.DepositCode;
                        }

                        csv.Context.RegisterClassMap<OCDMMap>();
                        // The destination record is built from the group's first row, which is
                        // enough because the grouping key holds every field _getOCDM reads.
                        var ocdmItem = _getOCDM(dbContext, tripRowGroup.First());
                        csv.WriteRecord(ocdmItem);
                        csv.NextRecord();

                        csv.Context.RegisterClassMap<OCDMap>();
                        // ToList materialises the group once before the OCD records are written.
                        foreach(var tripRow in tripRowGroup.ToList())
                        {
                            var ocdItem = _getOCD(dbContext, tripRow);
                            csv.WriteRecord(ocdItem);
                            csv.NextRecord();
                        }
                    }

                    // The END record closes the file and is written once, after all groups.
                    csv.Context.RegisterClassMap<ENDMap>();
                    var endItem = new END();
                    csv.WriteRecord(endItem);

                    return (filePath, depositCode);
                }
            }
        }
        /// <summary>
        /// Builds the order header for one group. Its document number is the trip number plus a
        /// suffix, and its date is the trip's transport date.
        /// </summary>
        private static OCT _getOCT(ErpDatabaseContainer dbContext, Trip trip, TripRow tripRow)
        {
            // The deposit code sent to the warehouse is the value of the "IDEvrarex" additional
            // field on the row's deposit; when that field is absent the value is null and the OCT
            // deposit column is left empty.
            var bookingNumber = dbContext.AdditionalFields.Where(x => x.RecordId == tripRow.DepositId && x.AdditionalFieldDefinition.Name == "IDEvrarex" && x.AdditionalFieldDefinition.Table.Name == "Deposits" && !x.IsDeleted).Select(x => x.Value).FirstOrDefault();
            var documentNumber = trip.DocumentNumber;

            // The suffix follows the same priority as _getOCDM: holder deposit first, then plant,
            // then destination. This keeps the header and destination record of a group in
            // agreement. For example, trip "T100" whose row has a holder deposit with code "D7"
            // gives "T100_D7". The referenced record must exist, because First throws when nothing
            // matches.
            if (!tripRow.HolderDepositId.IsNullOrZero())
            {
                var holderDeposit = dbContext.Deposits.Where(x => x.Id == tripRow.HolderDepositId).First();
                documentNumber += $"_{holderDeposit.Code}";
            }
            else if (!tripRow.PlantId.IsNullOrZero())
            {
                var plant = dbContext.Plants.Where(x => x.Id == tripRow.PlantId).First();
                documentNumber += $"_{plant.Code}";
            }
            else
            {
                var destination = dbContext.Destinations.Where(x => x.Id == tripRow.DestinationId).First();
                documentNumber += $"_{destination.Code}";
            }

            var documentDate = trip.TransportDateTime;
            var depositCode = bookingNumber;

            return new OCT(documentNumber, documentDate, depositCode);
        }
        /// <summary>
        /// Returns the destination record for a group using the same holder deposit, then plant,
        /// then destination priority as _getOCT. A deposit has no second name, so that column is
        /// sent as an empty string. City, province and country are read through null-conditional
        /// chains, so any missing link leaves that column null instead of throwing.
        /// </summary>
        private static OCDM _getOCDM(ErpDatabaseContainer dbContext, TripRow tripRow)
        {
            if (!tripRow.HolderDepositId.IsNullOrZero())
            {
                var deposit = dbContext.Deposits.Where(x => x.Id == tripRow.HolderDepositId).First();

                var destinationCode = deposit.Code;
                var destinationName1 = deposit.Description;
                var destinationName2 = "";
                var destinationAddress = deposit.Address;
                var destinationCap = deposit.Cap;
                var destinationCity = deposit.City?.Name;
                var destinationProvince = deposit.City?.Province?.Code;
                var destinationCountry = deposit.City?.Province?.Region?.Country?.Code;

                return new OCDM(destinationCode, destinationName1, destinationName2, destinationAddress, destinationCap, destinationCity, destinationProvince, destinationCountry);
            }
            else if (!tripRow.PlantId.IsNullOrZero())
            {
                var plant = dbContext.Plants.Where(x => x.Id == tripRow.PlantId).First();
                var destinationCode = plant.Code;
                var destinationName1 = plant.Name1;
                var destinationName2 = plant.Name2;
                var destinationAddress = plant.Address;
                var destinationCap = plant.Cap;
                var destinationCity = plant.City?.Name;
                var destinationProvince = plant.City?.Province?.Code;
                var destinationCountry = plant.City?.Province?.Region?.Country?.Code;

                return new OCDM(destinationCode, destinationName1, destinationName2, destinationAddress, destinationCap, destinationCity, destinationProvince, destinationCountry);
            }
            else
            {
                var destination = dbContext.Destinations.Where(x => x.Id == tripRow.DestinationId).First();
                var destinationCode = destination.Code;
                var destinationName1 = destination.Name1;
                var destinationName2 = destination.Name2;
                var destinationAddress = destination.Address;
                var destinationCap = destination.Cap;
                var destinationCity = destination.City?.Name;
                var destinationProvince = destination.City?.Province?.Code;
                var destinationCountry = destination.City?.Province?.Region?.Country?.Code;

                return new OCDM(destinationCode, destinationName1, destinationName2, destinationAddress, destinationCap, destinationCity, destinationProvince, destinationCountry);
            }
        }
        /// <summary>
        /// Builds one detail record for a trip row. Product and reference come from the delivery's
        /// sales order row when there is one, otherwise from its production order row.
        /// </summary>
        private static OCD _getOCD(ErpDatabaseContainer dbContext, TripRow tripRow)
        {
            var product = tripRow.Delivery.SalesOrderRow != null ? tripRow.Delivery.SalesOrderRow.Product : tripRow.Delivery.ProductionOrderRow.Product;
            // RowNumber is shifted by one and printed with two digits. For example, order "SO45"
            // with RowNumber 2 becomes "SO45.03".
            var documentNumber = tripRow.Delivery.SalesOrderRow != null ? $"{tripRow.Delivery.SalesOrderRow.Order.DocumentNumber}.{tripRow.Delivery.SalesOrderRow.RowNumber + 1:00}" : $"{ tripRow.Delivery.ProductionOrderRow.Order.DocumentNumber}.{ tripRow.Delivery.ProductionOrderRow.RowNumber + 1:00}";

            // The product code sent is the product group code followed directly by the product
            // code, with no separator.
            var productCode = product.ProductGroup.Code + product.Code;
            // The order reference is used as the lot only when the material's product type is
            // named "Prodotto Finito"; for other types the lot is empty.
            var lotCode = product.ProductGroup.Material.ProductTypeIdComboBoxItem.Name == "Prodotto Finito" ? documentNumber : "";
            // Material type "Carta in Bobina" is sent as pallet type "BB", and every other type as
            // "PL".
            var palletType = product.ProductGroup.Material.ProductTypeIdComboBoxItem.Name == "Carta in Bobina" ? "BB" : "PL";
            // The unit count comes first from the row's own UdcNumber. When that is null or zero
            // it is derived from the BOM pallet quantity, and when that also gives zero it is set
            // to 999, so the OCD unit count is never zero.
            var udcNumber = tripRow.UdcNumber ?? 0;
            if (((int?)udcNumber).IsNullOrZero())
                udcNumber = _getPalletNumber(dbContext, tripRow.ShippingQuantity, tripRow.Delivery);
            if (((int?)udcNumber).IsNullOrZero())
                udcNumber = 999;

            return new OCD(productCode, lotCode, palletType, tripRow.ShippingQuantity, udcNumber);
        }
        /// <summary>
        /// Estimates how many pallets a quantity needs by dividing it by the routing's
        /// QuantityPerPallet and rounding up. For example, 250 with 100 per pallet gives
        /// Math.Ceiling(2.5) = 3. It returns 0 when the delivery has no product, when the product
        /// has no non-deleted BOM component, or when the routing's per-pallet quantity is null or
        /// zero, which also avoids dividing by zero.
        /// </summary>
        private static int _getPalletNumber(ErpDatabaseContainer dbContext, decimal quantity, Delivery delivery)
        {
            var productId = 0;
            // A sales order row takes precedence over a production order row. If neither id is
            // set, productId stays 0 and the method returns 0.
            if (!delivery.SalesOrderRowId.IsNullOrZero())
            {
                productId = delivery.SalesOrderRow.ProductId;
            }
            else if (!delivery.ProductionOrderRowId.IsNullOrZero())
            {
                productId = delivery.ProductionOrderRow.ProductId;
            }

            if(!((int?)productId).IsNullOrZero())
            {
                // Only the first matching BOM component is used. BomRouting is loaded eagerly so
                // QuantityPerPallet can be read, and AsNoTracking keeps the context from tracking
                // the entity.
                var bomComponent = dbContext.BomComponents.Include("BomRouting").Where(x => x.ProductId == productId && !x.IsDeleted).AsNoTracking().FirstOrDefault();
                if(bomComponent != null)
                {
                    if (bomComponent.BomRouting.QuantityPerPallet.IsNullOrZero())
                        return 0;

                    return Convert.ToInt32(Math.Ceiling(quantity / bomComponent.BomRouting.QuantityPerPallet.Value));
                }
                else
                    return 0;
            }
            else
                return 0;
        }

        /// <summary>
        /// The only public entry point. It awaits _write and hands back the file path and deposit
        /// code unchanged.
        /// </summary>
        public static async Task<(string filePath, string depositCode)> Write(ErpDatabaseContainer dbContext, Trip trip)
        {
            return await _write(dbContext, trip);
        }

    }
    /// <summary>
    /// Header record of the file: the segment tag, the message name "SLO20OC" and the configured
    /// customer code in both subject columns.
    /// </summary>
    public class BGM
    {
        public string SegmentId { get; set; }
        public string MessageId { get; set; }
        public string SubjectId { get; set; }
        public string Subject2Id { get; set; }

        public BGM()
        {
            SegmentId = "BGM";
            MessageId = "SLO20OC";
            SubjectId = EvrarexManager.CustomerCode;
            Subject2Id = EvrarexManager.CustomerCode;
        }
    }
    /// <summary>
    /// Places the four BGM fields in columns 0 to 3.
    /// </summary>
    public sealed class BGMMap : ClassMap<BGM>
    {
        public BGMMap()
        {
            Map(m => m.SegmentId).Index(0).Default("BGM");
            Map(m => m.MessageId).Index(1).Default("SLO20OC");
            Map(m => m.SubjectId).Index(2).Default(EvrarexManager.CustomerCode);
            Map(m => m.Subject2Id).Index(3).Default(EvrarexManager.CustomerCode);
        }
    }
    /// <summary>
    /// Order header record. Only the constant fields, document number, document date and deposit
    /// code are filled; every other property stays null and is written as an empty column.
    /// </summary>
    public class OCT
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
        public string RequestType { get; set; }
        public DateTime? RequestDate { get; set; }
        public DateTime? RequestTime { get; set; }
        public OCT(string documentNumber, DateTime documentDate, string depositCode)
        {
            SegmentId = "OCT";
            CustomerCode = EvrarexManager.CustomerCode;
            CustomerType = "ST";
            TransactionType = "OC";
            // The document number is padded or cut to exactly 20 characters. For example,
            // "T100_D7" gains 13 trailing spaces, and a 25-character number loses its last 5.
            DocumentNumber = documentNumber.PadRight(20).Substring(0, 20);
            DocumentDate = documentDate;
            // The deposit code is cut or padded to 2 characters. A null code stays null, so its
            // column is written empty.
            DepositCode = depositCode?.PadRight(2).Substring(0, 2);
        }
    }
    /// <summary>
    /// Fixes the 16 OCT columns. Dates are written as yyyyMMdd and the request time as HHmmss.
    /// </summary>
    public sealed class OCTMap : ClassMap<OCT>
    {
        public OCTMap()
        {
            Map(m => m.SegmentId).Index(0).Default("OCT");
            Map(m => m.CustomerCode).Index(1).Default(EvrarexManager.CustomerCode);
            Map(m => m.CustomerType).Index(2).Default("ST");
            Map(m => m.TransactionType).Index(3).Default("OC");
            Map(m => m.DocumentNumber).Index(4);
            Map(m => m.DocumentDate).Index(5).TypeConverterOption.Format("yyyyMMdd");
            Map(m => m.IssueDate).Index(6).TypeConverterOption.Format("yyyyMMdd");
            Map(m => m.Priority).Index(7);
            Map(m => m.DepositCode).Index(8);
            Map(m => m.OrderType).Index(9);
            Map(m => m.DeliveryType).Index(10);
            Map(m => m.HeaderNotes).Index(11);
            Map(m => m.GoodsNature).Index(12);
            Map(m => m.RequestType).Index(13);
            Map(m => m.RequestDate).Index(14).TypeConverterOption.Format("yyyyMMdd");
            Map(m => m.RequestTime).Index(15).TypeConverterOption.Format("HHmmss");
        }
    }
    /// <summary>
    /// Destination record of an order. The constructor fills only the destination block and leaves
    /// the invoice, delivery, amount and other columns null.
    /// </summary>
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
        public OCDM(string destinationCode, string destinationName1,string destinationName2, string destinationAddress, string destinationCap, string destinationCity, string destinationProvince, string destinationCountry)
        {
            SegmentId = "OCDM";
            DestinationCode = destinationCode;
            // Each destination text is padded or truncated to its fixed width: 35 for the names
            // and address, 8 for the postal code, 25 for the city, 2 for the province and 20 for
            // the country. DestinationCode is passed through unchanged.
            DestinationName1 = destinationName1.PadRight(35).Substring(0, 35);
            DestinationName2 = destinationName2?.PadRight(35).Substring(0, 35);
            DestinationAddress = destinationAddress?.PadRight(35).Substring(0, 35);
            DestinationCap = destinationCap?.PadRight(8).Substring(0, 8);
            DestinationCity = destinationCity?.PadRight(25).Substring(0, 25);
            DestinationProvince = destinationProvince?.PadRight(2).Substring(0, 2);
            DestinationCountry = destinationCountry?.PadRight(20).Substring(0, 20);
        }
    }
    /// <summary>
    /// Places the 39 OCDM properties in columns 0 to 38, in declaration order.
    /// </summary>
    public sealed class OCDMMap : ClassMap<OCDM>
    {
        public OCDMMap()
        {
            Map(m => m.SegmentId).Index(0).Default("OCDM");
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
            Map(m => m.CheckAmount).Index(20).TypeConverterOption.Format("F2");
            Map(m => m.OrderAmount).Index(21).TypeConverterOption.Format("F2");
            Map(m => m.Code).Index(22);
            Map(m => m.PaymentCode).Index(23);
            Map(m => m.UdcNumber).Index(24);
            Map(m => m.Appearance).Index(25);
            Map(m => m.CarrierCode).Index(26);
            Map(m => m.ServiceCode).Index(27);
            Map(m => m.ReturnCode).Index(28);
            Map(m => m.IsDateBlocking).Index(29);
            Map(m => m.MaxDate).Index(30).TypeConverterOption.Format("yyyyMMdd");
            Map(m => m.MaxHour).Index(31).TypeConverterOption.Format("HHmmss");
            Map(m => m.ShouldPrintPrice).Index(32);
            Map(m => m.TransactionType).Index(33);
            Map(m => m.LineCode).Index(34);
            Map(m => m.Tracking).Index(35);
            Map(m => m.AdditionalProductDescription).Index(36);
            Map(m => m.DocumentNumber).Index(37);
            Map(m => m.DocumentDate).Index(38);
        }
    }
    /// <summary>
    /// Detail record for one trip row. It carries the product, lot, pallet type, shipped quantity
    /// and unit count; the remaining properties stay null.
    /// </summary>
    public class OCD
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
        public string PalletType { get; set; }
        public int MeasureUnitQuantity { get; set; }
        public decimal Quantity { get; set; }
        public decimal? GrossWeight { get; set; }
        public decimal? NetWeight { get; set; }
        public decimal? InsuranceAmount { get; set; }
        public decimal? Price { get; set; }
        public string Code { get; set; }
        public decimal? Amount { get; set; }
        public string FoldingCartonNumber { get; set; }
        public string FoldingCartonBarcode { get; set; }
        public string RequestType { get; set; }
        public OCD(string productCode, string lot, string palletType, decimal quantity, int udcNumber)
        {
            SegmentId = "OCD";
            // RowNumber is always written as 0 and Sscc as an empty string, and RequestType is the
            // constant "N".
            RowNumber = 0;
            // The unit count computed in _getOCD, at least 1 or 999 as a fallback, is stored in
            // MeasureUnitQuantity.
            MeasureUnitQuantity = udcNumber;
            Sscc = "";
            // Product code, lot and pallet type are fixed at 30, 20 and 20 characters. For
            // example, pallet type "PL" becomes "PL" followed by 18 spaces.
            ProductCode = productCode.PadRight(30).Substring(0, 30);
            Lot = lot.PadRight(20).Substring(0, 20);
            PalletType = palletType.PadRight(20).Substring(0, 20);
            Quantity = quantity;
            RequestType = "N";
        }
    }
}
