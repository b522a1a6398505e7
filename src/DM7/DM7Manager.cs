/*
 * Uploads ERP records to DM7 as documents and looks up invoices there, reading connection settings
 * from AppSettings. The send methods first check IsConnected. They then load the record by id from
 * the selected ERP database with its Supplier included. The entity, the file name, a fixed
 * document type id and the optional related list go to the Api, and the method returns the id from
 * the response. UpdateDocument skips the database and forwards a string id. Failures inside the
 * Api call are rethrown with the original exception kept as the inner exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroNor.DM7
{
    using CyroNor;
    using CyroNor.DM7.Requests;
    using ERP.Domain;
    using ERP.Domain.Components;
    using MimeKit;
    using Newtonsoft.Json;
    using Renci.SshNet.Messages;
    using RestSharp;

    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Security.Policy;

    public class DM7Manager
    {
        /// <summary>
        /// Read through AppSettings on every access rather than stored; the send and update methods
        /// throw when it is false.
        /// </summary>
        public static bool IsConnected => AppSettings.GetValue<bool>("CyroNor.DM7.IsConnected");
        public static string Domain => AppSettings.GetValue("CyroNor.DM7.Domain");
        public static string Username => AppSettings.GetValue("CyroNor.DM7.Username");
        public static string Password => AppSettings.GetValue("CyroNor.DM7.Password");
        /// <summary>
        /// Fixed document type ids, passed as the type argument of the Api calls below.
        /// </summary>
        public static string InvoicesDocumentTypeId => "58c80d5c5069943ae03d03f3";
        public static string InboundDocumentTypeId => "6239e7b9dc4a1a53820f009b";
        public static string PurchaseOrderDocumentTypeId => "6239e84e78a6e551fd0abfcf";

        /// <summary>
        /// Navigation names applied with Include before loading. The property builds a new list on
        /// each access, so no caller shares or changes it.
        /// </summary>
        private static List<string> _productTransactionDefaultIncludes =>
            new List<string>() { "Supplier" };

        private static List<string> _purchaseOrderDefaultIncludes =>
            new List<string>() { "Supplier" };
        public static string SendInbound(int productTransactionId, string filename, List<string> relateds = null)
        {
            if (!IsConnected)
            {
                throw new Exception("Please enable DM7 in the Jalvovik Settings");
            }
            using (var db = new ERP.Database.ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var query = db.ProductTransactions.
                           Where(x => x.Id == productTransactionId);

                foreach (var item in _productTransactionDefaultIncludes)
                {
                    query = query.Include(item);
                }
                // First throws if no row has the id. This happens outside the try, so that error
                // is not wrapped.
                var productTransaction = query.First();

                try
                {
                    // The null-conditional chain yields null rather than throwing when the
                    // response or its data is missing.
                    return CyroNor.DM7.Requests.Api.SendDocument(productTransaction, filename, InboundDocumentTypeId, relateds)?.data?.id;
                }
                catch (Exception ex)
                {
                    throw new Exception("Error sending ProductTransaction to DM7", ex);
                }
            }
        }

        /// <summary>
        /// Takes the id as a string and does no database lookup, but still passes the inbound
        /// document type id.
        /// </summary>
        public static string UpdateDocument(string productTransactionId, string filename, List<string> relateds = null) { 

            if (!IsConnected)
            {
                throw new Exception("Please enable DM7 in the Jalvovik Settings");
            }
            

                try
                {
                    return CyroNor.DM7.Requests.Api.UpdateDocument(productTransactionId, filename, InboundDocumentTypeId, relateds)?.data?.id;
                }
                catch (Exception ex)
                {
                throw new Exception("Error sending ProductTransaction to DM7", ex);
                }
            
        }

        public static string SendPurchaseOrder(int purchaseOrderIds, string filename, List<string> relateds = null)
        {
            if (!IsConnected)
            {
                throw new Exception("Please enable DM7 in the Jalvovik Settings");
            }
            using (var db = new ERP.Database.ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var query = db.PurchaseOrders.
                           Where(x => x.Id == purchaseOrderIds);

                foreach (var item in _purchaseOrderDefaultIncludes)
                {
                    query = query.Include(item);
                }
                var purchaseOrder = query.First();

                try
                {
                    return CyroNor.DM7.Requests.Api.SendDocument(purchaseOrder, filename, PurchaseOrderDocumentTypeId, relateds)?.data?.id;
                }
                catch (Exception ex)
                {
                    throw new Exception("Error sending PurchaseOrder to DM7", ex);
                }
            }
        }



        /// <summary>
        /// Surrounds each value with asterisks before searching, so "123" is sent as "*123*".
        /// Unlike the send methods, it does not check IsConnected.
        /// </summary>
        public static string GetInvoiceId(string vatNumber, string invoiceNumber)
        {
            var invoice = CyroNor.DM7.Requests.Api.GetFirstInvoice("*" + vatNumber + "*", "*" + invoiceNumber + "*");
            if (invoice == null)
            {
                throw new Exception("Unable to find the searched invoice number");
            }
            return invoice?.id;
        }
    }
}
