/*
 * Rejects packages that are not import packages or whose hash is null or empty, adding one error
 * to the shared Result.
 */
using Quadato.IxmeZo.EDPCloud.Model;

namespace Quadato.IxmeZo.EDPCloud.Validators
{
    class ImportPackageValidator : AbstractPackageValidator
    {
        public ImportPackageValidator(AbstractPackageValidator validator) : base(validator)
        {
        }
        protected override Result InternalValidate(IPackage package)
        {
            // Any other package type gets the cast error naming IImportPackage.
            var importPackage = package as IImportPackage;
            if (importPackage != null)
            {
                var hash = importPackage.Hash;
                if (string.IsNullOrEmpty(hash))
                {
                    return _result.AddErrorMessage(Resources.IDS_ERR_EMPTY_HASH);
                }
            }
            else
            {
                return _result.AddErrorMessage(string.Format(Resources.IDS_ERR_CANNOT_CAST_PACKAGE, typeof(IImportPackage).Name));
            }
            return _result;
        }
    }
}
