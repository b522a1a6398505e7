/*
 * Stock payload: warehouse, business unit and notes, with lines giving product, unit of measure,
 * quantity and lot; it matches the special order body plus notes and unit.
 */
using System.Collections.Generic;

namespace CyroNor.Peltezo.Objects.Stock
{
    public class Body
    {
        public string guid { get; set; }
        public string jalvovikId { get; set; }
        public string warehouseCode { get; set; }
        public string businessUnit { get; set; }
        public string notes { get; set; }
        public List<Line> lines { get; set; }
    }

    public class Line
    {
        public string productGuid { get; set; }
        public string unitOfMeasureGuid { get; set; }
        public decimal quantity { get; set; }
        public string lotName { get; set; }
    }
}
