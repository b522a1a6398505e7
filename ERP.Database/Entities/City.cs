/*
 * Names a city, which may sit in a Province through ProvinceId.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class City
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int? ProvinceId { get; set; }
        public virtual Province Province { get; set; }
    }
}
