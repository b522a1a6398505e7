/*
 * Places a product inside a Bom and, optionally, inside one BomRouting step. Bom.BomComponents and
 * BomRouting.BomComponents are the inverse collections of the two links.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class BomComponent
    {
        public int Id { get; set; }
        public int? BomId { get; set; }
        public int? BomRoutingId { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// This is a stored flag only; nothing in this class sets it from the routing sequence.
        /// </summary>
        public bool IsLastMachine { get; set; }
        public int? ProductId { get; set; }
        public virtual Bom Bom { get; set; }
        public virtual BomRouting BomRouting { get; set; }
        public virtual Product Product { get; set; }
    }
}
