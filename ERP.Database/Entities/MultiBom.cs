/*
 * Header row whose MultiBomComponents collection starts empty, so components can be added to a new
 * instance directly.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class MultiBom
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public int? ProductId { get; set; }
        public virtual ICollection<MultiBomComponent> MultiBomComponents { get; set; } = new HashSet<MultiBomComponent>();
    }
}
