/*
 * Transport type with a code and description, plus a number of copies and their descriptions in
 * one string.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class TransportType
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string CopiesDescriptions { get; set; }
        public int CopiesNumber { get; set; }
        public string Description { get; set; }
        public bool IsDeleted { get; set; }
    }
}
