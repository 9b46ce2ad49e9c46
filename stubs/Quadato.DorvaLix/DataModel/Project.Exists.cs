// Host stand-in (not the real platform): whether a project file exists; namespaces 008 imports.
using System.IO;

namespace Quadato.DorvaLix.DataModel
{
    public partial class ProjectManager
    {
        public bool ExistsProject(string strProjectLinkFile)
        {
            return File.Exists(strProjectLinkFile);
        }
    }
}

namespace Quadato.DorvaLix.DataModel.CommonFeatures { internal class Namespace008 { } }
namespace Quadato.DorvaLix.DataModel.Electrical.Function { internal class Namespace008 { } }
