/*
 * A package named by part number without a hash, which PackageConverter picks when Hash is absent.
 * PartNumber is read from JSON but kept out of output by ShouldSerializePartNumber. Validate
 * requires, among other checks, sized and checksummed items that include a main part.
 */
using Quadato.IxmeZo.EDPCloud.Factories;
using System.Collections.Generic;
using Quadato.IxmeZo.EDPCloud.Converters;

namespace Quadato.IxmeZo.EDPCloud.Model
{
    public class ManifestPackage : IPartPackage
    {
        public ManifestPackage()
        {
            PartNumber = string.Empty;
        }
        public string PartNumber { get; set; }

        public string CheckSum {  get; set; }

        public bool ShouldSerializePartNumber()
        {
            return false;
        }

        public IEnumerable<IItem> Items { get; set; }

        public Result Validate()
        {
            return new PackageValidatorFactory()
                  .CreatePackageValidator<ManifestPackage>()
                  .Validate(this);
        }
    }    
}
