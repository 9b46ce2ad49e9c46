/*
 * Base package check at the end of every chain. It runs its inner validator first when one is set
 * and stops if that failed, then rejects a null package and a package without items.
 */
using System.Linq;
using Quadato.IxmeZo.EDPCloud.Model;

namespace Quadato.IxmeZo.EDPCloud.Validators
{
    internal class PackageValidator : AbstractPackageValidator
    {
        internal PackageValidator(AbstractPackageValidator validator) : base(validator)
        {
        }

        protected override Result InternalValidate(IPackage package)
        {
            _result.AddOperationResult(_validator?.Validate(package));
            if (_result.IsNotValid)
            {
                return _result;
            }

            // This comes after the inner validator, so that validator can receive a null package.
            if (package == null)
            {
                return _result.AddErrorMessage(Resources.IDS_ERR_INVALID_PACKAGE);
            }

            if (!package.Items.Any())
            {
                return _result.AddErrorMessage(Resources.IDS_ERR_PACKAGE_NO_ITEMS);
            }

            return _result;
        }
    }
}
