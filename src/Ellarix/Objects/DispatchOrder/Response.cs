/*
 * Carries three strings, result, message and ndoc, with no validation.
 */
namespace CyroNor.Ellarix.Objects.DispatchOrder
{
    public class Response
    {
        public string result { get; set; }
        public string message { get; set; }
        public string ndoc { get; set; }
    }
}
