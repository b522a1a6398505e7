/*
 * Stock transaction type with codes, flags and related account and treatment keys.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class TransactionType
    {
        public int Id { get; set; }
        public int? AccountTypeId { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string ExternalCode { get; set; }
        /// <summary>
        /// The stock computation adds a row's main quantity for Increase, subtracts it for
        /// Decrease, and counts None as 0.
        /// </summary>
        public InventoryEffectTypes InventoryEffectType { get; set; }
        public bool IsCreditNote { get; set; }
        public bool IsDeleted { get; set; }
        public int? IsFiscalId { get; set; }
        public int? SubcontractorTreatmentId { get; set; }
        public int TrayAssemblyActionType { get; set; }
        public int? TreatmentId { get; set; }
    }
}
