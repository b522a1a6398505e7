/*
 * Trip header with document number, transport and load times, status, gross, tare and net weights,
 * and its rows. Removal only sets IsDeleted.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Trip
    {
        public int Id { get; set; }
        public string DocumentNumber { get; set; }
        public decimal? GrossWeight { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? LoadDateTime { get; set; }
        public decimal? NetWeight { get; set; }
        public int? StatusId { get; set; }
        public decimal? TareWeight { get; set; }
        public DateTime TransportDateTime { get; set; }
        /// <summary>
        /// Starts empty, so rows can be added to a new trip directly.
        /// </summary>
        public virtual ICollection<TripRow> TripRows { get; set; } = new HashSet<TripRow>();
    }
}
