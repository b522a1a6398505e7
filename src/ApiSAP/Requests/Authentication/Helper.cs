/*
 * Logs in to the SAP API with the company database, user name and password taken from SapManager,
 * and hands a successful response to SapClient so that later requests carry the session. Any
 * status other than 200 throws SapExceptions with the status, raw content and description.
 */
using CyroNor.ApiSAP.Objects.Authentication;
using RestSharp;
using System;
using System.Net;
using System.Threading.Tasks;

namespace CyroNor.ApiSAP.Requests.Authentication
{
    public class Helper
    {
        public static string CompanyDb => SapManager.CompanyDb;

        public static string Username => SapManager.Username;

        public static string Password => SapManager.Password;

        public static async Task<Response> Authenticate(Body body)
        {
            var request = new RestRequest(RoutesManager.Login, Method.Post);
            request.AddJsonBodyAsHttpHeaders(body);
            // The content type is forced to JSON before deserialization, so the body is parsed as
            // JSON whatever header the server sends.
            request.OnBeforeDeserialization = (resp) => { resp.ContentType = "application/json"; };

            // The old session is cleared before the login request runs. If the login fails, no
            // session is left set.
            SapClient.PurgeAuthentication();
            var response = await SapClient.Get().ExecuteAsync<Response>(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new SapExceptions("Api Error", $"{response.StatusCode} - {response.Content} {response.StatusDescription}");
            }
            // The session is stored only when the payload could be parsed; otherwise null is
            // returned without an error.
            if (response.Data != null)
            {
                SapClient.SetAuthentication(response);
            }

            return response.Data;
        }

        public static Task<Response> Authenticate() => Authenticate(BuildBody(CompanyDb, Username, Password));

        public static Body BuildBody(string companyDB, string username, string password) =>
            new Body
            {
                CompanyDB = companyDB,
                UserName = username,
                Password = password
            };
    }
}
