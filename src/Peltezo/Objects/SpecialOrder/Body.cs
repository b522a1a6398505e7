/*
 * Special order payload: warehouse and business unit plus lines of product, quantity and optional
 * lot name.
 */
using System.Collections.Generic;

namespace CyroNor.Peltezo.Objects.SpecialOrder
{
    public class Body
    {
        public string guid { get; set; }
        public string jalvovikId { get; set; }
        public string warehouseCode { get; set; }
        public string businessUnit { get; set; }
        public List<SpecialOrderLine> lines { get; set; }
    }

    public class SpecialOrderLine
    {
        public string productGuid { get; set; }
        public decimal quantity { get; set; }
        /// <summary>
        /// Built from the sales order number and row, or null without a delivery.
        /// </summary>
        public string lotName { get; set; }
    }
}
