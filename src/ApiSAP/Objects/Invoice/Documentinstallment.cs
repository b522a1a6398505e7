/*
 * Holds one invoice installment with no logic. The due and dunning dates are strings, and the
 * percentage, total and TotalFC are decimals that nothing here keeps consistent.
 */
namespace CyroNor.ApiSAP.Objects.Invoice
{
    public class Documentinstallment
    {
        public string DueDate { get; set; }

        public decimal Percentage { get; set; }

        public decimal Total { get; set; }

        public string LastDunningDate { get; set; }

        public int DunningLevel { get; set; }

        public decimal TotalFC { get; set; }

        public int InstallmentId { get; set; }

        public string PaymentOrdered { get; set; }
    }
}
