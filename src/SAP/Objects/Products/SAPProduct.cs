namespace CyroNor.SAP.Objects.Products
{
    using ERP.Database;
    /// <summary>
    /// Product with text names for its related lookups; subcategory is documented as coming from
    /// the same category id, and three measure units come from three separate unit ids.
    /// </summary>
    public class SAPProduct : Product
    {
        /// <summary>
        /// Gets or sets the ProductGroupName which comes from IdProductGroup
        /// </summary>
        public string SAP_ProductGroup { get; set; }
        /// <summary>
        /// Gets or sets the ProductCategoryName which comes from IdProductCategory
        /// </summary>
        public string SAP_ProductCategory { get; set; }
        /// <summary>
        /// Gets or sets the ProductCategoryName which comes from IdProductCategory
        /// </summary>
        public string SAP_SubProductCategory { get; set; }
        /// <summary>
        /// Gets or sets the ProductTypeName which comes from IdProductType
        /// </summary>
        public string SAP_ProductType { get; set; }
        /// <summary>
        /// Gets or sets the StockTypeName which comes from IdStockType
        /// </summary>
        public string SAP_StockType { get; set; }
        /// <summary>
        /// Gets or sets the DepositName which comes from IdInboundDeposit
        /// </summary>
        public string SAP_Deposit { get; set; }
        /// <summary>
        /// Gets or sets the VatName which comes from IdVat
        /// </summary>
        public string SAP_Vat { get; set; }
        /// <summary>
        /// Gets or sets the ProductMeasureUnitName which comes from IdPurchaseProductMeasureUnit
        /// </summary>
        public string SAP_PurchaseMeasureUnit { get; set; }
        /// <summary>
        /// Gets or sets the ProductMeasureUnitName which comes from IdSaleProductMeasureUnit
        /// </summary>
        public string SAP_SaleMeasureUnit { get; set; }
        /// <summary>
        /// Gets or sets the ProductMeasureUnitName which comes from IdStockProductMeasureUnit
        /// </summary>
        public string SAP_StockMeasureUnit { get; set; }
        /// <summary>
        ///  Gets or sets notes
        /// </summary>
        public string SAP_Notes { get; set; }
    }
}
