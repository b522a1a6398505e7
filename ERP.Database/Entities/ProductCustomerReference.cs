/*
 * Reference string tying a product to a customer; CustomerId pairs with the optional Customer
 * navigation by convention.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class ProductCustomerReference
    {
        public int Id { get; set; }
        public int? CustomerId { get; set; }
        public bool IsDeleted { get; set; }
        public int? ProductId { get; set; }
        public string Reference { get; set; }
        public virtual Customer Customer { get; set; }
    }
}
