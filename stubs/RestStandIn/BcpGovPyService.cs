// Stand-in for the Banco Central del Paraguay's daily exchange-rate listing (www.bcp.gov.py), which the BcpGovPy
// connector reads: GET /webapps/web/cotizacion/diaria answers the entries put in through POST /_input/cotizaciones
// (one entry object or an array of them; an entry replaces the one kept for the same abreviatura).
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace RestStandIn
{
    public sealed class BcpGovPyService : IService
    {
        private readonly JsonEntries _entries = new JsonEntries(x => (string)x["abreviatura"]);

        public string Prefix => "bcpgovpy";

        public void Map(IEndpointRouteBuilder routes) {
            routes.MapGet("/webapps/web/cotizacion/diaria", () => Results.Text(_entries.ToJsonArray().ToJsonString(), "application/json"));
            _entries.MapInput(routes, "/_input/cotizaciones");
        }

        /// <summary>Keeps an entry ({"moneda", "abreviatura", "compraCotizacion", ...}) or an array of them.</summary>
        public void Put(string json) => _entries.Put(json);
    }
}
