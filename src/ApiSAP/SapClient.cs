/*
 * Keeps one process-wide SAP session in static state. SetAuthentication stores the SessionId from
 * a login response, and PurgeAuthentication clears it. Get builds a fresh RestClient on each call
 * with a System.Text.Json serializer, and adds the B1SESSION cookie header only if a token exists
 * at that moment. A client built before login therefore never carries the session.
 */
using CyroNor.ApiSAP.Objects.Authentication;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;

namespace CyroNor.ApiSAP
{
    public class SapClient
    {
        public static CookieContainer CookieJar;
        public static string Token { get; set; }

        public static bool IsAuthenticated => !string.IsNullOrEmpty(Token);

        public static RestClient Get()
        {
            var restClient = new RestClient(
                     new RestClientOptions(Requests.RoutesManager.Domain)
                     { Expect100Continue = false }, null,
                     s => s.UseSystemTextJson(new JsonSerializerOptions(JsonSerializerDefaults.General)),
                     true);

            if (IsAuthenticated)
            {
                restClient.AddDefaultHeader("Cookie", $"B1SESSION={Token}; ROUTEID=.node1");
            }

            return restClient;
        } 

        public static void PurgeAuthentication()
        {
            Token = null;
            CookieJar = null;
        }

        public static void SetAuthentication(RestResponse<Response> response)
        {
            Token = response.Data.SessionId;
        }
    }
}
