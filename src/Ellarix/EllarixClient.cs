/*
 * Holds the process-wide bearer token and builds a new RestClient for the configured domain on
 * every call.
 */
using RestSharp;
using RestSharp.Authenticators.OAuth2;

namespace CyroNor.Ellarix
{

    public class EllarixClient
    {
        public static string Token { get; set;} = null;
        public static bool IsAuthenticated => !string.IsNullOrEmpty(Token);
        public static RestClient Get()
        {
            var options = new RestClientOptions(Requests.RoutesManager.Domain);
            
            // The authenticator is attached only when a token is set, so a client built before
            // Authenticate sends unauthenticated requests. A token set later only affects clients
            // built afterwards.
            if(IsAuthenticated)
            {
                var authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(Token, "Bearer");
                options.Authenticator = authenticator;
            }

            RestClient client = new RestClient(options);
            // Every request is sent with the "jalvovik" profile header.
            client.AddDefaultHeader("Accept-Profile", "jalvovik");
            
            return client;
        }

        public static void SetAuthentication(string token)
        {
            Token = token;
        }
    }
}
