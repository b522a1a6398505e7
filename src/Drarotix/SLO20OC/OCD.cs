/*
 * Models one OCD row line: the constructor fills the fields a basic row needs, fixing text widths
 * and defaults, while the other properties stay null or zero unless set afterwards, and OCDMap
 * writes them in column order.
 */
#region


#endregion

namespace CyroNor.Drarotix.SLO20OC {
    public class OCD {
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

        public OCD(string productCode, string lot, string palletType, decimal quantity, int udcNumber) {
            SegmentId = "OCD";
            RowNumber = 0;
            MeasureUnitQuantity = udcNumber;
            Sscc = "";
            // Pads and then truncates to exactly 30 characters, so "ABC" gains 27 spaces and a
            // 35-character code loses its last 5; a null argument throws here, and the same holds
            // for lot and palletType.
            ProductCode = productCode.PadRight(30).Substring(0, 30);
            Lot = lot.PadRight(20).Substring(0, 20);
            PalletType = palletType.PadRight(20).Substring(0, 20);
            Quantity = quantity;
            RequestType = "N";
        }
    }
}
