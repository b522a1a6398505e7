namespace CyroNor.ApiSAP.Objects.Invoice
{
    /// <summary>
    /// One invoice line; the U_ fields are the company's own fields (order reference and box
    /// dimensions).
    /// </summary>
    public class DocumentLine
    {
        public string ItemCode { get; set; }
        public decimal? Quantity { get; set; }
        public string WarehouseCode { get; set; }
        public string TaxCode { get; set; }
        public decimal? UnitPrice { get; set; }
        public string U_orden { get; set; }
        public decimal PackageQuantity { get; set; }
        public string U_medida { get; set; }
    }
}
