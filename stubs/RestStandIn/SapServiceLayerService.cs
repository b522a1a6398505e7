// Stand-in for the SAP Business One Service Layer that ApiSAP calls. POST /Login takes CompanyDB, UserName and Password
// as the client sends them (HTTP headers), checks them against the users put in through POST /_input/Users and answers
// a session id; every other route needs that session as the B1SESSION cookie. It keeps the items and documents posted
// to it (Items, Invoices, CreditNotes, JournalEntries, InventoryGenEntries), numbers the documents (DocEntry, DocNum)
// and answers GET /<collection>?$filter=... from what it keeps. Business partners (with CreditLimit) and the users
// are put in through POST /_input/BusinessPartners and /_input/Users; credit notes entered in SAP through
// POST /_input/CreditNotes. The queries SQLQueries('Z004')/List (one customer at a date) and SQLQueries('Z007')/List
// (all customers at a date) answer each customer's credit limit and its overdue and current balances of invoices and
// credit notes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace RestStandIn
{
    public sealed class SapServiceLayerService : IService
    {
        private static readonly string[] _documents = { "Invoices", "CreditNotes", "JournalEntries", "InventoryGenEntries" };

        /// <summary>What the service keeps, by collection: Users, BusinessPartners, Items and the documents.</summary>
        public Dictionary<string, List<JsonObject>> Collections { get; } = new[] { "Users", "BusinessPartners", "Items" }.Concat(_documents)
            .ToDictionary(x => x, x => new List<JsonObject>());

        private readonly HashSet<string> _sessions = new HashSet<string>();

        public string Prefix => "sap";

        public void Map(IEndpointRouteBuilder routes) {
            routes.MapPost("/Login", (HttpRequest request) => {
                lock (Collections) {
                    string company = request.Headers["CompanyDB"], user = request.Headers["UserName"], password = request.Headers["Password"];
                    if (!Collections["Users"].Any(x => (string)x["CompanyDB"] == company && (string)x["UserName"] == user && (string)x["Password"] == password))
                        return Error(401, -304, "Fail to login: wrong company, user name or password");
                    string session = Guid.NewGuid().ToString();
                    _sessions.Add(session);
                    return Json(200, new JsonObject { ["SessionId"] = session, ["Version"] = "1000", ["SessionTimeout"] = 30 });
                }
            });
            routes.MapPost("/_input/{collection}", async (HttpRequest request, string collection) => {
                var item = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()).AsObject();
                lock (Collections) return collection == "CreditNotes" ? Post(collection, item) : Keep(collection, item);
            });
            routes.MapGet("/{collection}", (HttpRequest request, string collection) => Session(request, () => {
                var filter = Regex.Matches(request.Query["$filter"].ToString(), @"(\w+) (eq|ge|le) '((?:[^']|'')*)'")
                    .Select(m => (Field: m.Groups[1].Value, Op: m.Groups[2].Value, Value: m.Groups[3].Value.Replace("''", "'"))).ToList();
                if (!Collections.TryGetValue(collection, out var items) || collection == "Users") return Error(404, -1, $"Unknown resource '{collection}'");
                var found = items.Where(x => filter.All(f => Holds(x[f.Field]?.ToString(), f.Op, f.Value))).Select(x => x.DeepClone());
                return Json(200, new JsonObject { ["value"] = new JsonArray(found.ToArray()) });
            }));
            routes.MapPost("/{collection}", async (HttpRequest request, string collection) => {
                var item = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()).AsObject();
                return Session(request, () => {
                    if (collection == "Items") {
                        if (Collections["Items"].Any(x => (string)x["ItemCode"] == (string)item["ItemCode"]))
                            return Error(409, -10, $"Item '{item["ItemCode"]}' already exists");
                        return Keep("Items", item);
                    }
                    return _documents.Contains(collection) ? Post(collection, item) : Error(404, -1, $"Unknown resource '{collection}'");
                });
            });
            routes.MapPost("/SQLQueries('{query}')/List", async (HttpRequest request, string query) => {
                var body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                var parameters = ((string)body["ParamList"] ?? "").Split('&').Select(x => x.Split('=', 2))
                    .ToDictionary(x => x[0], x => x.Length > 1 ? x[1].Trim('\'').Replace("''", "'") : "");
                return Session(request, () => {
                    if ((query != "Z004" && query != "Z007") || !parameters.TryGetValue("date", out string date))
                        return Error(400, -1, $"Query '{query}' with parameters '{body["ParamList"]}' is not known");
                    var customers = Collections["BusinessPartners"].Where(x => (string)x["CardType"] == "C"
                        && (query == "Z007" || (string)x["CardCode"] == parameters.GetValueOrDefault("customer")));
                    return Json(200, new JsonObject { ["value"] = new JsonArray(customers.Select(x => Risk(query, x, date)).ToArray()) });
                });
            });
        }

        /// <summary>One customer's risk row: Z004 and Z007 name the same figures differently.</summary>
        private JsonNode Risk(string query, JsonObject customer, string date) {
            decimal Sum(string collection, bool overdue) => Collections[collection]
                .Where(x => (string)x["CardCode"] == (string)customer["CardCode"] && string.CompareOrdinal((string)x["DocDate"], date) <= 0
                    && string.CompareOrdinal((string)x["DocDueDate"], date) < 0 == overdue)
                .Sum(x => Number(x["DocTotal"]));
            var row = new JsonObject { ["CardCode"] = (string)customer["CardCode"], ["CreditLine"] = Number(customer["CreditLimit"]) };
            string[] names = query == "Z004" ? new[] { "VENCIDA", "Saldovigente", "ABONOVENCIDO", "ABONOVIGENTE" } : new[] { "Vencido", "Vigente", "AbonoVencido", "Abonovigente" };
            row[names[0]] = Sum("Invoices", true);
            row[names[1]] = Sum("Invoices", false);
            row[names[2]] = Sum("CreditNotes", true);
            row[names[3]] = Sum("CreditNotes", false);
            if (query == "Z004") row["CardName"] = (string)customer["CardName"];
            return row;
        }

        /// <summary>Keeps a document: its business partner must be known; it gets the next DocEntry and DocNum (a journal entry its JdtNum),
        /// a due date (the document date when none is given) and its total (lines' quantity times price after VAT, else unit
        /// price, else price).</summary>
        private IResult Post(string collection, JsonObject document) {
            if (document["CardCode"] != null && !Collections["BusinessPartners"].Any(x => (string)x["CardCode"] == (string)document["CardCode"]))
                return Error(400, -2028, $"Invalid BP code '{document["CardCode"]}'");
            int number = Collections[collection].Count + 1;
            if (collection == "JournalEntries") document["JdtNum"] = number;
            else {
                document["DocEntry"] = number;
                document["DocNum"] = number;
            }
            if (document["DocDate"] != null) document["DocDueDate"] ??= (string)document["DocDate"];
            if (document["DocumentLines"] is JsonArray lines)
                document["DocTotal"] = lines.Sum(x => Number(x["Quantity"]) * new[] { "PriceAfterVAT", "UnitPrice", "Price" }.Select(k => Number(x[k])).FirstOrDefault(v => v != 0));
            return Keep(collection, document);
        }

        private IResult Keep(string collection, JsonObject item) {
            if (!Collections.ContainsKey(collection)) return Error(404, -1, $"Unknown resource '{collection}'");
            Collections[collection].Add(item.DeepClone().AsObject());
            return Json(201, item);
        }

        private IResult Session(HttpRequest request, Func<IResult> answer) {
            lock (Collections) {
                string session = request.Cookies["B1SESSION"];
                return session != null && _sessions.Contains(session) ? answer() : Error(401, 301, "Invalid session or session already timeout.");
            }
        }

        private static bool Holds(string value, string op, string operand) {
            int compared = string.CompareOrdinal(value, operand);
            return op == "eq" ? compared == 0 : op == "ge" ? compared >= 0 : compared <= 0;
        }

        private static decimal Number(JsonNode node) => node == null ? 0 : decimal.Parse(node.ToString(), CultureInfo.InvariantCulture);

        private static IResult Json(int status, JsonNode body) => Results.Text(body.ToJsonString(), "application/json", null, status);

        private static IResult Error(int status, int code, string text) =>
            Json(status, new JsonObject { ["error"] = new JsonObject { ["code"] = code, ["message"] = new JsonObject { ["lang"] = "en-us", ["value"] = text } } });
    }
}
