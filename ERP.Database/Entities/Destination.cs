/*
 * Describes a delivery address.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Destination
    {
        public int Id { get; set; }
        public string Address { get; set; }
        public string Cap { get; set; }
        public int? CityId { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// CustomerId ties the destination directly to one Customer, while CustomerDestinations
        /// links it to customers through join rows.
        /// </summary>
        public int? CustomerId { get; set; }
        public string ExternalCode { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public string Name3 { get; set; }
        /// <summary>
        /// This is a stored flag only, and nothing in this class acts on it.
        /// </summary>
        public bool PalletServiceFallBacksToDefault { get; set; }
        public virtual City City { get; set; }
        public virtual Customer Customer { get; set; }
        public virtual ICollection<CustomerDestination> CustomerDestinations { get; set; } = new HashSet<CustomerDestination>();
    }
}
