/*
 * Turns any import package into a MacroPackage with defaults filled in. An existing MacroPackage
 * is returned and changed in place. Any other package is copied by Hash and Items only, so its
 * ImportMode is replaced by the MacroPackage default InsertDevice. An empty RepresentationType
 * becomes "-1" and an empty Variant becomes "0".
 */
using Quadato.IxmeZo.EDPCloud.Model;

namespace Quadato.IxmeZo.EDPCloud.Factories
{
    internal static class MacroPackageFactory
    {
        internal static MacroPackage CreateMacroPackage(IImportPackage package)
        {
            MacroPackage macroPackage = null;
            if (package is MacroPackage)
            {
                macroPackage = package as MacroPackage;
            }
            else
            {
                macroPackage = new MacroPackage()
                                     {
                                         Hash = package.Hash,
                                         Items = package.Items,
                                     };
            }

            if (string.IsNullOrEmpty(macroPackage.RepresentationType))
            {
                macroPackage.RepresentationType = "-1";
            }

            if (string.IsNullOrEmpty(macroPackage.Variant))
            {
                macroPackage.Variant = "0";
            }

            return macroPackage;
        }
    }
}
