/*
 * One line of a ProductTransaction: a product with main, alternative and invoice quantities and
 * measure units, values per unit, discounts, dimensions and status flags. It links by optional Ids
 * to a production order row, a purchase order row, a delivery and a linked product, and lists
 * pallet allocations in ProductTransactionRowPallets, which starts empty. ProductId and
 * MainMeasureUnitId are required.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class ProductTransactionRow
    {
        public int Id { get; set; }
        public int? AlternativeMeasureUnitId { get; set; }
        /// <summary>
        /// AlternativeQuantity is a non-nullable decimal while AlternativeMeasureUnitId is
        /// nullable, so a new row carries 0 here even when no alternative unit is set.
        /// </summary>
        public decimal AlternativeQuantity { get; set; }
        public int? CertificationId { get; set; }
        public int? ConaiCodificationId { get; set; }
        public int? ConaiId { get; set; }
        public decimal? ConaiWeight { get; set; }
        public int? CostCenterId { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? DeclarationId { get; set; }
        public int? DeliveryId { get; set; }
        public string Description1 { get; set; }
        public string Description2 { get; set; }
        public string Description3 { get; set; }
        /// <summary>
        /// Dimension1 and Dimension2 are required decimals and Dimension3 is nullable, unlike
        /// Product, where all three are nullable.
        /// </summary>
        public decimal Dimension1 { get; set; }
        public decimal Dimension2 { get; set; }
        public decimal? Dimension3 { get; set; }
        public decimal? Discount1 { get; set; }
        public decimal? Discount2 { get; set; }
        public decimal? DiscountAmount { get; set; }
        public decimal? ExchangeRateValue { get; set; }
        public decimal? ExchangedInvoiceValuePerUnit { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public int? ExternalEventId { get; set; }
        public decimal? Grammage { get; set; }
        public bool Input { get; set; }
        public int? InvoiceMeasureUnitId { get; set; }
        public decimal? InvoiceQuantity { get; set; }
        public decimal? InvoiceValuePerUnit { get; set; }
        public bool IsAssembled { get; set; }
        public bool IsClosed { get; set; }
        public bool IsClosure { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsPalletMovement { get; set; }
        public bool IsSuspended { get; set; }
        public int? LinkedProductId { get; set; }
        public int? MachineId { get; set; }
        public int MainMeasureUnitId { get; set; }
        public decimal MainQuantity { get; set; }
        public int? ManufacturerSupplierId { get; set; }
        public decimal? PreExpensePerUnit { get; set; }
        public int? ProductCategoryId { get; set; }
        public int ProductId { get; set; }
        /// <summary>
        /// Nullable, so a row can exist without a parent ProductTransaction.
        /// </summary>
        public int? ProductTransactionId { get; set; }
        public int? ProductionOrderRowId { get; set; }
        public int? PurchaseOrderRowId { get; set; }
        /// <summary>
        /// RowNumber is required; the class does not check that it is unique within a transaction.
        /// </summary>
        public int RowNumber { get; set; }
        public decimal? StandardSalesCostPerUnit { get; set; }
        public string SupplierLot { get; set; }
        /// <summary>
        /// Non-nullable int, so it defaults to 0 on a new instance.
        /// </summary>
        public int UdcNumber { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public decimal? ValuePerUnit { get; set; }
        public int? VatId { get; set; }
        /// <summary>
        /// There are three MeasureUnit references, each tied to its own prefixed Id by naming
        /// convention; MainMeasureUnitId is the only non-nullable one, so MainMeasureUnit is the
        /// only required reference.
        /// </summary>
        public virtual MeasureUnit AlternativeMeasureUnit { get; set; }
        public virtual Certification Certification { get; set; }
        public virtual ConaiCodification ConaiCodification { get; set; }
        public virtual Delivery Delivery { get; set; }
        public virtual MeasureUnit InvoiceMeasureUnit { get; set; }
        /// <summary>
        /// Second Product reference, bound to LinkedProductId and kept apart from Product, which
        /// follows the required ProductId.
        /// </summary>
        public virtual Product LinkedProduct { get; set; }
        public virtual MeasureUnit MainMeasureUnit { get; set; }
        public virtual Product Product { get; set; }
        public virtual ProductCategory ProductCategory { get; set; }
        public virtual ProductTransaction ProductTransaction { get; set; }
        public virtual ProductionOrderRow ProductionOrderRow { get; set; }
        public virtual PurchaseOrderRow PurchaseOrderRow { get; set; }
        public virtual Vat Vat { get; set; }
        public virtual ICollection<ProductTransactionRowPallet> ProductTransactionRowPallets { get; set; } = new HashSet<ProductTransactionRowPallet>();
    }
}
