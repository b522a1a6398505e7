/*
 * Score type with internal and external codes and a default flag. Removal only sets IsDeleted.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class ScoreType
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string ExternalCode { get; set; }
        public bool IsDefault { get; set; }
        public bool IsDeleted { get; set; }
    }
}
