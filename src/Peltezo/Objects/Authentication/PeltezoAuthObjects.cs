/*
 * The login request with username and password, and the reply that carries the token.
 */
namespace CyroNor.Peltezo.Objects.Authentication
{
    public class Body
    {
        public string username { get; set; }
        public string password { get; set; }
    }
    
    public class Response
    {
        public string token { get; set; }
    }
}
