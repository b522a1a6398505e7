/*
 * Holds one invoice line for a product, optionally linked to the transaction row it came from.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class InvoiceRow
    {
        public int Id { get; set; }
        public int? InvoiceId { get; set; }
        public bool IsDeleted { get; set; }
        public int? ProductId { get; set; }
        public int? ProductTransactionRowId { get; set; }
        /// <summary>
        /// Quantity and ValuePerUnit are nullable, and no line total is computed here.
        /// </summary>
        public decimal? Quantity { get; set; }
        /// <summary>
        /// RowNumber is a non-nullable int, and nothing here keeps it unique within an invoice.
        /// </summary>
        public int RowNumber { get; set; }
        public decimal? ValuePerUnit { get; set; }
        public virtual Product Product { get; set; }
        public virtual ProductTransactionRow ProductTransactionRow { get; set; }
    }
}
