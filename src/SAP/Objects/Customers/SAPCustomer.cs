/*
 * Extends the base Customer entity with plain string fields: SAP codes, plus matching descriptions
 * for payment method, deadline, VAT, sales agent and commercial. City name, currency, carriage,
 * transport and insurance supplier carry a single value each. The class adds no behaviour.
 */
namespace CyroNor.SAP.Objects.Customers
{
    using ERP.Database;
    public class SAPCustomer : Customer
    {
        public string SAP_CityName { get; set; }
        public string SAP_PaymentMethodCode { get; set; }
        public string SAP_PaymentMethodDescription { get; set; }
        public string SAP_DeadlineCode { get; set; }
        public string SAP_DeadlineDescription { get; set; }
        public string SAP_VatCode { get; set; }
        public string SAP_VatDescription { get; set; }
        public string SAP_CurrencyCode { get; set; }
        public string SAP_CarriageTypeCode { get; set; }
        public string SAP_TransportTypeCode { get; set; }
        public string SAP_SalesAgentCode { get; set; }
        public string SAP_SalesAgentDescription { get; set; }
        public string SAP_CommercialCode { get; set; }
        public string SAP_CommercialDescription { get; set; }
        public string SAP_InsuranceSupplierCode { get; set; }
    }
}
