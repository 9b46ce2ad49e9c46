// Host stand-in: the configurator bridge's current project (part 013; not the real platform).
using Quadato.DorvaLix.DataModel;

public partial class XEcProjectManager
{
    /// <summary>The project file of the host's current project (the edited page's, else the first open one), else null.</summary>
    public string CurrentProject
    {
        get { return new SelectionSet().GetCurrentProject(false)?.ProjectLinkFilePath; }
    }
}
