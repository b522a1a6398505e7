/*
 * Series with an external code and a default flag. Removal only sets IsDeleted.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Series
    {
        public int Id { get; set; }
        public string ExternalCode { get; set; }
        public bool IsDefault { get; set; }
        public bool IsDeleted { get; set; }
    }
}
