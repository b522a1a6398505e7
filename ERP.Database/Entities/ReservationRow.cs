/*
 * Reservation of a product, optionally for a production order row and machine. It holds a main
 * quantity, four further quantities and a scrap quantity. All of these are non-nullable decimals,
 * so unset ones read 0. IsClosed and IsDeleted are separate flags.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class ReservationRow
    {
        public int Id { get; set; }
        public bool IsClosed { get; set; }
        public bool IsDeleted { get; set; }
        public int? MachineId { get; set; }
        public decimal MainQuantity { get; set; }
        public int? ProductId { get; set; }
        public int? ProductionOrderRowId { get; set; }
        public decimal Quantity { get; set; }
        public decimal QuaternaryQuantity { get; set; }
        public decimal ScrapQuantity { get; set; }
        public decimal SecondaryQuantity { get; set; }
        public int? Sequence { get; set; }
        public decimal TertiaryQuantity { get; set; }
        public virtual Product Product { get; set; }
        public virtual ProductionOrderRow ProductionOrderRow { get; set; }
    }
}
