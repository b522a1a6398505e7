/*
 * Holds a declaration code and description. TypeId has no navigation here.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Declaration
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public bool IsDeleted { get; set; }
        public int? TypeId { get; set; }
    }
}
