namespace CyroNor.SAP.Objects.Suppliers
{
    using ERP.Database;
    /// <summary>
    /// Supplier with extra text fields carrying codes and descriptions for its related lookups;
    /// code and description pairs repeat the same source id, so both sides must be set together
    /// when exchanging data.
    /// </summary>
    public class SAPSupplier : Supplier
    {
        /// <summary>
        /// Gets or sets the CityName which comes from IdSupplierCity
        /// </summary>
        public string SAP_CityName { get; set; }
        /// <summary>
        /// Gets or sets the PaymentMethodName which comes from IdPaymentMethod
        /// </summary>
        public string SAP_PaymentMethodCode { get; set; }
        /// <summary>
        /// Gets or sets the PaymentMethodName which comes from IdPaymentMethod
        /// </summary>
        public string SAP_PaymentMethodDescription { get; set; }
        /// <summary>
        /// Gets or sets the DeadlineName which comes from IdSupplierDeadline
        /// </summary>
        public string SAP_DeadlineCode { get; set; }
        /// <summary>
        /// Gets or sets the DeadlineName which comes from IdSupplierDeadline
        /// </summary>
        public string SAP_DeadlineDescription { get; set; }
        /// <summary>
        /// Gets or sets the VatName which comes from IdVat
        /// </summary>
        public string SAP_VatCode { get; set; }
        /// <summary>
        /// Gets or sets the VatName which comes from IdVat
        /// </summary>
        public string SAP_VatDescription { get; set; }
        /// <summary>
        /// Gets or sets the CurrencyName which comes from IdSupplierCurrency
        /// </summary>
        public string SAP_CurrencyCode { get; set; }
        /// <summary>
        /// Gets or sets the CarriageTypeName which comes from IdCarriageType
        /// </summary>
        public string SAP_CarriageTypeCode { get; set; }
        /// <summary>
        /// Gets or sets the TransportTypeName which comes from IdTransportType
        /// </summary>
        public string SAP_TransportTypeCode { get; set; }
    }
}
