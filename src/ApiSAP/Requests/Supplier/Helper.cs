/*
 * Reads supplier business partners from the same BusinessPartners route that customers use,
 * differing from the customer lookup only in the CardType 'S' filter. TryGet turns any failure
 * into null. Get accepts OK, Created and Conflict, and throws SapExceptions for any other status
 * or for empty data, reporting only the status code in the empty-data case.
 */
using CyroNor.ApiSAP.Objects.Supplier;
using RestSharp;
using System;
using System.Net;
using System.Threading.Tasks;

namespace CyroNor.ApiSAP.Requests.Supplier
{
    public class Helper
    {
        // Make get request to SAP and return null if not found, otherwise return result object
        public static async Task<BulkResponse> TryGet(string code = null, string select = null)
        {
            try
            {
                return await Get(code, select);
            }
            catch (Exception)
            {
                return null;
            }
        }

        // Make get request to SAP and return result object
        public static async Task<BulkResponse> Get(string code = null, string select = null)
        {
            RestRequest request = new RestRequest(RoutesManager.Customer, Method.Get);
            // An empty code lists every supplier-type partner. A given code has its quotes
            // doubled, so D'Arc is sent as D''Arc. Values go unencoded because of the false
            // argument.
            if (string.IsNullOrEmpty(code))
            {
                request.AddQueryParameter("$filter", "CardType eq 'S'", false);
            }
            else
            {
                request.AddQueryParameter("$filter", $"CardCode eq '{code.Replace("'", "''")}' and CardType eq 'S'", false);
            }
            if (!string.IsNullOrEmpty(select))
            {
                request.AddQueryParameter("$select", select, false);
            }
            // Execute request to API
            var result = await SapClient.Get().ExecuteAsync<BulkResponse>(request);

            if (result.StatusCode != HttpStatusCode.OK && result.StatusCode != HttpStatusCode.Created && result.StatusCode != HttpStatusCode.Conflict)
            {
                throw new SapExceptions("Api Error", $"{result.StatusCode} - {result.Content} {result.StatusDescription}");
            }
            if (result.Data == null)
            {
                throw new SapExceptions("Response Data Error", $"{result.StatusCode}");
            }
            return result.Data;
        }
    }
}
