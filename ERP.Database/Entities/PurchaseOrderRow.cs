/*
 * One line of a purchase order. It holds the product with three descriptions and dimensions,
 * quantities in the main, alternative and invoice measure units, prices and discounts, the
 * delivery date, and the arrivals booked against it. It can refer to a production order row and a
 * requirement. Removal through the context sets IsDeleted, which is separate from IsClosed.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class PurchaseOrderRow
    {
        public int Id { get; set; }
        public int? AlternativeMeasureUnitId { get; set; }
        public decimal AlternativeQuantity { get; set; }
        public int? CertificationId { get; set; }
        public int? CostCenterId { get; set; }
        public int? DeclarationId { get; set; }
        public DateTime DeliveryDate { get; set; }
        public string Description1 { get; set; }
        public string Description2 { get; set; }
        public string Description3 { get; set; }
        public decimal Dimension1 { get; set; }
        public decimal Dimension2 { get; set; }
        /// <summary>
        /// Only the third dimension is nullable. The first two read 0 when not set.
        /// </summary>
        public decimal? Dimension3 { get; set; }
        public decimal Discount1 { get; set; }
        public decimal Discount2 { get; set; }
        public decimal? DiscountAmount { get; set; }
        public decimal? ExchangedInvoiceValuePerUnit { get; set; }
        public decimal? Grammage { get; set; }
        public int? InvoiceMeasureUnitId { get; set; }
        public decimal InvoiceQuantity { get; set; }
        public decimal InvoiceValuePerUnit { get; set; }
        public bool IsClosed { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Required, but unlike the invoice unit it has no navigation property, so the unit is
        /// reached only through this key.
        /// </summary>
        public int MainMeasureUnitId { get; set; }
        public decimal MainQuantity { get; set; }
        public int? ManufacturerSupplierId { get; set; }
        public int? PlantId { get; set; }
        public decimal? PreExpensePerUnit { get; set; }
        public int? ProductCategoryId { get; set; }
        public int ProductId { get; set; }
        public int? ProductionOrderRowId { get; set; }
        public int PurchaseOrderId { get; set; }
        public int? RequirementId { get; set; }
        public int RowNumber { get; set; }
        public decimal? ValuePerUnit { get; set; }
        public int? VatId { get; set; }
        public virtual Certification Certification { get; set; }
        public virtual MeasureUnit InvoiceMeasureUnit { get; set; }
        public virtual Product Product { get; set; }
        public virtual ProductionOrderRow ProductionOrderRow { get; set; }
        public virtual PurchaseOrder PurchaseOrder { get; set; }
        /// <summary>
        /// Starts empty, so arrivals can be added to a new row without a null check.
        /// </summary>
        public virtual ICollection<Arrival> Arrivals { get; set; } = new HashSet<Arrival>();
    }
}
