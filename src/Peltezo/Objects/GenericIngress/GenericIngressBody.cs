/*
 * Shapes a generic stock ingress with the same header as the egress body, and lines carrying
 * product, quantity and unit price. The constructor starts lines empty so lines can be added
 * without a null check, and the reply returns a guid.
 */
using System.Collections.Generic;
using CyroNor.Peltezo.Objects.PurchaseOrder;
using ERP.Database;

namespace CyroNor.Peltezo.Objects.GenericIngress
{
    public class Body
    {
        public string guid {get; set;}
        public string jalvovikId { get; set; }
        public string warehouseCode { get; set; }
        public string businessUnit { get; set; }
        public string notes { get; set; }
        public List<GenericIngressLine> lines { get; set; }

        public Body() {
            lines = new List<GenericIngressLine>();
        }
        
    }

    public class GenericIngressLine {
        public string productGuid { get; set; }
        public decimal quantity { get; set; }
        
        public decimal priceUnit { get; set; }

    }
    
    public class Response
    {
        public string guid { get; set; }
    }
}
