/*
 * Refers to a record by table id and record id. Neither key has a navigation property.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Subject
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public int? TableId { get; set; }
        public int? TableRecordId { get; set; }
    }
}
