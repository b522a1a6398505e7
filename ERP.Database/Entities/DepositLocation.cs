/*
 * Names a location inside a deposit. DepositId is non-nullable, so each location requires a
 * Deposit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace ERP.Database
{
    public partial class DepositLocation
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public int DepositId { get; set; }
        public string Description { get; set; }
        public bool IsDeleted { get; set; }
        public int? LocationTypeId { get; set; }
        /// <summary>
        /// MachineId has no navigation here.
        /// </summary>
        public int? MachineId { get; set; }
        public virtual Deposit Deposit { get; set; }
        /// <summary>
        /// The attribute is needed because LocationTypeId does not match the navigation's name by
        /// convention.
        /// </summary>
        [ForeignKey("LocationTypeId")]
        public virtual ComboBoxItem LocationTypeIdComboBoxItem { get; set; }
    }
}
