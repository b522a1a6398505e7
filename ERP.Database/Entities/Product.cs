/*
 * Product master record holding codes, three descriptions, three optional dimensions and grammage,
 * plus references to measure units, category, group, status, certification and VAT. The main
 * measure unit is required and the alternative one is optional. Four child collections start
 * empty, so rows can be added to a new instance.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Product
    {
        public int Id { get; set; }
        public int? AlternativeMeasureUnitId { get; set; }
        public string BigPaperType { get; set; }
        public int? CertificationId { get; set; }
        public string Code { get; set; }
        public int? ConaiId { get; set; }
        public decimal? ConaiWeight { get; set; }
        public string Description1 { get; set; }
        public string Description2 { get; set; }
        public string Description3 { get; set; }
        public decimal? Dimension1 { get; set; }
        public decimal? Dimension2 { get; set; }
        public decimal? Dimension3 { get; set; }
        public decimal? Grammage { get; set; }
        public bool IsDeleted { get; set; }
        public int MainMeasureUnitId { get; set; }
        public int? MultiBomAssemblyRowProductId { get; set; }
        public int? ProductCategoryId { get; set; }
        public int? ProductGroupId { get; set; }
        public int? ProductStatusId { get; set; }
        /// <summary>
        /// QualityId, ConaiId and MultiBomAssemblyRowProductId have no navigation properties, so
        /// they are joined by Id.
        /// </summary>
        public int? QualityId { get; set; }
        public decimal? StandardPriceD { get; set; }
        public int? VatId { get; set; }
        /// <summary>
        /// There are two references to MeasureUnit; each pairs with its matching prefixed Id by
        /// naming convention, so the main and alternative units do not clash.
        /// </summary>
        public virtual MeasureUnit AlternativeMeasureUnit { get; set; }
        public virtual Certification Certification { get; set; }
        public virtual MeasureUnit MainMeasureUnit { get; set; }
        public virtual ProductCategory ProductCategory { get; set; }
        public virtual ProductGroup ProductGroup { get; set; }
        public virtual ProductStatus ProductStatus { get; set; }
        public virtual Vat Vat { get; set; }
        public virtual ICollection<AutomaticConsumption> AutomaticConsumptions { get; set; } = new HashSet<AutomaticConsumption>();
        public virtual ICollection<Bom> Boms { get; set; } = new HashSet<Bom>();
        public virtual ICollection<ProductCustomerReference> ProductCustomerReferences { get; set; } = new HashSet<ProductCustomerReference>();
        public virtual ICollection<ProductSheetDetail> ProductSheetDetails { get; set; } = new HashSet<ProductSheetDetail>();
    }
}
