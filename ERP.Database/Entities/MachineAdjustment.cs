/*
 * Adjustment record for a machine that holds only scalar keys and values, with no navigation
 * properties, so related rows are joined by Id.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class MachineAdjustment
    {
        public int Id { get; set; }
        public int? AdjustmentConditionId { get; set; }
        public int? AdjustmentRelationId { get; set; }
        public string AdjustmentRelationValue { get; set; }
        public string AdjustmentValue { get; set; }
        public int? AdjustmentValueTypeId { get; set; }
        /// <summary>
        /// Holds the Id of another row of this same table; no navigation is bound to it.
        /// </summary>
        public int? FatherMachineAdjustmentId { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsProductionAdjustment { get; set; }
        public int? MachineId { get; set; }
        public decimal? MinimumProductionTime { get; set; }
        public int? Sequence { get; set; }
    }
}
