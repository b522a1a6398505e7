/*
 * Customer record sent to the service as plain settable properties with no logic of its own; each
 * string goes out as the caller sets it, so formats such as the tax code or country are fixed only
 * by whoever fills the object.
 */
namespace CyroNor.Peltezo.Objects.Customer
{
    /// <summary>
    /// Customer payload; guid is the service's identifier and jalvovikId is the ERP's.
    /// </summary>
    public class Body
    {
        public string guid { get; set; }
        public string jalvovikId { get; set; }
        public string name { get; set; }
        public string firstName { get; set; }
        public string middleName { get; set; }
        public string lastName { get; set; }
        public string secondLastName { get; set; }
        public string migrationCode { get; set; }
        public string identityDocumentTypeTaxCode { get; set; }
        public string nameForInvoice { get; set; }
        public string documentNumber { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        public string country { get; set; }
        public string city { get; set; }
        public string address { get; set; }
        public string defaultDebtCurrency { get; set; }
        public string customerClassification { get; set; }
        public string customerGroup { get; set; }
        public string customerRole { get; set; }
        /// <summary>
        /// The only non-string member; when left unset it is false, not null.
        /// </summary>
        public bool forceCreate { get; set; }
    }
}
