using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace CyroNor.ApiSAP.Objects.CreditNote
{
    /// <summary>
    /// A credit note read from the service, to be stored as an ERP transaction.
    /// </summary>
    public class StoreCreditNote
    {
        public string CardCode { get; set; }
        public string DocDate { get; set; }
        /// <summary>
        /// The service sends the document number as a number; DocNum gives it as the text the ERP
        /// stores.
        /// </summary>
        [JsonPropertyName("DocNum")]
        public int DocNumber { get; set; }
        [JsonIgnore]
        public string DocNum => DocNumber.ToString();
        public string DocCurrency { get; set; }
        public string Comments { get; set; }
        public List<StoreCreditNoteRow> DocumentLines { get; set; }
    }

    public class StoreCreditNoteRow
    {
        public string WarehouseCode { get; set; }
        public string ItemCode { get; set; }
        public decimal Quantity { get; set; }
        public decimal? Price { get; set; }
    }
}
