// Stand-in for the customer-due report that the Peltezo connector's customer helper reads (GET
// /papelera/customer_due, fixed at https://erp-reports.example unless the setting CyroNor.Peltezo.CustomerDueURL
// names this stand-in): it answers {"data": [...]} with the entries put in through POST /_input/customer_due (one entry
// {"customer_id", "vigent_amount", "due_amount", "credit_days", "credit_line_amount"} or an array; an entry replaces
// the one kept for the same customer_id), in the order they were first put in.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace RestStandIn
{
    public sealed class CustomerDueService : IService
    {
        private readonly List<JsonObject> _entries = new List<JsonObject>();

        public string Prefix => "erp-reports";

        public void Map(IEndpointRouteBuilder routes) {
            routes.MapGet("/papelera/customer_due", () => {
                lock (_entries) return Results.Text(new JsonObject { ["data"] = new JsonArray(_entries.Select(x => x.DeepClone()).ToArray()) }.ToJsonString(), "application/json");
            });
            routes.MapPost("/_input/customer_due", async (HttpRequest request) => {
                Put(await new StreamReader(request.Body).ReadToEndAsync());
                return Results.NoContent();
            });
        }

        /// <summary>Keeps an entry or an array of entries.</summary>
        public void Put(string json) {
            var node = JsonNode.Parse(json);
            var entries = node is JsonArray array ? array.Select(x => x.AsObject()).ToList() : new List<JsonObject> { node.AsObject() };
            lock (_entries) {
                foreach (var entry in entries) {
                    var copy = entry.DeepClone().AsObject();
                    int index = _entries.FindIndex(x => (int)x["customer_id"] == (int)copy["customer_id"]);
                    if (index < 0) _entries.Add(copy);
                    else _entries[index] = copy;
                }
            }
        }
    }
}
