/*
 * Waste quantity of a product transaction row, optionally with a reason. Removal only sets
 * IsDeleted.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class WasteQuantity
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public int ProductTransactionRowId { get; set; }
        public decimal Quantity { get; set; }
        public int? WasteReasonId { get; set; }
    }
}
