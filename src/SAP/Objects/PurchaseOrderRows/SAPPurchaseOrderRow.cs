/*
 * Extends the base PurchaseOrderRow with the same seven SAP code strings as the inbound
 * transaction row, from product category through main measure unit.
 */
namespace CyroNor.SAP.Objects.PurchaseOrderRows
{
    using ERP.Database;
    public class SAPPurchaseOrderRow : PurchaseOrderRow
    {
        public string SAP_ProductCategoryCode { get; set; }
        public string SAP_ProductCode { get; set; }
        public string SAP_CertificationCode { get; set; }
        public string SAP_DeclarationCode { get; set; }
        public string SAP_VatCode { get; set; }
        public string SAP_CostCenterCode { get; set; }
        public string SAP_MainMeasureUnitCode { get; set; }
    }
}
