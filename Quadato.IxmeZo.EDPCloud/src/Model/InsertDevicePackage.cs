/*
 * A package identified by both hash and part number; PackageConverter picks it when neither AltKey
 * nor P8PartNumber is present. Validate gets the longest chain in PackageValidatorFactory, so the
 * package must pass the part-number and import checks together. CheckSum and Items stay null until
 * set.
 */
using System.Collections.Generic;
using static Quadato.DorvaLix.MasterData.MDPartsManagement;
using Quadato.IxmeZo.EDPCloud.Factories;

namespace Quadato.IxmeZo.EDPCloud.Model
{
    public class InsertDevicePackage : IInsertDevicePackage
    {
        public InsertDevicePackage()
        {
            Hash = string.Empty;
            PartNumber = string.Empty;
            ImportMode = ImportMode.InsertDevice;
        }

        public IEnumerable<IItem> Items { get; set; }

        public string Hash { get; set; }

        public ImportMode ImportMode { get; set; }

        public string PartNumber { get; set; }

        public string CheckSum { get; set; }

        public Result Validate()
        {
            return new PackageValidatorFactory()
                     .CreatePackageValidator<InsertDevicePackage>()
                     .Validate(this);
        }
    }
}
