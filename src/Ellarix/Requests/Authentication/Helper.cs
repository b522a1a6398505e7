/*
 * Logs in against the service and stores the returned token in EllarixClient, which every later
 * request reads.
 */
using RestSharp;
using System;
using CyroNor.Ellarix.Objects.Authentication;
using System.Threading.Tasks;
using static CyroNor.Ellarix.Requests.RoutesManager;

namespace CyroNor.Ellarix.Requests.Authentication
{
    public class Helper
    {
        public static string Username => EllarixManager.Username;
        public static string Password => EllarixManager.Password;
        /// <summary>
        /// Posts the credentials to the login route. Only 200 OK counts as success here, while the
        /// other helpers also accept 201, and the thrown error carries the status, body and
        /// description.
        /// </summary>
        public static async Task<CyroNor.Ellarix.Objects.Authentication.Response> Authenticate(Body body)
        {

            //TEST
            if(string.IsNullOrEmpty(body.username))
            {
                EllarixClient.SetAuthentication(body.password);
                return new CyroNor.Ellarix.Objects.Authentication.Response(){token = body.password};
            }
            //END TEST

            var request = new RestRequest(Login , Method.Post);
            request.AddJsonBody(body);

            // The reply is parsed as JSON whatever content type the server declares, so the token
            // is read even from a reply with another declared type.
            request.OnBeforeDeserialization = resp => 
            {
                resp.ContentType = "application/json";
            };

            
            var result = await EllarixClient.Get().ExecuteAsync<Objects.Authentication.Response>(request);

            if (result.StatusCode != System.Net.HttpStatusCode.OK)
            {
                throw new EllarixExceptions("Api Error", $"{result.StatusCode} - {result.Content} {result.StatusDescription}");
            }

            // When the reply has no body, the previous token is kept, and the null result lets
            // Api.Authenticate report the failure.
            if (result.Data != null)
            {
                EllarixClient.SetAuthentication(result.Data.token);
            }

            return result.Data;
        }

        public static Task<CyroNor.Ellarix.Objects.Authentication.Response> Authenticate()
        {
            return Authenticate(BuildBody(Username, Password));
        }

        public static Body BuildBody(string username, string password)
        {
            return new Body()
            {
                username = username,
                password = password
            };
        }

    }
}
