/*
 * One line of a sales order: product, quantity, price, and row discounts next to the two
 * order-level discounts. It also holds the shipping date, over and under tolerances, two agents,
 * customer references, terms, and the deliveries made against it. It can refer to a quote row or
 * an estimate by key. Removal through the context sets IsDeleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace ERP.Database
{
    public partial class SalesOrderRow
    {
        public int Id { get; set; }
        public int? CarriageTypeId { get; set; }
        public int? CurrencyId { get; set; }
        public string CustomerReference { get; set; }
        public DateTime? CustomerReferenceDate { get; set; }
        public int? CustomerReferenceRow { get; set; }
        public int? DeadlineId { get; set; }
        public decimal Discount1 { get; set; }
        public decimal Discount2 { get; set; }
        public int? EstimateId { get; set; }
        public decimal? ExchangeRateValue { get; set; }
        public bool IsClosed { get; set; }
        public bool IsDeleted { get; set; }
        public int? MeasureUnitId { get; set; }
        public DateTime? OriginalDate { get; set; }
        public decimal? OverTolerancePercent { get; set; }
        public int? PaymentMethodId { get; set; }
        public decimal Price { get; set; }
        public int ProductId { get; set; }
        public decimal Quantity { get; set; }
        public int? QuoteRowId { get; set; }
        public decimal RowDiscount1 { get; set; }
        public decimal RowDiscount2 { get; set; }
        public int RowNumber { get; set; }
        /// <summary>
        /// The second agent is a bare key like SalesAgentId. Neither has a navigation property.
        /// </summary>
        public int? SalesAgent2Id { get; set; }
        public int? SalesAgentId { get; set; }
        public int? SalesOrderId { get; set; }
        public DateTime ShippingDate { get; set; }
        public int? ToleranceType { get; set; }
        public int? TransportTypeId { get; set; }
        public decimal? UnderTolerancePercent { get; set; }
        public int? VatId { get; set; }
        public virtual MeasureUnit MeasureUnit { get; set; }
        /// <summary>
        /// Binds the Order navigation to SalesOrderId. Without the attribute, EF's naming
        /// convention would look for a key named after the navigation, such as OrderId.
        /// </summary>
        [ForeignKey("SalesOrderId")]
        public virtual Order Order { get; set; }
        public virtual PaymentMethod PaymentMethod { get; set; }
        public virtual Product Product { get; set; }
        /// <summary>
        /// Starts empty, so deliveries can be added to a new row without a null check.
        /// </summary>
        public virtual ICollection<Delivery> Deliveries { get; set; } = new HashSet<Delivery>();
    }
}
