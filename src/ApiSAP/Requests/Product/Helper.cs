/*
 * Creates or updates an item on the remote API from a local product, and reads items by ItemCode.
 * CreateOrUpdate builds the body from the database product, posts it to the Items route, and turns
 * build failures, rejected statuses, missing data and error objects into SapExceptions. A Conflict
 * status passes both here and in Get.
 */
using ERP.Database;
using ERP.Domain;
using CyroNor.ApiSAP.Objects.Product;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RestSharp;
using System;
using System.Net;

namespace CyroNor.ApiSAP.Requests.Product
{
    public class Helper
    {
        /// <summary>
        /// A new list is built on every access. The includes load the product group's material and
        /// the product status, both of which _buildBody reads.
        /// </summary>
        public static List<string> DefaultIncludes { get => new List<string> { "ProductGroup.Material", "ProductStatus"}; }

        // Make create or update request to SAP and return result object
        public static async Task<Response> CreateOrUpdate(int productId)
        {
            RestRequest request = new RestRequest(RoutesManager.Product, Method.Post);
            Body body;
            try
            {
                body = await _buildBody(productId);
            }
            catch (Exception e)
            {
                // Same rewrapping as the dispatch order build: existing entries are kept, and any
                // other exception becomes one "Error Building Body" entry.
                if (e is SapExceptions)
                {
                    throw new SapExceptions((e as SapExceptions).Exceptions);
                }
                throw new SapExceptions("Error Building Body", e.Message);
            }
            request.AddJsonBody(body);
            // Execute request to API
            var result = await SapClient.Get().ExecuteAsync<Response>(request);

            if (result.StatusCode != HttpStatusCode.OK && result.StatusCode != HttpStatusCode.Created && result.StatusCode != HttpStatusCode.Conflict)
            {
                throw new SapExceptions("Api Error", $"{result.StatusCode} - {result.Content} {result.StatusDescription}");
            }
            if (result.Data == null)
            {
                throw new SapExceptions("Response Data Error", $"{result.StatusCode}");
            }
            if (result.Data.error != null)
            {
                // The item endpoint's error text is read from message.value.
                throw new SapExceptions("Response Data Error", $"{result.Data.error.message.value}");
            }
            return result.Data;
        }

        private static async Task<Body> _buildBody(int id)
        {
            using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                IQueryable<ERP.Database.Product> query = dbContext.Products.Where(x => x.Id == id);
                foreach (string toInclude in DefaultIncludes)
                {
                    query = query.Include(toInclude);
                }

                // A missing product gives null here, so the property reads below throw and surface
                // as "Error Building Body".
                ERP.Database.Product product = await query.FirstOrDefaultAsync(x => x.Id == id);
                int productGroupProductTypeId = ComboBoxItems.ProductGroupProductTypes.FinishedGood;
                // A finished good gets group 104 and is a sales item only. Anything else gets
                // group 102 and is a purchase item only.
                var isFinishedGood = product.ProductGroup.Material.ProductTypeId == productGroupProductTypeId;

                Body body = new Body()
                {
                    ItemCode = product.Code,
                    Series = 3,
                    ItemName = $"{product.Description1.Trim()} {product.Description2?.Trim()} {product.Description3?.Trim()}".Trim(),
                    ItemsGroupCode = isFinishedGood ? 104 : 102,
                    PurchaseItem = isFinishedGood ? "tNO" : "tYES",
                    SalesItem = isFinishedGood ? "tYES" : "tNO",
                    InventoryItem = "tYES",
                    Valid = product.ProductStatus.IsDefault ? "tYES" : "tNO",
                };

                return body;
            }
        }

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
            RestRequest request = new RestRequest(RoutesManager.Product, Method.Get);
            // With no code, no filter is sent, so the Items route's default listing comes back.
            if (!string.IsNullOrEmpty(code))
            {
                request.AddQueryParameter("$filter", $"ItemCode eq '{code.Replace("'", "''")}'");
            }
            if (!string.IsNullOrEmpty(select))
            {
                request.AddQueryParameter("$select", select);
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
