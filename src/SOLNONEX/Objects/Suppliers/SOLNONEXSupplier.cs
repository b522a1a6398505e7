/*
 * Extends Supplier with raw string codes and descriptions for related records, like the customer
 * type but without a company code or series id. The supplier sync fills it from
 * dbo.SOLNONEX_GetSuppliers by column name and turns the code and description pairs into ids. It
 * then copies only the members that also exist on Supplier, so these prefixed fields never reach
 * the saved supplier.
 */
using ERP.Database;

namespace CyroNor.SOLNONEX.Objects.Suppliers
{
    public class SOLNONEXSupplier : Supplier
    {
        #region Translators

        public string SOLNONEX_CityName { get; set; }
        public string SOLNONEX_PaymentMethodCode { get; set; }
        public string SOLNONEX_PaymentMethodDescription { get; set; }
        public string SOLNONEX_DeadlineCode { get; set; }
        public string SOLNONEX_DeadlineDescription { get; set; }
        public string SOLNONEX_VatCode { get; set; }
        public string SOLNONEX_VatDescription { get; set; }
        public string SOLNONEX_CurrencyCode { get; set; }
        public string SOLNONEX_SalesAgentCode { get; set; }
        public string SOLNONEX_SalesAgentDescription { get; set; }
        public string SOLNONEX_SalesAgent2Code { get; set; }
        public string SOLNONEX_SalesAgent2Description { get; set; }
        public string SOLNONEX_BankDescription { get; set; }
        public string SOLNONEX_BankAbi { get; set; }
        public string SOLNONEX_BankCab { get; set; }
        public string SOLNONEX_AccountNumber { get; set; }
        public string SOLNONEX_Iban { get; set; }
        public string SOLNONEX_PrefissoIban { get; set; }
        public string SOLNONEX_CIN { get; set; }
        public string SOLNONEX_SwiftCode { get; set; }
        public string SOLNONEX_IbanEstero { get; set; }

        #endregion
    }
}
