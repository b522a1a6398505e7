/*
 * Holds a country code and name.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Country
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
