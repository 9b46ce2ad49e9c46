/*
 * Declares a single check that takes a package and returns a Result.
 */
using Quadato.IxmeZo.EDPCloud.Model;

namespace Quadato.IxmeZo.EDPCloud.Validators
{
  interface IPackageValidator
  {
    Result Validate(IPackage package);
  }
}
