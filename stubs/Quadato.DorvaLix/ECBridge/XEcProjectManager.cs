// Host stand-in: the configurator bridge's view of the current macro project (part 003; not the real platform).
// The bridge's types live in the global namespace, as the add-ins see them.
using System.Linq;
using Quadato.DorvaLix.DataModel;

public partial class XEcProjectManager
{
    private ushort m_currentMacroProjectId;

    public static XEcProjectManager Instance { get; } = new XEcProjectManager();

    /// <summary>The database id of the current macro project (0: none); a new id marks the macro project changed.</summary>
    public ushort CurrentMacroProjectId
    {
        get { return m_currentMacroProjectId; }
        set
        {
            if (value != m_currentMacroProjectId)
                MacroProjectChanged = true;
            m_currentMacroProjectId = value;
        }
    }

    /// <summary>The project file of the current macro project while it is open, else null.</summary>
    public string CurrentMacroProject
    {
        get
        {
            Project project = new ProjectManager().OpenProjects.FirstOrDefault(p => p.DatabaseIdentifier == CurrentMacroProjectId);
            return project == null ? null : project.ProjectLinkFilePath;
        }
    }

    /// <summary>Set by the host when projects were opened, closed or selected.</summary>
    public bool ProjectStateDirty { get; set; }

    public bool MacroProjectChanged { get; set; }

    /// <summary>Keeps the current macro project while it is open, else takes the first open macro project (or none).</summary>
    public void CheckCurrentProject()
    {
        ProjectStateDirty = false;
        if (CurrentMacroProject != null)
            return;
        Project project = new ProjectManager().OpenProjects.FirstOrDefault(p => p.TypeOfProject == Project.ProjectType.Macro);
        CurrentMacroProjectId = (ushort)(project == null ? 0 : project.DatabaseIdentifier);
    }
}
