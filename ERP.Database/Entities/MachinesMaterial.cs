/*
 * Link row tying a machine, material, product, production order row and work phase together
 * through nullable Ids. MaterialId and WorkPhaseId are the only two without a navigation property,
 * so they are joined by Id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace ERP.Database
{
    public partial class MachinesMaterial
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsInputMaterial { get; set; }
        public int? MachineId { get; set; }
        public int? MaterialId { get; set; }
        public int? MovementTreatmentId { get; set; }
        public int? ProductId { get; set; }
        public int? ProductionOrderRowId { get; set; }
        public int? WorkPhaseId { get; set; }
        public virtual Machine Machine { get; set; }
        /// <summary>
        /// The ForeignKey attribute names MovementTreatmentId explicitly because the navigation
        /// name does not follow the Id-suffix convention.
        /// </summary>
        [ForeignKey("MovementTreatmentId")]
        public virtual ComboBoxItem MovementTreatmentIdComboBoxItem { get; set; }
        public virtual Product Product { get; set; }
        public virtual ProductionOrderRow ProductionOrderRow { get; set; }
    }
}
