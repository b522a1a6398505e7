/*
 * Plain data class for a machine row, holding scalar columns, one MachineType reference and two
 * child collections. The collections start as empty HashSet instances, so items can be added to a
 * new Machine without a null check.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Machine
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public int? CuttingModeId { get; set; }
        public string Description { get; set; }
        public DateTime? FirstFreeDate { get; set; }
        public bool IsDeleted { get; set; }
        public int MachineGroupId { get; set; }
        public int? MachineTypeId { get; set; }
        public decimal? MinimumProductionTime { get; set; }
        public DateTime? SecondFreeDate { get; set; }
        public int? Sequence { get; set; }
        public decimal SetUpTime { get; set; }
        public decimal? Speed { get; set; }
        public int? SpeedMeasureUnitId { get; set; }
        public decimal Waste { get; set; }
        public decimal WastePercent { get; set; }
        /// <summary>
        /// MachineTypeId is nullable, so by naming convention this reference is optional and may be
        /// null.
        /// </summary>
        public virtual MachineType MachineType { get; set; }
        public virtual ICollection<LotMachineWaste> LotMachineWastes { get; set; } = new HashSet<LotMachineWaste>();
        public virtual ICollection<ReservationRow> ReservationRows { get; set; } = new HashSet<ReservationRow>();
    }
}
