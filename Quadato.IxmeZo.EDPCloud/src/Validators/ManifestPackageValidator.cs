/*
 * Accepts only packages that implement IPartPackage and have a non-empty PartNumber. Any other
 * package, null included, fails with a cast error naming IPartPackage.
 */
using Quadato.IxmeZo.EDPCloud.Model;

namespace Quadato.IxmeZo.EDPCloud.Validators
{
    internal class ManifestPackageValidator : AbstractPackageValidator
    {
        internal ManifestPackageValidator(AbstractPackageValidator validator) :base(validator)
        {
        }

        protected override Result InternalValidate(IPackage package)
        {
            switch (package)
            {
                case IPartPackage partPackage :
                {
                    // Null and empty part numbers fail alike; e.g. a ManifestPackage read without
                    // a partNumber key keeps its constructor value "" and fails here.
                    if (string.IsNullOrEmpty(partPackage.PartNumber))
                    {
                        return _result.AddErrorMessage(Resources.IDS_ERR_EMPTY_PART_NUMBER);
                    }

                    break;
                }

                default:
                    return _result.AddErrorMessage(
                        string.Format(Resources.IDS_ERR_CANNOT_CAST_PACKAGE, typeof(IPartPackage).Name));
            }

            return _result;
        }
    }
}
