/*
 * Shapes an inventory document as header dates plus a list of DocumentLine rows, each pairing
 * item, warehouse and account codes with a decimal quantity and price.
 */
using System.Collections.Generic;

namespace CyroNor.ApiSAP.Objects.InventoryGen
{
    public class Body
    {
        public string DocDate { get; set; }

        public string DocDueDate { get; set; }

        public List<DocumentLine> DocumentLines { get; set; }
    }

    public class DocumentLine
    {
        public string ItemCode { get; set; }

        public decimal Quantity { get; set; }

        public string WarehouseCode { get; set; }

        public decimal Price { get; set; }

        public string AccountCode { get; set; }
    }
}
