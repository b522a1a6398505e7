/*
 * Attaches a product as material to a routing step through BomRoutingId. TypeId has no navigation.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class BomRoutingMaterial
    {
        public int Id { get; set; }
        public int? BomRoutingId { get; set; }
        public bool IsDeleted { get; set; }
        public int? ProductId { get; set; }
        public int? TypeId { get; set; }
        public virtual Product Product { get; set; }
    }
}
