/*
 * Free text tied to another record by TableRecordId; the NoteUsage navigation follows NoteUsageId
 * by convention, not UsageId.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Note
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public int? NoteUsageId { get; set; }
        public int? TableRecordId { get; set; }
        public string Text { get; set; }
        public int? UsageId { get; set; }
        public virtual NoteUsage NoteUsage { get; set; }
    }
}
