// Stand-in for DolarApi (dolarapi.com), the dollar quotes the DolarApi connector reads: GET /v1/dolares answers the
// quotes put in through POST /_input/dolares (one quote object or an array of them; a quote replaces the one kept for
// the same moneda and casa), in the order they were first put in.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace RestStandIn
{
    public sealed class DolarApiService : IService
    {
        private readonly List<JsonObject> _quotes = new List<JsonObject>();

        public string Prefix => "dolarapi";

        public void Map(IEndpointRouteBuilder routes) {
            routes.MapGet("/v1/dolares", () => {
                lock (_quotes) return Results.Text(new JsonArray(_quotes.Select(x => x.DeepClone()).ToArray()).ToJsonString(), "application/json");
            });
            routes.MapPost("/_input/dolares", async (HttpRequest request) => {
                Put(await new StreamReader(request.Body).ReadToEndAsync());
                return Results.NoContent();
            });
        }

        /// <summary>Keeps a quote ({"moneda", "casa", "compra", "venta", "fechaActualizacion", ...}) or an array of them.</summary>
        public void Put(string json) {
            var node = JsonNode.Parse(json);
            var quotes = node is JsonArray array ? array.Select(x => x.AsObject()).ToList() : new List<JsonObject> { node.AsObject() };
            lock (_quotes) {
                foreach (var quote in quotes) {
                    var copy = quote.DeepClone().AsObject();
                    int index = _quotes.FindIndex(x => (string)x["moneda"] == (string)copy["moneda"] && (string)x["casa"] == (string)copy["casa"]);
                    if (index < 0) _quotes.Add(copy);
                    else _quotes[index] = copy;
                }
            }
        }
    }
}
