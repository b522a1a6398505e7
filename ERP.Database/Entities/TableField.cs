/*
 * Field name of a table, keyed by a nullable TableId with no navigation property.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class TableField
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int? TableId { get; set; }
    }
}
