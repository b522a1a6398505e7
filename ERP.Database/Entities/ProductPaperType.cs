/*
 * Row pairing a FluteDefinition with a PaperType; both Ids are nullable, so either reference may
 * be null.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class ProductPaperType
    {
        public int Id { get; set; }
        public int? FluteDefinitionId { get; set; }
        public int? PaperTypeId { get; set; }
        public virtual FluteDefinition FluteDefinition { get; set; }
        public virtual PaperType PaperType { get; set; }
    }
}
