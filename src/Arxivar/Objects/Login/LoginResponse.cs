/*
 * Token response read by Api.Login. A non-null error marks a failed login, and accessToken is sent
 * as the Bearer token on later requests.
 */
using System;

namespace CyroNor.Arxivar.Objects.Login
{
    public class LoginResponse
    {
        public string? error { get; set; }
        public string? errorDescription { get; set; }
        public string? errorUri { get; set; }
        public string accessToken { get; set; }
        public string tokenType { get; set; }
        public string refreshToken { get; set; }
        public int expiresIn { get; set; }
        public DateTime issued { get; set; }
        public DateTime expires { get; set; }
        public string arxclientId { get; set; }
        public bool arxuserMustChangePassword { get; set; }
    }
}
