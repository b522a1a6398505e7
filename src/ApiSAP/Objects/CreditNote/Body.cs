/*
 * Plain data shapes for a credit note: a header with customer code, date and U_FIS holds a list of
 * item lines, each with quantity, warehouse, two prices and a tax code.
 */
using System.Collections.Generic;

namespace CyroNor.ApiSAP.Objects.CreditNote
{
    public class Body
    {
        public string CardCode { get; set; }
        public string DocDate { get; set; }
        public string U_FIS { get; set; }
        public List<DocumentLine> DocumentLines { get; set; }
    }

    public class DocumentLine
    {
        public string ItemCode { get; set; }
        public decimal Quantity { get; set; }

        public string WarehouseCode { get; set; }

        public decimal UnitPrice { get; set; }  // Precio unitario antes de impuestos
        public decimal PriceAfterVAT { get; set; }  // Precio incluyendo impuestos (WithTax)
        /// <summary>
        /// Kept as given; nothing here checks it against either price.
        /// </summary>
        public string TaxCode { get; set; }
    }
}
