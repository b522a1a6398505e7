/*
 * Holds a box code with a glued flag that BomDetail.FefcoBox refers to.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class FefcoBox
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public bool IsGlued { get; set; }
    }
}
