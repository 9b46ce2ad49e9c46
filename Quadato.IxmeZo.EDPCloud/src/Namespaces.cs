// Namespaces Model/IPartPackage.cs imports; nothing of them is used.
namespace Quadato.IxmeZo.EDPCloud.Exceptions { }
namespace Quadato.IxmeZo.EDPCloud.RestClient { }
namespace Quadato.IxmeZo.EDPCloud.RestClient.Model.ApiResponse { }
namespace Quadato.IxmeZo.EDPCloud.RestClient.Request { }

namespace Quadato.IxmeZo.EDPCloud
{
  internal static class Defaults
  {
    internal static string DefaultStringDelimiter = ";";
  }
}
