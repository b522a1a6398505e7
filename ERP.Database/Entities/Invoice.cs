/*
 * Heads an invoice with its dates, numbers, customer, deposit and currency.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Invoice
    {
        public int Id { get; set; }
        public int? CurrencyId { get; set; }
        public int? CustomerId { get; set; }
        public int? DepositId { get; set; }
        /// <summary>
        /// DocumentDate is required, while ExpirationDate and PaymentDate are nullable.
        /// </summary>
        public DateTime DocumentDate { get; set; }
        public string DocumentNumber { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public string FiscalNumber { get; set; }
        public DateTime? PaymentDate { get; set; }
        /// <summary>
        /// StateId has no navigation in this class.
        /// </summary>
        public int? StateId { get; set; }
        public virtual Currency Currency { get; set; }
        public virtual Customer Customer { get; set; }
        public virtual Deposit Deposit { get; set; }
        /// <summary>
        /// InvoiceRow.InvoiceId keys this collection by convention, and it starts as an empty set.
        /// </summary>
        public virtual ICollection<InvoiceRow> InvoiceRows { get; set; } = new HashSet<InvoiceRow>();
    }
}
