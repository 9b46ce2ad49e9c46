/*
 * Checks manifest items: every item needs a positive FileSize and a non-empty CheckSum, and at
 * least one item must be the main part. The loop returns on the first bad item, so a valid main
 * part followed by an item of size 0 reports the size error. An empty item list fails with the
 * invalid-manifest message.
 */
using Quadato.IxmeZo.EDPCloud.Model;

namespace Quadato.IxmeZo.EDPCloud.Validators
{
    internal class ManifestPackageItemsValidator : AbstractPackageValidator
    {
        internal ManifestPackageItemsValidator(AbstractPackageValidator validator) : base(validator)
        {
        }

        protected override Result InternalValidate(IPackage package)
        {
            bool hasMainPart = false;
            foreach (var item in package.Items)
            {
                if (item.FileSize <= 0)
                {
                    return _result.AddErrorMessage(Resources.IDS_ERR_INVALID_FILE_SIZE);
                }

                if (string.IsNullOrEmpty(item.CheckSum))
                {
                    return _result.AddErrorMessage(Resources.IDS_ERR_EMPTY_CHECKSUM);
                }

                if (item.IsMainPart)
                {
                    hasMainPart = item.IsMainPart;
                }
            }

            if (!hasMainPart)
            {
                return _result.AddErrorMessage(Resources.IDS_ERR_INVALID_MANIFEST);
            }

            return _result;
        }
    }
}
