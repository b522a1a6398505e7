using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class NoteUsageLinkingRule
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public string LinkedEntityName { get; set; }
    }
}
