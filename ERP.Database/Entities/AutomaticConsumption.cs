/*
 * Stores a maximum quantity for a product. ProductId is nullable and has no navigation.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class AutomaticConsumption
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public decimal MaxQuantity { get; set; }
        public int? ProductId { get; set; }
    }
}
