/*
 * Status lookup with a single IsDefault flag; Product refers to it.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class ProductStatus
    {
        public int Id { get; set; }
        public bool IsDefault { get; set; }
    }
}
