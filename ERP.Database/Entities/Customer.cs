/*
 * Holds a customer's master data: names, address, tax codes, risk and credit figures, commercial
 * terms and flags. It also links to lookups and owns address books, destinations and series.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace ERP.Database
{
    public partial class Customer
    {
        public int Id { get; set; }
        /// <summary>
        /// The risk and credit figures here are non-nullable and default to 0, while
        /// PendingOrdersRisk, StockRisk and ConaiCeiling are nullable, so null stays distinct from
        /// zero for those three.
        /// </summary>
        public decimal AccountingRisk { get; set; }
        public string Address { get; set; }
        public decimal AdvanceAccountingRisk { get; set; }
        /// <summary>
        /// BankId, BlockId, CustomerTypeId, DefaultOrderTemplateId, OrderAdmissionId,
        /// OrderConfirmationRuleId and VatId have no navigation in this class and are plain
        /// nullable ids.
        /// </summary>
        public int? BankId { get; set; }
        public int? BlockId { get; set; }
        public string Cap { get; set; }
        /// <summary>
        /// CarriageTypeId, CityId, CommercialId, CurrencyId, DeadlineId, PaymentMethodId, RateId
        /// and TransportTypeId each pair with the navigation of the same name minus Id.
        /// </summary>
        public int? CarriageTypeId { get; set; }
        public int? CityId { get; set; }
        public string Code { get; set; }
        public int? CommercialId { get; set; }
        public decimal? ConaiCeiling { get; set; }
        public decimal CreditLimit { get; set; }
        public int? CurrencyId { get; set; }
        public int? CustomerTypeId { get; set; }
        public int? DeadlineId { get; set; }
        public int? DefaultOrderTemplateId { get; set; }
        /// <summary>
        /// The two discounts are nullable and stored separately, and nothing here combines them.
        /// </summary>
        public decimal? Discount1 { get; set; }
        public decimal? Discount2 { get; set; }
        public string Email { get; set; }
        public decimal ExpiredAccountingRisk { get; set; }
        public string ExternalCode { get; set; }
        public string FiscalCode { get; set; }
        public bool HasEnvironmentCost { get; set; }
        /// <summary>
        /// This id refers to a customer but has no navigation, so EF does not treat it as a
        /// self-reference from this class.
        /// </summary>
        public int? InvoiceCustomerId { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsExonerated { get; set; }
        public decimal? MachineWasteTolerance { get; set; }
        public decimal? MachineWasteTolerancePercent { get; set; }
        public bool MustShipSameProduct { get; set; }
        /// <summary>
        /// Name1, Name2 and Name3 are independent columns, and nothing here joins them.
        /// </summary>
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public string Name3 { get; set; }
        public int? OrderAdmissionId { get; set; }
        public int? OrderConfirmationRuleId { get; set; }
        public int? PaymentMethodId { get; set; }
        public decimal? PendingOrdersRisk { get; set; }
        public string PhoneNumber { get; set; }
        public bool PriceInDocuments { get; set; }
        public string PrivateCode { get; set; }
        public int? RateId { get; set; }
        /// <summary>
        /// Only SalesAgentId matches the SalesAgent navigation by name, so SalesAgent2Id stays a
        /// plain id.
        /// </summary>
        public int? SalesAgent2Id { get; set; }
        public int? SalesAgentId { get; set; }
        public decimal ShippedRisk { get; set; }
        public bool ShouldIgnoreOnStatistics { get; set; }
        public bool ShouldPrintConaiDetail { get; set; }
        public bool ShouldPrintQualityOnQuotes { get; set; }
        public int? StatisticalGroupId { get; set; }
        public decimal? StockRisk { get; set; }
        public int? TransportTypeId { get; set; }
        public int? VatId { get; set; }
        public string VatNumber { get; set; }
        public virtual CarriageType CarriageType { get; set; }
        public virtual City City { get; set; }
        public virtual Commercial Commercial { get; set; }
        public virtual Currency Currency { get; set; }
        /// <summary>
        /// The attribute is needed because StatisticalGroupId does not match the navigation's name,
        /// so without it EF would not use this column for the link.
        /// </summary>
        [ForeignKey("StatisticalGroupId")]
        public virtual CustomersStatisticalGroup CustomersStatisticalGroup { get; set; }
        public virtual Deadline Deadline { get; set; }
        public virtual PaymentMethod PaymentMethod { get; set; }
        public virtual Rate Rate { get; set; }
        public virtual SalesAgent SalesAgent { get; set; }
        public virtual TransportType TransportType { get; set; }
        /// <summary>
        /// AddressBook.CustomerId, CustomerDestination.CustomerId and CustomerSeries.CustomerId key
        /// these three collections, and each collection starts empty.
        /// </summary>
        public virtual ICollection<AddressBook> AddressBooks { get; set; } = new HashSet<AddressBook>();
        public virtual ICollection<CustomerDestination> CustomerDestinations { get; set; } = new HashSet<CustomerDestination>();
        public virtual ICollection<CustomerSeries> CustomerSeries { get; set; } = new HashSet<CustomerSeries>();
    }
}
