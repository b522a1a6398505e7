/*
 * Minimal row pairing a location record with an optional PalletId.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class PalletLocation
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public int? PalletId { get; set; }
    }
}
