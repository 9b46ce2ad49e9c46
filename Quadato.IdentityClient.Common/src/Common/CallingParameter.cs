/*
 * Carries the command, client id, mode, cache path, locale and proxy settings for one client
 * invocation; strings default empty, locale to en-US.
 */
namespace Quadato.IdentityClient.Common
{
    public class CallingParameter
    {
        public string Command { get; set; } = string.Empty;

        public string ClientId { get; set; } = string.Empty;

        public string Mode { get; set; } = string.Empty;

        public string CachePath { get; set; } = string.Empty;

        public string Locale { get; set; } = "en-US";

        public EProxySettings ProxyConfig { get; set; } = new EProxySettings();
    }
}
