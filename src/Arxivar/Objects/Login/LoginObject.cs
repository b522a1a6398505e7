/*
 * Authentication body whose values are copied from ArxivarManager when an instance is created, so
 * changed settings apply to the next login.
 */
namespace CyroNor.Arxivar.Objects.Login
{
    public class LoginObject
    {
        public string username { get; set; } = ArxivarManager.Username;
        public string password { get; set; } = ArxivarManager.Password;
        public string clientId { get; set; } = ArxivarManager.ClientId;
        public string clientSecret { get; set; } = ArxivarManager.ClientSecret;
    }
}
