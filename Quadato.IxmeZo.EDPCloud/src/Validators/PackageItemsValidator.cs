/*
 * Checks each item of a package in order and stops at the first null item or at the first item
 * whose own validation reports errors; a package with no items passes.
 */
using Quadato.IxmeZo.EDPCloud.Model;

namespace Quadato.IxmeZo.EDPCloud.Validators
{
    class PackageItemsValidator : AbstractPackageValidator
    {
        internal PackageItemsValidator(AbstractPackageValidator validator) : base(validator)
        {
        }

        protected override Result InternalValidate(IPackage package)
        {
            foreach (var item in package.Items)
            {
                if (item == null)
                {
                    return _result.AddErrorMessage(Resources.IDS_ERR_INVALID_ITEM);
                }

                // The item's own result is merged, so its errors end the loop here.
                _result.AddOperationResult(item.Validate());
                if (_result.IsNotValid)
                {
                    return _result;
                }
            }
            return _result;
        }
    }
}
