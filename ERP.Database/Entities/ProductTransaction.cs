/*
 * Header record of a product transaction, holding the document number and dates, the parties
 * (customer, invoice customer, supplier, carrier, driver, agents), deposits, transport data and
 * payment data. DepositId, DocumentDate and TransactionTypeId are required; the other foreign keys
 * are nullable and their references optional. Rows, pallet movements and sync entries hang off it
 * as collections that start empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace ERP.Database
{
    public partial class ProductTransaction
    {
        public int Id { get; set; }
        public int? CarriageTypeId { get; set; }
        public int? CarrierId { get; set; }
        public int? CurrencyId { get; set; }
        public int? CustomerId { get; set; }
        public int? DeadlineId { get; set; }
        public int DepositId { get; set; }
        public int? DestinationId { get; set; }
        public decimal? Discount1 { get; set; }
        public decimal? Discount2 { get; set; }
        public DateTime DocumentDate { get; set; }
        public string DocumentNumber { get; set; }
        public int? DriverId { get; set; }
        /// <summary>
        /// Nullable, so a transaction may carry no exchange rate; it sits beside the optional
        /// CurrencyId.
        /// </summary>
        public decimal? ExchangeRateValue { get; set; }
        public int? HolderDepositId { get; set; }
        public int? InvoiceCustomerId { get; set; }
        public DateTime? InvoiceDate { get; set; }
        public string InvoiceNumber { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? IssueDate { get; set; }
        public DateTime? IssueDateTime { get; set; }
        public string LicensePlate { get; set; }
        /// <summary>
        /// Refers to another transaction by Id only; no navigation is declared for it.
        /// </summary>
        public int? LinkedProductTransactionId { get; set; }
        public int? MachineId { get; set; }
        public DateTime? PaymentDate { get; set; }
        public int? PaymentMethodId { get; set; }
        public int? PlantId { get; set; }
        public int? ProductionOrderRowRoutingStatusId { get; set; }
        public int? SalesAgent2Id { get; set; }
        public int? SalesAgentId { get; set; }
        public int? StateId { get; set; }
        public int? SupplierId { get; set; }
        public int TransactionTypeId { get; set; }
        public DateTime? TransportDateTime { get; set; }
        public int? TransportTypeId { get; set; }
        public int? TripId { get; set; }
        public int? UserId { get; set; }
        public virtual CarriageType CarriageType { get; set; }
        public virtual Carrier Carrier { get; set; }
        public virtual Currency Currency { get; set; }
        public virtual Customer Customer { get; set; }
        public virtual Deadline Deadline { get; set; }
        public virtual Deposit Deposit { get; set; }
        public virtual Destination Destination { get; set; }
        public virtual Driver Driver { get; set; }
        /// <summary>
        /// Deposit and HolderDeposit are both of type Deposit; each pairs by name with DepositId or
        /// HolderDepositId, and because DepositId is non-nullable only the first is required.
        /// </summary>
        public virtual Deposit HolderDeposit { get; set; }
        /// <summary>
        /// Customer and InvoiceCustomer both point at Customer and are kept apart by their
        /// CustomerId and InvoiceCustomerId keys.
        /// </summary>
        public virtual Customer InvoiceCustomer { get; set; }
        public virtual Machine Machine { get; set; }
        public virtual PaymentMethod PaymentMethod { get; set; }
        public virtual Plant Plant { get; set; }
        /// <summary>
        /// Only SalesAgentId has a navigation; SalesAgent2Id is stored as a bare Id.
        /// </summary>
        public virtual SalesAgent SalesAgent { get; set; }
        /// <summary>
        /// StateId is bound explicitly because the navigation name StateIdComboBoxItem does not
        /// match the Id-suffix convention.
        /// </summary>
        [ForeignKey("StateId")]
        public virtual ComboBoxItem StateIdComboBoxItem { get; set; }
        public virtual Supplier Supplier { get; set; }
        public virtual TransactionType TransactionType { get; set; }
        public virtual TransportType TransportType { get; set; }
        public virtual Trip Trip { get; set; }
        public virtual ICollection<PalletMovement> PalletMovements { get; set; } = new HashSet<PalletMovement>();
        public virtual ICollection<ProductTransactionRow> ProductTransactionRows { get; set; } = new HashSet<ProductTransactionRow>();
        public virtual ICollection<ProductTransactionSync> ProductTransactionSyncs { get; set; } = new HashSet<ProductTransactionSync>();
    }
}
