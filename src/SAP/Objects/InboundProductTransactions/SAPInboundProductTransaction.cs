/*
 * Extends the base ProductTransaction with string SAP codes for supplier, payment method,
 * deadline, currency, carriage type and transport type. It has no logic.
 */
namespace CyroNor.SAP.Objects.InboundProductTransactions
{
    using ERP.Database;
    public class SAPInboundProductTransaction : ProductTransaction
    {
        public string SAP_SupplierCode { get; set; }
        public string SAP_PaymentMethodCode { get; set; }
        public string SAP_DeadlineCode { get; set; }
        public string SAP_CurrencyCode { get; set; }
        public string SAP_CarriageTypeCode { get; set; }
        public string SAP_TransportTypeCode { get; set; }
    }
}
