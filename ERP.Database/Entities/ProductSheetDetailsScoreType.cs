/*
 * A decimal Value tied to a ScoreType and a ProductSheetDetail, with a nullable Sequence; the
 * ScoreType reference is optional through ScoreTypeId.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class ProductSheetDetailsScoreType
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public int? ProductSheetDetailId { get; set; }
        public int? ScoreTypeId { get; set; }
        public int? Sequence { get; set; }
        public decimal Value { get; set; }
        public virtual ScoreType ScoreType { get; set; }
    }
}
