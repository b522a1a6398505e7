/*
 * Keeps the Peltezo token in static state shared by all callers and builds a RestClient for
 * RoutesManager.Domain, sending the token under the "Token" scheme once one is set.
 */
using System.Net.Http;
using ERP.Domain.Components;
using RestSharp;
using CyroNor.Peltezo.Requests;
using RestSharp.Authenticators.OAuth2;
using RestSharp.Authenticators;

namespace CyroNor.Peltezo
{
    public class PeltezoClient
    {
        public static string Token { get; set; }
        public static bool IsAuthenticated => Token != null && !string.IsNullOrEmpty(Token);

        /// <summary>
        /// Options are read when the client is built, so a client obtained before SetAuthentication
        /// sends no token; call Get again after authenticating.
        /// </summary>
        public static RestClient Get()
        {
            var options = new RestClientOptions(RoutesManager.Domain);
            if (IsAuthenticated)
            {
                options.Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(Token, "Token");
            }
            var restClient = new RestClient(options);
            return restClient;
        }
        public static void SetAuthentication(string token) {
            Token = token;
        }
    }
}
