/*
 * Holds a payment deadline code with descriptions and an optional FirstPaymentIn value.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Deadline
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string ExternalCode { get; set; }
        public int? FirstPaymentIn { get; set; }
        public bool IsDeleted { get; set; }
    }
}
