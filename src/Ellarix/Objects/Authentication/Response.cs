/*
 * Carries a single token string; no other value is held.
 */
namespace CyroNor.Ellarix.Objects.Authentication
{
    public class Response
    {
        public string token { get; set; }
    }
}
