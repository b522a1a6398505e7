/*
 * Sends a GET to the configured route and deserializes the body into a list of quote entries. It
 * returns null on any failure, which the manager turns into false.
 */
using CyroNor.BcpGovPy.Objects;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace CyroNor.BcpGovPy.Requests
{
    public class Api
    {
        public static async Task<List<PyConvertionsResponse>> GetPyConvertions()
        {
            var restClient = new RestClient();
            var request = new RestRequest(RoutesManager.GetPyConversionsRequest, Method.Get);
            try
            {
                // The call runs synchronously, so the returned task is already complete when the
                // caller awaits it.
                var response = restClient.Execute(request);

                // Any status other than 200 is thrown and caught just below, so the caller gets
                // null rather than the error text.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception("Some Error Occured " + response.Content + " " + response.StatusDescription);
                }

                return JsonConvert.DeserializeObject<List<PyConvertionsResponse>>(response.Content);
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
