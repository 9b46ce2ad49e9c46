/*
 * Builds the validator chain for a package type: each validator wraps the next, ending in a
 * PackageValidator with no inner validator. Only ManifestPackage, ImportPackage,
 * InsertDevicePackage and MacroPackage are matched, by exact type. Every other type, including
 * AltKeyPackage and P8PartNumberPackage, gets only the item check plus the basic package check.
 */
using Quadato.IxmeZo.EDPCloud.Validators;

namespace Quadato.IxmeZo.EDPCloud.Factories
{
    internal class PackageValidatorFactory
    {
        internal AbstractPackageValidator CreatePackageValidator<T>()
        {
            if (typeof(T) == typeof(Model.ManifestPackage))
            {
                return new ManifestPackageItemsValidator(new PackageItemsValidator(new ManifestPackageValidator(new PackageValidator(null))));
            }

            if (typeof(T) == typeof(Model.ImportPackage))
            {
                return new ImportFileValidator(new PackageItemsValidator(new ImportPackageValidator(new PackageValidator(null))));
            }

            if (typeof(T) == typeof(Model.InsertDevicePackage))
            {
                // This chain combines the manifest part-number check with the import checks used
                // for ImportPackage.
                return new ImportFileValidator(new PackageItemsValidator(new ManifestPackageValidator(new ImportPackageValidator(new PackageValidator(null)))));
            }

            if (typeof(T) == typeof(Model.MacroPackage))
            {
                return new PackageItemsValidator(new MacroPackageValidator(new ImportPackageValidator(new PackageValidator(null))));
            }

            return new PackageItemsValidator(new PackageValidator(null)); 
        }
    }
}
