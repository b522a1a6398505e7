/*
 * Stores a price for a codification on a date. Both ConaiCodificationId and Date are nullable, and
 * there is no navigation.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class ConaiCodificationPrice
    {
        public int Id { get; set; }
        public int? ConaiCodificationId { get; set; }
        public DateTime? Date { get; set; }
        public bool IsDeleted { get; set; }
        public decimal Price { get; set; }
    }
}
