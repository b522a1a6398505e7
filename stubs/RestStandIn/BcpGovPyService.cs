// Stand-in for the Banco Central del Paraguay's daily exchange-rate listing (www.bcp.gov.py), which the BcpGovPy
// connector reads: GET /webapps/web/cotizacion/diaria answers the entries put in through POST /_input/cotizaciones
// (one entry object or an array of them; an entry replaces the one kept for the same abreviatura).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace RestStandIn
{
    public sealed class BcpGovPyService : IService
    {
        private readonly List<JsonObject> _entries = new List<JsonObject>();

        public string Prefix => "bcpgovpy";

        public void Map(IEndpointRouteBuilder routes) {
            routes.MapGet("/webapps/web/cotizacion/diaria", () => {
                lock (_entries) return Results.Text(new JsonArray(_entries.Select(x => x.DeepClone()).ToArray()).ToJsonString(), "application/json");
            });
            routes.MapPost("/_input/cotizaciones", async (HttpRequest request) => {
                Put(await new StreamReader(request.Body).ReadToEndAsync());
                return Results.NoContent();
            });
        }

        /// <summary>Keeps an entry ({"moneda", "abreviatura", "compraCotizacion", ...}) or an array of them.</summary>
        public void Put(string json) {
            var node = JsonNode.Parse(json);
            var entries = node is JsonArray array ? array.Select(x => x.AsObject()).ToList() : new List<JsonObject> { node.AsObject() };
            lock (_entries) {
                foreach (var entry in entries) {
                    var copy = entry.DeepClone().AsObject();
                    int index = _entries.FindIndex(x => (string)x["abreviatura"] == (string)copy["abreviatura"]);
                    if (index < 0) _entries.Add(copy);
                    else _entries[index] = copy;
                }
            }
        }
    }
}
