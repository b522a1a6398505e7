/*
 * Links a production order row and a routing status by nullable Ids; the ForeignKey attribute
 * binds the CyroNorion_ProductionOrderRowRoutingStatusId navigation to
 * ProductionOrderRowRoutingStatusId because its name does not match the convention.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace ERP.Database
{
    public partial class ProductionOrderRowRoutingProdData
    {
        public int Id { get; set; }
        public int? ProductionOrderRowId { get; set; }
        public int? ProductionOrderRowRoutingStatusId { get; set; }
        [ForeignKey("ProductionOrderRowRoutingStatusId")]
        public virtual ProductionOrderRowRoutingStatus CyroNorion_ProductionOrderRowRoutingStatusId { get; set; }
    }
}
