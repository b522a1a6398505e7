/*
 * Shapes a consumption egress: a header with guid, jalvovikId, warehouse, business unit and notes,
 * plus one product-and-quantity line per item. The constructor starts lines empty so lines can be
 * added directly, and the reply returns a guid.
 */
using System.Collections.Generic;

namespace CyroNor.Peltezo.Objects.ConsumeEgress
{
    public class Body
    {
        public string guid {get; set;}
        public string jalvovikId { get; set; }
        public string warehouseCode { get; set; }
        public string businessUnit { get; set; }
        public string notes { get; set; }
        public List<ConsumeEgressLine> lines { get; set; }

        public Body()
        {
            lines = new List<ConsumeEgressLine>();
        }
        
    }

    public class ConsumeEgressLine {
        public string productGuid { get; set; }
        public decimal quantity { get; set; }
        
    }
    
     public class Response
    {
        public string guid { get; set; }
    }
}
