/*
 * Quantity of a product required, optionally for a production order row and in a sequence.
 * FatherRequirementId points to another requirement and has no navigation property.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Requirement
    {
        public int Id { get; set; }
        public int? FatherRequirementId { get; set; }
        public bool IsDeleted { get; set; }
        public decimal MainQuantity { get; set; }
        public int ProductId { get; set; }
        public int? ProductionOrderRowId { get; set; }
        public int? Sequence { get; set; }
        public int? StatusId { get; set; }
        public virtual Product Product { get; set; }
    }
}
