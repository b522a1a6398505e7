/*
 * Exposes the integration's entry points: logging in, upserting one product, and sending one stock
 * transaction as a dispatch order. Authenticate stores the token in the static
 * EllarixClient.Token, so it has to run before the other calls, or their requests go out without a
 * bearer header. CreateOrUpdateDispatchOrder loads the transaction and lets the dispatch helper
 * build and post the order, which upserts each row's product through CreateOrUpdateProduct. It
 * then writes the returned document number back to the database.
 */
using RestSharp;
using System.Threading.Tasks;
using System;
using CyroNor.Ellarix.Requests;
using CyroNor.Ellarix.Requests.DispatchOrder;
using CyroNor.Ellarix.Requests.Product;
using System.Linq;
using ERP.Database;
using CyroNor.Ellarix.Objects.Product;
using System.Data.Entity;
using ERP.Domain;
using ERP.Domain.Components;


namespace CyroNor.Ellarix
{
    public class Api
    {
        /// <summary>
        /// Empty arguments fall back to the configured credentials. Success needs both a response
        /// and a stored token, because the helper sets EllarixClient.Token as a side effect.
        /// </summary>
        public static async Task<string> Authenticate(string userName = "", string password = "")
        {
            if (string.IsNullOrEmpty(userName))
                userName = EllarixManager.Username;

            if (string.IsNullOrEmpty(password))
                password = EllarixManager.Password;

            var response = await CyroNor.Ellarix.Requests.Authentication.Helper.Authenticate(
                CyroNor.Ellarix.Requests.Authentication.Helper.BuildBody(userName, password));

            if (response != null && EllarixClient.IsAuthenticated)
                return response.token;
            else
                throw new EllarixException("AuthenticationError", "Failed To Login");
        }

        /// <summary>
        /// Returns the cod_artic of the upsert response. Build, transport and service errors
        /// propagate from the helper as EllarixExceptions.
        /// </summary>
        public static async Task<String> CreateOrUpdateProduct(int productId)
        {
            return (await Requests.Product.Helper.CreateOrUpdate(productId))?.cod_artic;
        }

        public static async Task<string> CreateOrUpdateDispatchOrder(int productTransactionId)
        {
            using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                // FirstAsync throws when no transaction has this id, so an unknown id fails here
                // instead of returning null.
                ProductTransaction productTransaction = await dbContext.ProductTransactions.Where(x => x.Id == productTransactionId).FirstAsync() ;
                
                // A transaction that already has an invoice number is not sent again, and the
                // method then returns null.
                if(string.IsNullOrEmpty(productTransaction.InvoiceNumber))
                {
                    var response =
                        (await Requests.DispatchOrder.Helper.CreateOrUpdate(productTransactionId));

                    if (response != null)
                    {
                        // The returned ndoc becomes the invoice number and the state moves to the
                        // id configured as Accounted. Both changes are written by the single
                        // SaveChangesAsync below.
                        productTransaction.InvoiceNumber = response.ndoc.ToString();
                        productTransaction.StateId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductTransactionStates:Accounted");
                        int rowsAffected = await dbContext.SaveChangesAsync();

                        if (rowsAffected == -1)
                            throw new EllarixExceptions("Save Error","Cannot save " + productTransaction.InvoiceNumber + " invoice number on " + productTransaction.DocumentNumber);
                        
                        return productTransaction.InvoiceNumber;
                    }
                }
            } 
            return null;
        }
    }
}
