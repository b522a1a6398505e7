/*
 * Quote header for a customer, with date, number, customer reference, two discounts, payment
 * method and its rows.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Quote
    {
        public int Id { get; set; }
        public int? CustomerId { get; set; }
        public string CustomerReference { get; set; }
        public DateTime Date { get; set; }
        public decimal Discount1 { get; set; }
        public decimal Discount2 { get; set; }
        public string DocumentNumber { get; set; }
        public int? PaymentMethodId { get; set; }
        public virtual Customer Customer { get; set; }
        public virtual PaymentMethod PaymentMethod { get; set; }
        /// <summary>
        /// Starts empty, so rows can be added to a new quote directly.
        /// </summary>
        public virtual ICollection<QuoteRow> QuoteRows { get; set; } = new HashSet<QuoteRow>();
    }
}
