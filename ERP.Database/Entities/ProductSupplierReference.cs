/*
 * Links a product to a supplier; SupplierId is required while ProductId is nullable.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class ProductSupplierReference
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public int? ProductId { get; set; }
        public int SupplierId { get; set; }
    }
}
