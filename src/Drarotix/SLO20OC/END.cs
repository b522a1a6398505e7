/*
 * Holds the END segment, whose only field is its fixed identifier.
 */
namespace CyroNor.Drarotix.SLO20OC {
    public class END {
        public string SegmentId { get; set; }

        public END() {
            SegmentId = "END";
        }
    }
}
