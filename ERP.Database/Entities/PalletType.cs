/*
 * Pallet type with an optional PalletWeight and a collection of PalletTypeDetail rows that starts
 * empty, so details can be added to a new instance.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class PalletType
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Description1 { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsFromSupplier { get; set; }
        public decimal? PalletWeight { get; set; }
        public virtual ICollection<PalletTypeDetail> PalletTypeDetails { get; set; } = new HashSet<PalletTypeDetail>();
    }
}
