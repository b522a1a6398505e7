/*
 * Data shapes for credit-note records. Linetaxjurisdiction holds per-line tax amounts and rates,
 * and Documentinstallment holds one installment's due date, share and totals. BulkStoreCreditNotes
 * wraps an array of StoreCreditNote entries. None of the classes has any logic.
 */
namespace CyroNor.ApiSAP.Objects.CreditNote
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
        /// The four ExternalCalcTax members are strings while the amounts above them are decimal,
        /// so their text is not parsed or checked in this class.
        /// </summary>
        public string ExternalCalcTaxRate { get; set; }
        public string ExternalCalcTaxAmount { get; set; }
        public string ExternalCalcTaxAmountFC { get; set; }
        public string ExternalCalcTaxAmountSC { get; set; }
    }

    public class Documentinstallment
    {
        /// <summary>
        /// Both dates are plain strings, so any format rule applies only where these values are
        /// produced or read.
        /// </summary>
        public string DueDate { get; set; }
        public decimal Percentage { get; set; }
        public decimal Total { get; set; }
        public string LastDunningDate { get; set; }
        public int DunningLevel { get; set; }
        public decimal TotalFC { get; set; }
        public int InstallmentId { get; set; }
        public string PaymentOrdered { get; set; }
    }

    public class BulkStoreCreditNotes
    {
        public string odatametadata { get; set; }
        /// <summary>
        /// Holds the entries as an array, which is null until assigned.
        /// </summary>
        public StoreCreditNote[] value { get; set; }
    }

}
