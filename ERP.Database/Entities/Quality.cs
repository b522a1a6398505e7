/*
 * Board quality made of a flute definition and PaperType papers: an outerliner and up to three
 * flutes and innerliners. UpdateQualityDataAsync looks for a live production quality whose FluteId
 * and papers equal those of a corrugator report. If none matches, it creates one that uses the
 * report's board grade as code and description.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Quality
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public int? Flute1Id { get; set; }
        public int? Flute2Id { get; set; }
        public int? Flute3Id { get; set; }
        public int? FluteDefinitionId { get; set; }
        /// <summary>
        /// A quality created from a report gets the report's FluteDefinitionId both here and in
        /// FluteDefinitionId. The lookup compares only this field.
        /// </summary>
        public int? FluteId { get; set; }
        public decimal? Grammage { get; set; }
        public int? Innerliner1Id { get; set; }
        public int? Innerliner2Id { get; set; }
        public int? Innerliner3Id { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsProductionQuality { get; set; }
        public int? OuterlinerId { get; set; }
        public QualityType? Type { get; set; }
        public virtual PaperType Flute1 { get; set; }
        public virtual PaperType Flute2 { get; set; }
        public virtual PaperType Flute3 { get; set; }
        public virtual FluteDefinition FluteDefinition { get; set; }
        public virtual PaperType Innerliner1 { get; set; }
        public virtual PaperType Innerliner2 { get; set; }
        public virtual PaperType Innerliner3 { get; set; }
        public virtual PaperType Outerliner { get; set; }
    }
}
