/*
 * Stand-in for the parts-management backend and the e-stock service, which cannot be reached here: HTTP on 127.0.0.1.
 * Backend (the page hands its URL to the add-in): GET /parts/<guid>/edz -> "<folder>/parts/<guid>.edz", for the request
 *   bearing "Authorization: Bearer <token>" with the server's token; else 401 / 404.
 * E-stock (the add-in's setting USER.PartsManagementGui.EStock.ServiceUrl = the base URL):
 *   GET  collections                    -> the collections [{Id, Name, LastModifiedDate, ...}]
 *   POST collections {name}             -> a new collection; body: its id as a JSON string
 *   GET  collections/<id>               -> the collection
 *   GET  collections/<id>/entities      -> {collectionPartIds: [url-encoded part names of the EDZ files uploaded to it]}
 *   GET  collections/<id>/edz?threshold= -> the last EDZ uploaded to it; empty when none or not changed since the threshold
 *   POST collections/<id>/edz           -> body: an EDZ, taken into the collection
 *   GET  sastoken                       -> {token, url}: the blob store "<base>blobs" and its token "sig=..."
 *   PUT  blobs/<name>?sig=..            -> an empty append blob ("x-ms-blob-type: AppendBlob"); with &comp=appendblock:
 *                                          the body appended; DELETE removes it; a wrong token gets 403
 *   POST upload / collections/<id>/upload {blobName, ...} -> the blob's EDZ taken (into the collection); the blob removed
 *   The answer to an EDZ taken: {createdParts: its part files (items/partxml/*), createdElements: all its files}, or 400
 *   with the error when it is no 7z archive.
 *   GET  user, organization, user/role  -> from "<folder>/user.json" {organizationUserId, organizationId, userId,
 *                                          organizationName, role, rights}
 * Run: mono CPMSServer.exe <folder> <token> [port]
 */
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
using SharpCompress.Archives.SevenZip;

