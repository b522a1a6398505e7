/*
 * Holds one priced line of an estimate, tied to the Estimate and to an EstimateStructureDetail.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class EstimateDetail
    {
        public int Id { get; set; }
        /// <summary>
        /// DynamicTableRecordId has no navigation in this class.
        /// </summary>
        public int? DynamicTableRecordId { get; set; }
        public int? EstimateId { get; set; }
        public int? EstimateStructureDetailId { get; set; }
        public bool IsDeleted { get; set; }
        public decimal Price { get; set; }
        public virtual Estimate Estimate { get; set; }
        public virtual EstimateStructureDetail EstimateStructureDetail { get; set; }
    }
}
