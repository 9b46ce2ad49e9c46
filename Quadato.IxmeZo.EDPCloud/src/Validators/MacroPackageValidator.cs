/*
 * Checks a macro package in a fixed order and returns at the first failure: representation type,
 * variant, exactly one item, a macro item type, then an existing file in the temporary folder.
 */
using Quadato.IxmeZo.EDPCloud.Model;
using System.IO;
using System.Linq;

namespace Quadato.IxmeZo.EDPCloud.Validators
{
    class MacroPackageValidator : AbstractPackageValidator
    {
        internal MacroPackageValidator(AbstractPackageValidator validator) : base(validator)
        {
        }

        protected override Result InternalValidate(IPackage package)
        {
            var packageMacro = package as MacroPackage;
            if (packageMacro != null)
            {
                if (string.IsNullOrEmpty(packageMacro.RepresentationType))
                {
                    return _result.AddErrorMessage(Resources.IDS_ERR_EMPTY_REPRESENTATION_TYPE);
                }
                if (string.IsNullOrEmpty(packageMacro.Variant))
                {
                    return _result.AddErrorMessage(Resources.IDS_ERR_EMPTY_VARIANT);
                }
                // Example: a package with two valid macro items still fails here, before any type
                // or file check.
                if (packageMacro.Items.Count() != 1)
                {
                    return _result.AddErrorMessage(Resources.IDS_ERR_MACRO_ITEMS_TOO_MUCH);
                }

                var item = packageMacro.Items.First();

                // Only the three macro file types pass.
                if (item.Type != FileType.Macro && item.Type != FileType.Macro3D && item.Type != FileType.GMacro)
                {
                    return _result.AddErrorMessage(Resources.IDS_ERR_MACRO_ITEM);
                }

                // This is the same hash-and-locator path that InsertMacro later passes to the
                // insertion action.
                var filePath = FilesHelper.GetTmpFolderPath(packageMacro.Hash, item.Locator);

                if (!File.Exists(filePath))
                {
                    return _result.AddErrorMessage(Resources.IDS_ERR_MACRO_FILE_NOT_EXIST);
                }
            }
            else
            {
                return _result.AddErrorMessage(string.Format(Resources.IDS_ERR_CANNOT_CAST_PACKAGE, typeof(MacroPackage).Name));
            }
            return _result;
        }
    }
}
