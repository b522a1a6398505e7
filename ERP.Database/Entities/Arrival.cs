/*
 * Links an arrival to a delivery mode through DeliveryModeId. PurchaseOrderRowId is a bare
 * nullable id with no navigation.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Arrival
    {
        public int Id { get; set; }
        public int? DeliveryModeId { get; set; }
        public int? PurchaseOrderRowId { get; set; }
        public virtual DeliveryMode DeliveryMode { get; set; }
    }
}
