/*
 * Holds an END record, whose only field is its segment identifier.
 */
namespace CyroNor.Drarotix.SLO20OCC
{
    public class END
    {
        public string       SegmentId           { get; set; }
    }
}
