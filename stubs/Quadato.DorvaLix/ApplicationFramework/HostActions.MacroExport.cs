// Host stand-in (not the real platform): the macro export and the missing-translation export the cloud add-in (013)
// runs by name. A macro project of the stand-in keeps its macro files in its folder's "Macros" subfolder.
using System.IO;
using System.Linq;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;

namespace Quadato.DorvaLix.ApplicationFramework
{
    /// <summary>Copies the macros of the open project "DatabaseId" to WindowMacroDirectory (page macros *.emp to
    /// PageMacroDirectory), by default to $(MD_MACROS), keeping their relative paths.</summary>
    class XMExportMacrosFromMacroProjectAction : HostAction
    {
        protected override bool Run(ActionCallingContext ctx)
        {
            Project project = new ProjectManager().OpenProjects.FirstOrDefault(p => p.DatabaseIdentifier.ToString() == Get(ctx, "DatabaseId"));
            if (project == null)
                return false;
            string macros = Path.Combine(project.ProjectDirectoryPath, "Macros");
            foreach (string file in Directory.Exists(macros) ? Directory.GetFiles(macros, "*", SearchOption.AllDirectories) : new string[0])
            {
                string dir = Get(ctx, Path.GetExtension(file) == ".emp" ? "PageMacroDirectory" : "WindowMacroDirectory");
                string target = Path.Combine(dir == "" ? PathMap.SubstitutePath("$(MD_MACROS)") : dir, file.Substring(macros.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            return true;
        }
    }

    /// <summary>Exports the texts of "multilangdata" missing in "languages" to a translation list (here: only logged).</summary>
    class XTrExportMisTransFromExtDataAction : HostAction { }
}
