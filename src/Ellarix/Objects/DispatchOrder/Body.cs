/*
 * Wraps one PPayload under p_payload; it is the only property held.
 */
namespace CyroNor.Ellarix.Objects.DispatchOrder
{
    public class Body
    {
        public PPayload p_payload { get; set; }
    }
}
