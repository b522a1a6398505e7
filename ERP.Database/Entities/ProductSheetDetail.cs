/*
 * Sheet length and width for a product, with an optional Quality reference and a collection of
 * score type rows that starts empty. Both dimensions are non-nullable decimals.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class ProductSheetDetail
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public int? ProductId { get; set; }
        public int? QualityId { get; set; }
        public decimal SheetLength { get; set; }
        public decimal SheetWidth { get; set; }
        public virtual Quality Quality { get; set; }
        public virtual ICollection<ProductSheetDetailsScoreType> ProductSheetDetailScoreTypes { get; set; } = new HashSet<ProductSheetDetailsScoreType>();
    }
}
