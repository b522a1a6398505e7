/*
 * Shapes a generic stock egress: a header with guid, jalvovikId, warehouse, business unit and
 * notes, and lines with product, unit price and quantity. The constructor starts lines empty, and
 * the reply returns a guid.
 */
using System.Collections.Generic;
using ERP.Database;

namespace CyroNor.Peltezo.Objects.GenericEgress
{
    public class Body
    {
        public string guid {get; set;}
        public string jalvovikId { get; set; }
        public string warehouseCode { get; set; }
        public string businessUnit { get; set; }
        public string notes { get; set; }
        public List<GenericEgressLine> lines { get; set; }

        public Body()
        {
            lines = new List<GenericEgressLine>();
        }
        
    }

    public class GenericEgressLine {
        public string productGuid { get; set; }
        public decimal priceUnit { get; set; }
        public decimal quantity { get; set; }
        
    }
    
    public class Response
    {
        public string guid { get; set; }
    }
}
