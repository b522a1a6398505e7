/*
 * Quantity movement of a product, tied to a transaction and a subject by nullable Ids; Product is
 * the only one with a navigation property.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class PalletMovement
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public int? ProductId { get; set; }
        public int? ProductTransactionId { get; set; }
        public decimal Quantity { get; set; }
        public int? SubjectId { get; set; }
        public virtual Product Product { get; set; }
    }
}
