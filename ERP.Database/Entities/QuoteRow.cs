/*
 * Priced line of a quote for a product, with a quantity and two discounts. Both links are
 * nullable, and removal only sets IsDeleted.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class QuoteRow
    {
        public int Id { get; set; }
        public decimal Discount1 { get; set; }
        public decimal Discount2 { get; set; }
        public bool IsDeleted { get; set; }
        public decimal Price { get; set; }
        public int? ProductId { get; set; }
        public decimal Quantity { get; set; }
        public int? QuoteId { get; set; }
        public virtual Product Product { get; set; }
        public virtual Quote Quote { get; set; }
    }
}
