/*
 * Pallet record linking a product, a deposit location, a production order row and up to two
 * transaction rows, one inbound and one outbound. ChildrenPallets is a collection of the same
 * type, so the entity refers to itself, and ProductTransactionRowPallets holds the per-row
 * quantities. Both collections start empty.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Pallet
    {
        public int Id { get; set; }
        public string Barcode { get; set; }
        public int? CertificationId { get; set; }
        public DateTime? ConfirmationDateTime { get; set; }
        public int? DepositLocationId { get; set; }
        public string ExternalReference { get; set; }
        public int? FatherPalletId { get; set; }
        public bool HasBeenDownloaded { get; set; }
        public bool HasBeenPrinted { get; set; }
        public int? InboundProductTransactionRowId { get; set; }
        public bool IsDeleted { get; set; }
        public decimal? LinearMeters { get; set; }
        public int? OutboundProductTransactionRowId { get; set; }
        public DateTime? PreparationEnd { get; set; }
        public DateTime? PreparationStart { get; set; }
        /// <summary>
        /// Non-nullable, so by convention the Product reference is required.
        /// </summary>
        public int ProductId { get; set; }
        public DateTime? ProductionDateTime { get; set; }
        public int? ProductionOrderRowId { get; set; }
        /// <summary>
        /// Quantity is a non-nullable decimal, so it defaults to 0 on a new instance.
        /// </summary>
        public decimal Quantity { get; set; }
        public int? QuarantineGroupId { get; set; }
        public int? QuarantineTypeId { get; set; }
        public int? Sequence { get; set; }
        public string Sscc { get; set; }
        public virtual DepositLocation DepositLocation { get; set; }
        /// <summary>
        /// There are two references to ProductTransactionRow; each pairs with its own prefixed Id
        /// column by naming convention, so they stay distinct.
        /// </summary>
        public virtual ProductTransactionRow InboundProductTransactionRow { get; set; }
        public virtual ProductTransactionRow OutboundProductTransactionRow { get; set; }
        public virtual Product Product { get; set; }
        public virtual ProductionOrderRow ProductionOrderRow { get; set; }
        public virtual ICollection<Pallet> ChildrenPallets { get; set; } = new HashSet<Pallet>();
        public virtual ICollection<ProductTransactionRowPallet> ProductTransactionRowPallets { get; set; } = new HashSet<ProductTransactionRowPallet>();
    }
}
