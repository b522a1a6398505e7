/*
 * Sends a supplier record from the ERP database to the Peltezo API and keeps the returned guid.
 * CreateOrUpdate calls _buildBody, which loads the supplier with its city-to-country chain,
 * currency and deadline and maps them onto a Body. The body is posted, and OK, Created and
 * Conflict are accepted. The guid from the response is then stored under the supplier id and
 * "Suppliers", the same key _buildBody reads, so later calls send the stored guid.
 */
using ERP.Database;
using ERP.Domain.Interfaces.Attributes;
using ERP.Domain.Utilities.Extensions;
using System.Data.Entity;
using System.Linq;
using RestSharp;
using System.Threading.Tasks;
using System.Collections.Generic;
using CyroNor.Peltezo.Objects.Supplier;
using GS = CyroNor.Peltezo.Objects.Supplier;
using System;

namespace CyroNor.Peltezo.Requests.Supplier
{
    public class Helper
    {
        /// <summary>
        /// Each access returns a new list. "City.Province.Region.Country" loads the whole chain, so
        /// the country lookup in _buildBody reads data already fetched.
        /// </summary>
        public static List<string> DefaultIncludes => new List<string>
        {
            "City.Province.Region.Country",
            "Currency",
            "Deadline"
        };

        public static async Task<Response> CreateOrUpdate(int supplierId)
        {
            var request = new RestRequest(RoutesManager.Supplier, Method.Post);

            Body body;
            try
            {
                body = await _buildBody(supplierId);
            }
            catch (Exception ex)
            {
                // An exception that is already a PeltezoExceptions is rewrapped with its own
                // Exceptions list, so its individual entries reach the caller instead of being
                // folded into one message.
                if (ex is PeltezoExceptions)
                    throw new PeltezoExceptions((ex as PeltezoExceptions).Exceptions);
                throw new PeltezoExceptions("Error Building Body",  ex.Message);
            }
            request.AddJsonBody(body);

            var response = await PeltezoClient.Get().ExecuteAsync<Response>(request);

            // Conflict is treated like OK and Created, so the guid is still stored and the data
            // returned.
            if (response.StatusCode != System.Net.HttpStatusCode.OK && response.StatusCode != System.Net.HttpStatusCode.Created && response.StatusCode != System.Net.HttpStatusCode.Conflict)
                throw new PeltezoExceptions("Api Error", $"{response.StatusCode} - {response.Content} {response.StatusDescription}");

            // Storage is keyed by supplierId and "Suppliers", the pair _buildBody passes to
            // GetGuidFromId, so an update sends the guid stored here.
            if(response.Data != null)

                BaseHelper.StoreGuid(supplierId, response.Data.guid, "Suppliers");

            if (response.Data == null)
                throw new PeltezoExceptions("Response Data Error", $"{response.StatusCode}");

            return response.Data;
        }

        public static async Task<Body> _buildBody(int id)
        {
            using (var dbContext = new ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var query = dbContext.Suppliers.Where(x => x.Id == id);

                DefaultIncludes.ForEach(include =>
                {
                    // Include returns a new query, so the reassignment is what applies each path.
                    query = query.Include(include);
                });

                // In the mapping below, null optional text fields and null relations become empty
                // strings. The four name parts and identityDocumentTypeTaxCode are always sent
                // empty. name trims Name1 directly, while nameForInvoice falls back to "" when
                // Name1 is null.
                var supplier = await query.FirstOrDefaultAsync(x => x.Id == id);

                string guid = await BaseHelper.GetGuidFromId(id, "Suppliers");

                // jalvovikId joins the business unit and the database id, for example unit "BU1"
                // and id 42 give "BU1-42".
                return new Body
                {
                    guid = guid,
                    jalvovikId = $"{BaseHelper.GetBusinessUnit()}-{supplier.Id}",
                    name = supplier.Name1.Trim(),
                    migrationCode = supplier.Code.Trim(),
                    firstName = String.Empty,
                    middleName = String.Empty,
                    lastName = String.Empty,
                    secondLastName = String.Empty,
                    identityDocumentTypeTaxCode = String.Empty,
                    nameForInvoice = supplier.Name1?.Trim() ?? string.Empty,
                    documentNumber = supplier.FiscalCode?.Trim() ?? string.Empty,
                    phone = supplier.PhoneNumber?.Trim() ?? string.Empty,
                    email = supplier.Email?.Trim() ?? string.Empty,
                    country = supplier.City?.Province?.Region?.Country?.Name.Trim() ?? string.Empty,
                    city = supplier.City?.Name.Trim() ?? string.Empty,
                    address = supplier.Address?.Trim() ?? string.Empty,
                    currency = supplier.Currency?.Code.Trim() ?? string.Empty,
                    providerRole = supplier.Deadline?.Description.Trim() ?? string.Empty
                };
            }
        }
    }
}
