// Stand-in for the RalsaFen database service, which can't be had here: a small in-memory document
// store on HttpListener that answers the routes Wi's client library calls. Accounts come from
// accounts.json beside it; data lives only as long as the process.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace RalsaFenDbService
{
    class Program
    {
        static readonly Dictionary<string, List<JObject>> containers = new Dictionary<string, List<JObject>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, string> storageTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        static readonly List<JObject> logs = new List<JObject>();
        static JArray accounts;
        static string version = "v1.0.0.1";

        /// <summary>
        /// dotnet run --project stubs/RalsaFenDbService -- [--port 5080] [--version v1.0.0.1]
        /// </summary>
        static void Main(string[] args)
        {
            var port = 5080;
            for (var i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--version") version = args[i + 1];
            }
            accounts = JArray.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "accounts.json")));

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"RalsaFen database stand-in listening on http://127.0.0.1:{port}/");

            while (true)
            {
                var ctx = listener.GetContext();
                var text = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                var reply = Encoding.UTF8.GetBytes(Handle(ctx.Request.Url.AbsolutePath.Trim('/').ToLowerInvariant(), text).ToString(Formatting.None));
                ctx.Response.ContentType = "application/json";
                ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                ctx.Response.Close();
            }
        }

        static JObject Handle(string path, string text)
        {
            JObject reply;
            JObject body = null;
            try
            {
                body = Json(string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text)) as JObject ?? new JObject();
                reply = Route(path, body);
            }
            catch (Exception ex)
            {
                reply = Fail(ex.Message);
            }

            if (path != "ho/logs")
            {
                var now = DateTime.Now;
                logs.Add(new JObject
                {
                    ["container"] = body?["container"],
                    ["endpoint"] = path,
                    ["date"] = now.ToString("yyyy-MM-dd HH:mm:ss"),
                    ["hCreationDate"] = now.ToString("yyyy-MM-dd"),
                    ["message"] = (string)reply["Error"] ?? "",
                    ["content"] = text
                });
            }
            return reply;
        }

        static JObject Route(string path, JObject body)
        {
            if (path == "auth/login")
            {
                var account = accounts.FirstOrDefault(a => (string)a["email"] == (string)body["email"] && (string)a["password"] == (string)body["password"]);
                return account == null ? Fail("Invalid email or password.") : Ok(account["secretkey"]);
            }
            if (path == "wi/checkforcliupdates")
            {
                return (string)body["version"] == version ? Ok(version) : Fail($"Version {version} is out.");
            }
            if (!accounts.Any(a => (string)a["secretkey"] == (string)body["secretkey"]))
            {
                return Fail("Invalid secret key.");
            }

            var container = (string)body["container"];
            var document = Json(body["document"]) as JObject;
            switch (path)
            {
                case "ho/add":
                    return Ok(Add(container, (string)body["storageType"], document));
                case "wi/newprofile":
                    return Ok(Add("profiles", (string)body["storageType"], document));
                case "syvotix/newuser":
                    return Ok(Add("users", (string)body["storageType"], document));
                case "ho/update":
                    var stored = Docs(container).FirstOrDefault(d => JToken.DeepEquals(d["_id"], document?["_id"]));
                    if (stored == null) return Fail($"No document with _id {document?["_id"]} in {container}.");
                    stored.Merge(document);
                    return Ok(stored["_id"]);
                case "ho/delete":
                    return Ok(Docs(container).RemoveAll(d => Matches(d, document)).ToString());
                case "ho/getbyid":
                    return Found(Docs(container).Where(d => JToken.DeepEquals(d["_id"], document?["_id"])));
                case "ho/search":
                    return Found(Search(Docs(container), body));
                case "ho/count":
                    return Found(new JToken[] { Docs(container).Count(d => Matches(d, document)) });
                case "ho/containers":
                    var type = (string)body["storageType"];
                    return Found(containers.Where(c => string.IsNullOrEmpty(type) || type == storageTypes[c.Key])
                        .Select(c => new JObject { ["container"] = c.Key, ["storagetype"] = storageTypes[c.Key], ["description"] = $"{c.Value.Count} documents" }));
                case "ho/apps":
                    return Found(Search(Docs("apps"), body));
                case "ho/actions":
                    return Found(Search(Docs("actions"), body));
                case "syvotix/listusers":
                    return Found(Search(Docs("users"), body));
                case "wi/listprofiles":
                    return Found(Search(Docs("profiles"), body));
                case "ho/shis":
                    return Found(Search(Docs("hoxshi").Where(d => d["template"]?.Type != JTokenType.Boolean || !(bool)d["template"]), body));
                case "ho/templates":
                    return Found(Search(Docs("hoxshi"), body));
                case "ho/logs":
                    return Found(Search(logs, body));
            }
            return Fail($"Unknown route {path}.");
        }

        /// <summary>
        /// A body or a document sent as a JSON string holds JSON, and is parsed again.
        /// </summary>
        static JToken Json(JToken token)
        {
            while (token != null && token.Type == JTokenType.String && ((string)token).TrimStart().StartsWith("{"))
                token = JToken.Parse((string)token);
            return token;
        }

        static List<JObject> Docs(string container)
        {
            return container != null && containers.TryGetValue(container, out var docs) ? docs : new List<JObject>();
        }

        static JToken Add(string container, string storageType, JObject document)
        {
            if (string.IsNullOrEmpty(container) || document == null) throw new ArgumentException("A container and a document are needed.");
            if (!containers.ContainsKey(container))
            {
                containers[container] = new List<JObject>();
                storageTypes[container] = storageType;
            }
            if (document["_id"] == null || document["_id"].Type == JTokenType.Null)
                document["_id"] = Guid.NewGuid().ToString("N");
            containers[container].Add(document);
            return document["_id"];
        }

        static bool Matches(JObject doc, JObject filter)
        {
            return filter == null || filter.Properties().All(p => JToken.DeepEquals(doc[p.Name], p.Value));
        }

        static IEnumerable<JObject> Search(IEnumerable<JObject> docs, JObject body)
        {
            var filter = Json(body["document"]) as JObject;
            var found = docs.Where(d => Matches(d, filter));
            var orderby = (string)body["orderby"];
            if (!string.IsNullOrEmpty(orderby))
                found = found.OrderBy(d => (string)d[orderby]);
            return found.Take((int?)body["limit"] ?? int.MaxValue);
        }

        static JObject Ok(JToken result)
        {
            return new JObject { ["Success"] = true, ["Error"] = null, ["Result"] = result };
        }

        static JObject Found(IEnumerable<JToken> results)
        {
            return new JObject { ["Success"] = true, ["Error"] = null, ["Results"] = new JArray(results) };
        }

        static JObject Fail(string error)
        {
            return new JObject { ["Success"] = false, ["Error"] = error };
        }
    }
}
