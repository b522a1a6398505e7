// Stand-in for the DM7 document archive's REST API, which the DM7 connector calls: POST /login keeps the login it is
// sent and answers a token; with that token as bearer, POST /documents files a document (multipart: file,
// documentTypeId, number, date, vat, name, relateds) and answers its id, PUT /documents/{id} replaces its file,
// document type and relateds, and GET /documents?documentTypeId=&vat=&number= answers the documents of that type
// whose vat and number match the patterns ("*" stands for any text). Documents filed by others (invoices) are put in
// through POST /_input/documents (JSON: documentTypeId, number, vat, date, name).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace RestStandIn
{
    public sealed class DM7Service : IService
    {
        /// <summary>An archived document: its data, its file and the ids of the documents it relates to.</summary>
        public sealed class Document
        {
            public string Id;
            public string DocumentTypeId;
            public string Number;
            public string Date;
            public string Vat;
            public string Name;
            public string FileName;
            public byte[] File;
            public List<string> Relateds = new List<string>();
        }

        private readonly HashSet<string> _tokens = new HashSet<string>();

        /// <summary>The bodies of the logins received.</summary>
        public List<JsonObject> Logins { get; } = new List<JsonObject>();

        public List<Document> Documents { get; } = new List<Document>();

        public string Prefix => "dm7";

        public void Map(IEndpointRouteBuilder routes) {
            routes.MapPost("/login", async (HttpRequest request) => {
                var body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()).AsObject();
                string token = Guid.NewGuid().ToString("N");
                lock (this) {
                    Logins.Add(body);
                    _tokens.Add(token);
                }
                return Results.Json(new { token });
            });
            routes.MapPost("/documents", async (HttpRequest request) => {
                if (!Authorized(request)) return Results.Unauthorized();
                var form = await request.ReadFormAsync();
                var document = new Document {
                    Number = form["number"], Date = form["date"], Vat = form["vat"], Name = form["name"]
                };
                await Fill(document, form);
                return Results.Json(new { data = new { id = Put(document) } });
            });
            routes.MapPut("/documents/{id}", async (HttpRequest request, string id) => {
                if (!Authorized(request)) return Results.Unauthorized();
                Document document;
                lock (this) document = Documents.FirstOrDefault(x => x.Id == id);
                if (document == null) return Results.NotFound(new { message = $"Document {id} not found" });
                var form = await request.ReadFormAsync();
                lock (this) document.Relateds.Clear();
                await Fill(document, form);
                return Results.Json(new { data = new { id } });
            });
            routes.MapGet("/documents", (HttpRequest request, string documentTypeId, string vat, string number) => {
                if (!Authorized(request)) return Results.Unauthorized();
                lock (this) {
                    var found = Documents
                        .Where(x => x.DocumentTypeId == documentTypeId && Matches(x.Vat, vat) && Matches(x.Number, number))
                        .Select(x => new { id = x.Id, documentTypeId = x.DocumentTypeId, number = x.Number, date = x.Date, vat = x.Vat, name = x.Name })
                        .ToList();
                    return Results.Json(new { data = found });
                }
            });
            routes.MapPost("/_input/documents", async (HttpRequest request) => {
                var body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()).AsObject();
                var document = new Document {
                    DocumentTypeId = (string)body["documentTypeId"], Number = (string)body["number"], Vat = (string)body["vat"],
                    Date = (string)body["date"], Name = (string)body["name"]
                };
                return Results.Json(new { data = new { id = Put(document) } });
            });
        }

        /// <summary>Archives a document and answers its new id.</summary>
        public string Put(Document document) {
            lock (this) {
                document.Id = Guid.NewGuid().ToString("N").Substring(0, 24);
                Documents.Add(document);
                return document.Id;
            }
        }

        /// <summary>Takes the file, the document type and the relateds of a multipart form.</summary>
        private async Task Fill(Document document, IFormCollection form) {
            var file = form.Files.FirstOrDefault();
            byte[] content = null;
            if (file != null) {
                using (var stream = new MemoryStream()) {
                    await file.CopyToAsync(stream);
                    content = stream.ToArray();
                }
            }
            lock (this) {
                document.DocumentTypeId = form["documentTypeId"];
                document.Relateds.AddRange(form["relateds"]);
                if (file != null) {
                    document.FileName = file.FileName;
                    document.File = content;
                }
            }
        }

        private static bool Matches(string value, string pattern) =>
            pattern == null || Regex.IsMatch(value ?? string.Empty, "^" + Regex.Escape(pattern).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase);

        private bool Authorized(HttpRequest request) {
            lock (this) return _tokens.Contains(request.Headers.Authorization.ToString().Replace("Bearer ", ""));
        }
    }
}
