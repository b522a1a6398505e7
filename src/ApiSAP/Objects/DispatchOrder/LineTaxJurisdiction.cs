/*
 * Plain settable properties for one tax-jurisdiction entry of a document line, with no logic or
 * validation of their own.
 */
namespace CyroNor.ApiSAP.Objects.DispatchOrder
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
        /// The ExternalCalc values are strings, unlike the decimal tax fields above, so nothing
        /// here checks them as numbers.
        /// </summary>
        public string ExternalCalcTaxRate { get; set; }
        public string ExternalCalcTaxAmount { get; set; }
        public string ExternalCalcTaxAmountFC { get; set; }
        public string ExternalCalcTaxAmountSC { get; set; }
    }
}
