/*
 * Stores one score value of a given type for a Bom, with an order and an orientation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace ERP.Database
{
    public partial class BomsScoreType
    {
        public int Id { get; set; }
        public int? BomId { get; set; }
        public bool IsDeleted { get; set; }
        public int? OrientationId { get; set; }
        public int? ScoreTypeId { get; set; }
        public int? Sequence { get; set; }
        public decimal Value { get; set; }
        /// <summary>
        /// The attribute is needed because the navigation name does not match OrientationId by
        /// convention, so without it EF would not use OrientationId for this link.
        /// </summary>
        [ForeignKey("OrientationId")]
        public virtual ComboBoxItem OrientationIdComboBoxItem { get; set; }
        /// <summary>
        /// ScoreType pairs with ScoreTypeId by name, and Bom.BomScoreTypes is the inverse through
        /// BomId.
        /// </summary>
        public virtual ScoreType ScoreType { get; set; }
    }
}
