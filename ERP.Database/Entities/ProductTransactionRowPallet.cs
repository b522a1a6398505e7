/*
 * Join row between a ProductTransactionRow and a Pallet that carries the decimal Quantity for that
 * pairing; both Ids are nullable, so either reference may be null.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class ProductTransactionRowPallet
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public int? PalletId { get; set; }
        public int? ProductTransactionRowId { get; set; }
        public decimal Quantity { get; set; }
        public virtual Pallet Pallet { get; set; }
        public virtual ProductTransactionRow ProductTransactionRow { get; set; }
    }
}
