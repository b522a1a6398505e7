/*
 * Table name with its entity name. Removal deletes the row.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Table
    {
        public int Id { get; set; }
        public string EntityName { get; set; }
        public string Name { get; set; }
    }
}
