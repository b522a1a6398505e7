/*
 * Plain settable properties for one document installment, with no logic or validation of their
 * own.
 */
namespace CyroNor.ApiSAP.Objects.DispatchOrder
{
    public class Documentinstallment
    {
        /// <summary>
        /// The due date is kept as a string, so its format is never parsed or checked here.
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
}
