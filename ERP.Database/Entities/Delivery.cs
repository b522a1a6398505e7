/*
 * Schedules a shipment for a sales order row or a production order row, with a destination, a
 * delivery mode, a quantity and references.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Delivery
    {
        public int Id { get; set; }
        public string CallOffReference { get; set; }
        public string CustomerReference { get; set; }
        public DateTime? CustomerReferenceDate { get; set; }
        public int? CustomerReferenceRow { get; set; }
        public int? DeliveryModeId { get; set; }
        public int? DestinationId { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// ShippingDate is required, while OriginalDate is nullable, and nothing here copies one
        /// into the other.
        /// </summary>
        public DateTime? OriginalDate { get; set; }
        /// <summary>
        /// PlantId has no navigation in this class.
        /// </summary>
        public int? PlantId { get; set; }
        /// <summary>
        /// Price and ShippingQuantity are nullable, so null stays distinct from zero.
        /// </summary>
        public decimal? Price { get; set; }
        public int? ProductionOrderRowId { get; set; }
        /// <summary>
        /// Neither sales agent id has a navigation in this class.
        /// </summary>
        public int? SalesAgent2Id { get; set; }
        public int? SalesAgentId { get; set; }
        /// <summary>
        /// The two order row ids are independent and both nullable, and nothing here requires
        /// exactly one of them to be set.
        /// </summary>
        public int? SalesOrderRowId { get; set; }
        public int? Sequence { get; set; }
        public DateTime ShippingDate { get; set; }
        public decimal? ShippingQuantity { get; set; }
        public virtual DeliveryMode DeliveryMode { get; set; }
        public virtual Destination Destination { get; set; }
        public virtual ProductionOrderRow ProductionOrderRow { get; set; }
        public virtual SalesOrderRow SalesOrderRow { get; set; }
    }
}
