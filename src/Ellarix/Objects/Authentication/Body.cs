/*
 * Carries a username and a password as two plain settable strings.
 */
namespace CyroNor.Ellarix.Objects.Authentication
{
    public class Body
    {
        public string username { get; set; }
        public string password { get; set; }
    }
}
