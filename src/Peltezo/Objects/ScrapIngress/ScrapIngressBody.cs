/*
 * Shapes a scrap ingress with the same fields as the generic ingress: a header with guid,
 * jalvovikId, warehouse, business unit and notes, and lines carrying product, quantity and unit
 * price. The constructor starts lines empty, and the reply returns a guid.
 */
using System.Collections.Generic;
using CyroNor.Peltezo.Objects.PurchaseOrder;
using ERP.Database;

namespace CyroNor.Peltezo.Objects.ScrapIngress
{
    public class Body //Inventory Ingress
    {
        public string guid {get; set;}
        public string jalvovikId { get; set; }
        public string warehouseCode { get; set; }
        public string businessUnit { get; set; }
        public string notes { get; set; }
        public List<ScrapIngressLine> lines { get; set; }

        public Body()
        {
            lines = new List<ScrapIngressLine>();
        }
        
    }

    public class ScrapIngressLine {
        public string productGuid { get; set; }
        public decimal quantity { get; set; }
        public decimal priceUnit { get; set; }

    }
    
    public class Response
    {
        public string guid { get; set; }
    }
}
