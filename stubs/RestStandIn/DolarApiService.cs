// Stand-in for DolarApi (dolarapi.com), the dollar quotes the DolarApi connector reads: GET /v1/dolares answers the
// quotes put in through POST /_input/dolares (one quote object or an array of them; a quote replaces the one kept for
// the same moneda and casa), in the order they were first put in.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace RestStandIn
{
    public sealed class DolarApiService : IService
    {
        private readonly JsonEntries _quotes = new JsonEntries(x => (string)x["moneda"] + "|" + (string)x["casa"]);

        public string Prefix => "dolarapi";

        public void Map(IEndpointRouteBuilder routes) {
            routes.MapGet("/v1/dolares", () => Results.Text(_quotes.ToJsonArray().ToJsonString(), "application/json"));
            _quotes.MapInput(routes, "/_input/dolares");
        }

        /// <summary>Keeps a quote ({"moneda", "casa", "compra", "venta", "fechaActualizacion", ...}) or an array of them.</summary>
        public void Put(string json) => _quotes.Put(json);
    }
}
