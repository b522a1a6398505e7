/*
 * Builds an outbound SLO20OF message for one product transaction and writes it as a CSV file named
 * after the document number, inside the SLO20OF folder under the attachment path. Write delegates
 * to _write, which emits the segments in a fixed order: one BGM header, one OFT header built from
 * the transaction, one OFD line per non-deleted pallet of each non-deleted row, and a closing END.
 * Each segment type has its own ClassMap whose Index calls fix the column positions, and that map
 * is registered just before the segment is written. The caller gets back the file path, the
 * distinct product ids of the non-deleted rows and the deposit code placed in the OFT segment.
 */
using CsvHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.Drarotix.SLO20OF
{
    public class SLO20OF
    {
        /// <summary>
        /// Everything is written inside one writer scope, and the buffered output reaches the file
        /// when both writers are disposed at the end of the using blocks, after the return tuple
        /// has been built.
        /// </summary>
        private static async Task<(string FileName, List<int> ProductIds, string DepositCode)> _write(ERP.Database.ErpDatabaseContainer dbContext, ERP.Database.ProductTransaction productTransaction)
        {
            // The SLO20OF folder must already exist under DrarotixManager.AttachmentPath, since
            // StreamWriter does not create directories; an existing file with the same document
            // number is overwritten.
            var fileName = Path.Combine(DrarotixManager.AttachmentPath, "SLO20OF", $"{productTransaction.DocumentNumber}.csv");

            using (var streamWriter = new StreamWriter(fileName))
            using (var csvWriter = new CsvWriter(streamWriter, DrarotixUtils.CsvConfiguration))
            {
                // Registering each segment's map right before writing it ties that record type to
                // its own column layout.
                csvWriter.Context.RegisterClassMap<BGMMap>();
                var bgm = new BGM();
                // BGM takes all its values from its constructor, so no transaction data goes into
                // this header.
                csvWriter.WriteRecord(bgm);
                csvWriter.NextRecord();

                csvWriter.Context.RegisterClassMap<OFTMap>();
                // The same OFT instance later supplies the deposit code returned to the caller,
                // already cut to two characters.
                var oft = _getOFT(dbContext, productTransaction);
                csvWriter.WriteRecord(oft);
                csvWriter.NextRecord();

                csvWriter.Context.RegisterClassMap<OFDMap>();
                // Deleted rows and deleted pallets are both filtered out, and lines follow the
                // order of rows and then of their pallets: a row with three live pallets yields
                // three OFD lines.
                var ofdList = productTransaction.ProductTransactionRows.Where(x => !x.IsDeleted).SelectMany(x => x.ProductTransactionRowPallets).Where(x => !x.IsDeleted).Select(x =>
                {
                    return _getOFD(dbContext, x);
                }).ToList();
                // WriteRecords ends each OFD record itself, so no NextRecord call follows here.
                csvWriter.WriteRecords(ofdList);

                csvWriter.Context.RegisterClassMap<ENDMap>();
                var end = new END();
                csvWriter.WriteRecord(end);
                
                // Product ids come from every non-deleted row, even one without live pallets, and
                // Distinct collapses repeats: rows for products 5, 5 and 8 return [5, 8].
                return (fileName, productTransaction.ProductTransactionRows.Where(x => !x.IsDeleted).Select(x => x.ProductId).Distinct().ToList(), oft.DepositCode);
            }
        }

        /// <summary>
        /// HolderDepositId.Value throws InvalidOperationException when the transaction has no
        /// holder deposit, so that id must be set before Write is called.
        /// </summary>
        private static OFT _getOFT(ERP.Database.ErpDatabaseContainer dbContext, ERP.Database.ProductTransaction productTransaction)
        {
            return new OFT
            (
                productTransaction.DocumentNumber,
                productTransaction.DocumentDate,
                DrarotixManager.GetDepositCode(dbContext, productTransaction.HolderDepositId.Value)
            );
        }

        /// <summary>
        /// Maps one pallet to an OFD line through the pallet's navigation properties; the product,
        /// its group, material and product type item must be loaded, and the production order row
        /// is read only for the first product type tested below.
        /// </summary>
        private static OFD _getOFD(ERP.Database.ErpDatabaseContainer dbContext, ERP.Database.ProductTransactionRowPallet productTransactionRowPallet)
        {
            // Group code and product code are joined with no separator, e.g. group "AB" and
            // product "123" give "AB123", later padded to 30 characters.
            var productCode = $"{productTransactionRowPallet.Pallet.Product.ProductGroup.Code}{productTransactionRowPallet.Pallet.Product.Code}";
            // Only a product type item named "Prodotto Finito" gets a value, built from the
            // production order number and the row number plus one with at least two digits: order
            // "OP7" with RowNumber 0 gives "OP7.01", RowNumber 99 gives "OP7.100"; every other
            // type gets an empty string. The result is passed as the lot argument of OFD.
            var expirationDate = productTransactionRowPallet.Pallet.Product.ProductGroup.Material.ProductTypeIdComboBoxItem.Name == "Prodotto Finito" ? string.Format("{0}.{1:00}", productTransactionRowPallet.Pallet.ProductionOrderRow.Order.DocumentNumber, productTransactionRowPallet.Pallet.ProductionOrderRow.RowNumber + 1) : "";
            // A product type item named "Carta in Bobina" gives pallet type "BB"; every other type
            // gives "PL".
            var palletType = productTransactionRowPallet.Pallet.Product.ProductGroup.Material.ProductTypeIdComboBoxItem.Name == "Carta in Bobina" ? "BB" : "PL";
            // Converts the pallet quantity to a mass using the row's main measure unit, both
            // dimensions and its grammage (0 when Grammage is null); the call's return value is
            // not used, and grossWeight takes whatever the out parameter receives.
            ERP.Domain.Helpers.MeasureUnitsHelpers.TryConvert(productTransactionRowPallet.ProductTransactionRow.ProductId, productTransactionRowPallet.ProductTransactionRow.MainMeasureUnitId, ERP.Domain.Helpers.MeasureUnitTypeEnum.Mass, productTransactionRowPallet.ProductTransactionRow.Dimension1, productTransactionRowPallet.ProductTransactionRow.Dimension2, productTransactionRowPallet.ProductTransactionRow.Grammage ?? default(decimal), productTransactionRowPallet.Quantity, out decimal grossWeight);

            // The transaction row's RowNumber is reused for each of its pallets, so a row with
            // several pallets produces several OFD lines with the same row number.
            return new OFD
            (
                productTransactionRowPallet.ProductTransactionRow.RowNumber,
                productCode,
                productTransactionRowPallet.Pallet.Sscc,
                expirationDate,
                palletType,
                productTransactionRowPallet.Quantity,
                grossWeight
            );
        }

        /// <summary>
        /// _write contains no await, so all file writing happens synchronously before the returned
        /// task completes.
        /// </summary>
        public async static Task<(string FileName, List<int> ProductIds, string DepositCode)> Write(ERP.Database.ErpDatabaseContainer dbContext, ERP.Database.ProductTransaction productTransaction)
        {
            return await _write(dbContext, productTransaction);
        }
    }

    /// <summary>
    /// Header segment whose four values are fixed by the constructor: the literal segment and
    /// message ids, and DrarotixManager.CustomerCode in both subject fields.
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
            MessageId = "SLO20OF";
            SubjectId = DrarotixManager.CustomerCode;
            Subject2Id = DrarotixManager.CustomerCode;
        }
    }

    public sealed class BGMMap : CsvHelper.Configuration.ClassMap<BGM>
    {
        public BGMMap()
        {
            Map(m => m.SegmentId).Index(0).Default("BGM");
            Map(m => m.MessageId).Index(1).Default("SLO20OF");
            Map(m => m.SubjectId).Index(2).Default(DrarotixManager.CustomerCode);
            Map(m => m.Subject2Id).Index(3).Default(DrarotixManager.CustomerCode);
        }
    }

    /// <summary>
    /// Order header segment; the constructor assigns the segment id, the customer, order and
    /// transaction codes, the document number, date and deposit code, and every other property
    /// stays null.
    /// </summary>
    public class OFT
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
        public string RequestType { get; set; }
        public DateTime? RequestDate { get; set; }
        public DateTime? RequestTime { get; set; }
        public string AdditionalNotes { get; set; }

        public OFT(string documentNumber, DateTime documentDate, string depositCode)
        {
            SegmentId = "OFT";
            CustomerCode = DrarotixManager.CustomerCode;
            CustomerType = "ST";
            OrderType = " ";
            TransactionType = "OF";
            // Forces exactly 20 characters: "OF123" becomes "OF123" plus 15 spaces, a 25-character
            // number keeps its first 20, and a null documentNumber throws NullReferenceException.
            DocumentNumber = documentNumber.PadRight(20).Substring(0, 20);
            DocumentDate = documentDate;
            // A null deposit code stays null through the null-conditional; otherwise the code is
            // forced to two characters, so "7" becomes "7 " and "123" becomes "12".
            DepositCode = depositCode?.PadRight(2).Substring(0, 2);
        }
    }

    /// <summary>
    /// Fixes the 21 OFT columns at indexes 0 to 20; DocumentDate and RequestDate are written as
    /// yyyyMMdd and RequestTime as HHmmss.
    /// </summary>
    public sealed class OFTMap : CsvHelper.Configuration.ClassMap<OFT>
    {
        public OFTMap()
        {
            Map(m => m.SegmentId).Index(0).Default("OFT");
            Map(m => m.CustomerCode).Index(1).Default(DrarotixManager.CustomerCode);
            Map(m => m.CustomerType).Index(2).Default("ST");
            Map(m => m.OrderType).Index(3).Default(" ");
            Map(m => m.TransactionType).Index(4).Default("OF");
            Map(m => m.DocumentNumber).Index(5);
            Map(m => m.DocumentDate).Index(6).TypeConverterOption.Format("yyyyMMdd");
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
            Map(m => m.RequestType).Index(17);
            Map(m => m.RequestDate).Index(18).TypeConverterOption.Format("yyyyMMdd");
            Map(m => m.RequestTime).Index(19).TypeConverterOption.Format("HHmmss");
            Map(m => m.AdditionalNotes).Index(20);
        }
    }

    /// <summary>
    /// Detail segment for one pallet; the constructor sets MeasureUnitQuantity to 1 and fills only
    /// the fields passed to it, leaving the other properties at their defaults.
    /// </summary>
    public class OFD 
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
        public string PalletType { get; set; }
        public int MeasureUnitQuantity { get; set; }
        public decimal Quantity { get; set; }
        public decimal GrossWeight { get; set; }
        public decimal? NetWeight { get; set; }
        public decimal? InsuranceAmount { get; set; }
        public decimal? Amount { get; set; }
        public bool? IsBlocked { get; set; }
        public string Density { get; set; }
        public bool? WarningPiece { get; set; }
        public bool? WarningWeight { get; set; }
        public string RequestType { get; set; }

        public OFD(int rowNumber, string productCode, string sscc, string lot, string palletType, decimal quantity, decimal grossWeight)
        {
            SegmentId = "OFD";
            MeasureUnitQuantity = 1;
            RowNumber = rowNumber;
            // Each text field is padded with spaces or cut to a fixed width of 30, 40, 20 and 20
            // characters; an empty lot becomes 20 spaces, while a null argument throws
            // NullReferenceException at its PadRight, so every pallet needs an Sscc.
            ProductCode = productCode.PadRight(30).Substring(0, 30);
            Sscc = sscc.PadRight(40).Substring(0, 40);
            Lot = lot.PadRight(20).Substring(0, 20);
            PalletType = palletType.PadRight(20).Substring(0, 20);
            Quantity = quantity;
            GrossWeight = grossWeight;
        }
    }

    /// <summary>
    /// Places the 23 OFD columns at indexes 0 to 22; decimals use fixed-point formats, so Quantity
    /// 12.5 is written with three decimals (12.500 in an invariant culture), NetWeight would take
    /// five and the two amounts two.
    /// </summary>
    public sealed class OFDMap : CsvHelper.Configuration.ClassMap<OFD>
    {
        public OFDMap()
        {
            Map(m => m.SegmentId).Index(0).Default("OFD");
            Map(m => m.RowNumber).Index(1);
            Map(m => m.ProductCode).Index(2);
            Map(m => m.Variant).Index(3);
            Map(m => m.Sscc).Index(4);
            Map(m => m.SerialNumber).Index(5);
            Map(m => m.CustomsDepositId).Index(6);
            Map(m => m.Lot).Index(7);
            Map(m => m.AdditionalProductDescription).Index(8);
            Map(m => m.ExpirationDate).Index(9).TypeConverterOption.Format("yyyyMMdd");
            Map(m => m.ProductionDate).Index(10).TypeConverterOption.Format("yyyyMMdd");
            Map(m => m.PalletType).Index(11);
            Map(m => m.MeasureUnitQuantity).Index(12).Default(1);
            Map(m => m.Quantity).Index(13).TypeConverterOption.Format("F3");
            Map(m => m.GrossWeight).Index(14).TypeConverterOption.Format("F3");
            Map(m => m.NetWeight).Index(15).TypeConverterOption.Format("F5");
            Map(m => m.InsuranceAmount).Index(16).TypeConverterOption.Format("F2");
            Map(m => m.Amount).Index(17).TypeConverterOption.Format("F2");
            Map(m => m.IsBlocked).Index(18);
            Map(m => m.Density).Index(19);
            Map(m => m.WarningPiece).Index(20);
            Map(m => m.WarningWeight).Index(21);
            Map(m => m.RequestType).Index(22);
        }
    }

    /// <summary>
    /// Trailer segment that carries only its segment id and closes the message.
    /// </summary>
    public class END
    {
        public string SegmentId { get; set; }

        public END()
        {
            SegmentId = "END";
        }
    }

    public sealed class ENDMap : CsvHelper.Configuration.ClassMap<END>
    {
        public ENDMap()
        {
            Map(m => m.SegmentId).Index(0).Default("END");
        }
    }
}
