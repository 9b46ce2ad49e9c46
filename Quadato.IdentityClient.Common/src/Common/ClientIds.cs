/*
 * Defines DesktopPlatform as a compile-time string constant; being const, its value is inlined
 * into referencing assemblies, so changing it requires recompiling them.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Quadato.IdentityClient.Core.Common;
using Quadato.IdentityClient.Core.Plugin;
using Quadato.IdentityClient.Core.Plugin.Enum;
using Quadato.IdentityClient.Core.PluginUI;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Net.Sockets;

namespace Quadato.IdentityClient.Common
{
    public class ClientIds
    {
        public const string DesktopPlatform = "DesktopPlatform";
    }
}
