/*
 * Stand-in for the management web service behind the 006 page, which cannot be reached here: HTTP on 127.0.0.1,
 * keeping in memory what it is sent and serving it back. Every request must carry "Authorization: <Token>", else 401.
 *   POST projects (multipart "file")            stores each file by name -> {conversationId, actionInfoId}
 *   GET  projects/<name>                        the stored file (Content-Disposition, Content-Length)
 *   GET  masterdata | POST masterdata {name}    entities [{id, name}] | a new entity (409 if the name exists)
 *   GET | DELETE masterdata/<id>                one entity
 *   POST masterdata/progress, DELETE masterdata/progress/<id>
 *   GET  masterdata/<id>/items                  the entity's items
 *   POST masterdata/items (multipart groups: masterDataEntity, masterDataCategory, masterDataItemPath, lastEdited,
 *        shouldExtract, masterDataOriginalName, file) -> {masterDataItems}
 *   DELETE masterdata/<id>/items/<item>, GET masterdata/<id>/items/<item>/file (the stored file)
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using LocalHttpServer;
using Newtonsoft.Json;

namespace EManageServer
{
    public class ManagementServer : LocalServer
    {
        public class Entity { public string id; public string name; }

        public class Item
        {
            public string id, name, path, masterDataEntityId, categoryType, lastEdited, creationDate, masterDataOriginalName;
            public bool shouldExtract;
            [JsonIgnore] public byte[] Data;
        }

        public string Url => BaseUrl;
        public string Token { get; set; } = "token";
        public Dictionary<string, byte[]> ProjectFiles { get; } = new Dictionary<string, byte[]>();
        public List<Entity> Entities { get; } = new List<Entity>();
        public List<Item> Items { get; } = new List<Item>();
        public Dictionary<string, string> Progress { get; } = new Dictionary<string, string>();
        /// <summary>"METHOD path?query" of each request, in order.</summary>
        public List<string> Requests { get; } = new List<string>();

        protected override void Serve(HttpListenerContext context)
        {
            ThreadPool.QueueUserWorkItem(_ => Answer(context));
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            int status = 200;
            byte[] body = null;
            string fileName = null;
            lock (this)
            {
                Requests.Add(request.HttpMethod + " " + request.Url.PathAndQuery);
                string[] path = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                string route = request.HttpMethod + " " + string.Join("/", path.Select((s, i) => i == 0 || s == "items" || s == "progress" || s == "file" ? s : "*"));
                object json = null;
                if (request.Headers["Authorization"] != Token)
                    status = 401;
                else if (route == "POST projects")
                {
                    foreach (HttpContent part in ReadParts(request).Where(p => p.Headers.ContentDisposition.Name.Trim('"') == "file"))
                        ProjectFiles[part.Headers.ContentDisposition.FileName.Trim('"')] = part.ReadAsByteArrayAsync().Result;
                    json = new { conversationId = Guid.NewGuid().ToString(), actionInfoId = request.QueryString["projectGUID"] };
                }
                else if (route == "GET projects/*" && ProjectFiles.ContainsKey(path[1]))
                {
                    body = ProjectFiles[path[1]];
                    fileName = path[1];
                }
                else if (route == "GET masterdata")
                    json = Entities;
                else if (route == "POST masterdata")
                {
                    string name = JsonConvert.DeserializeObject<Entity>(Read(request)).name;
                    if (Entities.Any(e => e.name == name))
                        status = 409;
                    else
                        Entities.Add((Entity)(json = new Entity { id = Guid.NewGuid().ToString(), name = name }));
                }
                else if (route == "POST masterdata/progress")
                {
                    var progress = JsonConvert.DeserializeObject<Dictionary<string, string>>(Read(request));
                    Progress[progress["progressId"]] = progress["progressValue"];
                }
                else if (route == "DELETE masterdata/progress/*")
                    Progress.Remove(path[2]);
                else if (route == "GET masterdata/*")
                    status = (json = Entities.FirstOrDefault(e => e.id == path[1])) == null ? 404 : 200;
                else if (route == "DELETE masterdata/*")
                {
                    Entities.RemoveAll(e => e.id == path[1]);
                    Items.RemoveAll(i => i.masterDataEntityId == path[1]);
                }
                else if (route == "GET masterdata/*/items")
                    json = Items.Where(i => i.masterDataEntityId == path[1]).ToList();
                else if (route == "POST masterdata/items")
                    json = new { masterDataItems = StoreItems(ReadParts(request)) };
                else if (route == "DELETE masterdata/*/items/*")
                    status = Items.RemoveAll(i => i.masterDataEntityId == path[1] && i.id == path[3]) == 1 ? 200 : 404;
                else if (route == "GET masterdata/*/items/*/file" && Items.Any(i => i.masterDataEntityId == path[1] && i.id == path[3]))
                {
                    Item item = Items.First(i => i.masterDataEntityId == path[1] && i.id == path[3]);
                    body = item.Data;
                    fileName = item.name;
                }
                else
                    status = 404;
                if (json != null)
                    body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(json));
            }
            context.Response.StatusCode = status;
            if (fileName != null)
                context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + fileName + "\"");
            context.Response.ContentLength64 = body == null ? 0 : body.Length;
            if (body != null)
                context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>Each group of fields ends with its file; an item of the same entity, category, path and name is replaced.</summary>
        private List<Item> StoreItems(List<HttpContent> parts)
        {
            var stored = new List<Item>();
            var fields = new Dictionary<string, string>();
            foreach (HttpContent part in parts)
            {
                string name = part.Headers.ContentDisposition.Name.Trim('"');
                if (name != "file")
                {
                    fields[name] = part.ReadAsStringAsync().Result;
                    continue;
                }
                var item = new Item
                {
                    id = Guid.NewGuid().ToString(), name = part.Headers.ContentDisposition.FileName.Trim('"'),
                    path = fields["masterDataItemPath"].Replace('\\', '/'), masterDataEntityId = fields["masterDataEntity"],
                    categoryType = fields["masterDataCategory"], lastEdited = fields["lastEdited"], creationDate = DateTime.UtcNow.ToString("o"),
                    shouldExtract = bool.Parse(fields["shouldExtract"]), masterDataOriginalName = fields["masterDataOriginalName"],
                    Data = part.ReadAsByteArrayAsync().Result,
                };
                Items.RemoveAll(i => i.masterDataEntityId == item.masterDataEntityId && i.categoryType == item.categoryType && i.path == item.path && i.masterDataOriginalName == item.masterDataOriginalName);
                Items.Add(item);
                stored.Add(item);
            }
            return stored;
        }

        private static string Read(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        private static List<HttpContent> ReadParts(HttpListenerRequest request)
        {
            var content = new StreamContent(request.InputStream);
            content.Headers.TryAddWithoutValidation("Content-Type", request.ContentType);
            return content.ReadAsMultipartAsync().Result.Contents.ToList();
        }
    }
}
