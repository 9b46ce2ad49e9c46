// Shared plumbing of the local replacement servers in stubs/ (not part of any product): an HttpListener on
// http://127.0.0.1:<port>/ (port 0: a free one), a background loop handing each request to Serve, Dispose stops it.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace LocalHttpServer
{
    public abstract class LocalServer : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();

        protected LocalServer(int port = 0)
        {
            if (port == 0)
            {
                var tcp = new TcpListener(IPAddress.Loopback, 0);
                tcp.Start();
                port = ((IPEndPoint)tcp.LocalEndpoint).Port;
                tcp.Stop();
            }
            BaseUrl = "http://127.0.0.1:" + port + "/";
            m_listener.Prefixes.Add(BaseUrl);
            m_listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string BaseUrl { get; }

        private void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = m_listener.GetContext(); }
                catch (Exception) { return; }
                Serve(context);
            }
        }

        /// <summary>Answers one request (on the serving thread).</summary>
        protected abstract void Serve(HttpListenerContext context);

        public void Dispose()
        {
            m_listener.Close();
        }
    }
}
