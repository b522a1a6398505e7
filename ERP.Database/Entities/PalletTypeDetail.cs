/*
 * Detail row of a PalletType pointing to an optional ProductId, with a nullable Sequence and no
 * navigations.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class PalletTypeDetail
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public int? PalletTypeId { get; set; }
        public int? ProductId { get; set; }
        public int? Sequence { get; set; }
    }
}
