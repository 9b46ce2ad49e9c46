/*
 * Sets WebRequest.DefaultWebProxy, the proxy that later web requests in the application use. It
 * takes the system settings or an explicit host and port, and adds credentials.
 */
using System.Net;

namespace eDownloadManager
{
    /// <summary>
    /// Methods for proxy handling
    /// </summary>
    class ProxyHelper
    {
        public void SetProxyForApplication(string strHost, int nPort, string strUser, string strPassword, string strDomain, bool bUseSystemProxy)
        {
            IWebProxy proxy = null;
            // The system proxy takes precedence over any given host. A blank host without the
            // system flag leads to an empty WebProxy, which sends requests directly.
            if (bUseSystemProxy)
            {
                proxy = WebRequest.GetSystemWebProxy();
            }
            else if (!string.IsNullOrWhiteSpace(strHost))
            {
                // Use a specific proxy instead
                if (nPort >= 0)
                {
                    proxy = new WebProxy(strHost, nPort);
                }
                else
                {
                    // A negative port uses the constructor that reads the host as an address
                    // string, which may carry its own port.
                    proxy = new WebProxy(strHost);
                }
            }

            if (proxy != null)
            {
                // A blank user name uses the logged-on user's credentials; otherwise the stored
                // password is decrypted with DownloadHelper.DecryptString first.
                if (string.IsNullOrWhiteSpace(strUser))
                {
                    // Use default credentials
                    proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                else
                {
                    // Use specified credentials
                    proxy.Credentials = new NetworkCredential(strUser, DownloadHelper.DecryptString(strPassword, "<PROXY_PASSWORD_KEY>"), strDomain);
                }
            }
            else
            {
                // no proxy
                proxy = new WebProxy();
            }

            // Set the application proxy object here
            WebRequest.DefaultWebProxy = proxy;
        }
    }
}
