// Stand-in for TALLARIA's document signing and mailing service, which the TALLARIA connector calls: POST /login keeps
// the login it is sent and answers an access token; with a live token, POST /documentos/firmar keeps the document
// (the PDF decoded from pdfBase64, the recipient, the subject, the message and the tax ids) and answers its outcome.
// A request without a live token gets 401. Tokens end as the real service's do when ExpireTokens is called (tests)
// or POST /_input/expire-tokens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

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
                return Results.Json(new {
                    exito = true, mensaje = "", codigo = "", correoEnviado = !string.IsNullOrWhiteSpace((string)body["correoDestinatario"]),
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

        private static async Task<JsonObject> ReadJson(HttpRequest request) =>
            JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()).AsObject();
    }
}
