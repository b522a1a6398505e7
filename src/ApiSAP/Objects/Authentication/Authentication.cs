/*
 * Property bags with no logic: Body holds CompanyDB, UserName and Password, and Response holds
 * SessionId, Version and an integer SessionTimeout.
 */
namespace CyroNor.ApiSAP.Objects.Authentication
{

    public class Body
    {
        public string CompanyDB { get; set; }
        public string Password { get; set; }
        public string UserName { get; set; }
    }

    public class Response
    {
        public string SessionId { get; set; }
        public string Version { get; set; }
        public int SessionTimeout { get; set; }
    }

}
