/*
 * Status record of one routing step of a production order row: its start, end, set-up and run
 * times, its quantities (done, good, waste, from and to stock), its schedule status, and links to
 * the routing, machine, order row and related product transactions. Removing it through the
 * context only sets IsDeleted while ShouldSoftDelete is on. Decimals are stored with precision 28
 * and scale 10.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class ProductionOrderRowRoutingStatus
    {
        public int Id { get; set; }
        public int? BomRoutingId { get; set; }
        public DateTime EndTime { get; set; }
        public int ExternalEvent1 { get; set; }
        public int ExternalEvent2 { get; set; }
        /// <summary>
        /// Points to another row of this same table. No navigation property is declared for it, so
        /// the parent must be looked up by this Id.
        /// </summary>
        public int? FatherProductionOrderRowRoutingStatusId { get; set; }
        public string FileName { get; set; }
        public string FileName1 { get; set; }
        public string FileName2 { get; set; }
        public decimal? FromStockCurrentValue { get; set; }
        public decimal? FromStockQuantity { get; set; }
        public decimal? GoodQuantity { get; set; }
        public bool IsClosure { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsLastMachine { get; set; }
        public bool IsWaste { get; set; }
        public int? MachineId { get; set; }
        public int? NetRunTime { get; set; }
        public int? NetSetUpTime { get; set; }
        public decimal? NumberOut { get; set; }
        public DateTime? ProductionDataEndTime { get; set; }
        public int ProductionOrderRowId { get; set; }
        public decimal? Quantity { get; set; }
        /// <summary>
        /// Non-nullable, unlike most quantities here, so a status that has recorded nothing reads 0
        /// rather than null.
        /// </summary>
        public decimal QuantityDone { get; set; }
        public decimal? RouteValue { get; set; }
        public int? RunTime { get; set; }
        public decimal? RunWasteQuantity { get; set; }
        /// <summary>
        /// Null when none of the three pause or suspension values applies. The enum starts at 1 and
        /// has no zero member.
        /// </summary>
        public ProductionOrderRowRoutingStatusScheduleStatusEnum? ScheduleStatus { get; set; }
        public int? Sequence { get; set; }
        public int? SetUpTime { get; set; }
        public decimal? SetUpWasteQuantity { get; set; }
        public DateTime? StartRunTime { get; set; }
        public DateTime? StartSetUpTime { get; set; }
        public DateTime StartTime { get; set; }
        public int? StatusId { get; set; }
        public DateTime TimeStamp { get; set; }
        public decimal? ToStockCurrentValue { get; set; }
        public decimal? ToStockQuantity { get; set; }
        public DateTime? TransactionDate { get; set; }
        public int? WorkPhaseId { get; set; }
        public int? WorkingshiftId { get; set; }
        public virtual BomRouting BomRouting { get; set; }
        public virtual Machine Machine { get; set; }
        public virtual ProductionOrderRow ProductionOrderRow { get; set; }
        /// <summary>
        /// Starts as an empty set, so a new status can collect transactions without a null check.
        /// </summary>
        public virtual ICollection<ProductTransaction> ProductTransactions { get; set; } = new HashSet<ProductTransaction>();
    }
}
