// Host stand-in: the web proxy the host's proxy settings name (part 003; not the real platform).
using System.Net;

namespace Quadato.DorvaLix.Base.Internal
{
    public partial class ProxyService
    {
        /// <summary>The proxy of the host's proxy settings (see EProxyService); null: none.</summary>
        public static IWebProxy GetDefaultProxy()
        {
            EProxyInfo info = EProxyService.getProxySettings();
            if (!info.Active)
                return null;
            return GetProxy(info.ProxyAddress, info.ProxyPort, info.User, info.Domain, info.Password, info.UseSystemProxy, "", "");
        }
    }
}
