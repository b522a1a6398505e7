// Stand-in for the ARXivar document archive's web API (arxivarnextwebapi/api), which the Arxivar connector calls:
// POST Authentication keeps the login it is sent (user, password, client id and secret) and answers a bearer token;
// with that token, POST buffer/insert keeps the uploaded files and answers their buffer ids, and
// POST masks/{maskId}/profile files a profile (its fields and the buffered files it names) and answers its number.
// The client writes a double slash after api/, so the routes take the path after api/ whatever slashes it holds.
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
    public sealed class ArxivarService : IService
    {
        /// <summary>A filed profile: the mask it was posted to, the body, and the files of its buffer ids.</summary>
        public sealed class Profile
        {
            public int DocNumber;
            public string MaskId;
            public JsonObject Body;
            public List<(string Name, byte[] Content)> Files;
        }

        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly Dictionary<string, (string Name, byte[] Content)> _buffer = new Dictionary<string, (string Name, byte[] Content)>();

        /// <summary>The bodies of the logins received.</summary>
        public List<JsonObject> Logins { get; } = new List<JsonObject>();

        public List<Profile> Profiles { get; } = new List<Profile>();

        public string Prefix => "arxivar";

        public void Map(IEndpointRouteBuilder routes) {
            routes.MapPost("/arxivarnextwebapi/api/{**route}", async (HttpRequest request, string route) => {
                var path = route.Split('/', StringSplitOptions.RemoveEmptyEntries);
                if (path.Length == 1 && path[0] == "Authentication") return Login(await ReadJson(request));
                lock (this) {
                    if (!_tokens.Contains(request.Headers.Authorization.ToString().Replace("Bearer ", ""))) return Results.Unauthorized();
                }
                if (path.Length == 2 && path[0] == "buffer" && path[1] == "insert") return await Buffer(request);
                if (path.Length == 3 && path[0] == "masks" && path[2] == "profile") return File(path[1], await ReadJson(request));
                return Results.NotFound();
            });
        }

        private IResult Login(JsonObject body) {
            string token = Guid.NewGuid().ToString("N");
            lock (this) {
                Logins.Add(body);
                _tokens.Add(token);
            }
            var issued = DateTime.UtcNow;
            return Results.Json(new {
                accessToken = token, tokenType = "bearer", expiresIn = 3600, issued, expires = issued.AddHours(1),
                arxclientId = (string)body["clientId"], arxuserMustChangePassword = false
            });
        }

        private async Task<IResult> Buffer(HttpRequest request) {
            var form = await request.ReadFormAsync();
            var ids = new List<string>();
            foreach (var file in form.Files) {
                using (var content = new MemoryStream()) {
                    await file.CopyToAsync(content);
                    string id = Guid.NewGuid().ToString("N");
                    lock (this) _buffer[id] = (file.FileName, content.ToArray());
                    ids.Add(id);
                }
            }
            return Results.Json(ids);
        }

        private IResult File(string maskId, JsonObject body) {
            var bufferIds = body["document"]?["bufferIds"]?.AsArray().Select(x => (string)x).ToList() ?? new List<string>();
            lock (this) {
                var missing = bufferIds.Where(x => !_buffer.ContainsKey(x)).ToList();
                if (missing.Count > 0) return Results.BadRequest(new { message = "Unknown buffer ids: " + string.Join(", ", missing) });
                var profile = new Profile { DocNumber = Profiles.Count + 1, MaskId = maskId, Body = body, Files = bufferIds.Select(x => _buffer[x]).ToList() };
                foreach (var id in bufferIds) _buffer.Remove(id);
                Profiles.Add(profile);
                return Results.Json(new { docNumber = profile.DocNumber, year = DateTime.Now.Year.ToString(), showMessage = false });
            }
        }

        private static async Task<JsonObject> ReadJson(HttpRequest request) =>
            JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()).AsObject();
    }
}
