/*
 * Holds one stored value for a record. AdditionalFieldDefinitionId is matched to the
 * AdditionalFieldDefinition navigation by EF's naming convention.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class AdditionalField
    {
        public int Id { get; set; }
        public int? AdditionalFieldDefinitionId { get; set; }
        public bool IsDeleted { get; set; }
        public int RecordId { get; set; }
        public string Value { get; set; }
        public virtual AdditionalFieldDefinition AdditionalFieldDefinition { get; set; }
    }
}
