/*
 * Minimal entity with only an integer key and a text code.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class MachineProcessing
    {
        public int Id { get; set; }
        public string Code { get; set; }
    }
}
