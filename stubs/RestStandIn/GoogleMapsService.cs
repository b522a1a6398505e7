// Stand-in for the Google Geocoding API (maps.googleapis.com/maps/api/geocode/json), which the GoogleMaps connector
// calls: GET /maps/api/geocode/json?address=&key= answers the places put in through POST /_input/places
// ({"address", "lat", "lng"}, optional "formatted_address"), matched by address without regard to case; every query it
// receives is kept (Queries).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace RestStandIn
{
    public sealed class GoogleMapsService : IService
    {
        private readonly JsonEntries _places = new JsonEntries();

        /// <summary>The (address, key) of every geocoding request received.</summary>
        public List<(string Address, string Key)> Queries { get; } = new List<(string Address, string Key)>();

        public string Prefix => "googlemaps";

        public void Map(IEndpointRouteBuilder routes) {
            routes.MapGet("/maps/api/geocode/json", (string address, string key) => {
                lock (Queries) {
                    Queries.Add((address, key));
                    var results = _places.ToList()
                        .Where(x => string.Equals(((string)x["address"])?.Trim(), address?.Trim(), StringComparison.OrdinalIgnoreCase))
                        .Select(x => new JsonObject {
                            ["formatted_address"] = (string)x["formatted_address"] ?? (string)x["address"],
                            ["geometry"] = new JsonObject { ["location"] = new JsonObject { ["lat"] = x["lat"].DeepClone(), ["lng"] = x["lng"].DeepClone() } }
                        })
                        .ToArray();
                    var answer = new JsonObject { ["results"] = new JsonArray(results), ["status"] = results.Length > 0 ? "OK" : "ZERO_RESULTS" };
                    return Results.Text(answer.ToJsonString(), "application/json");
                }
            });
            _places.MapInput(routes, "/_input/places");
        }

        /// <summary>Keeps a place ({"address", "lat", "lng"}) or an array of them.</summary>
        public void Put(string json) => _places.Put(json);
    }
}
