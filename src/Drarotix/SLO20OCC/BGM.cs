/*
 * Holds one BGM record as four text fields, read and written by column position through BGMMap.
 */
namespace CyroNor.Drarotix.SLO20OCC
{
    public class BGM
    {
        public string       SegmentId           { get; set; }
        public string       MessageId           { get; set; }
        public string       SubjectId           { get; set; }
        public string       Subject2Id          { get; set; }
    }
}
