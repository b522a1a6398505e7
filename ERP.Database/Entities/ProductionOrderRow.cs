/*
 * One row of a production order, holding the product, job numbers, quantities, sheet size, dates
 * and costs, plus collections of routings and routing statuses that start empty. ProductId and
 * ProductionOrderId are required, so Product and the order references are required relationships.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace ERP.Database
{
    public partial class ProductionOrderRow
    {
        public int Id { get; set; }
        public string CustomerReference { get; set; }
        public decimal? DeliveryQuantity { get; set; }
        public decimal Discount1 { get; set; }
        public decimal Discount2 { get; set; }
        public int? EstimateId { get; set; }
        public decimal? GoodQuantity { get; set; }
        public string IdOdp { get; set; }
        public string IndAverageUnitsPerBox { get; set; }
        public bool IsClosed { get; set; }
        public bool IsDeleted { get; set; }
        public int JobNumber { get; set; }
        public int JobRowNumber { get; set; }
        public int NumberOut { get; set; }
        public int ProductId { get; set; }
        public DateTime ProductionDate { get; set; }
        public int ProductionOrderId { get; set; }
        public int? ProductionOrderRowRoutingsModeId { get; set; }
        public decimal? ProductionQuantity { get; set; }
        public int? QualityId { get; set; }
        /// <summary>
        /// Quantity is required, while the other quantity columns are nullable and may be unset.
        /// </summary>
        public decimal Quantity { get; set; }
        public decimal? RequirementQuantity { get; set; }
        public int RowNumber { get; set; }
        public decimal? SheetLength { get; set; }
        public decimal? SheetWidth { get; set; }
        public bool ShouldSync { get; set; }
        public decimal? StandardCostPerUnit { get; set; }
        /// <summary>
        /// Id of another ProductionOrderRow, with no navigation declared.
        /// </summary>
        public int? SuccessorProductionOrderRowId { get; set; }
        /// <summary>
        /// Order and ProductionOrder are two navigations on the same ProductionOrderId column, so
        /// both resolve to the same Order row; Order.ProductionOrderRows uses InverseProperty to
        /// pair with Order.
        /// </summary>
        [ForeignKey("ProductionOrderId")]
        public virtual Order Order { get; set; }
        public virtual Product Product { get; set; }
        [ForeignKey("ProductionOrderId")]
        public virtual Order ProductionOrder { get; set; }
        public virtual ICollection<ProductionOrderRowRoutingStatus> ProductionOrderRowRoutingStatus { get; set; } = new HashSet<ProductionOrderRowRoutingStatus>();
        public virtual ICollection<ProductionOrderRowRouting> ProductionOrderRowRoutings { get; set; } = new HashSet<ProductionOrderRowRouting>();
    }
}
