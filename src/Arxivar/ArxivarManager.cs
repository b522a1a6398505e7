/*
 * Reads the Arxivar connection settings from AppSettings and provides the send entry points that
 * other code calls. The single-document methods load one product transaction by id, eager-loading
 * a fixed set of navigation paths, and pass it to Api, which logs in, uploads the file and posts
 * the profile request. Every send method returns null when IsConnected is false, true when Api
 * produced a response, and false otherwise. This lets a caller tell a disabled integration from a
 * failed send.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using CyroNor.Arxivar.Requests;
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.DatabaseContextManager;

namespace CyroNor.Arxivar
{
    public class ArxivarManager
    {
        #region Properties

        public static string ClientId => "YOUR_CLIENT_ID";

        public static string ClientSecret => "YOUR_CLIENT_SECRET";

        public static bool IsConnected => AppSettings.GetValue<bool>("CyroNor.Arxivar.IsConnected");

        public static string Username => AppSettings.GetValue("CyroNor.Arxivar.Username");

        public static string Password => AppSettings.GetValue("CyroNor.Arxivar.Password");

        public static string ServerAddress => AppSettings.GetValue("CyroNor.Arxivar.ServerAddress");

        /// <summary>
        /// A new list is built on each access. These paths are eager-loaded because the field
        /// builder in Api reads holder, destination, city, province, trip and carrier data from the
        /// transaction.
        /// </summary>
        private static List<string> _productTransactionDefaultIncludes => new List<string>()
        {
            "TransactionType",
            "HolderDeposit.City.Province",
            "Customer.City.Province",
            "Deposit.City.Province",
            "Supplier.City.Province",
            "Carrier",
            "Destination.City.Province.Region.Country",
            "Plant.City.Province.Region.Country",
            "Trip",
            "Driver"
        };

        #endregion
        #region Methods
        /// <summary>
        /// Returns false when no transaction has the id, because First throws and the exception is
        /// caught. It also returns false when Api returns null after a failed login, upload or
        /// profile request.
        /// </summary>
        public static bool? SendDocument(int producttransactionId, string filePath)
        {
            if (IsConnected)
            {
                try
                {
                    using var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString);
                    var query = dbContext.ProductTransactions.Where(x => x.Id == producttransactionId);
                    foreach (var include in _productTransactionDefaultIncludes)
                    {
                        // Include returns a new query, so the result must be reassigned for the
                        // path to take effect.
                        query = query.Include(include);
                    }
                    return Api.SendDocument(query.First(), filePath) is not null;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true only when every response is non-null, so an empty list gives true and a
        /// failed login gives false. A non-200 status thrown inside Api.SendDocuments is not caught
        /// here.
        /// </summary>
        public static bool? SendDocuments(List<ProductTransaction> productTransactions)
        {
            if (IsConnected)
                return Api.SendDocuments(productTransactions)?.All(x => x != null) ?? false;
            return null;
        }
        #endregion

        public static async Task<bool?> SendDocumentAsync(int producttransactionId, string filePath)
        {
            if (IsConnected)
            {
                try
                {
                    using var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString);
                    IQueryable<ProductTransaction> query = dbContext.ProductTransactions.Where(x => x.Id == producttransactionId);
                    foreach (var include in _productTransactionDefaultIncludes)
                    {
                        query = query.Include(include);
                    }
                    var productTransaction = await query.FirstAsync();
                    // The synchronous HTTP calls run on a thread-pool thread. The context stays
                    // undisposed until this await completes, because the using declaration covers
                    // the whole block.
                    var response = await Task.Run(() => Api.SendDocument(productTransaction, filePath));
                    return response != null;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return null;
        }
    }
}
