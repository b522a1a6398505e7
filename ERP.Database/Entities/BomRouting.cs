/*
 * Describes one machine step of a Bom: its order, counts in and out, packing per bundle, layer and
 * pallet, and the pallet's finishing and overall size.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class BomRouting
    {
        public int Id { get; set; }
        /// <summary>
        /// BomId has no navigation in this class.
        /// </summary>
        public int? BomId { get; set; }
        public int? BundlesPerLayer { get; set; }
        public int? InsertModeId { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsPalletStrapped { get; set; }
        public bool IsPalletWrapped { get; set; }
        public int? LayersPerPallet { get; set; }
        /// <summary>
        /// MachineId is non-nullable, so each routing step requires a Machine, while PalletTypeId
        /// is optional.
        /// </summary>
        public int MachineId { get; set; }
        public int? MachineProcessingId { get; set; }
        /// <summary>
        /// NumberIn and NumberOut are ints that default to 0; nothing here keeps them positive.
        /// </summary>
        public int NumberIn { get; set; }
        public int NumberOut { get; set; }
        public decimal? PalletOverallHeight { get; set; }
        public decimal? PalletOverallLength { get; set; }
        public decimal? PalletOverallWidth { get; set; }
        public int? PalletTypeId { get; set; }
        /// <summary>
        /// ProductGroupIdIn and ProductGroupIdOut do not follow the name-plus-Id pattern and have
        /// no navigation, so they remain plain columns.
        /// </summary>
        public int? ProductGroupIdIn { get; set; }
        public int? ProductGroupIdOut { get; set; }
        public decimal? QuantityPerBundle { get; set; }
        public decimal? QuantityPerPallet { get; set; }
        /// <summary>
        /// Sequence is the step order; nothing here keeps it unique within a Bom.
        /// </summary>
        public int Sequence { get; set; }
        public int? SubcontractorWorkId { get; set; }
        public virtual Machine Machine { get; set; }
        public virtual PalletType PalletType { get; set; }
        /// <summary>
        /// BomComponent.BomRoutingId and BomRoutingMaterial.BomRoutingId are the keys of these two
        /// inverse collections.
        /// </summary>
        public virtual ICollection<BomComponent> BomComponents { get; set; } = new HashSet<BomComponent>();
        public virtual ICollection<BomRoutingMaterial> BomRoutingMaterials { get; set; } = new HashSet<BomRoutingMaterial>();
    }
}
