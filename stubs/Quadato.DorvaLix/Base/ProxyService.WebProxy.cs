// Host stand-in: the host's web proxy service (not the real platform). The default proxy comes from the host's
// proxy settings (see EProxyService); proxy scripts are not evaluated here.
using System.Net;

namespace Quadato.DorvaLix.Base.Internal
{
    public partial class ProxyService
    {
        /// <summary>Sets the process's default web proxy from the host's proxy settings.</summary>
        public static void SetDefaultProxy()
        {
            WebRequest.DefaultWebProxy = GetDefaultProxy();
        }

        /// <summary>A proxy at address:port (the system's proxy with bSystemProxy) with the user's credentials; a proxy
        /// script (strScript) is not evaluated: no proxy then.</summary>
        public static IWebProxy GetProxy(string strAddress, int nPort, string strUser, string strDomain, string strPassword,
            bool bSystemProxy, string strUrl, string strScript)
        {
            IWebProxy proxy = bSystemProxy ? WebRequest.GetSystemWebProxy()
                : string.IsNullOrEmpty(strAddress) ? null : new WebProxy(strAddress, nPort);
            if (proxy != null && !string.IsNullOrEmpty(strUser))
                proxy.Credentials = new NetworkCredential(strUser, strPassword, strDomain);
            return proxy;
        }
    }
}
