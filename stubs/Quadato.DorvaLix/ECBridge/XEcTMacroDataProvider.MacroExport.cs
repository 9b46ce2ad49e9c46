// Host stand-in: the configurator bridge's macro export from a named macro project (part 013; not the real platform).
// The macro project keeps its macro files in its folder's "Macros" subfolder (see XMExportMacrosFromMacroProjectAction).
using System.Collections.Generic;
using System.IO;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.EC.Contracts.Macro;

public partial class XEcTMacroDataProvider
{
    /// <summary>Copies the macro file of each variant from the open macro project to the folder ("": $(MD_MACROS)).</summary>
    public static void ExportMacrosFromGivenMacroProject(string strProjectName, string strDirectory, List<VariantReference> variants)
    {
        Project project = new ProjectManager().GetProject(strProjectName);
        if (project == null)
            return;
        string target = string.IsNullOrEmpty(strDirectory) ? PathMap.SubstitutePath("$(MD_MACROS)") : strDirectory;
        foreach (VariantReference variant in variants)
        {
            string file = Path.Combine(project.ProjectDirectoryPath, "Macros", variant.MacroReference.FileName);
            if (!File.Exists(file))
                continue;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(target, variant.MacroReference.FileName)));
            File.Copy(file, Path.Combine(target, variant.MacroReference.FileName), true);
        }
    }
}
