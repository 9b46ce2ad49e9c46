/*
 * Turns a manifest JSON string into a Manifest using the package and item converters, then
 * validates it. When it is valid, PartsChecker compares each listed item with the local data
 * folder and the parts database. The outcome, whether errors or item statuses, comes back as the
 * string from Result.PrepareData.
 */
using Quadato.DorvaLix.Base;
using Quadato.IxmeZo.EDPCloud.Converters;
using Quadato.IxmeZo.EDPCloud.Model;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Quadato.IxmeZo.EDPCloud
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ManifestHandler
    {
        /// <summary>
        /// Parse json manifest
        /// </summary>
        /// <param name="manifestJson"></param>
        /// <returns>Result class, if manifest is valid and has all arguments returns Result with empty ErrorMessage, else returns Result with error message describing arguments issue</returns>
        public string ParseManifest(string manifestJson)
        {
            var result = new Result();
            try
            {
                // A JSON text that deserializes to null, such as "null", is reported as an invalid
                // manifest. Malformed JSON throws and is reported by the catch block.
                var manifest = JsonConvert.DeserializeObject<Manifest>(manifestJson,
                    new PackageConverter(), new ItemConverter());

                if (manifest == null)
                {
                    result.AddErrorMessage(Resources.IDS_ERR_INVALID_MANIFEST, "");
                    return result.PrepareData();
                }
                
                var validationResult = manifest.Validate();
                result.AddOperationResult(validationResult);
                if (result.IsNotValid)
                {
                    return result.PrepareData();
                }

                // The checker adds database errors to the same result and returns the items it
                // checked, which are then added to the result.
                var partsChecker = new PartsChecker();
                var packages = manifest.Packages.Cast<IPartPackage>();
                var items = partsChecker.CheckExistenceAndSetStatus(result, packages);
                result.AddOperationResult(items);
              
                return result.PrepareData();
            }
            catch (Exception e)
            {
                result.AddErrorMessage(e.Message, "");
                return result.PrepareData();
            }
        }
    }
}
