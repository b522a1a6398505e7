/*
 * Logs in against the service: builds a username and password body, posts it to the login route
 * and hands the returned token to PeltezoClient.SetAuthentication. The parameterless overload
 * reads the credentials from PeltezoManager at call time, since both properties are evaluated on
 * each read.
 */
using CyroNor.Peltezo.Objects.Authentication;
using System;
using System.Net;
using System.Threading.Tasks;
using RestSharp;
using Request = RestSharp.RestRequest;

namespace CyroNor.Peltezo.Requests.Authentication
{
    public class Helper
    {
        public static string Username => PeltezoManager.Username;

        public static string Password => PeltezoManager.Password;

        public static async Task<Response> Authenticate(Body body)
        {
            var request = new Request(RoutesManager.Login, RestSharp.Method.Post);

            request.AddJsonBody(body);

            // Forces the reply to be read as JSON whatever content type the server sends.
            request.OnBeforeDeserialization = resp => { resp.ContentType = "application/json"; };
            var response = await PeltezoClient.Get().ExecuteAsync<Response>(request);

            // Only 200 counts as success here; any other status, 201 included, throws with the
            // status and body text.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new PeltezoExceptions("Api Error", $"{response.StatusCode} - {response.Content} {response.StatusDescription}");
            }

            // A reply with no data sets no token and returns null rather than throwing.
            if (response.Data != null)
            {
                PeltezoClient.SetAuthentication(response.Data.token);
            }

            return response.Data;
        }

        /// <summary>
        /// Uses the credentials configured in PeltezoManager.
        /// </summary>
        public static Task<Response> Authenticate()
        {
            return Authenticate(BuildBody(Username, Password));
        }

        public static Body BuildBody(string username, string password)
        {
            Body body = new Body
            {
                username = username,
                password = password,
            };

            return body;
        }
    }
}
