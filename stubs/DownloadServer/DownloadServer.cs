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
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DownloadServer
{
    public class PackageServer : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly string m_sFolder;

        public PackageServer(string sFolder, int iPort = 0)
        {
            m_sFolder = sFolder;
            if (iPort == 0)
            {
                TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
                tcp.Start();
                iPort = ((IPEndPoint)tcp.LocalEndpoint).Port;
                tcp.Stop();
            }
            Url = string.Format("http://127.0.0.1:{0}/", iPort);
            m_listener.Prefixes.Add(Url);
            m_listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url { get; private set; }

        private void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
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
        }

        public void Dispose()
        {
            m_listener.Close();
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
