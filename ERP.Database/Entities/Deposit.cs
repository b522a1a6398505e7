/*
 * Describes a warehouse with its address, codes and type.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Deposit
    {
        public int Id { get; set; }
        public string Address { get; set; }
        public string Cap { get; set; }
        public int? CityId { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// DefaultInboundLocationId, DefaultSplitLocationId, DepositTypeId and QualityDepositId
        /// have no navigation, so they are plain ids even where they name a location or another
        /// deposit.
        /// </summary>
        public int? DefaultInboundLocationId { get; set; }
        public int? DefaultSplitLocationId { get; set; }
        public int? DepositTypeId { get; set; }
        public string Description { get; set; }
        public string ExternalCode { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsUdcHandled { get; set; }
        public int? QualityDepositId { get; set; }
        public virtual City City { get; set; }
    }
}
