// Local replacement for the personal-access-token check service (not the real service): GET /api/checkPAT answers
// 200 when the "Authorization: Bearer <token>" header carries one of the tokens it was given, else 401.
// Start: mono PatCheckServer.exe <port> <token>...  (the URL is printed; point USER.Eplan@IxmeZo@EC.PATCheckURL at it)
using System;
using System.Linq;
using System.Net;
using System.Threading;
using LocalHttpServer;

namespace Quadato.PatCheckServer
{
    public class Server : LocalServer
    {
        private readonly string[] m_tokens;

        public Server(int port, params string[] tokens) : base(port)
        {
            m_tokens = tokens;
        }

        public string Url => BaseUrl + "api/checkPAT";

        protected override void Serve(HttpListenerContext context)
        {
            string authorization = context.Request.Headers["Authorization"] ?? "";
            bool known = context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/api/checkPAT"
                && m_tokens.Any(t => authorization == "Bearer " + t);
            context.Response.StatusCode = known ? 200 : context.Request.Url.AbsolutePath == "/api/checkPAT" ? 401 : 404;
            context.Response.Close();
        }

        public static void Main(string[] args)
        {
            using (var server = new Server(int.Parse(args[0]), args.Skip(1).ToArray()))
            {
                Console.WriteLine(server.Url);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
