/*
 * Quantity of one pallet on a trip row. The pallet is required, and the trip row key is nullable.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class TripRowPallet
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public int PalletId { get; set; }
        public decimal? Quantity { get; set; }
        public int? TripRowId { get; set; }
        public virtual Pallet Pallet { get; set; }
    }
}
