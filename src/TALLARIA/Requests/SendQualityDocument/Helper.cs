/*
 * Sends a stored quality document for signing. SendQualityDocument treats the record's ImportCode
 * as a file path, checks that the service is active and the file exists, and throws with the text
 * of any failure. The private steps log in when no token is held, look up the recipient email for
 * the transaction's customer, Base64-encode the file, post it to the sign route, and turn the
 * response into an error string. Failures move between the steps as a (label, message) tuple or as
 * a string, where empty means success.
 */
using static CyroNor.TALLARIA.Objects.TALLARIAObjects;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Components;
using RestSharp;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace CyroNor.TALLARIA.Requests.SendQualityDocument
{
    public static class Helper
    {
        public static async Task SendQualityDocument(CyroNorion cyroNorion)
        {
            if (!CyroNorivityHelper.IsActive)
            {
                throw new Exception("SERVICIO NO ACTIVO");
            }

            // ImportCode holds the path of the PDF on disk; a blank value is rejected as a parsing
            // error.
            if (!string.IsNullOrWhiteSpace(cyroNorion.ImportCode))
            {
                var file = new FileInfo(cyroNorion.ImportCode);

                if (!file.Exists)
                {
                    throw new Exception("Archivo Inexistente/No encontrado");
                }
                
                var uploadResult = await _sendQualityDocument(file, cyroNorion.TableRecordId);

                // Success is signalled by both tuple parts being empty; otherwise the label and
                // the message are joined into the thrown text.
                if (uploadResult.Item1 != string.Empty || uploadResult.Item2 != String.Empty)
                {
                    throw new Exception(uploadResult.Item1 + ": " + uploadResult.Item2);
                }
            }
            else
            {
                throw new Exception("PARSING ERROR BEFORE SEND");
            }
        }
        /// <summary>
        /// Returns (label, message), with both parts empty on success. The label is the file name,
        /// except after a failed login, where it is a fixed phrase. Each failure returns early, so
        /// later steps never run without a token, a transaction or a recipient.
        /// </summary>
        private static async Task<Tuple<string, string>> _sendQualityDocument(FileInfo file, int productTransactionId)
        {
            Tuple<string, string> error = new Tuple<string, string>(string.Empty, string.Empty);
            
            // Only a TALLARIAException from login is caught; Authenticate throws it for any non-OK
            // status, and the token is left cleared.
            if (!TALLARIAClient.IsAuthenticated)
            {
                try
                {
                    await Authentication.Helper.Authenticate(Authentication.Helper.BuildBody());
                }
                catch (TALLARIAException e)
                {
                    error = new Tuple<string, string>("cannot authenticate", e.Message);
                    return error;
                }
            }

            ProductTransaction productTransaction = null;
            string mail = string.Empty;

            using (var db = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                // Customer is loaded eagerly because its VatNumber is still read after the context
                // is disposed.
                productTransaction = db.ProductTransactions.Include("Customer")
                    .FirstOrDefault(x => x.Id == productTransactionId);

                if (productTransaction == null || productTransaction.Customer == null)
                {
                    error = new Tuple<string, string>(file.Name, "documento invalido");
                    return error;
                }

                // The query looks for a non-deleted address-book entry of the email document type
                // and the "Other" address type for this customer.
                int customerOtherTypeId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.AddressBookCustomerAddressTypes:Other");
                int emailTypeId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.AddressBookDocumentTypes:Email");

                if (productTransaction.CustomerId.HasValue)
                {
                    mail = db.AddressBookDetails
                        .Where(x => !x.IsDeleted &&
                            x.AddressBook.CustomerId == productTransaction.CustomerId &&
                            x.DocumentTypeId == emailTypeId &&
                            x.AddressTypeId == customerOtherTypeId
                        ).Select(x => x.Value).FirstOrDefault();

                    // Falls back to the customer's own Email field. With no CustomerId the lookup
                    // is skipped and mail stays empty, which leads to the recipient-not-found
                    // error below.
                    if (string.IsNullOrWhiteSpace(mail))
                    {
                        mail = productTransaction.Customer.Email;
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(mail))
            {
                error = new Tuple<string, string>(file.Name, "correo destinatario no encontrado");
                return error;
            }

            // Exceptions from reading the file inside _buildAndSend end up here as the tuple
            // message.
            try
            {
                var result = await _buildAndSend(file, mail, productTransaction);
                if (!string.IsNullOrWhiteSpace(result))
                {
                    error = new Tuple<string, string>(file.Name, result);
                }
            }
            catch (Exception e)
            {
                error = new Tuple<string, string>(file.Name, e.Message);
            }

            return error;
        }

        /// <summary>
        /// Returns an empty string on success or error text; the whole file is read into memory
        /// before it is encoded.
        /// </summary>
        private static async Task<string> _buildAndSend(FileInfo file, string mail, ProductTransaction productTransaction)
        {
            var pdfBase64 = string.Empty;

            using (var fstream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
            {
                using (var mstream = new MemoryStream())
                {
                    await fstream.CopyToAsync(mstream);

                    pdfBase64 = Convert.ToBase64String(mstream.ToArray());
                }
            }

            // Base64 output is empty only for a zero-byte file, so this check rejects empty files.
            if (string.IsNullOrWhiteSpace(pdfBase64))
            {
                return "Archivo Non Valido";
            }

            var signDocumentObj = new SignDocumentObj();
            signDocumentObj.pdfBase64 = pdfBase64;
            signDocumentObj.rucEmpresa = CyroNorivityHelper.CompanyFiscalCode;
            signDocumentObj.nombreArchivo = file.Name;
            signDocumentObj.tipoDocumento = CyroNorivityHelper.DocumentType;
            signDocumentObj.correoDestinatario = mail;
            signDocumentObj.asuntoCorreo = CyroNorivityHelper.MailSubject;
            signDocumentObj.mensajeHtml = CyroNorivityHelper.MailMessage;
            signDocumentObj.rucCliente = productTransaction.Customer.VatNumber;
            signDocumentObj.devolverPdfFirmado = true;

            // Errors thrown while sending or re-authenticating come back as an "Error in request"
            // string instead of propagating.
            try
            {
                return await _manageResponseResult(await _send(signDocumentObj), signDocumentObj);                
            }
            catch (Exception e)
            {
                return $"Error in request: {e.Message}";
            }
        }

        /// <summary>
        /// Checks in this order: retry cap, 401, other non-OK status, unparsed body, then the exito
        /// flag. On a 401 it logs in again, resends the same body and recurses with retries + 1.
        /// Example: 401, then 401 again leads to the call with retries 2, which returns the
        /// credentials message, so the body is re-sent at most twice.
        /// </summary>
        private static async Task<string> _manageResponseResult(RestResponse<SignDocumenResponsetObj> response, SignDocumentObj signDocumentObj, int retries = 0)
        {
            if (retries >= 2)
            {
                return "Error in request: Cannot reach service to auth or wrong credentials";                
            }

            if(response.StatusCode == HttpStatusCode.Unauthorized)
            {
                try
                {
                    await Authentication.Helper.Authenticate(Authentication.Helper.BuildBody());
                    return await _manageResponseResult(await _send(signDocumentObj), signDocumentObj, retries + 1);
                }
                catch (Exception e)
                {
                    return $"Error in request: {e.Message}";
                }
                
            }
            
            // For error statuses, the service's own code and message are preferred when the body
            // parsed.
            if(response.StatusCode != HttpStatusCode.OK)
            {
                if (response.Data != null)
                {
                    return $"{response.Data.codigo}:{response.Data.mensaje}";
                }

                return $"Error in request: {response.ErrorMessage}";
            }
            
            // An OK status whose body did not deserialize.
            if(response.Data == null && response.Content != null)
            {
                return $"Parsing Error In SignDocument:{response.ErrorMessage}";
            }
            
            if(response.Data != null)
            {
                // An OK response still carries exito; false reports the service's code and
                // message.
                return !response.Data.exito ? $"{response.Data.codigo}: {response.Data.mensaje}" : string.Empty;
            }

            return $"Error in request: {response.ErrorMessage}";
        }

        /// <summary>
        /// Each call gets a fresh client from TALLARIAClient.Get, so it carries the current token,
        /// including one just refreshed after a 401.
        /// </summary>
        private static async Task<RestResponse<SignDocumenResponsetObj>> _send(SignDocumentObj signDocumentObj)
        {
            var request = new RestRequest(RoutesManager.SignDocument, Method.Post);
            request.AddJsonBody(signDocumentObj);
            // Forces JSON deserialization whatever content type the server declares.
            request.OnBeforeDeserialization = resp => { resp.ContentType = "application/json"; };
            var result = await TALLARIAClient.Get().ExecuteAsync<SignDocumenResponsetObj>(request);

            return result;
        }
    }
}
