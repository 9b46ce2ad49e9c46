/*
 * Validates a manifest through its packages in order: a null or empty list fails at once.
 * Otherwise each package's result is merged in, and checking stops at the first package that
 * leaves the combined result invalid.
 */
using System.Collections.Generic;
using System.Linq;

namespace Quadato.IxmeZo.EDPCloud.Model
{
    public class Manifest : IManifest
    {
        public IEnumerable<IPackage> Packages { get; set; }

        public Result Validate()
        {
            var result = new Result();
            if (Packages == null || !Packages.Any())
            {
                return result.AddErrorMessage(Resources.IDS_ERR_MANIFEST_NO_PACKAGES);
            }

            foreach (var package in Packages)
            {
                result.AddOperationResult(package.Validate());
                if (result.IsNotValid)
                {
                    return result;
                }
            }

            return result;
        }
    }
}
