// Stand-in for the Peltezo warehouse service that the Peltezo connector calls (the routes of its RoutesManager).
// POST /api/authentication/ gives a token to a user put in through POST /_input/users ({"username", "password"});
// every other route wants "Authorization: Token <token>". It keeps the customers, providers, products, orders, stock
// movements and stock snapshots posted to it (a posted guid it keeps updates that record, no guid makes a new one;
// guids named in a body must be of records it keeps) and answers their guids. What the real service originates is
// put in through its input routes: credit status of a customer (POST /_input/credit-status, {"migrationCode", ...}),
// a product's average price (POST /_input/ppp, {"sku", "ppp"}), receptions of a purchase order
// (POST /_input/purchase-order/{guid or jalvovikDocumentNumber}/receptions, one reception list or an array) and
// dispatch returns (POST /_input/dispatch-order/return/{businessUnit}, {"dispatchOrderGuid" or
// "jalvovikRemissionNote", "warehouseCode"}, one or an array). Confirmed receptions and returns are no longer pending.
// Each record kept and each confirmation is printed on one line.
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
    public sealed class PeltezoService : IService
    {
        private static readonly string[] _kinds = {
            "customer", "provider", "product", "purchase-order", "dispatch-order", "production-order", "warehouse-transfer-order",
            "generic-ingress", "generic-egress", "consume-egress", "special-order", "stock", "scrap-ingress"
        };
        private static readonly Dictionary<string, string> _references = new Dictionary<string, string> {
            ["productGuid"] = "product", ["customerGuid"] = "customer", ["providerGuid"] = "provider"
        };

        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _users = new Dictionary<string, string>();
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly Dictionary<string, List<JsonObject>> _records = _kinds.ToDictionary(x => x, x => new List<JsonObject>());
        private readonly Dictionary<string, JsonObject> _creditStatus = new Dictionary<string, JsonObject>();
        private readonly Dictionary<string, decimal> _ppp = new Dictionary<string, decimal>();
        private readonly Dictionary<string, List<JsonObject>> _receptions = new Dictionary<string, List<JsonObject>>();
        private readonly Dictionary<string, List<JsonObject>> _returns = new Dictionary<string, List<JsonObject>>();

        /// <summary>What was confirmed, in order: "purchase-order {guid} {reception name}" or "return {businessUnit} {returnGUID}".</summary>
        public List<string> Confirmations { get; } = new List<string>();

        public string Prefix => "peltezo";

        public void Map(IEndpointRouteBuilder routes) {
            routes.MapPost("/_input/users", async (HttpRequest request) => Input(await Read(request), x => AddUser((string)x["username"], (string)x["password"])));
            routes.MapPost("/_input/credit-status", async (HttpRequest request) => Input(await Read(request), SetCreditStatus));
            routes.MapPost("/_input/ppp", async (HttpRequest request) => Input(await Read(request), x => SetPpp((string)x["sku"], (decimal)x["ppp"])));
            routes.MapPost("/_input/purchase-order/{key}/receptions", async (string key, HttpRequest request) => Input(await Read(request), x => AddReception(key, x)));
            routes.MapPost("/_input/dispatch-order/return/{businessUnit}", async (string businessUnit, HttpRequest request) => Input(await Read(request), x => AddReturn(businessUnit, x)));

            routes.MapPost("/api/authentication/", async (HttpRequest request) => {
                var body = (await Read(request)).AsObject();
                lock (_lock) {
                    if (!_users.TryGetValue((string)body["username"] ?? string.Empty, out var password) || password != (string)body["password"])
                        return Answer(new JsonObject { ["error"] = "invalid credentials" }, 401);
                    var token = Guid.NewGuid().ToString("N");
                    _tokens.Add(token);
                    return Answer(new JsonObject { ["token"] = token });
                }
            });
            routes.MapPost("/api/{kind}/", async (string kind, HttpRequest request) => Authorized(request) ?? Keep(kind, (await Read(request)).AsObject()));
            routes.MapGet("/api/product/{guid}/", (string guid, HttpRequest request) => Authorized(request) ?? Locked(() => {
                var product = Find("product", guid);
                if (product == null) return NotFound("product", guid);
                _ppp.TryGetValue((string)product["sku"] ?? string.Empty, out var ppp);
                return Answer(new JsonObject { ["id"] = product["id"]?.DeepClone(), ["guid"] = guid, ["name"] = product["name"]?.DeepClone(), ["ppp"] = ppp });
            }));
            routes.MapGet("/api/customer/{guid}/credit-line/status/", (string guid, HttpRequest request) => Authorized(request) ?? Locked(() => {
                var customer = Find("customer", guid);
                if (customer == null) return NotFound("customer", guid);
                if (!_creditStatus.TryGetValue((string)customer["migrationCode"] ?? string.Empty, out var status)) return NotFound("credit line of customer", guid);
                return Answer(status.DeepClone());
            }));
            routes.MapPost("/api/customer/{guid}/risk", async (string guid, HttpRequest request) => {
                var refused = Authorized(request);
                var body = await Read(request);
                return refused ?? Locked(() => {
                    var customer = Find("customer", guid);
                    if (customer == null) return NotFound("customer", guid);
                    customer["risk"] = body;
                    Log($"customer {guid} risk {body.ToJsonString()}");
                    return Answer(new JsonObject { ["guid"] = guid });
                });
            });
            routes.MapGet("/api/purchase-order/{guid}/stock/", (string guid, HttpRequest request) => Authorized(request) ?? Locked(() => {
                if (Find("purchase-order", guid) == null) return NotFound("purchase order", guid);
                var pending = Receptions(guid).Where(x => (string)x["erpState"] != "confirmed").Select(x => x.DeepClone()).ToArray();
                return Answer(new JsonObject { ["isThereSomethingToReceive"] = pending.Length > 0, ["receptionLists"] = new JsonArray(pending) });
            }));
            routes.MapPost("/api/purchase-order/{guid}/stock/confirmation/", async (string guid, HttpRequest request) => {
                var refused = Authorized(request);
                var body = await Read(request);
                return refused ?? Locked(() => {
                    // The names come as a bare array or as {"receptionLists": [...]}.
                    var names = (body as JsonArray ?? body["receptionLists"].AsArray()).Select(x => (string)x).ToList();
                    var receptions = names.Select(name => Receptions(guid).FirstOrDefault(x => (string)x["name"] == name && (string)x["erpState"] != "confirmed")).ToList();
                    if (Find("purchase-order", guid) == null || receptions.Contains(null)) return NotFound("pending reception of purchase order", guid);
                    receptions.ForEach(x => x["erpState"] = "confirmed");
                    names.ForEach(x => Confirm($"purchase-order {guid} {x}"));
                    return Answer(new JsonObject { ["receptionLists"] = new JsonArray(names.Select(x => (JsonNode)x).ToArray()) });
                });
            });
            routes.MapGet("/api/dispatch-order/return/{businessUnit}/", (string businessUnit, HttpRequest request) => Authorized(request) ?? Locked(() => {
                var pending = Returns(businessUnit).Where(x => x["confirmed"] == null).Select(x => x.DeepClone()).ToArray();
                return Answer(new JsonObject { ["isThereSomethingToReturn"] = pending.Length > 0, ["returns"] = new JsonArray(pending) });
            }));
            routes.MapPost("/api/dispatch-order/return/{businessUnit}/confirmation/", async (string businessUnit, HttpRequest request) => {
                var refused = Authorized(request);
                var body = await Read(request);
                return refused ?? Locked(() => {
                    var guids = body["returns"].AsArray().Select(x => (string)x["returnGUID"]).ToList();
                    var returns = guids.Select(guid => Returns(businessUnit).FirstOrDefault(x => (string)x["returnGUID"] == guid && x["confirmed"] == null)).ToList();
                    if (returns.Contains(null)) return NotFound("pending return of", businessUnit);
                    returns.ForEach(x => x["confirmed"] = true);
                    guids.ForEach(x => Confirm($"return {businessUnit} {x}"));
                    return Answer(new JsonObject { ["returns"] = new JsonArray(guids.Select(x => (JsonNode)new JsonObject { ["returnGUID"] = x }).ToArray()) });
                });
            });
        }

        public void AddUser(string username, string password) {
            lock (_lock) _users[username] = password;
        }

        /// <summary>The credit status of the customer whose migrationCode (the ERP's customer code) is given.</summary>
        public void SetCreditStatus(JsonObject status) {
            lock (_lock) _creditStatus[(string)status["migrationCode"]] = status.DeepClone().AsObject();
        }

        public void SetPpp(string sku, decimal ppp) {
            lock (_lock) _ppp[sku] = ppp;
        }

        /// <summary>A reception list of a kept purchase order, found by its guid or its jalvovikDocumentNumber.</summary>
        public void AddReception(string purchaseOrder, JsonObject reception) {
            lock (_lock) {
                var order = Find("purchase-order", purchaseOrder) ?? _records["purchase-order"].FirstOrDefault(x => (string)x["jalvovikDocumentNumber"] == purchaseOrder)
                    ?? throw new ArgumentException($"no purchase order {purchaseOrder}");
                Receptions((string)order["guid"]).Add(reception.DeepClone().AsObject());
            }
        }

        /// <summary>A dispatch return; the dispatch order's guid or remission note missing from it is taken from the kept order.</summary>
        public string AddReturn(string businessUnit, JsonObject dispatchReturn) {
            lock (_lock) {
                var copy = dispatchReturn.DeepClone().AsObject();
                var order = _records["dispatch-order"].FirstOrDefault(x => (string)x["guid"] == (string)copy["dispatchOrderGuid"]
                    || copy["dispatchOrderGuid"] == null && (string)x["jalvovikRemissionNote"] == (string)copy["jalvovikRemissionNote"]);
                copy["dispatchOrderGuid"] ??= order?["guid"]?.DeepClone();
                copy["jalvovikRemissionNote"] ??= order?["jalvovikRemissionNote"]?.DeepClone();
                copy["returnGUID"] = Guid.NewGuid().ToString();
                Returns(businessUnit).Add(copy);
                return (string)copy["returnGUID"];
            }
        }

        /// <summary>The records of a kind ("customer", "product", "dispatch-order", ...) as last posted, with their guid and id.</summary>
        public List<JsonObject> Records(string kind) {
            lock (_lock) return _records[kind].Select(x => x.DeepClone().AsObject()).ToList();
        }

        private IResult Keep(string kind, JsonObject body) {
            lock (_lock) {
                if (!_records.TryGetValue(kind, out var records)) return Answer(new JsonObject { ["error"] = $"no route {kind}" }, 404);
                var unknown = References(body).FirstOrDefault(x => Find(_references[x.Key], x.Value) == null);
                if (unknown.Key != null) return Answer(new JsonObject { ["error"] = $"{unknown.Key} {unknown.Value} does not exist" }, 400);
                var guid = (string)body["guid"];
                var record = body.DeepClone().AsObject();
                var index = string.IsNullOrEmpty(guid) ? -1 : records.FindIndex(x => (string)x["guid"] == guid);
                if (!string.IsNullOrEmpty(guid) && index < 0) return NotFound(kind, guid);
                record["guid"] = index < 0 ? Guid.NewGuid().ToString() : guid;
                record["id"] = index < 0 ? records.Count + 1 : records[index]["id"].DeepClone();
                if (index < 0) records.Add(record);
                else records[index] = record;
                Log($"{kind} {record.ToJsonString()}");
                return Answer(new JsonObject { ["id"] = record["id"].DeepClone(), ["guid"] = record["guid"].DeepClone() }, index < 0 ? 201 : 200);
            }
        }

        /// <summary>Every productGuid, customerGuid and providerGuid named in a body, at any depth.</summary>
        private static IEnumerable<KeyValuePair<string, string>> References(JsonNode node) {
            if (node is JsonArray array) return array.SelectMany(References);
            if (!(node is JsonObject obj)) return Enumerable.Empty<KeyValuePair<string, string>>();
            return obj.Where(x => _references.ContainsKey(x.Key) && x.Value != null).Select(x => new KeyValuePair<string, string>(x.Key, (string)x.Value))
                .Concat(obj.SelectMany(x => References(x.Value)));
        }

        private JsonObject Find(string kind, string guid) => _records[kind].FirstOrDefault(x => (string)x["guid"] == guid);

        private List<JsonObject> Receptions(string purchaseOrderGuid) {
            if (!_receptions.TryGetValue(purchaseOrderGuid, out var list)) _receptions[purchaseOrderGuid] = list = new List<JsonObject>();
            return list;
        }

        private List<JsonObject> Returns(string businessUnit) {
            if (!_returns.TryGetValue(businessUnit, out var list)) _returns[businessUnit] = list = new List<JsonObject>();
            return list;
        }

        private IResult Authorized(HttpRequest request) {
            string header = request.Headers.Authorization;
            lock (_lock) {
                if (header != null && header.StartsWith("Token ") && _tokens.Contains(header.Substring(6))) return null;
            }
            return Answer(new JsonObject { ["error"] = "authentication required" }, 401);
        }

        private void Confirm(string confirmation) {
            Confirmations.Add(confirmation);
            Log("confirmed " + confirmation);
        }

        private IResult Locked(Func<IResult> answer) {
            lock (_lock) return answer();
        }

        private static IResult Input(JsonNode node, Action<JsonObject> put) {
            try {
                foreach (var item in node is JsonArray array ? array.Select(x => x.AsObject()).ToList() : new List<JsonObject> { node.AsObject() }) put(item);
            }
            catch (ArgumentException e) {
                return Answer(new JsonObject { ["error"] = e.Message }, 404);
            }
            return Results.NoContent();
        }

        private static async Task<JsonNode> Read(HttpRequest request) => JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync());

        private static IResult NotFound(string what, string key) => Answer(new JsonObject { ["error"] = $"{what} {key} not found" }, 404);

        private static IResult Answer(JsonNode node, int status = 200) => Results.Text(node.ToJsonString(), "application/json", null, status);

        private static void Log(string line) => Console.WriteLine("peltezo: " + line);
    }
}
