/*
 * Stand-in for the parts data portal, which cannot be reached here: answers "/portal.php" over HTTP on 127.0.0.1,
 * switching on the parameter "action" (query, urlencoded or multipart form):
 *   getversion          -> a new session, cookie PHPSESSID; body: the portal's version document
 *   user-clientlogin    -> cookie result=true when user/password match a user it holds (users.txt: user TAB password),
 *                          else result=false; the session is then logged in or not
 *   user-precreate      -> holds the user and password sent
 *   user-fileserverconfig -> <SlaveServer></SlaveServer> (no file server of its own)
 *   item-get            -> for a logged-in session: type=manifest: "<folder>/manifests/<locator>", other types:
 *                          "<folder>/items/<locator>"; else an <indoc><message type="error"> document
 *   basket-deleteAll    -> empties the session's basket
 *   part-setlocalparts, part-setdifferences, rittalthermselector-put -> holds the uploaded body (of a multipart upload:
 *                          its file, one char a byte) for the session (Uploads); part-listlocalparts lists them
 * Run: mono DataPortalServer.exe <folder> [port]; the base URL setting is then http://127.0.0.1:<port>/
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using LocalHttpServer;

namespace DataPortalServer
{
    public class PortalServer : LocalServer
    {
        private readonly string m_folder;
        private readonly Dictionary<string, string> m_users = new Dictionary<string, string>();
        private readonly Dictionary<string, bool> m_sessions = new Dictionary<string, bool>();
        private readonly Dictionary<string, List<string>> m_uploads = new Dictionary<string, List<string>>();

        /// <summary>The actions received, in order ("action type").</summary>
        public readonly List<string> Requests = new List<string>();

        public PortalServer(string folder, int port = 0) : base(port)
        {
            m_folder = folder;
            string users = Path.Combine(folder, "users.txt");
            if (File.Exists(users))
                foreach (string[] pair in File.ReadAllLines(users).Select(l => l.Split('\t')).Where(p => p.Length == 2))
                    m_users[pair[0]] = pair[1];
        }

        /// <summary>The bodies uploaded in a session.</summary>
        public List<string> Uploads(string session)
        {
            lock (m_uploads)
                return m_uploads.TryGetValue(session, out List<string> uploads) ? uploads.ToList() : new List<string>();
        }

        protected override void Serve(HttpListenerContext ctx)
        {
            try { Answer(ctx); }
            catch (Exception e) { Write(ctx.Response, 500, e.Message); }
        }

        private void Answer(HttpListenerContext ctx)
        {
            byte[] data;
            using (var memory = new MemoryStream())
            {
                ctx.Request.InputStream.CopyTo(memory);
                data = memory.ToArray();
            }
            string body = Encoding.UTF8.GetString(data), contentType = ctx.Request.ContentType ?? "";
            // as PHP's request variables: a form field wins over the query's, the last of repeated names wins
            var query = new Dictionary<string, string>();
            var sources = new List<NameValueCollection> { HttpUtility.ParseQueryString(ctx.Request.Url.Query) };
            if (contentType.StartsWith("application/x-www-form-urlencoded"))
                sources.Add(HttpUtility.ParseQueryString(body));
            if (contentType.StartsWith("multipart/form-data"))
            {
                // fields as form variables; the body held for an upload is then the file's (Latin-1: one char a byte).
                // Read here, not by the framework's MIME reader: 019 ends its lines with Environment.NewLine, a bare LF under Mono.
                var form = new NameValueCollection();
                string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=") + 9);
                foreach (string part in Encoding.GetEncoding("iso-8859-1").GetString(data).Split(new[] { boundary }, StringSplitOptions.None))
                {
                    Match field = Regex.Match(part, "^\r?\nContent-Disposition: form-data; name=\"([^\"]*)\"(; filename=)?.*?\r?\n\r?\n(.*?)\r?\n\\z", RegexOptions.Singleline);
                    if (field.Groups[2].Success) body = field.Groups[3].Value;
                    else if (field.Success) form.Add(field.Groups[1].Value, field.Groups[3].Value);
                }
                sources.Add(form);
            }
            foreach (NameValueCollection source in sources)
                foreach (string key in source.AllKeys.Where(k => k != null))
                    query[key] = source.GetValues(key).Last();
            if (ctx.Request.Url.AbsolutePath != "/portal.php")
            {
                Write(ctx.Response, 404, "not found");
                return;
            }
            string action = Value(query, "action");
            string session = Value(query, "PHPSESSID");
            lock (Requests)
                Requests.Add((action + " " + Value(query, "type")).Trim());
            HttpListenerResponse response = ctx.Response;
            switch (action)
            {
                case "getversion":
                    session = Guid.NewGuid().ToString("N");
                    lock (m_sessions) m_sessions[session] = false;
                    response.AddHeader("Set-Cookie", "PHPSESSID=" + session + "; path=/");
                    Write(response, 200, Version);
                    return;
                case "user-clientlogin":
                case "user-precreate":
                    string user = Value(query, "user"), password = Value(query, "password"), known;
                    bool ok;
                    lock (m_users)
                    {
                        if (action == "user-precreate" && user.Length > 0)
                            m_users[user] = password;
                        ok = m_users.TryGetValue(user, out known) && known == password;
                    }
                    lock (m_sessions)
                        if (m_sessions.ContainsKey(session)) m_sessions[session] = ok;
                    response.AddHeader("Set-Cookie", "result=" + (ok ? "true" : "false") + "; path=/");
                    Write(response, 200, Version);
                    return;
                case "user-fileserverconfig":
                    Write(response, 200, "<config><SlaveServer></SlaveServer></config>");
                    return;
            }
            bool loggedIn;
            lock (m_sessions)
                m_sessions.TryGetValue(session, out loggedIn);
            if (!loggedIn)
            {
                Write(response, 200, Message("not logged in"));
                return;
            }
            switch (action)
            {
                case "item-get":
                    string locator = Value(query, "locator");
                    string file = Path.Combine(m_folder, Value(query, "type") == "manifest" ? "manifests" : "items", locator);
                    if (locator.Length == 0 || locator.Contains("..") || !File.Exists(file))
                        Write(response, 200, Message("no such item: " + locator));
                    else
                        Write(response, 200, File.ReadAllBytes(file));
                    return;
                case "basket-deleteAll":
                    Write(response, 200, "<indoc/>");
                    return;
                case "part-setlocalparts":
                case "part-setdifferences":
                case "rittalthermselector-put":
                    lock (m_uploads)
                    {
                        if (!m_uploads.ContainsKey(session)) m_uploads[session] = new List<string>();
                        m_uploads[session].Add(body);
                    }
                    response.AddHeader("Set-Cookie", "result=true; path=/");
                    Write(response, 200, "<indoc/>");
                    return;
                case "part-listlocalparts":
                    List<string> uploads;
                    lock (m_uploads)
                        uploads = m_uploads.TryGetValue(session, out uploads) ? uploads.ToList() : new List<string>();
                    Write(response, 200, "<html><body>" + uploads.Count + " uploads</body></html>");
                    return;
                default:
                    Write(response, 200, Message("unknown action: " + action));
                    return;
            }
        }

        private const string Version = "<indoc><info.version name=\"edp\"><info.major>2</info.major><info.minor>9</info.minor>"
            + "<info.patchlevel>0</info.patchlevel><info.buildlevel>1</info.buildlevel></info.version>"
            + "<info.version name=\"edpp\"><info.major>1</info.major><info.minor>1</info.minor></info.version></indoc>";

        private static string Value(Dictionary<string, string> query, string name)
        {
            string value;
            return query.TryGetValue(name, out value) ? value : "";
        }

        private static string Message(string text)
        {
            return "<indoc><message type=\"error\">" + System.Security.SecurityElement.Escape(text) + "</message></indoc>";
        }

        private static void Write(HttpListenerResponse response, int status, string text)
        {
            Write(response, status, Encoding.UTF8.GetBytes(text));
        }

        private static void Write(HttpListenerResponse response, int status, byte[] data)
        {
            response.StatusCode = status;
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.OutputStream.Close();
        }

        public static void Main(string[] args)
        {
            using (var server = new PortalServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine(server.BaseUrl);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
