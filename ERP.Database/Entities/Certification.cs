/*
 * Describes a certification with codes, an optional percentage and an optional type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace ERP.Database
{
    public partial class Certification
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public bool IsDeleted { get; set; }
        public decimal? Percentage { get; set; }
        public string RegistrationCode { get; set; }
        public int? TypeId { get; set; }
        /// <summary>
        /// The attribute ties the ComboBoxItem navigation to TypeId, because its name does not
        /// follow the convention EF would otherwise match on.
        /// </summary>
        [ForeignKey("TypeId")]
        public virtual ComboBoxItem TypeIdComboBoxItem { get; set; }
    }
}
