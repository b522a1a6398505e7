/*
 * Maps END's single SegmentId property to CSV column 0 by position.
 */
using CsvHelper.Configuration;

namespace CyroNor.Drarotix.SLO20OCC
{
    public sealed class ENDMap : ClassMap<END>
    {
        public ENDMap()
        {
            var columnIndex = 0;
            Map(m => m.SegmentId).Index(columnIndex++);
        }
    }
}
