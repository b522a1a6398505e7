/*
 * Province with a code and name, optionally inside a Region, which can belong to a Country.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Province
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int? RegionId { get; set; }
        public virtual Region Region { get; set; }
    }
}
