/*
 * Sync entry for a ProductTransaction holding a required TimeStamp and a free-text Type string.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class ProductTransactionSync
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public int? ProductTransactionId { get; set; }
        public DateTime TimeStamp { get; set; }
        public string Type { get; set; }
    }
}
