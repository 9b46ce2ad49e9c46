/*
 * A set of packages that is validated as a whole.
 */
using System.Collections.Generic;

namespace Quadato.IxmeZo.EDPCloud.Model
{
    public interface IManifest
    {
        IEnumerable<IPackage> Packages { get; set; }

        Result Validate();
    }
}
