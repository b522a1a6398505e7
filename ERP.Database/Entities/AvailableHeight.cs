/*
 * Holds one nullable combination height together with a deleted flag.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class AvailableHeight
    {
        public int Id { get; set; }
        public int? CombinationHeight { get; set; }
        public bool IsDeleted { get; set; }
    }
}
