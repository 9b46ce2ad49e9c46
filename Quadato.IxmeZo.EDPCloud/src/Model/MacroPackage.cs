/*
 * A hash-identified package that also carries a representation type and variant, chosen by
 * PackageConverter when either key is present. Both start empty here, and
 * MacroPackageFactory.CreateMacroPackage replaces empty values with "-1" and "0". Validate runs
 * the factory's MacroPackage chain.
 */
using System.Collections.Generic;
using static Quadato.DorvaLix.MasterData.MDPartsManagement;
using Quadato.IxmeZo.EDPCloud.Factories;

namespace Quadato.IxmeZo.EDPCloud.Model
{
    public class MacroPackage : IImportPackage
    {
        public MacroPackage()
        {
            Hash = string.Empty;
            ImportMode = ImportMode.InsertDevice;
            RepresentationType = string.Empty; 
            Variant = string.Empty;
        }

        public IEnumerable<IItem> Items { get; set; }

        public string Hash { get; set; }

        public ImportMode ImportMode { get; set; }

        public string RepresentationType { get; set; }

        public string Variant { get; set; }

        public Result Validate()
        {
            return new PackageValidatorFactory()
                     .CreatePackageValidator<MacroPackage>()
                     .Validate(this);
        }
    }
}
