/*
 * Link between a supplier and a plant, with an IsDefault flag. Both keys are nullable, and removal
 * only sets IsDeleted.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class SuppliersPlant
    {
        public int Id { get; set; }
        public bool IsDefault { get; set; }
        public bool IsDeleted { get; set; }
        public int? PlantId { get; set; }
        public int? SupplierId { get; set; }
        public virtual Plant Plant { get; set; }
        public virtual Supplier Supplier { get; set; }
    }
}
