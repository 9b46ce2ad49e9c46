/*
 * A package that carries an alternate key besides its part number and hash, chosen by
 * PackageConverter when AltKey appears next to both. The constructor sets the strings empty and
 * ImportMode to InsertDevice, but leaves CheckSum and Items null. Validate gets the factory's
 * fallback chain, since AltKeyPackage has no branch of its own.
 */
using System.Collections.Generic;
using static Quadato.DorvaLix.MasterData.MDPartsManagement;
using Quadato.IxmeZo.EDPCloud.Factories;

namespace Quadato.IxmeZo.EDPCloud.Model
{
    public class AltKeyPackage : IInsertDevicePackage
    {
        public AltKeyPackage()
        {
            AltKey = string.Empty;
            PartNumber = string.Empty;
            Hash = string.Empty;
            ImportMode = ImportMode.InsertDevice;
        }

        public string AltKey { get; set; }

        public string PartNumber { get; set; }

        public string CheckSum { get; set; }

        public IEnumerable<IItem> Items { get; set; }

        public Result Validate()
        {
            return new PackageValidatorFactory()
                     .CreatePackageValidator<AltKeyPackage>()
                     .Validate(this);
        }

        public string Hash { get; set; }

        public ImportMode ImportMode { get; set; }
    }
}
