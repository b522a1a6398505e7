// Stand-in for Ellarix's accounting service (RPC-style routes taking a p_payload body), which the Ellarix connector
// calls: POST /authentication/ keeps the login it is sent and answers a token; with that token as bearer,
// POST /upsert_articulo/ creates or replaces the article of the payload's cod_artic, and POST /alta_remito/ keeps a
// delivery note whose items all name kept articles and answers its number (ndoc), else result "error".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace RestStandIn
{
    public sealed class EllarixService : IService
    {
        private readonly HashSet<string> _tokens = new HashSet<string>();

        /// <summary>The bodies of the logins received.</summary>
        public List<JsonObject> Logins { get; } = new List<JsonObject>();

        /// <summary>The articles by cod_artic (the upsert bodies).</summary>
        public Dictionary<string, JsonObject> Articles { get; } = new Dictionary<string, JsonObject>();

        /// <summary>The delivery notes received (bodies); a note's ndoc is its position, from 1.</summary>
        public List<JsonObject> DeliveryNotes { get; } = new List<JsonObject>();

        public string Prefix => "ellarix";

        public void Map(IEndpointRouteBuilder routes) {
            routes.MapPost("/authentication/", async (HttpRequest request) => {
                var body = await ReadJson(request);
                string token = Guid.NewGuid().ToString("N");
                lock (this) {
                    Logins.Add(body);
                    _tokens.Add(token);
                }
                return Results.Json(new { token });
            });
            routes.MapPost("/upsert_articulo/", async (HttpRequest request) => {
                if (!Authorized(request)) return Results.Unauthorized();
                var body = await ReadJson(request);
                string code = (string)body["p_payload"]?["cod_artic"];
                if (string.IsNullOrEmpty(code)) return Results.Json(new { result = "error", message = "cod_artic requerido" });
                lock (this) Articles[code] = body;
                return Results.Json(new { result = "ok", message = "", articulo = (string)body["p_payload"]["descripcion"], cod_artic = code });
            });
            routes.MapPost("/alta_remito/", async (HttpRequest request) => {
                if (!Authorized(request)) return Results.Unauthorized();
                var body = await ReadJson(request);
                var codes = body["p_payload"]?["items"]?.AsArray().Select(x => (string)x["cod_artic"]).ToList() ?? new List<string>();
                lock (this) {
                    var unknown = codes.Where(x => x == null || !Articles.ContainsKey(x)).ToList();
                    if (unknown.Count > 0) return Results.Json(new { result = "error", message = "Articulos inexistentes: " + string.Join(", ", unknown) });
                    DeliveryNotes.Add(body);
                    return Results.Json(new { result = "ok", message = "", ndoc = DeliveryNotes.Count.ToString() });
                }
            });
        }

        private bool Authorized(HttpRequest request) {
            lock (this) return _tokens.Contains(request.Headers.Authorization.ToString().Replace("Bearer ", ""));
        }

        private static async Task<JsonObject> ReadJson(HttpRequest request) =>
            JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()).AsObject();
    }
}
