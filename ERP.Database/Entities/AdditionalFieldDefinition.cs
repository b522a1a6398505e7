/*
 * Describes an extra field attached to a table: its name, its type stored as text, its sequence
 * and a sync flag. TableId links it to the Table navigation by name.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class AdditionalFieldDefinition
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string FieldType { get; set; }
        public bool IsDeleted { get; set; }
        public string Name { get; set; }
        public int Sequence { get; set; }
        public bool ShouldSync { get; set; }
        public int? TableId { get; set; }
        public virtual Table Table { get; set; }
    }
}
