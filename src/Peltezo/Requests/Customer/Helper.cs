/*
 * Sends ERP customer data to the Peltezo API and brings risk and blocked-status figures back into
 * the ERP database. Each method opens its own database context, builds a RestSharp request,
 * accepts OK, Created or Conflict as success, and turns any other status or an empty payload into
 * a PeltezoExceptions. Customer guids link ERP ids to Peltezo records: CreateOrUpdate stores the
 * guid the API returns, and later calls read it back to fill the route templates. Incoming debt
 * amounts are divided by an exchange rate before they are written to the customer's risk fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyroNor.Peltezo.Objects.Customer;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using RestSharp;
using System.Net;
using System.Data.Entity;

namespace CyroNor.Peltezo.Requests.Customer
{
    public class Helper
    {
        /// <summary>
        /// Returns a new list on every read, so a caller that changes it cannot affect later
        /// builds; each entry is an Include path loaded with the customer in _buildBody.
        /// </summary>
        public static List<string> DefaultIncludes => new List<string>
        {
            "City.Province.Region.Country",
            "Currency",
            "CustomersStatisticalGroup",
            "Rate",
            "Deadline",
        };

        /// <summary>
        /// Create customers in peltezo system.
        /// </summary>
        /// <param name="customerId">customer id.</param>
        /// <returns></returns>
        public static async Task<Response> CreateOrUpdate(int customerId)
        {
            var request = new RestRequest(RoutesManager.Customer, Method.Post);
            Body body;
            try
            {
                body = await _buildBody(customerId);
            }
            catch (Exception exception)
            {
                // A PeltezoExceptions is rewrapped with its collected errors; any other failure,
                // such as a missing customer, becomes one "Error Building Body" entry with only
                // the message kept.
                throw exception is PeltezoExceptions
                    ? new PeltezoExceptions((exception as PeltezoExceptions).Exceptions)
                    : new PeltezoExceptions("Error Building Body", exception.Message);
            }

            request.AddJsonBody(body);

            // Conflict is treated as success like OK and Created, so a customer the API already
            // holds still returns its Response.
            var response = await PeltezoClient.Get().ExecuteAsync<Response>(request);
            if (response.StatusCode != HttpStatusCode.OK
                && response.StatusCode != HttpStatusCode.Created 
                && response.StatusCode != HttpStatusCode.Conflict
                )
            {
                throw new PeltezoExceptions("Api Error",
                    $"{response.StatusCode} - {response.Content} {response.StatusDescription}");
            }

            if (response.Data != null)
            {
                // Storing the returned guid under "Customers" lets the next call for this customer
                // send it in the body, so the API receives the guid it issued.
                BaseHelper.StoreGuid(customerId, response.Data.guid, "Customers");
            }

            // This runs after the store, so a guid is saved only when Data exists, and an accepted
            // status with no payload still fails here.
            if (response.Data == null)
            {
                throw new PeltezoExceptions("Response Data Error",
                    $"{response.StatusCode}");
            }

            return response.Data;
        }

        /// <summary>
        /// Build request into appropriate dto object.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private static async Task<Body> _buildBody(int id)
        {
            using var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString);
            var item = dbContext.Customers.Where(x => x.Id == id);
            // Each path adds one Include to the same query, so City, Currency, group, rate and
            // deadline load in the single FirstOrDefaultAsync below.
            foreach (var v in DefaultIncludes)
            {
                item = item.Include(v);
            }

            // Returns null when no customer has this id; the first property read below then
            // throws, and CreateOrUpdate wraps that as "Error Building Body".
            var customer = await item.FirstOrDefaultAsync(x => x.Id == id);

            // Gives the guid stored by an earlier CreateOrUpdate for this customer.
            var guid = await BaseHelper.GetGuidFromId(id, "Customers");
            // Gets the value of the customer's undeleted "IdentityDocument" additional field for
            // TableId 2, or null when there is none.
            var identityDocumentAdditionalField = await dbContext.AdditionalFields.Where(x => x.RecordId == customer.Id
            && !x.IsDeleted && x.AdditionalFieldDefinition.Name == "IdentityDocument" && x.AdditionalFieldDefinition.TableId == 2).Select(x => x.Value)
                .FirstOrDefaultAsync();

            // Name1 and Code are trimmed without a null check, while the other text fields fall
            // back to null or to an empty string when the value or its related entity is missing.
            // For example, business unit "BU1" and customer 42 give jalvovikId "BU1-42".
            return new Body
            {
                guid = guid,
                jalvovikId = $"{BaseHelper.GetBusinessUnit()}-{customer.Id}",
                name = customer.Name1.Trim(),
                firstName = string.Empty,
                middleName = string.Empty,
                lastName = string.Empty,
                secondLastName = string.Empty,
                migrationCode = customer.Code.Trim(),
                identityDocumentTypeTaxCode = identityDocumentAdditionalField,
                nameForInvoice = customer.Name2?.Trim(),
                documentNumber = customer.FiscalCode?.Trim(),
                phone = customer.PhoneNumber?.Trim(),
                email = customer.Email?.Trim(),
                country = customer.City?.Province?.Region?.Country?.Name.Trim() ?? string.Empty,
                city = customer.City?.Name.Trim() ?? string.Empty,
                address = customer.Address?.Trim(),
                defaultDebtCurrency =customer.Currency?.Code.Trim() ?? string.Empty,
                customerClassification = customer.CustomersStatisticalGroup?.Description.Trim() ?? string.Empty,
                customerGroup = customer.Rate?.Description.Trim() ?? string.Empty,
                customerRole = customer.Deadline?.Description.ToLower().Trim() ?? string.Empty,
                forceCreate = !string.IsNullOrEmpty(customer.VatNumber?.Trim()) && !string.IsNullOrWhiteSpace(customer.VatNumber?.Trim())
            };
        }

        /// <summary>
        /// Send the risk of a customer to peltezo
        /// </summary>
        public static async Task<Response> SendStockRisk(int customerId)
        {
            // The guid is needed first because it fills the {guid} placeholder of the stock-risk
            // route.
            var guid = await BaseHelper.GetGuidFromId(customerId, "Customers");
            var request = new RestRequest(RoutesManager.CustomerStockRisk.Replace("{guid}", guid), Method.Post);

            using var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString);
            // Reads without tracking and projects only the two risk columns, since nothing here is
            // saved back.
            var item = dbContext.Customers.AsNoTracking().Where(x => x.Id == customerId);
            var customer = item.Select(x => new
            {
                x.PendingOrdersRisk,
                x.StockRisk
            }).FirstOrDefault();

            CustomerStockRisk body;
            try
            {
                // Value throws when either risk is null, and a missing customer throws on the
                // read; both reach the catch and become "Error Building Body".
                body = new CustomerStockRisk()
                {
                    pendingOrderRiskAmount = customer.PendingOrdersRisk.Value,
                    stockRiskAmount = customer.StockRisk.Value,
                };
            }
            catch (Exception exception)
            {
                throw exception is PeltezoExceptions
                    ? new PeltezoExceptions((exception as PeltezoExceptions).Exceptions)
                    : new PeltezoExceptions("Error Building Body", exception.Message);
            }

            request.AddJsonBody(body);

            var response = await PeltezoClient.Get().ExecuteAsync<Response>(request);
            if (response.StatusCode != HttpStatusCode.OK
                && response.StatusCode != HttpStatusCode.Created
                && response.StatusCode != HttpStatusCode.Conflict
                )
            {
                throw new PeltezoExceptions("Api Error",
                    $"{response.StatusCode} - {response.Content} {response.StatusDescription}");
            }

            if (response.Data == null)
            {
                throw new PeltezoExceptions("Response Data Error",
                    $"{response.StatusCode}");
            }

            return response.Data;
        }

        /// <summary>
        /// Swallows every failure from GetBulkRiskInfos, including API errors, an empty payload and
        /// division by zero, and reports it as false.
        /// </summary>
        public static async Task<bool> TryGetBulkRiskInfos(decimal exchangeRateValue = 1)
        {
            try
            {
                return await GetBulkRiskInfos(exchangeRateValue);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Get Bulk Risk Infos From APi
        /// </summary>
        public static async Task<bool> GetBulkRiskInfos(decimal exchangeRateValue = 1)
        {
            using var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString);
            var request = new RestRequest("/papelera/customer_due");
            // The base address comes from the CyroNor.Peltezo.CustomerDueURL setting, with a
            // built-in fallback when the setting returns null.
            var response = await new RestClient(ERP.Domain.Components.AppSettings.GetValue("CyroNor.Peltezo.CustomerDueURL") ?? "https://erp-reports.example").ExecuteAsync<CustomerBulkRiskInfo>(request);

            if (response.StatusCode != HttpStatusCode.OK
                && response.StatusCode != HttpStatusCode.Created
                && response.StatusCode != HttpStatusCode.Conflict
                )
            {
                throw new PeltezoExceptions("Api Error",
                    $"{response.StatusCode} - {response.Content} {response.StatusDescription}");
            }

            if (response.Data == null)
            {
                throw new PeltezoExceptions("Response Data Error",
                    $"{response.StatusCode}");
            }

            // Each entry's customer_id is matched, as text, against the Code of the first
            // non-deleted customer; entries with no match are skipped.
            foreach (var info in response.Data.data)
            {
                var customerCode = $"{info.customer_id}";
                var customer = dbContext.Customers.Where(x => x.Code == customerCode && !x.IsDeleted).FirstOrDefault();
                if (customer != null)
                {
                    // Amounts are divided by the rate, so vigent_amount 700 at rate 7 gives
                    // AccountingRisk 100. A rate of zero makes decimal division throw, and nothing
                    // is saved.
                    customer.AccountingRisk = info.vigent_amount / exchangeRateValue;
                    customer.ExpiredAccountingRisk = info.due_amount / exchangeRateValue;
                }
            }

            // All changes are written in one SaveChangesAsync after the loop, so a failure partway
            // through leaves none of the updates saved.
            var result = await dbContext.SaveChangesAsync() != -1;
            return result;
        }
        
        
        #region New_Peltezo_Endpoints
        
        /// <summary>
        /// Get Customer Bloked status
        /// </summary>
        public static async Task<(string customerGuid, bool isBlocked)> GetCustomerBlockedStatus(int customerId)
        {
            using var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString);
            // The guid comes from Api.GetCustomerGuid rather than BaseHelper, and it fills the
            // {guid} placeholder of the status route.
            string guid = await Api.GetCustomerGuid(customerId);
            var request =
                new RestRequest(RoutesManager.CustomerStatus.Replace("{guid}", guid));

            var response =
                await PeltezoClient.Get().ExecuteAsync<CustomerStatusResponse>(request);

            // Update customer Payment
            var customer = dbContext.Customers.FirstOrDefault(x => x.Id == customerId);
            if (response.StatusCode != HttpStatusCode.OK
                && response.StatusCode != HttpStatusCode.Created
                && response.StatusCode != HttpStatusCode.Conflict
               )
            {
                throw new PeltezoExceptions("Api Error",
                    $"{response.StatusCode} - {response.Content} {response.StatusDescription}");
            }

            if (response.Data == null)
            {
                throw new PeltezoExceptions("Response Data Error",
                    $"{response.StatusCode}");
            }

            // Starts at zero; if no non-deleted BOB rate exists the risks cannot be converted and
            // keep their values, while the payment method and the blocked status still come back.
            var exchangeRateValue = default(decimal);
            var exchangeRates = dbContext.ExchangeRates.Where(x =>
                !x.IsDeleted && x.Currency.Code == "BOB");

            if (exchangeRates.Any())
            {
                // The newest non-deleted BOB rate by Date is used, so amounts of 1400 at rate 7
                // become risks of 200.
                var exchangeRate = exchangeRates.OrderByDescending(x => x.Date).First();

                exchangeRateValue = exchangeRate.ExchangeRateValue;
            }
            else
            {
                exchangeRateValue = default;
            }

            // All four risk fields are updated only when a rate was found. This keeps the division
            // away from zero.
            if (exchangeRateValue != decimal.Zero)
            {
                customer.ExpiredAccountingRisk = response.Data.customerTotalOverdueDebtAmount /
                                                    exchangeRateValue;
                customer.AccountingRisk = response.Data.customerTotalCurrentDebtAmount / exchangeRateValue;
                customer.ShippedRisk = response.Data.customerTotalAmountNonInvoiceSales / exchangeRateValue;
                customer.AdvanceAccountingRisk = response.Data.customerPositiveBalance / exchangeRateValue;
            }
            // The payment method is chosen by matching FirstPaymentIn to the credit line limit in
            // days. When none matches, FirstOrDefault gives the default Id value, which overwrites
            // the existing method.
            customer.PaymentMethodId = dbContext.PaymentMethods.Where(x =>
                x.FirstPaymentIn == response.Data.creditLinePaymentLimitInDays)
                .Select(x => x.Id).FirstOrDefault();

            // Saves the new payment method and any converted risks together before the status is
            // returned.
            dbContext.SaveChanges();
            // isBlacklisted from the response is returned as the isBlocked part of the tuple,
            // together with the guid used in the request.
            return (guid, response.Data.isBlacklisted);
        }
        #endregion
    }
}
