/*
 * Records a paper type and an optional grammage for a product, with both links nullable.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class BomProductPaperType
    {
        public int Id { get; set; }
        public decimal? Grammage { get; set; }
        public int? PaperTypeId { get; set; }
        public int? ProductId { get; set; }
        public virtual PaperType PaperType { get; set; }
        public virtual Product Product { get; set; }
    }
}
