using static CyroNor.TALLARIA.Objects.TALLARIAObjects;
using RestSharp;
using System;
using System.Net;
using System.Threading.Tasks;

namespace CyroNor.TALLARIA.Requests.Authentication
{
    public class Helper
    {
        /// <summary>
        /// Throws TALLARIAException on any status other than OK. The old token is cleared first, so
        /// the login request carries no stale bearer header and a failed login leaves the client
        /// unauthenticated.
        /// </summary>
        public static async Task<LoginResponseObj> Authenticate(LoginObj body )
        {
            var request = new RestRequest(RoutesManager.Login, Method.Post);
            request.AddJsonBody(body);
            request.OnBeforeDeserialization = resp => { resp.ContentType = "application/json"; };
            TALLARIAClient.PurgeAuthentication();
            var result = await TALLARIAClient.Get().ExecuteAsync<LoginResponseObj>(request);

            if (result.StatusCode != HttpStatusCode.OK)
            {
                throw new TALLARIAException("Api Error",$"{result.StatusCode} - {result.Content} {result.StatusDescription}");
            }
            // On OK with an unparsable body, no token is stored and null is returned without an
            // error.
            if (result.Data != null)
            {
                TALLARIAClient.SetAuthentication(result);
            }

            return result.Data;
        }

        public static LoginObj BuildBody()
        {
            return new LoginObj() {username = CyroNorivityHelper.Username, password = CyroNorivityHelper.Password };
        }
    }
}
