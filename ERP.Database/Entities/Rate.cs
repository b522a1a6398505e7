/*
 * Rate with a description only. It has no IsDeleted, so removal deletes the row.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Rate
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }
}
