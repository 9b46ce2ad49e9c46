/*
 * Checks that an import package's first item has its file in the temporary folder.
 */
using Quadato.IxmeZo.EDPCloud.Model;
using System.IO;
using System.Linq;

namespace Quadato.IxmeZo.EDPCloud.Validators
{
    class ImportFileValidator : AbstractPackageValidator
    {
        public ImportFileValidator(AbstractPackageValidator validator) : base(validator)
        {
        }
        protected override Result InternalValidate(IPackage package)
        {
            var importPackage = package as IImportPackage;
            if (importPackage != null)
            {
                // Only the first item is checked; an empty Items sequence makes First throw.
                var item = package.Items.First();

                string filePath = string.Empty;

                    // Edz items are located by hash and locator alone, while other types also
                    // include the item type in the path.
                    filePath = item.Type == FileType.Edz
                        ? FilesHelper.GetTmpFolderPath(importPackage.Hash, item.Locator)
                        : FilesHelper.GetTmpFolderPath(importPackage.Hash, item.Type, item.Locator);




                if (!File.Exists(filePath))
                {
                  return _result.AddErrorMessage(string.Format(Resources.IDS_ERR_FILE_TO_IMPORT_NOT_EXIST, filePath));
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
