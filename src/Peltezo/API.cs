/*
 * Static entry points for the Peltezo integration, each wrapping a request helper. Authenticate
 * obtains a token, falling back to configured credentials. The Get*Guid methods look up the remote
 * GUID stored for a local id under a table name. For products, suppliers and customers, they push
 * the record to create it when no GUID is stored. The CreateOrUpdate* methods forward an id to the
 * matching helper and return the GUID it reports, or null. ParseDispatchOrderReturns pulls pending
 * returns, marks each matched local product transaction as printed, confirms the handled returns
 * remotely and then saves.
 */
using CyroNor.Peltezo.Requests;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Components;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.Peltezo
{
    public class Api
    {
        /// <summary>
        /// Null or empty arguments are replaced by the PeltezoManager credentials, so a call with
        /// no arguments logs in with the configured account and an explicit empty password cannot
        /// be sent.
        /// </summary>
        public static async Task<string> Authenticate(string userName = "", string password = "")
        {
            if (string.IsNullOrEmpty(userName))
            {
                userName = PeltezoManager.Username;
            }
            if (string.IsNullOrEmpty(password))
            {
                password = PeltezoManager.Password;
            }

            var data = await Requests.Authentication.Helper.Authenticate(Requests.Authentication.Helper.BuildBody(userName, password));

            // The token check relies on the authentication helper having stored the token in
            // PeltezoClient. A response alone is not enough.
            if (data != null && PeltezoClient.IsAuthenticated)
            {
                return data.token;
            }
            else
            {
                // A null response and an unset token both end here, so callers never receive a
                // null token.
                throw new PeltezoException("AuthenticationError", "Failed To Login");
            }
        }
        /// <summary>
        /// Unlike the product, supplier and customer lookups, a missing GUID here is not created
        /// remotely but raises a PeltezoException.
        /// </summary>
        public static async Task<string> GetProductTransactionGuid(int productTransactionId)
        {
            var guid = await BaseHelper.GetGuidFromId(productTransactionId, "ProductTransactions");
            if (!string.IsNullOrEmpty(guid))
            {
                return guid;
            }
            else
            {
                throw new PeltezoException("GetProductTransactionGuid", "Failed to retrive GUID " + guid);
            }
        }
        /// <summary>
        /// With callApi false a missing GUID yields null instead of pushing the product, so callers
        /// can check for an existing link without side effects.
        /// </summary>
        public static async Task<string> GetProductGuid(int productId, bool callApi = true)
        {

            var guid = await BaseHelper.GetGuidFromId(productId, "Products");
            if (!string.IsNullOrEmpty(guid))
            {
                return guid;
            }
            else if (callApi)
            {
                return await CreateOrUpdateProduct(productId);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// A missing GUID always triggers CreateOrUpdateSupplier, so the result can still be null
        /// if that call returns no data.
        /// </summary>
        public static async Task<string> GetSupplierGuid(int supplierId)
        {
            var guid = await BaseHelper.GetGuidFromId(supplierId, "Suppliers");
            if (!string.IsNullOrEmpty(guid))
            {
                return guid;
            }
            else
            {
                return await CreateOrUpdateSupplier(supplierId);
            }

        }

        public static async Task<string> GetCustomerGuid(int customerId)
        {
            var guid = await BaseHelper.GetGuidFromId(customerId, "Customers");
            if (!string.IsNullOrEmpty(guid))
            {
                return guid;
            }
            else
            {
                return await CreateOrUpdateCustomer(customerId);
            }

        }
        /// <summary>
        /// Returns null when the helper returns null; no exception is raised here.
        /// </summary>
        public static async Task<string> CreateOrUpdateCustomer(int customerId)
        {
            var data = await Requests.Customer.Helper.CreateOrUpdate(customerId);
            return data?.guid;
        }

        /// <summary>
        /// Only reads GetCustomerBlockedStatus and returns the second item of its tuple;
        /// UpdateCustomerRisk makes the same call and returns the first item.
        /// </summary>
        public static async Task<bool> CreateOrUpdateCustomerStatus(int customerId)
        {
            var oCustomerData = await Requests.Customer.Helper.GetCustomerBlockedStatus(customerId);
            return oCustomerData.Item2;
        }


        public static async Task<string> UpdateCustomerRisk(int customerId)
        {
            var oCustomerData = await Requests.Customer.Helper.GetCustomerBlockedStatus(customerId);
            return oCustomerData.Item1;
        }


        public static async Task<string> CreateOrUpdateSupplier(int supplierId)
        {
            var data = await Requests.Supplier.Helper.CreateOrUpdate(supplierId);
            return data?.guid;
        }

        public static async Task<string> CreateOrUpdateProduct(int productId)
        {
            var data = await Requests.Product.Helper.CreateOrUpdate(productId);
            return data?.guid;
        }

        public static async Task<string> CreateOrUpdatePurchaseOrder(int purchaseOrderId)
        {
            var data = await Requests.PurchaseOrder.Helper.CreateOrUpdate(purchaseOrderId);
            return data?.guid;
        }

        public static async Task<string> CreateOrUpdateProductionOrderRow(int productionOrderRowId)
        {
            var data = await Requests.ProductionOrder.Helper.CreateOrUpdate(productionOrderRowId);
            return data?.guid;
        }

        public static async Task<string> CreateOrUpdateDispatchOrder(int productTransactionId)
        {
            var data = await Requests.DispatchOrder.Helper.CreateOrUpdate(productTransactionId);
            return data?.guid;
        }

        public static async Task<string> CreateOrUpdateWareHouseTransferOrder(int productTransactionId)
        {
            var data = await Requests.WareHouseTransferOrder.Helper.CreateOrUpdate(productTransactionId);
            return data?.guid;
        }

        public static async Task<string> CreateOrUpdateScrapIngress(int productTransactionId)
        {
            var data = await Requests.ScrapIngress.Helper.CreateOrUpdate(productTransactionId);
            return data?.guid;
        }

        public static async Task<string> CreateOrUpdateGenericIngress(int productTransactionId)
        {
            var data = await Requests.GenericIngress.Helper.CreateOrUpdate(productTransactionId);
            return data?.guid;
        }

        public static async Task<string> CreateOrUpdateGenericEgress(int productTransactionId)
        {
            var data = await Requests.GenericEgress.Helper.CreateOrUpdate(productTransactionId);
            return data?.guid;
        }

        public static async Task<string> CreateOrUpdateConsumeEgress(int productTransactionId)
        {
            var data = await Requests.ConsumeEgress.Helper.CreateOrUpdate(productTransactionId);
            return data?.guid;
        }

        /// <summary>
        /// Calls the same helper as CreateOrUpdateWareHouseTransferOrder; likewise
        /// CreateOrUpdateIngress, CreateOrUpdateEgress and CreateOrUpdateScrap below share the
        /// helpers of the Generic and Scrap methods above, so each pair behaves identically.
        /// </summary>
        public static async Task<string> CreateOrUpdateWarehouseTransfer(int productTransactionId)
        {
            var data = await Requests.WareHouseTransferOrder.Helper.CreateOrUpdate(productTransactionId);
            return data?.guid;
        }

        public static async Task<string> CreateOrUpdateIngress(int productTransactionId)
        {
            var data = await Requests.GenericIngress.Helper.CreateOrUpdate(productTransactionId);
            return data?.guid;
        }

        public static async Task<string> CreateOrUpdateEgress(int productTransactionId)
        {
            var data = await Requests.GenericEgress.Helper.CreateOrUpdate(productTransactionId);
            return data?.guid;
        }

        public static async Task<string> CreateOrUpdateScrap(int productTransactionId)
        {
            var data = await Requests.ScrapIngress.Helper.CreateOrUpdate(productTransactionId);
            return data?.guid;
        }

        public static async Task<string> CreateOrUpdateSpecialOrder(int productTransactionId)
        {
            var data = await Requests.SpecialOrder.Helper.CreateOrUpdate(productTransactionId);
            return data?.guid;
        }

        /// <summary>
        /// The nullable filters pass unchanged to the stock helper, which decides what a null
        /// filter means.
        /// </summary>
        public static async Task<string> CreateOrUpdateStock(int depositId, DateTime atDate, int? productGroupId, int? productId, int? productCategoryId, int? productionOrderRowId)
        {
            var data = await Requests.Stock.Helper.CreateOrUpdate(depositId, atDate, productGroupId, productId, productCategoryId, productionOrderRowId);
            return data?.guid;
        }

        public static async Task<decimal> GetProductMonthlyValue(int productId)
        {
            // GetProductGuid runs with callApi true, so a product without a stored GUID is first
            // pushed to Peltezo before its data is read.
            var data = await Requests.Product.Helper.Get(await GetProductGuid(productId));
            if (data != null)
            {
                return data.ppp;
            }
            else
            {
                throw new PeltezoException("GetProductMonthlyValue", $"Failed to retrive ppp {productId}");

            }
        }

        /// <summary>
        /// Returns true when nothing is pending or after a save with a non-negative count; failures
        /// in resolving rows are gathered and thrown together.
        /// </summary>
        public static async Task<bool> ParseDispatchOrderReturns()
        {
            var data = await Requests.DispatchOrderReturn.Helper.Get();

            var rowsExceptions = new List<PeltezoException>();

            // Exits before opening a database context, so an empty poll costs one request.
            if (!data.isThereSomethingToReturn)
            {
                return true;
            }

            var returnGuids = new List<string>();
            // One context tracks every state change so that all of them are written by the single
            // SaveChangesAsync call at the end.
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                foreach (var @return in data.Returns)
                {
                    var guid = @return.dispatchOrderGuid;
                    try
                    {
                        // A result of 0 means no stored mapping exists for this GUID.
                        var productTransactionId = await BaseHelper.GetIdFromGuid(guid, "ProductTransactions");

                        if (productTransactionId == 0)
                        {
                            // Fallback: match a non-deleted transaction whose DocumentNumber
                            // equals the return's jalvovikRemissionNote; FirstOrDefaultAsync gives
                            // 0 when none matches.
                            productTransactionId = await dbContext.ProductTransactions
                                .Where(x => x.DocumentNumber == @return.jalvovikRemissionNote && !x.IsDeleted).Select(x => x.Id).FirstOrDefaultAsync();
                        }
                        if (productTransactionId == 0)
                        {
                            // Thrown inside the try so the catch below records it and the loop
                            // moves on to the next return.
                            throw new PeltezoExceptions("GetIdFromGuid", "Failed to retrive Id 4 " + guid);
                        }

                        // Only PeltezoExceptions are caught, so an exception from this query or
                        // any other call stops the whole batch at once.
                        var productTransaction = await dbContext.ProductTransactions
                            .Where(x => x.Id == productTransactionId).FirstAsync();

                        productTransaction.StateId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductTransactionStates:Printed"); ;

                        // Added only after the state change succeeds, so the confirmation list
                        // holds just the returns that were matched.
                        returnGuids.Add(@return.returnGUID);

                    }
                    catch (PeltezoExceptions peltezoExceptions)
                    {
                        rowsExceptions.AddRange(peltezoExceptions.Exceptions);
                    }
                }

                // Any failed row aborts before confirmation and saving: no return is confirmed and
                // no state change is written, even for rows that succeeded.
                if (rowsExceptions.Any())
                {
                    throw new PeltezoExceptions(rowsExceptions);
                }

                // Confirmation is sent before the local save, so the remote side learns of the
                // returns before the state changes are persisted.
                await Requests.DispatchOrderReturn.Helper.Confirm(returnGuids);

                // SaveChangesAsync returns the number of written entries, so any count, including
                // 0, gives true.
                return (await dbContext.SaveChangesAsync()) != -1;
            }
        }
    }
}
