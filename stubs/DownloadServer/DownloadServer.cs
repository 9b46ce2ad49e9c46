/*
 * Stand-in for the maker's package download server, which cannot be reached here: serves one
 * folder over HTTP on 127.0.0.1. "<path>/packages.txt" (any query) answers the listing the download
 * manager reads, one package description (*.xml of the folder) a line; any other name answers that
 * file of the folder (GET or HEAD), else 404.
 * Run: mono DownloadServer.exe <folder> [port]; the download source is then http://127.0.0.1:<port>/
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using LocalHttpServer;

namespace DownloadServer
{
    public class PackageServer : LocalServer
    {
        private readonly string m_sFolder;

        public PackageServer(string sFolder, int iPort = 0) : base(iPort)
        {
            m_sFolder = sFolder;
        }

        public string Url => BaseUrl;

        protected override void Serve(HttpListenerContext context)
        {
            string sName = Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/'));
            string sFile = Path.Combine(m_sFolder, sName);
            byte[] baBody = null;
            if (sName.EndsWith("packages.txt"))
                baBody = Encoding.UTF8.GetBytes(string.Join("\n", Directory.GetFiles(m_sFolder, "*.xml").Select(s => Uri.EscapeDataString(Path.GetFileName(s)))));
            else if (sName.Length > 0 && File.Exists(sFile))
                baBody = File.ReadAllBytes(sFile);
            context.Response.StatusCode = baBody == null ? 404 : 200;
            context.Response.ContentLength64 = baBody == null ? 0 : baBody.Length;
            if (baBody != null && context.Request.HttpMethod != "HEAD")
                context.Response.OutputStream.Write(baBody, 0, baBody.Length);
            context.Response.Close();
        }

        static void Main(string[] args)
        {
            using (PackageServer server = new PackageServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine("Serving {0} at {1}; Enter ends.", args[0], server.Url);
                Console.ReadLine();
            }
        }
    }
}
