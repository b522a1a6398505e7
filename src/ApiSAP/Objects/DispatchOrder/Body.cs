/*
 * Plain property holders for a dispatch order: a header whose fields are all strings, plus a list
 * of lines with decimal quantity, price and tax amounts.
 */
using System.Collections.Generic;

namespace CyroNor.ApiSAP.Objects.DispatchOrder
{
    public class Body
    {
        public string CardCode { get; set; }
        /// <summary>
        /// DocDate is a string, so no date format is checked here.
        /// </summary>
        public string DocDate { get; set; }
        public string U_FIS { get; set; }
        public string ReserveInvoice { get; set; }
        public List<DocumentLine> DocumentLines { get; set; }
    }
    public class DocumentLine
    {
        public string ItemCode { get; set; }
        public decimal Quantity { get; set; }
        public string WarehouseCode { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal PriceAfterVAT { get; set; }
        public decimal VatSum { get; set; }
        public string TaxCode { get; set; }
    }
}
