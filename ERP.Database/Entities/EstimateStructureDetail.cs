/*
 * Describes an estimate structure line that is linked to a Cost, and TypeId has no navigation.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class EstimateStructureDetail
    {
        public int Id { get; set; }
        public int? CostId { get; set; }
        public int? TypeId { get; set; }
        public virtual Cost Cost { get; set; }
    }
}
