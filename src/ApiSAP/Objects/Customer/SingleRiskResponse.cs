/*
 * Shapes for customer risk replies, one per-customer form and one bulk form, each wrapping its
 * items in a value array. The two item types hold matching credit and balance figures under
 * differently cased names, and only the per-customer item carries CardName.
 */
namespace CyroNor.ApiSAP.Objects.Customer
{
    public class SingleRiskResponse
    {
        public SingleRiskResponseItem[] value { get; set; }
    }

    public class SingleRiskResponseItem
    {
        /// <summary>
        /// Nullable, so a figure absent from the reply stays null rather than reading as zero.
        /// </summary>
        public decimal? ABONOVENCIDO { get; set; }  // Abonos Vencidos
        public decimal? ABONOVIGENTE { get; set; }  // Abonos Vigentes
        public decimal? ANTICIPO { get; set; }
        public string CardCode { get; set; }  // Código de Cliente o Proveedor
        public string CardName { get; set; }  // Nombre de Cliente o Proveedor
        public decimal? CreditLine { get; set; }
        public decimal? Saldovigente { get; set; }  // Saldo Vigente
        public decimal? VENCIDA { get; set; }
    }

    public class BulkRiskResponse
    {
        public BulkRiskResponseItem[] value { get; set; }
    }

    public class BulkRiskResponseItem
    {
        /// <summary>
        /// Same nullable rule as the per-customer item.
        /// </summary>
        public decimal? AbonoVencido { get; set; }
        public decimal? Abonovigente { get; set; }
        public decimal? Anticipo { get; set; }
        public string CardCode { get; set; }  // Código de Cliente o Proveedor
        public decimal? CreditLine { get; set; }
        public decimal? Vigente { get; set; }
        public decimal? Vencido { get; set; }
    }
}
