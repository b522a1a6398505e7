/*
 * Holds one pending order request as read from the staging table, in the shape OdooManager turns
 * into ERP documents.
 */
using System;

namespace CyroNor.Odoo.Objects
{
    public class OdooOrderItem
    {
        public int Id { get; set; }
        public int CustomerCode { get; set; }
        public int DestinationId { get; set; }
        public string ProductCode { get; set; }
        public int Quantity { get; set; }
        public DateTime ShippingDate { get; set; }
        public string CurrencyCode { get; set; }
        public decimal Price { get; set; }
        public int toProduce { get; set; }
        public int? UnderTolerancePercent { get; set; }
        public int? OverTolerancePercent { get; set; }
        public int? ToleranceType { get; set; }
        /// <summary>
        /// Selects the rows OdooManager builds: 0 builds both rows and locks the order, 1 only a
        /// production row, 2 only a sales row; a NULL column reads as 0.
        /// </summary>
        public int OrderType { get; set; }
    }
}
