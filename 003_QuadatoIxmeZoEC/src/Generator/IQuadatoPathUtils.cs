namespace Quadato.IxmeZo.EC.Generator {
    public interface IQuadatoPathUtils {
        string GetProjectFullPath(string targetProjectName);

        string GetMacroFullPath(string macroName);
    }
}
