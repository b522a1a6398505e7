/*
 * Performs the Arxivar HTTP exchanges with RestSharp and Newtonsoft. Each send logs in first to
 * get a bearer token, and no token is kept between calls. The file variant then uploads the file
 * to get buffer ids, and every variant builds a SendDocumentObject from a ProductTransaction and
 * posts it to a mask profile route. Single sends turn a non-200 status or an exception inside
 * their try into null, while the batch send lets a non-200 status escape as an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyroNor.Arxivar.Objects.Document;
using CyroNor.Arxivar.Objects.Login;
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.Utilities.MathExtensions;
using Newtonsoft.Json;
using RestSharp;
using System.Net;

namespace CyroNor.Arxivar.Requests
{
    public class Api
    {
        /// <summary>
        /// Posts the credentials from LoginObject and returns the deserialized token response. A
        /// status other than 200 is thrown and caught at once, so it yields null just like a body
        /// that cannot be parsed.
        /// </summary>
        public static LoginResponse? Login()
        {
            var client = new RestClient();
            var request = new RestRequest(RoutesManager.Login, Method.Post);

            var loginObject = new LoginObject();

            request.AddJsonBody(loginObject);
            try
            {
                var response = client.Execute(request);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception($"Some Error Occured Login {response.Content} {response.StatusDescription}");
                }

                return JsonConvert.DeserializeObject<LoginResponse>(response.Content);
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Uploads one file as a multipart part named after the file without its directory, so
        /// C:\docs\ddt.pdf gives ddt.pdf. It returns the buffer ids the server reports. A null or
        /// invalid path makes FileInfo throw, which is caught like a non-200 status and returns
        /// null.
        /// </summary>
        public static List<string>? InsertBuffer(string accessToken, string filePath)
        {
            var client = new RestClient();
            var request = new RestRequest(RoutesManager.BufferInsert, Method.Post);
            try
            {
                var ddtInfo = new FileInfo(filePath);
                request.AddFile(ddtInfo.Name, filePath);

                // Headers added to the client apply to every request it executes, which here is
                // only this one because a new client is created per call.
                client.AddDefaultHeader("Authorization", $"Bearer {accessToken}");
                var response = client.Execute(request);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception($"Some Error Occured Buffer {response.Content} {response.StatusDescription}");
                }
                return JsonConvert.DeserializeObject<List<string>>(response.Content);

            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null at the first failing step: the login, a login error, the upload, or the
        /// profile post. _buildAddDocumentObject runs outside the try, so an exception while
        /// reading the transaction, such as a null navigation entity, reaches the caller instead.
        /// </summary>
        public static SendDocumentResponse? SendDocument(ProductTransaction productTrasaction, string? filePath)
        {
            var loginResponse = Login();
            // A 200 response can still carry an error member, which is treated as a failed login.
            if (loginResponse == null || loginResponse.error != null)
                return null;
            var bufferIds = InsertBuffer(loginResponse.accessToken, filePath);
            // An empty id list means nothing was buffered, so the profile is not posted.
            if (bufferIds != null && bufferIds.Any())
            {
                var client = new RestClient();
                var request = new RestRequest(RoutesManager.SendDocument, Method.Post);

                var document = _buildAddDocumentObject(productTrasaction, bufferIds);
                var json = JsonConvert.SerializeObject(document);
                // The body is pre-serialized JSON text, as in the other sends: Newtonsoft writes
                // the members of each field's own type (its value), not only those of Field.
                request.AddBody(json);

                try
                {
                    client.AddDefaultHeader("Authorization", $"Bearer {loginResponse.accessToken}");
                    var response = client.Execute(request);
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception($"Some Error Occured Transaction {response.Content} {response.StatusDescription}");
                    }
                    return JsonConvert.DeserializeObject<SendDocumentResponse>(response.Content);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Profiles a transaction without a file. It uses the same login and error handling as the
        /// upload variant, but the body has an empty buffer list and goes to the route for profiles
        /// without a PDF.
        /// </summary>
        public static SendDocumentResponse? SendDocument(ProductTransaction productTransaction)
        {
            var loginResponse = Login();
            
            if (loginResponse != null && loginResponse.error == null)
            {
                var client = new RestClient();
                var request = new RestRequest(RoutesManager.SendDocumentWithoutPdf, Method.Post);

                var documentObject = _buildAddDocumentObject(productTransaction, new List<string>());

                request.AddBody(JsonConvert.SerializeObject(documentObject));
                try
                {
                    client.AddDefaultHeader("Authorization", $"Bearer {loginResponse.accessToken}");
                    var response = client.Execute(request);

                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception($"Some Error Occured {response.Content} {response.StatusDescription}");
                    }
                    return JsonConvert.DeserializeObject<SendDocumentResponse>(response.Content);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
                return null;
        }

        /// <summary>
        /// Logs in once and reuses the token for every transaction, with a new client and request
        /// per item. Returns null on a failed login and an empty list for empty input. A non-200
        /// status is thrown out of the loop uncaught, so responses already collected are not
        /// returned, and a body that deserializes to null adds a null element.
        /// </summary>
        public static List<SendDocumentResponse> SendDocuments(List<ProductTransaction> productTransactions)
        {
            var loginResponse = Login();

            if (loginResponse != null && loginResponse.error == null)
            {
                var responses = new List<SendDocumentResponse>();
                foreach (var productTransaction in productTransactions)
                {
                    // Writes each transaction id to the console before its request is sent.
                    Console.WriteLine($"Id: {productTransaction.Id}");
                    var client = new RestClient();
                    var request = new RestRequest(RoutesManager.SendDocumentWithoutPdf, Method.Post);

                    var documentObject = _buildAddDocumentObject(productTransaction, new List<string>());

                    request.AddBody(JsonConvert.SerializeObject(documentObject));

                    client.AddDefaultHeader("Authorization", $"Bearer {loginResponse.accessToken}");
                    var response = client.Execute(request);

                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception($"Some Error Occured {response.Content} {response.StatusDescription}");
                    }
                    var responseData = JsonConvert.DeserializeObject<SendDocumentResponse>(response.Content);
                    responses.Add(responseData);
                }
                return responses;
            }
            else
                return null;
        }

        /// <summary>
        /// Chooses the holder by precedence: the customer when CustomerId.IsNullOrZero() is false,
        /// else the supplier when SupplierId.IsNullOrZero() is false, else the holder deposit,
        /// whose Description is used as the name. All six holder values follow the same choice, so
        /// they come from one entity.
        /// </summary>
        private static SendDocumentObject _buildAddDocumentObject(ProductTransaction productTrasaction, List<string> bufferIds)
        {
            var ddtCode = productTrasaction.CustomerId.IsNullOrZero() ? !productTrasaction.SupplierId.IsNullOrZero() ? productTrasaction.Supplier.Code : productTrasaction.HolderDeposit.Code : productTrasaction.Customer.Code;
            var ddtName = productTrasaction.CustomerId.IsNullOrZero() ? !productTrasaction.SupplierId.IsNullOrZero() ? productTrasaction.Supplier.Name1 : productTrasaction.HolderDeposit.Description : productTrasaction.Customer.Name1;
            var ddtAddress = productTrasaction.CustomerId.IsNullOrZero() ? !productTrasaction.SupplierId.IsNullOrZero() ? productTrasaction.Supplier.Address : productTrasaction.HolderDeposit.Address : productTrasaction.Customer.Address;
            var ddtCap = productTrasaction.CustomerId.IsNullOrZero() ? !productTrasaction.SupplierId.IsNullOrZero() ? productTrasaction.Supplier.Cap : productTrasaction.HolderDeposit.Cap : productTrasaction.Customer.Cap;
            var ddtCity = productTrasaction.CustomerId.IsNullOrZero() ? !productTrasaction.SupplierId.IsNullOrZero() ? productTrasaction.Supplier.City?.Name : productTrasaction.HolderDeposit.City?.Name : productTrasaction.Customer.City?.Name;
            // Here ?? binds tighter than ?:, so the empty-string fallback applies only to the
            // customer branch. A null from the supplier or deposit branch is turned into an empty
            // string later by TextField.
            var ddtCityProvince = productTrasaction.CustomerId.IsNullOrZero() ? !productTrasaction.SupplierId.IsNullOrZero() ? productTrasaction.Supplier.City?.Province?.Name : productTrasaction.HolderDeposit.City?.Province?.Name : productTrasaction.Customer.City?.Province?.Name ?? string.Empty;

            // The destination is used when DestinationId.IsNullOrZero() is false, else the plant,
            // else an empty string when the plant is null.
            var destinationCode = !productTrasaction.DestinationId.IsNullOrZero() ? productTrasaction.Destination.Code : productTrasaction.Plant?.Code ?? string.Empty;
            var destinationExternalCode = !productTrasaction.DestinationId.IsNullOrZero() ? productTrasaction.Destination.ExternalCode : productTrasaction.Plant?.ExternalCode ?? string.Empty;
            var destinationName = !productTrasaction.DestinationId.IsNullOrZero() ? productTrasaction.Destination.Name1 : productTrasaction.Plant?.Name1 ?? string.Empty;

            // Origin stays Interno unless there is no holder deposit and a customer or supplier is
            // set. In that case an inbound treatment gives Entrata and an outbound one Uscita. If
            // both settings hold the same id, the outbound check runs second and wins.
            OriginFieldDTO origin = OriginFieldDTO.Interno;

            var inbound = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TransactionTypeTreatments:Inbound");
            var outbound = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TransactionTypeTreatments:Outbound");

            if (productTrasaction.TransactionType.TreatmentId == inbound && productTrasaction.HolderDepositId.IsNullOrZero())
            {
                if (!productTrasaction.CustomerId.IsNullOrZero() || !productTrasaction.SupplierId.IsNullOrZero())
                    origin = OriginFieldDTO.Entrata;
            }

            if (productTrasaction.TransactionType.TreatmentId == outbound && productTrasaction.HolderDepositId.IsNullOrZero())
            {
                if (!productTrasaction.CustomerId.IsNullOrZero() || !productTrasaction.SupplierId.IsNullOrZero())
                    origin = OriginFieldDTO.Uscita;
            }

            // A null TransportDateTime falls back to DocumentDate, so the transport date and the
            // decimal start time use that date's time of day, for example 0.00 for a midnight
            // date.
            return new SendDocumentObject(bufferIds,
                ddtCode,
                ddtName,
                destinationName,
                destinationCode,
                destinationExternalCode,
                ddtAddress,
                ddtCity,
                ddtCap,
                ddtCityProvince,
                productTrasaction.DocumentNumber,
                productTrasaction.DocumentDate,
                productTrasaction.TransactionType.Description,
                productTrasaction.TransactionType.Code,
                productTrasaction.TransportDateTime ?? productTrasaction.DocumentDate,
                productTrasaction.Trip?.DocumentNumber,
                productTrasaction.Carrier?.Description,
                productTrasaction.LicensePlate,
                origin
                );
        }
    }
}
