/*
 * Waste reason with a description and a nullable integer type.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class WasteReason
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public bool IsDeleted { get; set; }
        public int? Type { get; set; }
    }
}
