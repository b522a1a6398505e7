/*
 * Extends the base PurchaseOrder with SAP code strings: the six header codes of the inbound
 * transaction plus a purchase order reason code.
 */
namespace CyroNor.SAP.Objects.PurchaseOrders
{
    using ERP.Database;
    public class SAPPurchaseOrder : PurchaseOrder
    {
        public string SAP_SupplierCode { get; set; }
        public string SAP_PaymentMethodCode { get; set; }
        public string SAP_DeadlineCode { get; set; }
        public string SAP_CurrencyCode { get; set; }
        public string SAP_CarriageTypeCode { get; set; }
        public string SAP_TransportTypeCode { get; set; }
        public string SAP_PurchaseOrderReasonCode { get; set; }
    }
}
