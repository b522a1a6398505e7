/*
 * Holds a record whose only field is the fixed segment tag END.
 */
namespace CyroNor.Evrarex.SLO20OC;


public class END
{
    public string SegmentId { get; set; }
    public END()
    {
        SegmentId = "END";
    }
}
