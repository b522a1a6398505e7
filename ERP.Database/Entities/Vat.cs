/*
 * VAT code with a description and an external code. Percentage is nullable and stored with scale
 * 10.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Vat
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string ExternalCode { get; set; }
        public bool IsDeleted { get; set; }
        public decimal? Percentage { get; set; }
    }
}
