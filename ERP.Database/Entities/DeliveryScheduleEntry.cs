/*
 * Stores one schedule line with a quantity, a period, a product and a status.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class DeliveryScheduleEntry
    {
        public int Id { get; set; }
        public decimal DeliveryQuantity { get; set; }
        public int? DeliveryScheduleId { get; set; }
        public bool IsClosed { get; set; }
        /// <summary>
        /// Period and Status are plain ints, and no mapping to their meanings is shown.
        /// </summary>
        public int Period { get; set; }
        public int? ProductId { get; set; }
        public int Status { get; set; }
        public virtual DeliverySchedule DeliverySchedule { get; set; }
    }
}
