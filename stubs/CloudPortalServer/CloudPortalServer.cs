// Local replacement, on 127.0.0.1, of the outside services 036 and 037 call:
//   the data portal's JSON:API under "api/": GET partscheck/<partnr> (a part it holds, else 404), and, with a Bearer
//   token, one basket per token: GET basketitems?page[limit]=n, POST basketitems (adds the parts named), DELETE
//   basketitems (removes the items listed in the body); every other answer is {errors:[{status,title}]};
//   the cloud app catalogue under "apps": GET apps (all apps it holds), GET apps/<id> (that app).
// Run: mono CloudPortalServer.exe <folder> [port], the folder holding parts.txt (part number TAB part id a line) and
// apps.json (the app list); the settings are then STATION.QuariLio.EDPCloud.ApiUrl = http://127.0.0.1:<port>/api/ and
// STATION.QuariLio.CloudSolutionsViewer.ServiceUrl = http://127.0.0.1:<port>/apps
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using LocalHttpServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudPortalServer
{
    public class PortalServer : LocalServer
    {
        public class App
        {
            public string id, name, image, module, url;
            public int minBuildNr, instCount;
        }

        private int _nextItemId = 1;

        /// <summary>Part number → part id.</summary>
        public Dictionary<string, int> Parts { get; } = new Dictionary<string, int>();
        public List<App> Apps { get; } = new List<App>();
        /// <summary>Bearer token → basket items (item id, part id).</summary>
        public Dictionary<string, List<KeyValuePair<string, string>>> Baskets { get; } = new Dictionary<string, List<KeyValuePair<string, string>>>();
        public string ApiUrl => BaseUrl + "api/";
        public string AppsUrl => BaseUrl + "apps";

        public PortalServer(int port = 0) : base(port)
        {
        }

        public static void Main(string[] args)
        {
            var server = new PortalServer(args.Length > 1 ? int.Parse(args[1]) : 0);
            foreach (string line in File.ReadAllLines(Path.Combine(args[0], "parts.txt")).Where(l => l.Contains('\t')))
                server.Parts[line.Split('\t')[0]] = int.Parse(line.Split('\t')[1]);
            server.Apps.AddRange(JsonConvert.DeserializeObject<App[]>(File.ReadAllText(Path.Combine(args[0], "apps.json"))));
            Console.WriteLine(server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
        }

        protected override void Serve(HttpListenerContext context)
        {
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            int status;
            string answer;
            lock (Parts)
                (status, answer) = Answer(context.Request, body);
            byte[] bytes = Encoding.UTF8.GetBytes(answer ?? string.Empty);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/vnd.api+json";
            if (answer != null)
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static (int, string) Error(int status, string title)
        {
            return (status, JsonConvert.SerializeObject(new { errors = new[] { new { status = status.ToString(), title } } }));
        }

        private (int, string) Answer(HttpListenerRequest request, string body)
        {
            string[] parts = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            if (parts[0] == "apps" && request.HttpMethod == "GET")
            {
                if (parts.Length == 1)
                    return (200, JsonConvert.SerializeObject(Apps));
                App app = Apps.FirstOrDefault(a => a.id == parts[1]);
                return app == null ? Error(404, "App not found") : (200, JsonConvert.SerializeObject(app));
            }
            if (parts.Length == 3 && parts[0] == "api" && parts[1] == "partscheck" && request.HttpMethod == "GET")
            {
                int partId;
                if (!Parts.TryGetValue(parts[2], out partId))
                    return Error(404, "Part not found: " + parts[2]);
                return (200, JsonConvert.SerializeObject(new { data = new { type = "partscheck", attributes = new { partid = partId, partnr = parts[2], url = ApiUrl + "parts/" + partId, part_version = 1 } } }));
            }
            if (parts.Length != 2 || parts[0] != "api" || parts[1] != "basketitems")
                return Error(404, "Not found");
            string authorization = request.Headers["Authorization"] ?? string.Empty;
            string token = authorization.StartsWith("Bearer ") ? authorization.Substring(7).Trim() : string.Empty;
            if (token.Length == 0)
                return Error(401, "Unauthorized");
            List<KeyValuePair<string, string>> basket;
            if (!Baskets.TryGetValue(token, out basket))
                Baskets[token] = basket = new List<KeyValuePair<string, string>>();
            switch (request.HttpMethod)
            {
                case "GET":
                    int limit;
                    if (!int.TryParse(request.QueryString["page[limit]"], out limit))
                        limit = 20;
                    return (200, JsonConvert.SerializeObject(new
                    {
                        data = basket.Take(limit).Select(i => new { type = "basketitems", id = i.Key }),
                        meta = new { page = new { offset = 0, limit, total = basket.Count } }
                    }));
                case "POST":
                    var added = new List<KeyValuePair<string, string>>();
                    foreach (JToken item in JObject.Parse(body)["data"])
                    {
                        string partId = (string)item.SelectToken("relationships.part.data.id");
                        if (!Parts.ContainsValue(int.TryParse(partId, out int id) ? id : -1))
                            return Error(422, "Unknown part: " + partId);
                        added.Add(new KeyValuePair<string, string>((_nextItemId++).ToString(), partId));
                    }
                    basket.AddRange(added);
                    return (201, JsonConvert.SerializeObject(new { data = added.Select(i => new { type = "basketitems", id = i.Key }) }));
                case "DELETE":
                    var ids = JObject.Parse(body)["data"].Select(i => (string)i["id"]).ToList();
                    basket.RemoveAll(i => ids.Contains(i.Key));
                    return (204, null);
                default:
                    return Error(405, "Method not allowed");
            }
        }
    }
}
