/*
 * Heads a bill of materials for one customer and one product. It has a single BomDetail and holds
 * its components and score types as collections.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Bom
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// CustomerId and ProductId are non-nullable, so Customer and Product are required, while
        /// OriginalVersionId links back to another Bom and may be null.
        /// </summary>
        public int CustomerId { get; set; }
        public bool IsDeleted { get; set; }
        public int? OriginalVersionId { get; set; }
        public int ProductId { get; set; }
        public int? Type { get; set; }
        public virtual BomDetail BomDetail { get; set; }
        public virtual Customer Customer { get; set; }
        public virtual Bom OriginalVersion { get; set; }
        public virtual Product Product { get; set; }
        public virtual ICollection<BomComponent> BomComponents { get; set; } = new HashSet<BomComponent>();
        public virtual ICollection<BomsScoreType> BomScoreTypes { get; set; } = new HashSet<BomsScoreType>();
    }
}
