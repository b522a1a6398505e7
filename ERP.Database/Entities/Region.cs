/*
 * Region with a name, optionally in a Country. Provinces point to it.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Region
    {
        public int Id { get; set; }
        public int? CountryId { get; set; }
        public string Name { get; set; }
        public virtual Country Country { get; set; }
    }
}
