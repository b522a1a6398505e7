/*
 * Named note category carrying an EntityName string and a print flag; Note and
 * NoteUsageLinkingRule refer to it.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class NoteUsage
    {
        public int Id { get; set; }
        public string EntityName { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsPrintable { get; set; }
        public string Name { get; set; }
    }
}
