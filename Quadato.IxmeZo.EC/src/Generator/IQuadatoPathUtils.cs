/*
 * Resolves project and macro names to full paths.
 */
namespace Quadato.IxmeZo.EC.Generator {
    public interface IEplanPathUtils {
        string GetProjectFullPath(string targetProjectName);

        string GetMacroFullPath(string macroName);
    }
}
