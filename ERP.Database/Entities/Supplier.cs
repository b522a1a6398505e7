/*
 * Supplier master data: codes, name, address and city, fiscal and VAT numbers, contacts, default
 * terms (currency, deadline, payment, carriage, transport, VAT, discounts), inbound sheet
 * tolerances, and the plants it supplies from. Only certification, city, currency and deadline
 * have navigation properties; the other ids are bare keys. Removal through the context sets
 * IsDeleted.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Supplier
    {
        public int Id { get; set; }
        public string Address { get; set; }
        public int? BankId { get; set; }
        public string Cap { get; set; }
        public int? CarriageTypeId { get; set; }
        public int? CertificationId { get; set; }
        public int? CityId { get; set; }
        public string Code { get; set; }
        public int? CurrencyId { get; set; }
        public int? DeadlineId { get; set; }
        /// <summary>
        /// Nullable here, whereas purchase orders hold non-nullable discounts.
        /// </summary>
        public decimal? Discount1 { get; set; }
        public decimal? Discount2 { get; set; }
        public string Email { get; set; }
        public string ExternalCode { get; set; }
        public string FiscalCode { get; set; }
        /// <summary>
        /// The tolerance is kept both as an amount and as a percentage, and both are nullable.
        /// </summary>
        public decimal? InboundSheetsTolerance { get; set; }
        public decimal? InboundSheetsTolerancePercent { get; set; }
        public bool IsDeleted { get; set; }
        public string Name1 { get; set; }
        public int? PaymentMethodId { get; set; }
        public string PhoneNumber { get; set; }
        public int? SalesAgentId { get; set; }
        public int? TransportTypeId { get; set; }
        public int? VatId { get; set; }
        public string VatNumber { get; set; }
        public virtual Certification Certification { get; set; }
        public virtual City City { get; set; }
        public virtual Currency Currency { get; set; }
        public virtual Deadline Deadline { get; set; }
        /// <summary>
        /// Starts empty. It holds the supplier's plant links, each with its own IsDefault flag.
        /// </summary>
        public virtual ICollection<SuppliersPlant> SupplierPlants { get; set; } = new HashSet<SuppliersPlant>();
    }
}
