/*
 * Minimal entity pairing an integer key with a RoleCode string; Machine references it.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class MachineType
    {
        public int Id { get; set; }
        public string RoleCode { get; set; }
    }
}
