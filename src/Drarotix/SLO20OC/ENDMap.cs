/*
 * Maps the END segment to a single CSV column holding its identifier.
 */
#region

using CsvHelper.Configuration;

#endregion

namespace CyroNor.Drarotix.SLO20OC {
    public sealed class ENDMap : ClassMap<END> {
        public ENDMap() {
            Map(m => m.SegmentId).Index(0).Default("END");
        }
    }
}
