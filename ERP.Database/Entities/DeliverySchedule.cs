/*
 * Holds a customer's delivery schedule header with a cumulative flag.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class DeliverySchedule
    {
        public int Id { get; set; }
        public int? CustomerId { get; set; }
        public bool IsCumulative { get; set; }
    }
}