namespace CPMSServer
{
    public class CollectionData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public DateTime LastModifiedDate { get; set; }
        [JsonIgnore] public byte[] Edz;
        [JsonIgnore] public readonly List<string> Entities = new List<string>();
    }

    public class PartsServer : LocalServer
    {
        private readonly string m_folder;
        private readonly string m_token;
        private readonly string m_blobToken = "sig=" + Guid.NewGuid().ToString("N");
        private readonly Dictionary<string, CollectionData> m_collections = new Dictionary<string, CollectionData>();
        private readonly Dictionary<string, MemoryStream> m_blobs = new Dictionary<string, MemoryStream>();

        public PartsServer(string folder, string token, int port = 0) : base(port)
        {
            m_folder = folder;
            m_token = token;
        }

        public CollectionData[] Collections { get { lock (m_collections) return m_collections.Values.ToArray(); } }

        public int BlobCount { get { lock (m_collections) return m_blobs.Count; } }

        public static void Main(string[] args)
        {
            using (var server = new PartsServer(args[0], args[1], args.Length > 2 ? int.Parse(args[2]) : 0))
            {
                Console.WriteLine("Serving " + args[0] + " at " + server.BaseUrl + " (Enter stops)");
                Console.ReadLine();
            }
        }

        protected override void Serve(HttpListenerContext context)
        {
            ThreadPool.QueueUserWorkItem(_ => Answer(context));
        }

        private void Answer(HttpListenerContext context)
        {
            int status = 200;
            object answer;
            try
            {
                byte[] body;
                using (var buffer = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(buffer);
                    body = buffer.ToArray();
                }
                lock (m_collections)
                    answer = Handle(context.Request, body, ref status);
            }
            catch (Exception e)
            {
                status = 400;
                answer = e.Message;
            }
            byte[] data = answer as byte[] ?? Encoding.UTF8.GetBytes(answer as string ?? JsonConvert.SerializeObject(answer));
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        private object Handle(HttpListenerRequest request, byte[] body, ref int status)
        {
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            string method = request.HttpMethod;
            JObject json = method == "POST" && request.ContentType?.StartsWith("application/json") == true ? JObject.Parse(Encoding.UTF8.GetString(body)) : null;
            CollectionData collection;
            string file;
            switch (path[0])
            {
                case "parts":
                    file = Path.Combine(m_folder, "parts", Path.GetFileName(path[1]) + ".edz");
                    if (request.Headers["Authorization"] != "Bearer " + m_token)
                        return Fail(ref status, 401, "not signed in");
                    return File.Exists(file) ? File.ReadAllBytes(file) : Fail(ref status, 404, "no part " + path[1]);
                case "collections" when path.Length == 1:
                    if (method == "GET")
                        return m_collections.Values.ToArray();
                    collection = new CollectionData { Id = Guid.NewGuid().ToString(), Name = (string)json["name"], LastModifiedDate = DateTime.UtcNow };
                    m_collections[collection.Id] = collection;
                    return JsonConvert.SerializeObject(collection.Id);
                case "collections":
                    if (!m_collections.TryGetValue(path[1], out collection))
                        return Fail(ref status, 404, "no collection " + path[1]);
                    if (path.Length == 2)
                        return collection;
                    if (path[2] == "entities")
                        return new { collectionPartIds = collection.Entities.Select(Uri.EscapeDataString) };
                    if (path[2] == "edz" && method == "GET")
                    {
                        DateTime threshold;
                        return collection.Edz == null || (DateTime.TryParse(request.QueryString["threshold"], out threshold) && collection.LastModifiedDate <= threshold.ToUniversalTime())
                            ? new byte[0] : collection.Edz;
                    }
                    return Take(path[2] == "edz" ? body : TakeBlob((string)json["blobName"]), collection);
                case "upload":
                    return Take(TakeBlob((string)json["blobName"]), null);
                case "sastoken":
                    return new { token = m_blobToken, url = BaseUrl + "blobs" };
                case "blobs":
                    if (request.Url.Query.TrimStart('?').Split('&').FirstOrDefault() != m_blobToken)
                        return Fail(ref status, 403, "wrong token");
                    if (method == "DELETE")
                        m_blobs.Remove(path[1]);
                    else if (request.QueryString["comp"] == "appendblock")
                        m_blobs[path[1]].Write(body, 0, body.Length);
                    else if (request.Headers["x-ms-blob-type"] == "AppendBlob")
                        m_blobs[path[1]] = new MemoryStream();
                    status = 201;
                    return "";
                case "user":
                case "organization":
                    JObject user = JObject.Parse(File.ReadAllText(Path.Combine(m_folder, "user.json")));
                    if (path[0] == "organization")
                        return new { organizationName = user["organizationName"] };
                    return path.Length > 1 ? (object)new { role = user["role"], rights = user["rights"] } : user;
            }
            return Fail(ref status, 404, "unknown " + request.Url.AbsolutePath);
        }

        private static string Fail(ref int status, int code, string message)
        {
            status = code;
            return message;
        }

        private byte[] TakeBlob(string name)
        {
            MemoryStream blob = m_blobs[name];
            m_blobs.Remove(name);
            return blob.ToArray();
        }

        /// <summary>Takes an EDZ into the collection (if any): its part files become the collection's entities.</summary>
        private object Take(byte[] edz, CollectionData collection)
        {
            string[] files;
            using (var archive = SevenZipArchive.Open(new MemoryStream(edz)))
                files = archive.Entries.Where(e => !e.IsDirectory).Select(e => e.Key.Replace('\\', '/')).ToArray();
            string[] parts = files.Where(f => f.StartsWith("items/partxml/")).Select(f => Path.GetFileNameWithoutExtension(f)).ToArray();
            if (collection != null)
            {
                collection.Edz = edz;
                collection.Entities.AddRange(parts.Except(collection.Entities));
                collection.LastModifiedDate = DateTime.UtcNow;
            }
            return new { ErrorMessage = "", createdParts = parts.Length, createdElements = files.Length };
        }
    }
}
