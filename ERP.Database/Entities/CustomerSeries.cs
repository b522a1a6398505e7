/*
 * Links a customer to a series. It is keyed from Customer.CustomerSeries by CustomerId, and
 * SeriesId has no navigation.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class CustomerSeries
    {
        public int Id { get; set; }
        public int? CustomerId { get; set; }
        public bool IsDeleted { get; set; }
        public int? SeriesId { get; set; }
    }
}
