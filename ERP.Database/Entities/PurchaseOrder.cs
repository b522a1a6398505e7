/*
 * Header of a purchase order to a supplier: its document number and date, deposit, two discounts,
 * currency and exchange rate, payment and transport terms, and its rows. Supplier and deposit are
 * required keys; the other lookups are nullable. Removal through the context sets IsDeleted. No
 * cascade delete is configured for one-to-many links, so the rows are not deleted along with the
 * order.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class PurchaseOrder
    {
        public int Id { get; set; }
        public int? CarriageTypeId { get; set; }
        public int? CurrencyId { get; set; }
        public int? DeadlineId { get; set; }
        public int DepositId { get; set; }
        public int? DestinationId { get; set; }
        public decimal Discount1 { get; set; }
        public decimal Discount2 { get; set; }
        public DateTime DocumentDate { get; set; }
        public string DocumentNumber { get; set; }
        /// <summary>
        /// Nullable, unlike the two discounts, so an order with no rate keeps null here.
        /// </summary>
        public decimal? ExchangeRateValue { get; set; }
        public bool IsDeleted { get; set; }
        public int? PaymentMethodId { get; set; }
        public int? PurchaseOrderReasonId { get; set; }
        public string PurchaseRequestReference { get; set; }
        public DateTime? PurchaseRequestReferenceDate { get; set; }
        public int SupplierId { get; set; }
        public int? TransportTypeId { get; set; }
        public virtual CarriageType CarriageType { get; set; }
        public virtual Currency Currency { get; set; }
        public virtual Deadline Deadline { get; set; }
        public virtual Deposit Deposit { get; set; }
        public virtual Destination Destination { get; set; }
        public virtual PaymentMethod PaymentMethod { get; set; }
        public virtual PurchaseOrderReason PurchaseOrderReason { get; set; }
        public virtual Supplier Supplier { get; set; }
        public virtual TransportType TransportType { get; set; }
        /// <summary>
        /// Starts empty, so rows can be added to a new order directly.
        /// </summary>
        public virtual ICollection<PurchaseOrderRow> PurchaseOrderRows { get; set; } = new HashSet<PurchaseOrderRow>();
    }
}
