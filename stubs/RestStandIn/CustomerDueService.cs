// Stand-in for the customer-due report that the Peltezo connector's customer helper reads (GET
// /papelera/customer_due, fixed at https://erp-reports.example unless the setting CyroNor.Peltezo.CustomerDueURL
// names this stand-in): it answers {"data": [...]} with the entries put in through POST /_input/customer_due (one entry
// {"customer_id", "vigent_amount", "due_amount", "credit_days", "credit_line_amount"} or an array; an entry replaces
// the one kept for the same customer_id), in the order they were first put in.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace RestStandIn
{
    public sealed class CustomerDueService : IService
    {
        private readonly JsonEntries _entries = new JsonEntries(x => ((int)x["customer_id"]).ToString());

        public string Prefix => "erp-reports";

        public void Map(IEndpointRouteBuilder routes) {
            routes.MapGet("/papelera/customer_due", () => Results.Text(new JsonObject { ["data"] = _entries.ToJsonArray() }.ToJsonString(), "application/json"));
            _entries.MapInput(routes, "/_input/customer_due");
        }

        /// <summary>Keeps an entry or an array of entries.</summary>
        public void Put(string json) => _entries.Put(json);
    }
}
