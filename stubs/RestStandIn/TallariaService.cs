// Stand-in for TALLARIA's document signing and mailing service, which the TALLARIA connector calls: POST /login keeps
// the login it is sent and answers an access token; with a live token, POST /documentos/firmar keeps the document
// (the PDF decoded from pdfBase64, the recipient, the subject, the message and the tax ids), mails the PDF as an
// attachment named nombreArchivo to correoDestinatario (subject asuntoCorreo, HTML body mensajeHtml) and answers
// correoEnviado from that send (false, with its message, when it fails). The digital signature is not rebuilt: the
// PDF goes out as received. The SMTP server is the configuration's Tallaria:Smtp (host:port, e.g. the environment
// variable Tallaria__Smtp), by default 127.0.0.1:2525. A request without a live token gets 401. Tokens end as the
// real service's do when ExpireTokens is called (tests) or POST /_input/expire-tokens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace RestStandIn
{
    public sealed class TallariaService : IService
    {
        /// <summary>A document received for signing: the request's fields and the decoded PDF.</summary>
        public sealed class Document
        {
            public JsonObject Request;
            public byte[] Pdf;
        }

        private readonly HashSet<string> _tokens = new HashSet<string>();

        /// <summary>The bodies of the logins received.</summary>
        public List<JsonObject> Logins { get; } = new List<JsonObject>();

        public List<Document> Documents { get; } = new List<Document>();

        public string Prefix => "tallaria";

        public void Map(IEndpointRouteBuilder routes) {
            string smtp = routes.ServiceProvider.GetRequiredService<IConfiguration>()["Tallaria:Smtp"] ?? "127.0.0.1:2525";
            routes.MapPost("/login", async (HttpRequest request) => {
                var body = await ReadJson(request);
                string token = Guid.NewGuid().ToString("N");
                lock (this) {
                    Logins.Add(body);
                    _tokens.Add(token);
                }
                return Results.Json(new { accessToken = token, requestToken = Guid.NewGuid().ToString("N") });
            });
            routes.MapPost("/documentos/firmar", async (HttpRequest request) => {
                lock (this) {
                    if (!_tokens.Contains(request.Headers.Authorization.ToString().Replace("Bearer ", ""))) return Results.Unauthorized();
                }
                var body = await ReadJson(request);
                byte[] pdf;
                try {
                    pdf = Convert.FromBase64String((string)body["pdfBase64"] ?? "");
                }
                catch (FormatException) {
                    return Results.BadRequest(new { exito = false, codigo = "PDF", mensaje = "pdfBase64 no es Base64" });
                }
                body.Remove("pdfBase64");
                lock (this) Documents.Add(new Document { Request = body, Pdf = pdf });
                string mailError = await Mail(smtp, body, pdf);
                return Results.Json(new {
                    exito = true, mensaje = mailError ?? "", codigo = "", correoEnviado = mailError == null,
                    fechaFirma = DateTime.Now.ToString("s"), nombreArchivo = (string)body["nombreArchivo"]
                });
            });
            routes.MapPost("/_input/expire-tokens", () => {
                ExpireTokens();
                return Results.NoContent();
            });
        }

        /// <summary>Ends every token given out so far.</summary>
        public void ExpireTokens() {
            lock (this) _tokens.Clear();
        }

        /// <summary>Mails the PDF through the SMTP server (host:port); null when it was sent, else the error.</summary>
        private static async Task<string> Mail(string smtp, JsonObject body, byte[] pdf) {
            try {
                string[] address = smtp.Split(':');
                using (var client = new SmtpClient(address[0], address.Length > 1 ? int.Parse(address[1]) : 25))
                using (var message = new MailMessage("firma@tallaria.test", (string)body["correoDestinatario"])) {
                    message.Subject = (string)body["asuntoCorreo"];
                    message.Body = (string)body["mensajeHtml"];
                    message.IsBodyHtml = true;
                    message.Attachments.Add(new Attachment(new MemoryStream(pdf), (string)body["nombreArchivo"], "application/pdf"));
                    await client.SendMailAsync(message);
                }
                return null;
            }
            catch (Exception e) {
                return e.InnerException == null ? e.Message : $"{e.Message} {e.InnerException.Message}";
            }
        }

        private static async Task<JsonObject> ReadJson(HttpRequest request) =>
            JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()).AsObject();
    }
}
