using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using CyroNor.DM7.Objects;
using ERP.Database;
using Newtonsoft.Json;
using RestSharp;

namespace CyroNor.DM7.Requests
{
    /// <summary>
    /// Calls to the DM7 archive's REST API. Each call logs in and sends the token it gets as bearer;
    /// a status other than OK throws.
    /// </summary>
    public class Api
    {
        public static LoginResponse Login()
        {
            var request = new RestRequest(RoutesManager.Login, Method.Post);
            request.AddJsonBody(new { username = DM7Manager.Username, password = DM7Manager.Password });
            return _execute<LoginResponse>(new RestClient(), request, "Login");
        }

        /// <summary>
        /// Files a goods receipt: the file, its document type, the supplier's VAT number and name, the
        /// document number and date, and the ids of related archive documents.
        /// </summary>
        public static DocumentResponse SendDocument(ProductTransaction productTransaction, string filename, string documentTypeId, List<string> relateds)
        {
            return _sendDocument(filename, documentTypeId, relateds, productTransaction.DocumentNumber, productTransaction.DocumentDate, productTransaction.Supplier);
        }

        /// <summary>
        /// Files a purchase order, as a goods receipt is filed.
        /// </summary>
        public static DocumentResponse SendDocument(PurchaseOrder purchaseOrder, string filename, string documentTypeId, List<string> relateds)
        {
            return _sendDocument(filename, documentTypeId, relateds, purchaseOrder.DocumentNumber, purchaseOrder.DocumentDate, purchaseOrder.Supplier);
        }

        /// <summary>
        /// Replaces the file, document type and related ids of an archived document; its other data stays.
        /// </summary>
        public static DocumentResponse UpdateDocument(string documentId, string filename, string documentTypeId, List<string> relateds)
        {
            var request = _documentRequest(RoutesManager.Document(documentId), Method.Put, filename, documentTypeId, relateds);
            return _execute<DocumentResponse>(_authenticatedClient(), request, "UpdateDocument");
        }

        /// <summary>
        /// The first invoice whose VAT number and invoice number match the patterns ("*" stands for any
        /// text), or null when none does.
        /// </summary>
        public static Document GetFirstInvoice(string vatPattern, string invoicePattern)
        {
            var request = new RestRequest(RoutesManager.Documents, Method.Get);
            request.AddQueryParameter("documentTypeId", DM7Manager.InvoicesDocumentTypeId);
            request.AddQueryParameter("vat", vatPattern);
            request.AddQueryParameter("number", invoicePattern);
            return _execute<DocumentsResponse>(_authenticatedClient(), request, "GetFirstInvoice").data?.FirstOrDefault();
        }

        private static DocumentResponse _sendDocument(string filename, string documentTypeId, List<string> relateds, string documentNumber, DateTime documentDate, Supplier supplier)
        {
            var request = _documentRequest(RoutesManager.Documents, Method.Post, filename, documentTypeId, relateds);
            request.AddParameter("number", documentNumber);
            request.AddParameter("date", documentDate.ToString("yyyy-MM-dd"));
            request.AddParameter("vat", supplier?.VatNumber ?? string.Empty);
            request.AddParameter("name", supplier?.Name1 ?? string.Empty);
            return _execute<DocumentResponse>(_authenticatedClient(), request, "SendDocument");
        }

        private static RestRequest _documentRequest(string url, Method method, string filename, string documentTypeId, List<string> relateds)
        {
            var request = new RestRequest(url, method);
            request.AlwaysMultipartFormData = true;
            request.AddFile("file", filename);
            request.AddParameter("documentTypeId", documentTypeId);
            foreach (var related in relateds ?? new List<string>())
            {
                request.AddParameter("relateds", related);
            }
            return request;
        }

        private static RestClient _authenticatedClient()
        {
            var client = new RestClient();
            client.AddDefaultHeader("Authorization", $"Bearer {Login().token}");
            return client;
        }

        private static T _execute<T>(RestClient client, RestRequest request, string call)
        {
            var response = client.Execute(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception($"Some Error Occured {call} {response.Content} {response.StatusDescription} {response.ErrorMessage}");
            }
            return JsonConvert.DeserializeObject<T>(response.Content);
        }
    }
}
