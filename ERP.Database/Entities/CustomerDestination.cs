/*
 * Joins a customer to a destination. Customer.CustomerDestinations and
 * Destination.CustomerDestinations are the inverse collections of the two links.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class CustomerDestination
    {
        public int Id { get; set; }
        public int? CustomerId { get; set; }
        public int? DestinationId { get; set; }
        public bool IsDeleted { get; set; }
        public virtual Customer Customer { get; set; }
        public virtual Destination Destination { get; set; }
    }
}
