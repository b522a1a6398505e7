/*
 * Rule linking a NoteUsage to another entity by name; the non-nullable NoteUsageId makes the
 * NoteUsage reference required.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class NoteUsageLinkingRule
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsPrintable { get; set; }
        public string LinkedEntityName { get; set; }
        public int NoteUsageId { get; set; }
        public virtual NoteUsage NoteUsage { get; set; }
    }
}
