/*
 * Status row for a run and program, holding liner and flute Ids, planned and produced meters and
 * sheets, waste and a timestamp. It declares no navigation properties, so the machine, the
 * production order row and every liner and flute are resolved by Id.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class ProductionOrderRowRoutingCombinationStatus
    {
        public int Id { get; set; }
        public string BoardGrade { get; set; }
        public string FileName { get; set; }
        public int? Flute1Id { get; set; }
        public int? Flute2Id { get; set; }
        public int? Flute3Id { get; set; }
        public int? FluteDefinitionId { get; set; }
        public int? Innerliner1Id { get; set; }
        public int? Innerliner2Id { get; set; }
        public int? Innerliner3Id { get; set; }
        public int? MachineId { get; set; }
        public decimal MetersProduced { get; set; }
        /// <summary>
        /// Produced meters are required but scheduled meters are nullable, while all sheet counts
        /// are required ints.
        /// </summary>
        public decimal? MetersScheduled { get; set; }
        public int? OuterlinerId { get; set; }
        public int Outs { get; set; }
        public int? ProductionOrderRowId { get; set; }
        public int ProgramNumber { get; set; }
        public int RollSize { get; set; }
        public int RunNumber { get; set; }
        public int? Sequence { get; set; }
        public decimal? SheetLength { get; set; }
        public decimal? SheetWidth { get; set; }
        public int SheetsProduced { get; set; }
        public int SheetsScheduled { get; set; }
        public int SheetsWaste { get; set; }
        public DateTime TimeStamp { get; set; }
        /// <summary>
        /// VelbeNorRunReference is a required int with no related entity.
        /// </summary>
        public int VelbeNorRunReference { get; set; }
    }
}
