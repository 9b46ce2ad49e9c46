// Namespaces imported by the files of this part.
namespace Quadato.IdentityClient.Core.Common.Constants
{
    /// <summary>
    /// Has no members; together with the empty namespace blocks below, it only makes these
    /// namespaces exist, so that using directives naming them compile.
    /// </summary>
    public class Constants
    {
    }
}

namespace Quadato.IdentityClient.Core.Plugin.Enum { }
namespace Quadato.IdentityClient.Core.Plugin.Const { }
namespace Quadato.IdentityClient.Core.PluginUI { }
namespace Quadato.IdentityClient.Core.Common.Enum { }
namespace Quadato.IdentityClient.Core.Common.Services { }
namespace Quadato.IdentityClient.ConfigService.Types.API.v1.Helpers { }
namespace Quadato.IdentityClient.Common.Helpers { }
