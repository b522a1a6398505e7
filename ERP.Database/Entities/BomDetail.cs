/*
 * Carries the measurements and classification of a Bom: box and piece sizes, sheet size, area
 * figures, inks and the labels.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class BomDetail
    {
        /// <summary>
        /// BomStatusId pairs with the BomStatus navigation, which points to a ComboBoxItem rather
        /// than to a dedicated status type.
        /// </summary>
        public int Id { get; set; }
        public int? BomStatusId { get; set; }
        /// <summary>
        /// Box and piece dimensions are nullable decimals, so null, meaning not entered, stays
        /// distinct from zero.
        /// </summary>
        public decimal? BoxHeight { get; set; }
        public decimal? BoxInternalHeight { get; set; }
        public decimal? BoxInternalLength { get; set; }
        public decimal? BoxInternalWidth { get; set; }
        public decimal? BoxLength { get; set; }
        public decimal? BoxWidth { get; set; }
        public int? CertificationId { get; set; }
        public decimal ConaiWeight { get; set; }
        public int? DeclarationId { get; set; }
        public int? FefcoBoxId { get; set; }
        public int? FinishingId { get; set; }
        /// <summary>
        /// GrossM2Unit, M2Sheet, M2Unit and ConaiWeight are non-nullable and default to 0, and no
        /// code here computes them from the dimensions.
        /// </summary>
        public decimal GrossM2Unit { get; set; }
        public int? InksNumber { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsFirstProduction { get; set; }
        public decimal M2Sheet { get; set; }
        public decimal M2Unit { get; set; }
        public int? PaintsNumber { get; set; }
        public decimal? PieceLength { get; set; }
        public decimal? PieceWidth { get; set; }
        public int? ProductId { get; set; }
        /// <summary>
        /// There are two navigations to Quality, which EF tells apart by name: ProductionQuality
        /// uses ProductionQualityId and RequestQuality uses RequestQualityId.
        /// </summary>
        public int? ProductionQualityId { get; set; }
        public int? ProductionQualityProductId { get; set; }
        public int? RequestQualityId { get; set; }
        /// <summary>
        /// SheetLength and SheetWidth are ints, unlike the decimal box and piece sizes.
        /// </summary>
        public int SheetLength { get; set; }
        public int SheetWidth { get; set; }
        public decimal? StandardLabelQuantity { get; set; }
        public string StandardLabelType { get; set; }
        public int? SubProductId { get; set; }
        /// <summary>
        /// Bom has no BomId property in this class.
        /// </summary>
        public virtual Bom Bom { get; set; }
        public virtual ComboBoxItem BomStatus { get; set; }
        public virtual Certification Certification { get; set; }
        public virtual Declaration Declaration { get; set; }
        public virtual FefcoBox FefcoBox { get; set; }
        public virtual Finishing Finishing { get; set; }
        /// <summary>
        /// There are three navigations to Product, each paired by name: Product uses ProductId,
        /// ProductionQualityProduct uses ProductionQualityProductId and SubProduct uses
        /// SubProductId.
        /// </summary>
        public virtual Product Product { get; set; }
        public virtual Quality ProductionQuality { get; set; }
        public virtual Product ProductionQualityProduct { get; set; }
        public virtual Quality RequestQuality { get; set; }
        public virtual Product SubProduct { get; set; }
    }
}
