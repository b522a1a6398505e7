/*
 * Reads customer business partners from the remote API and pulls credit-risk figures for
 * customers, writing those figures onto matching local customer records. Get, GetRisk and
 * GetBulkRisk each send one RestSharp request through SapClient and run the same check: OK,
 * Created and Conflict pass, any other status throws SapExceptions, and so does a response that
 * did not deserialize. The GetAndStore methods open a database context, fetch risk rows, update
 * matching customers and save once at the end. Each Try wrapper catches any exception and returns
 * null or false instead.
 */
using CyroNor.ApiSAP.Objects.Customer;
using ERP.Database;
using ERP.Domain;
using RestSharp;
using System;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace CyroNor.ApiSAP.Requests.Customer
{
    public class Helper
    {
        // Make get request to SAP and return null if not found, otherwise return result object
        public static async Task<BulkResponse> TryGet(string code = null, string select = null)
        {
            // Every failure becomes null here, whether a transport error, a rejected status or
            // empty data, so callers cannot tell these cases apart.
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
            // Both branches keep CardType 'C', so an empty code lists all customer-type partners.
            // A given code has its single quotes doubled to fit inside the OData string literal,
            // so O'Neil is sent as O''Neil. The false argument tells RestSharp not to URL-encode
            // the value.
            if (string.IsNullOrEmpty(code))
            {
                request.AddQueryParameter("$filter", "CardType eq 'C'", false);
            }
            else
            {
                request.AddQueryParameter("$filter", $"CardCode eq '{code.Replace("'", "''")}' and CardType eq 'C'", false);
            }
            if (!string.IsNullOrEmpty(select))
            {
                request.AddQueryParameter("$select", select, false);
            }
            // Execute request to API
            var result = await SapClient.Get().ExecuteAsync<BulkResponse>(request);

            // A 409 Conflict counts as success here, but its body must still deserialize into
            // BulkResponse or the null-data check below throws.
            if (result.StatusCode != HttpStatusCode.OK && result.StatusCode != HttpStatusCode.Created && result.StatusCode != HttpStatusCode.Conflict)
            {
                throw new SapExceptions("Api Error", $"{result.StatusCode} - {result.Content} {result.StatusDescription}");
            }
            if (result.Data == null)
            {
                throw new SapExceptions("Response Data Error", result.Content ?? "");
            }
            return result.Data;
        }

        /// <summary>
        /// Posts a ParamList string to the Risk query route rather than sending a query string. A
        /// null code leaves an empty customer='' value, and the date is always written as
        /// yyyy-MM-dd.
        /// </summary>
        public static async Task<SingleRiskResponse> GetRisk(string code, DateTime atDate)
        {
            RestRequest request = new RestRequest(RoutesManager.Risk, Method.Post);
            var body = new { ParamList = $"customer='{code?.Replace("'", "''")}'&date='{atDate:yyyy-MM-dd}'" };
            request.AddJsonBody(body);
            var result = await SapClient.Get().ExecuteAsync<SingleRiskResponse>(request);
            if (result.StatusCode != HttpStatusCode.OK && result.StatusCode != HttpStatusCode.Created && result.StatusCode != HttpStatusCode.Conflict)
            {
                throw new SapExceptions("Api Error", $"{result.StatusCode} - {result.Content} {result.StatusDescription}");
            }
            if (result.Data == null)
            {
                throw new SapExceptions("Response Data Error", result.Content ?? "");
            }
            return result.Data;
        }

        public static async Task<bool> TryGetAndStoreRiskInfos(string code, DateTime atDate)
        {
            try
            {
                return await GetAndStoreRiskInfos(code, atDate);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static async Task<bool> GetAndStoreRiskInfos(string code, DateTime atDate)
        {
            // The request runs inside the using block, so a failed fetch disposes the context
            // without saving anything.
            using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var data = await GetRisk(code, atDate);
                // Each risk row updates at most the first non-deleted customer whose Code equals
                // CardCode, and rows with no match are skipped. Each row costs one database query.
                foreach (var customerRiskInfo in data.value)
                {
                    ERP.Database.Customer customer = dbContext.Customers
                                .Where(x => x.Code == customerRiskInfo.CardCode && !x.IsDeleted)
                                .FirstOrDefault();
                    if (customer != null)
                    {
                        customer.CreditLimit = customerRiskInfo.CreditLine ?? 0;
                        // Missing amounts count as 0. For example, VENCIDA 500 and ABONOVENCIDO
                        // 120 give an ExpiredAccountingRisk of 380.
                        customer.ExpiredAccountingRisk = (customerRiskInfo.VENCIDA ?? 0) - (customerRiskInfo.ABONOVENCIDO ?? 0);
                        customer.AccountingRisk = (customerRiskInfo.Saldovigente ?? 0) - (customerRiskInfo.ABONOVIGENTE ?? 0);
                    }
                }
                // SaveChangesAsync returns the number of entries written, so a run that changes
                // nothing still returns true. The method returns false only when that count is -1.
                int result = await dbContext.SaveChangesAsync();

                return result != -1;
            }
        }

        /// <summary>
        /// Same request and checks as GetRisk, but only the date is sent, and the rows come back as
        /// BulkRiskResponse.
        /// </summary>
        public static async Task<BulkRiskResponse> GetBulkRisk(DateTime atDate)
        {
            RestRequest request = new RestRequest(RoutesManager.BulkRisk, Method.Post);
            var body = new { ParamList = $"date='{atDate:yyyy-MM-dd}'" };
            request.AddJsonBody(body);
            var result = await SapClient.Get().ExecuteAsync<BulkRiskResponse>(request);
            if (result.StatusCode != HttpStatusCode.OK && result.StatusCode != HttpStatusCode.Created && result.StatusCode != HttpStatusCode.Conflict)
            {
                throw new SapExceptions("Api Error", $"{result.StatusCode} - {result.Content} {result.StatusDescription}");
            }
            if (result.Data == null)
            {
                throw new SapExceptions("Response Data Error", result.Content ?? "");
            }
            return result.Data;
        }

        public static async Task<bool> TryGetAndStoreBulkRiskInfos(DateTime atDate)
        {
            try
            {
                return await GetAndStoreBulkRiskInfos(atDate);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static async Task<bool> GetAndStoreBulkRiskInfos(DateTime atDate)
        {
            using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var data = await GetBulkRisk(atDate);
                foreach (var customerRiskInfo in data.value)
                {
                    ERP.Database.Customer customer = dbContext.Customers
                                .Where(x => x.Code == customerRiskInfo.CardCode && !x.IsDeleted)
                                .FirstOrDefault();
                    if (customer != null)
                    {
                        customer.CreditLimit = customerRiskInfo.CreditLine ?? 0;
                        // Same arithmetic as the single-customer update, read from the bulk row's
                        // own field names. Vencido minus AbonoVencido gives the expired risk, and
                        // Vigente minus Abonovigente gives the current risk.
                        customer.ExpiredAccountingRisk = (customerRiskInfo.Vencido ?? 0) - (customerRiskInfo.AbonoVencido ?? 0);
                        customer.AccountingRisk = (customerRiskInfo.Vigente ?? 0) - (customerRiskInfo.Abonovigente ?? 0);
                    }
                }
                int result = await dbContext.SaveChangesAsync();

                return result != -1;
            }
        }
    }
}
