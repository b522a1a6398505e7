/*
 * Stores a waste percentage and an optional quantity for a machine, with a deleted flag.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class LotMachineWaste
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public int? MachineId { get; set; }
        public decimal? Quantity { get; set; }
        public decimal WastePercent { get; set; }
    }
}
