// Part of the REST stand-in: the entries a service is given through its input route (one JSON object or an array of
// them), kept in the order they were first put in; an entry replaces the one kept with the same key (no key: all kept).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace RestStandIn
{
    public sealed class JsonEntries
    {
        private readonly List<JsonObject> _entries = new List<JsonObject>();
        private readonly Func<JsonObject, string> _key;

        public JsonEntries(Func<JsonObject, string> key = null) {
            _key = key;
        }

        /// <summary>POST <paramref name="path"/> puts the request's JSON in.</summary>
        public void MapInput(IEndpointRouteBuilder routes, string path) {
            routes.MapPost(path, async (HttpRequest request) => {
                Put(await new StreamReader(request.Body).ReadToEndAsync());
                return Results.NoContent();
            });
        }

        public void Put(string json) {
            var node = JsonNode.Parse(json);
            var entries = node is JsonArray array ? array.Select(x => x.AsObject()).ToList() : new List<JsonObject> { node.AsObject() };
            lock (_entries) {
                foreach (var entry in entries) {
                    var copy = entry.DeepClone().AsObject();
                    int index = _key == null ? -1 : _entries.FindIndex(x => _key(x) == _key(copy));
                    if (index < 0) _entries.Add(copy);
                    else _entries[index] = copy;
                }
            }
        }

        /// <summary>Copies of the entries kept.</summary>
        public List<JsonObject> ToList() {
            lock (_entries) return _entries.Select(x => x.DeepClone().AsObject()).ToList();
        }

        /// <summary>The entries kept, as a JSON array.</summary>
        public JsonArray ToJsonArray() => new JsonArray(ToList().ToArray());
    }
}
