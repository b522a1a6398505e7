/*
 * One routing step for a production order row, carrying the machine, in and out counts, group Ids
 * and palletizing settings. ProductionOrderRowId is required while MachineId is optional.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class ProductionOrderRowRouting
    {
        public int Id { get; set; }
        public int? BundlesPerLayer { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsPalletStrapped { get; set; }
        public bool IsPalletWrapped { get; set; }
        public int? LayersPerPallet { get; set; }
        public int? MachineId { get; set; }
        public int NumberIn { get; set; }
        public int NumberOut { get; set; }
        /// <summary>
        /// PalletTypeId, ProductGroupIdIn and ProductGroupIdOut are bare Ids with no navigation
        /// properties.
        /// </summary>
        public int? PalletTypeId { get; set; }
        public int? ProductGroupIdIn { get; set; }
        public int? ProductGroupIdOut { get; set; }
        public int ProductionOrderRowId { get; set; }
        public decimal? QuantityPerBundle { get; set; }
        public decimal? QuantityPerPallet { get; set; }
        /// <summary>
        /// RoutingSequence and Sequence are two separate required ints, and the class does not
        /// relate them.
        /// </summary>
        public int RoutingSequence { get; set; }
        public int Sequence { get; set; }
        public virtual Machine Machine { get; set; }
        public virtual ProductionOrderRow ProductionOrderRow { get; set; }
    }
}
