/*
 * Component of a MultiBom carrying a decimal Ratio and an optional reference to a Bom through the
 * nullable BomId.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class MultiBomComponent
    {
        public int Id { get; set; }
        public int? BomId { get; set; }
        public bool IsDeleted { get; set; }
        public int? MultiBomId { get; set; }
        public decimal Ratio { get; set; }
        public virtual Bom Bom { get; set; }
    }
}
