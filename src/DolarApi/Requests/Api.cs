/*
 * Sends a GET to the configured route and deserializes the body into a list of quote entries. It
 * returns null on any failure, which the manager turns into false.
 */
using CyroNor.DolarApi.Objects;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace CyroNor.DolarApi.Requests
{
    public class Api
    {
        public static async Task<List<Response>> GetUSDConvertions()
        {
            var restClient = new RestClient();
            var request = new RestRequest(RoutesManager.GetUSDConversionsRequest, Method.Get);
            try
            {
                // The request runs synchronously, so the returned task has already completed when
                // the manager awaits it.
                var response = restClient.Execute(request);

                // Any status other than 200 is thrown and caught just below, so the caller gets
                // null rather than the error text.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception("Some Error Occured " + response.Content + " " + response.StatusDescription);
                }

                return JsonConvert.DeserializeObject<List<Response>>(response.Content);
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
