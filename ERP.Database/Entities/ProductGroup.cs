/*
 * Product group settings with an int DecimalsNumber, two flags and an optional Material reference
 * through MaterialId. TreatmentId has no navigation property.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class ProductGroup
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public int DecimalsNumber { get; set; }
        public string Description { get; set; }
        public bool EnableOrderStatusUnloads { get; set; }
        public string ExternalCode { get; set; }
        public bool IsUdcHandled { get; set; }
        public int? MaterialId { get; set; }
        public int? TreatmentId { get; set; }
        public virtual Material Material { get; set; }
    }
}
