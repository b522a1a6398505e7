/*
 * Code a supplier uses for a quality. Both keys are nullable and have no navigation properties.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class QualitySupplier
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public bool IsDeleted { get; set; }
        public int? QualityId { get; set; }
        public int? SupplierId { get; set; }
    }
}
