/*
 * Defines a flute code with a position and a take-up factor.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class FluteDefinition
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Flute { get; set; }
        public bool IsDeleted { get; set; }
        public int Position { get; set; }
        public decimal TakeUpFactor { get; set; }
    }
}
