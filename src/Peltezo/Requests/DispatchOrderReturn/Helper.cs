/*
 * Handles dispatch order returns for the configured business unit. Get reads the returns from the
 * unit's route, and Confirm posts one body listing the returnGUIDs to confirm them in a single
 * call. The confirmation body is built in the same gather-then-throw pattern as the other helpers,
 * though here each entry only copies a guid.
 */
using CyroNor.Peltezo.Objects.DispatchOrderReturn;
using ERP.Database;
using ERP.Domain;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using RestSharp;
using Request = RestSharp.RestRequest;

namespace CyroNor.Peltezo.Requests.DispatchOrderReturn
{
    public class Helper
    {
        public static async Task<CyroNor.Peltezo.Objects.DispatchOrderReturn.Response> Get()
        {
            // The route is the base path, then the business unit, then a trailing slash.
            var request = new Request(RoutesManager.DispatchOrderReturn + "/" + BaseHelper.GetBusinessUnit() + "/", RestSharp.Method.Get);
            var response = await PeltezoClient.Get().ExecuteAsync<CyroNor.Peltezo.Objects.DispatchOrderReturn.Response>(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                // Failure here throws a plain Exception with the reply body, not
                // PeltezoExceptions, so handlers that catch only PeltezoExceptions miss it.
                throw new Exception("Some Error Occured " + response.Content);
            }
            return response.Data;
        }

        /// <summary>
        /// Confirms the given returns in a single post, by the returnGUID the service sent for each.
        /// </summary>
        public static async Task<ConfirmResponse> Confirm(List<string> returnGuids)
        {
            // Same unit path as Get with confirmation/ appended.
            var request = new Request(RoutesManager.DispatchOrderReturn + "/" + BaseHelper.GetBusinessUnit() + "/confirmation/", RestSharp.Method.Post);

            Body body;

            try
            {
                body = await _buildBody(returnGuids);
            }
            catch (Exception e)
            {
                // Build errors are rethrown as PeltezoExceptions, keeping any per-return list.
                if (e is PeltezoExceptions)
                {
                    throw new PeltezoExceptions((e as PeltezoExceptions).Exceptions);
                }
                else
                {
                    throw new PeltezoExceptions("Error Building Body", e.Message);
                }
            }

            request.AddJsonBody(body);
            var response = await PeltezoClient.Get().ExecuteAsync<ConfirmResponse>(request);

            // Status 200 and 201 pass; anything else throws with the status and reply text.
            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created)
            {
                throw new PeltezoExceptions("Api Error", $"{response.StatusCode} - {response.Content} {response.StatusDescription}");
            }

            // A success status with no parsed data still throws.
            if (response.Data == null)
            {
                throw new PeltezoExceptions("Response Data Error", $"{response.StatusCode}");
            }

            return response.Data;
        }


        private static async Task<Body> _buildBody(List<string> ids)
        {
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                Body dispatchOrderReturnBody = new Body
                {
                    returns = new List<Return>(),
                };

                List<PeltezoException> rowsExceptions = new List<PeltezoException>();

                // Each guid becomes one Return in the order given; an empty list posts an empty
                // returns array, and duplicates are sent as they are.
                foreach (string returnGuid in ids)
                {
                    try
                    {
                        Return dispatchOrderReturn = await _buildReturnBody(returnGuid, dbContext);
                        dispatchOrderReturnBody.returns.Add(dispatchOrderReturn);
                    }
                    catch (PeltezoExceptions e)
                    {
                        // Errors from every return are gathered so all are reported in one throw.
                        rowsExceptions.AddRange(e.Exceptions);
                    }
                }

                if (rowsExceptions.Any())
                {
                    throw new PeltezoExceptions(rowsExceptions);
                }

                return dispatchOrderReturnBody;
            }
        }

        /// <summary>
        /// The context is passed in but not read.
        /// </summary>
        private static async Task<Return> _buildReturnBody(string returnGuid, ErpDatabaseContainer dbContext)
        {
            // The guid is copied as is, with no lookup or check, so null or unknown values go
            // through unchanged.
            Return dispatchOrderReturn = new Return
            {
                returnGUID = returnGuid,
            };

            return dispatchOrderReturn;
        }
    }
}
