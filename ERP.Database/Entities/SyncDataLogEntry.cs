/*
 * Log entry of a synchronised record change. Its flag is IsRecordDeleted, not IsDeleted, so
 * removing an entry deletes its row.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class SyncDataLogEntry
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public int DataClass { get; set; }
        public bool IsRecordDeleted { get; set; }
        public int? ParentId { get; set; }
        public int RecordId { get; set; }
        public string UserName { get; set; }
    }
}
