/*
 * Holds one tax jurisdiction entry for an invoice line with no logic: a code, type and rate, plus
 * the tax amount in plain, SC and FC forms, keyed by DocEntry and LineNumber.
 */
namespace CyroNor.ApiSAP.Objects.Invoice
{
    public class Linetaxjurisdiction
    {
        public string JurisdictionCode { get; set; }

        public int JurisdictionType { get; set; }

        public decimal TaxAmount { get; set; }

        public decimal TaxAmountSC { get; set; }

        public decimal TaxAmountFC { get; set; }

        public decimal TaxRate { get; set; }

        public int DocEntry { get; set; }

        public int LineNumber { get; set; }

        public int RowSequence { get; set; }

        /// <summary>
        /// These external calculation values are strings, unlike the decimal tax fields above.
        /// </summary>
        public string ExternalCalcTaxRate { get; set; }

        public string ExternalCalcTaxAmount { get; set; }

        public string ExternalCalcTaxAmountFC { get; set; }

        public string ExternalCalcTaxAmountSC { get; set; }
    }
}
