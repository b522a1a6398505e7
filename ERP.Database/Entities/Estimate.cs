/*
 * Records an estimate for a Bom on a date for a quantity. BomId has no navigation.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Estimate
    {
        public int Id { get; set; }
        public int BomId { get; set; }
        public DateTime Date { get; set; }
        public decimal Quantity { get; set; }
    }
}
