/*
 * Extends Customer with plain string fields for the raw codes and descriptions of a customer's
 * payment method, deadline, VAT, currency, two sales agents and bank, plus a company code and a
 * series id. They sit next to the inherited Customer members, so one object carries both the
 * customer data and the values needed to look up or create its related records.
 */
using ERP.Database;

namespace CyroNor.SOLNONEX.Objects.Customers
{
    public class SOLNONEXCustomer : Customer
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
        public string SOLNONEX_CodiceDitta { get; set; }
        /// <summary>
        /// Unlike the other added members, SeriesId is an int and has no SOLNONEX_ prefix.
        /// </summary>
        public int SeriesId { get; set; }

        #endregion
    }
}
