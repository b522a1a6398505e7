/*
 * Maps BGM's four properties to CSV columns 0 to 3 in the order of the Map calls. The counter
 * advances after each call, so moving a line shifts every later column.
 */
using CsvHelper.Configuration;

namespace CyroNor.Drarotix.SLO20OCC
{
    public sealed class BGMMap : ClassMap<BGM>
    {
        public BGMMap()
        {
            var columnIndex = 0;
            Map(m => m.SegmentId).Index(columnIndex++);
            Map(m => m.MessageId).Index(columnIndex++);
            Map(m => m.SubjectId).Index(columnIndex++);
            Map(m => m.Subject2Id).Index(columnIndex++);
        }
    }
}
