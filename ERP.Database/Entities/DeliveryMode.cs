/*
 * Holds a delivery mode code with a default flag. Nothing here keeps that flag set on a single row
 * only.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class DeliveryMode
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public bool IsDefault { get; set; }
        public bool IsDeleted { get; set; }
    }
}
