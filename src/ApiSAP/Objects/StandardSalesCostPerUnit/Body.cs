using System.Collections.Generic;

namespace CyroNor.ApiSAP.Objects.StandardSalesCostPerUnit
{
    /// <summary>
    /// Journal entry of the cost of sales; dates are sent as yyyy-MM-dd.
    /// </summary>
    public class Body
    {
        public string ReferenceDate { get; set; }
        public string Memo { get; set; }
        public string Reference { get; set; }
        public string TaxDate { get; set; }
        public List<JournalEntryLine> JournalEntryLines { get; set; }
    }

    public class JournalEntryLine
    {
        public string AccountCode { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public string ContraAccount { get; set; }
    }
}
