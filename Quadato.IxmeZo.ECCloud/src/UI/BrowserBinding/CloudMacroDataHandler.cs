/*
 * Serves macro data to a browser UI as JSON and base64 strings. Incoming variant references are
 * deserialized with Newtonsoft.Json. Work that touches the host's data model runs synchronously on
 * the main-thread dispatcher, and exports also run inside a LockingStep. Macro files are tracked
 * by checksum: they are copied into the MacroCache directory under a hashed name, and later looked
 * up, previewed, stored or zipped from there. Zips are built in a randomly named temp file,
 * returned as base64, and deleted unless the environment switch keeps them.
 */
using Quadato.EC.Contracts.Macro;
using Eplan.ECBridge;
using Quadato.DorvaLix.DataModel;
using Quadato.IxmeZo.EC;
using Eplan.Net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Quadato.IxmeZo.ECCloud.UI.BrowserBinding
{
    /// <summary>
    /// Result object serialized back to the browser for one variant; fields left unset are
    /// serialized as null.
    /// </summary>
    public class JCloudMacroData
    {
        public VariantReference SelectedVariant { get; set; }
        public List<PlaceholderData> PlaceholderData { get; set; }
        /// <summary>
        /// Base64 of the macro file; ConvertVariantData fills it only when file content is
        /// requested.
        /// </summary>
        public string FileContent { get; set; }
        public string MacroProjectName { get; set; }
    }

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class CloudMacroDataHandler
    {
        /// <summary>
        /// When variant is null, the returned object has every field null. The lambda writes into
        /// data, and the dispatcher call blocks until it has run, so data is complete when
        /// returned.
        /// </summary>
        private JCloudMacroData GetPlaceholderDataInternal(VariantReference variant, XEcTMacroDataProvider macroDataProvider)
        {
            var data = new JCloudMacroData();
            EMainThreadDispatcher.GetMainThreadDispatcher().Invoke(() =>
            {
                if ((variant != null))
                {
                    data.SelectedVariant = variant;
                    data.PlaceholderData = macroDataProvider.GetPlaceholderData(data.SelectedVariant);
                }
            });
            return data;
        }

        /// <summary>
        /// Input is a JSON array of VariantReference; the return value is the base64 zip built by
        /// the internal overload.
        /// </summary>
        public string UpdateMacrosAndGetDataAsZippedFolder(string projectName, string variantReferencesJson)
        {
            var variants = JsonConvert.DeserializeObject<List<VariantReference>>(variantReferencesJson);
            return UpdateMacrosAndGetDataAsZippedFolderInternal(projectName, variants);
        }

        private string UpdateMacrosAndGetDataAsZippedFolderInternal(string projectName, List<VariantReference> listOfVariants)
        {
            string result = "";
            // The dispatcher call blocks until the lambda has run, so result is set before it is
            // returned.
            EMainThreadDispatcher.GetMainThreadDispatcher().Invoke(() =>
                {
                    using ( var eTransaction = new EplApi.DataModel.LockingStep()) 
                {
                        // The export must run first so the files named by the variants exist under
                        // the $(MD_MACROS) folder that is zipped next.
                        XEcTMacroDataProvider.ExportMacrosFromGivenMacroProject(projectName, "", listOfVariants);
                string baseDir = EplApi.Base.PathMap.SubstitutePath("$(MD_MACROS)");
                // SortedSet drops file names shared by several variants and gives the zip a stable
                // order; empty names are skipped.
                var fileNames = new SortedSet<string>();
                foreach (VariantReference variant in listOfVariants)
                {
                    string fileName = variant.MacroReference.FileName;
                    if (!String.IsNullOrEmpty(fileName))
                    {
                        fileNames.Add(fileName);
                    }
                }
                result = CreateZipArchiveAsBase64(baseDir, fileNames);
                    }
                
            });
            return result;
        }

        /// <summary>
        /// The zip is written to a temp file with a random name so parallel calls do not collide.
        /// Its base64 text is read before any deletion, so the return value does not depend on the
        /// file being kept.
        /// </summary>
        private String CreateZipArchiveAsBase64(string baseDir, SortedSet<string> fileNames)
        {
            String result;
            var outPath = Path.Combine(System.IO.Path.GetTempPath(),
                "Cogineer_Macros_" + Path.GetRandomFileName() + ".zip");
            ZipHandler.CreateZipArchive(baseDir, fileNames, outPath);
            result = FileHandler.GetFileAsBase64(outPath);
            var keepMacroProjectForDebugging = Environment.GetEnvironmentVariable("EW3_ECCLOUD_KEEPZIPPEDMACROPROJECT");
            var deleteMacroProject = true;
            // Only the exact, case-sensitive value TRUE keeps the temp zip on disk; any other
            // value or an unset variable deletes it.
            if (!string.IsNullOrEmpty(keepMacroProjectForDebugging) &&
                keepMacroProjectForDebugging.Equals("TRUE"))
            {
                deleteMacroProject = false;
            }

            if (deleteMacroProject)
            {
                File.Delete(outPath);
            }

            return result;
        }

        /// <summary>
        /// Returns the JSON list of variants with CheckSum set to freshly computed checksums. A
        /// variant is dropped when its file is not yet in the dictionary and its incoming CheckSum
        /// equals the new one. Example with two variants of a.ema and computed checksum x: V1 comes
        /// in with x and is dropped without being recorded; V2 comes in with an empty CheckSum, so
        /// x is computed again, recorded, and V2 is returned with x.
        /// </summary>
        public string UpdateMacrosAndGetNewHashes(string projectName, string variantReferencesJson)
        {
            var variantReferences = JsonConvert.DeserializeObject<List<VariantReference>>(variantReferencesJson);
            EMainThreadDispatcher.GetMainThreadDispatcher().Invoke(() =>
            {
                using (var eTransaction = new EplApi.DataModel.LockingStep())
                {
                    XEcTMacroDataProvider.ExportMacrosFromGivenMacroProject(projectName, "", variantReferences);
                    var pathToFileCollection = new Dictionary<string, string>();
                    var listOfVariantReferencesToRemove = new List<VariantReference>();

                    foreach (VariantReference variantReference in variantReferences)
                    {
                        var macroPath = variantReference.MacroReference.FileName;
                        // A file already in the dictionary is not checksummed or cached again; its
                        // stored checksum is reused below.
                        if (!pathToFileCollection.ContainsKey(variantReference.MacroReference.FileName))
                        {
                            var checksum = DispatchingHelper.MacroChecksumCalc.CalcMacroChecksum(macroPath);
                            string path = AddMacroPath(macroPath);
                            
                            // The macro is cached under its checksum before the comparison, so
                            // unchanged macros are cached as well.
                            MacroCache.CopyMacroToCacheDirectory(path, checksum);
                            
                            // An unchanged variant skips the assignment below, so its file is
                            // never added to the dictionary.
                            if (!string.IsNullOrEmpty(variantReference.MacroReference.CheckSum) &&
                                variantReference.MacroReference.CheckSum.Equals(checksum))
                            {
                                listOfVariantReferencesToRemove.Add(variantReference);
                                continue;
                            }

                            pathToFileCollection.Add(macroPath, checksum);
                        }

                        // At this point the key exists, because it was either just added or was
                        // already present.
                        variantReference.MacroReference.CheckSum = pathToFileCollection[macroPath];
                    }

                    // Removal happens after the loop because removing from a List while a foreach
                    // enumerates it throws InvalidOperationException.
                    foreach (var variantReference in listOfVariantReferencesToRemove)
                    {
                        variantReferences.Remove(variantReference);
                    }
                }
            });
            return JsonConvert.SerializeObject(variantReferences);
        }

        /// <summary>
        /// Passes the name to FileHandler with $(MD_MACROS) as the default path; callers use the
        /// result as the on-disk location of the macro.
        /// </summary>
        private string AddMacroPath(string fileName)
        {
            string filePath = FileHandler.AddDefaultPathToRelativeFilename(fileName, "$(MD_MACROS)");
            return filePath;
        }

        /// <summary>
        /// Deserializes one VariantReference and returns JCloudMacroData JSON holding its
        /// placeholder data from a fresh provider.
        /// </summary>
        public string GetPlaceholderData(string variantReferenceJson)
        {
            var variantReference = JsonConvert.DeserializeObject<VariantReference>(variantReferenceJson);

            var macroDataProvider = new XEcTMacroDataProvider();
            return JsonConvert.SerializeObject(GetPlaceholderDataInternal(variantReference, macroDataProvider));
        }

        public string GetHashedDataForAllSelectedMacros()
        {
            return GetDataForMacros(false);
        }

        /// <summary>
        /// Reads the current selection on the main thread; each tuple holds a variant and its macro
        /// project name. attachMacroContent chooses between embedding base64 content and copying
        /// into the cache.
        /// </summary>
        private string GetDataForMacros(bool attachMacroContent)
        {
            IList<Tuple<VariantReference, String>> selection = null;
            EMainThreadDispatcher.GetMainThreadDispatcher().Invoke(() =>
            {
                selection = XEcTMacroDataProvider.GetAllSelectedVariants();
            });
            // No selection yields an empty string, not an empty JSON array.
            if ((selection == null) || (selection.Count == 0))
            {
                return string.Empty;
            }

            var macroDataProvider = new XEcTMacroDataProvider();
            // Tuples without a variant are skipped; each remaining one becomes a JCloudMacroData
            // in selection order.
            return JsonConvert.SerializeObject(selection
                .Where(tuple => tuple.Item1 != null)
                .Select(tuple => ConvertVariantData(tuple.Item1, tuple.Item2, macroDataProvider, attachMacroContent))
                .ToList());
        }

        /// <summary>
        /// Zips cached macros rather than exported ones. Each entry name is CheckSum plus the
        /// extension of FileName, for example CheckSum abc with FileName lib/m.ema gives abc.ema,
        /// resolved against the macro cache directory.
        /// </summary>
        public string GetMacrosAsZippedFolder(string variantReferencesJson)
        {
            var variants = JsonConvert.DeserializeObject<List<VariantReference>>(variantReferencesJson);
            var fileNames = new SortedSet<string>();
            foreach (VariantReference variant in variants)
            {
                // An entry is empty only when both CheckSum and the extension are empty; a missing
                // CheckSum alone still leaves the extension.
                var fileName = variant.MacroReference.CheckSum + System.IO.Path.GetExtension(variant.MacroReference.FileName);
                if (!String.IsNullOrEmpty(fileName))
                {
                    fileNames.Add(fileName);
                }
            }

            var baseDir = MacroCache.GetMacroCacheDirectory();

            return CreateZipArchiveAsBase64(baseDir, fileNames);
        }

        /// <summary>
        /// Without a CheckSum there is no cached copy to point at, so nothing is shown.
        /// </summary>
        public void ShowPreview(string variantReferenceJson)
        {
            var variantReference = JsonConvert.DeserializeObject<VariantReference>(variantReferenceJson);

            if (string.IsNullOrEmpty(variantReference.MacroReference.CheckSum))
            {
                return;
            }

            EMainThreadDispatcher.GetMainThreadDispatcher().Invoke(() =>
            {
                var macroDataProvider = new XEcTMacroDataProvider();
                // FileName is replaced by the cache path for that checksum, so the preview reads
                // the cached copy.
                variantReference.MacroReference.FileName = MacroCache.GetHashedMacroName(variantReference.MacroReference.FileName,
                    variantReference.MacroReference.CheckSum);
                macroDataProvider.ShowPreview(variantReference);
            });
        }

        /// <summary>
        /// True only when a CheckSum is given and a file already exists at its hashed cache path.
        /// </summary>
        public bool IsHashedMacroInCache(string variantReferenceJson)
        {
            var variantReference = JsonConvert.DeserializeObject<VariantReference>(variantReferenceJson);

            if (string.IsNullOrEmpty(variantReference.MacroReference.CheckSum))
            {
                return false;
            }

            string path = MacroCache.GetHashedMacroName(variantReference.MacroReference.FileName, variantReference.MacroReference.CheckSum);
            return System.IO.File.Exists(path);
        }

        /// <summary>
        /// Writes base64 macro bytes to the hashed cache path. Entries are write-once: an empty
        /// CheckSum or an existing file returns without writing.
        /// </summary>
        public void StoreHashedMacroInCache(string variantReferenceJson, string macroAsBase64)
        {
            var variantReference = JsonConvert.DeserializeObject<VariantReference>(variantReferenceJson);

            if (string.IsNullOrEmpty(variantReference.MacroReference.CheckSum))
            {
                return;
            }

            string path = MacroCache.GetHashedMacroName(variantReference.MacroReference.FileName, variantReference.MacroReference.CheckSum);
            if (System.IO.File.Exists(path))
            {
                return;
            }

            // Any exception, such as invalid base64 or an I/O error, is caught and ignored, so the
            // call returns normally either way.
            try
            {
                // A trailing separator is appended so that only paths inside the cache pass. For
                // example, with cache C:\c, the path C:\c2\x.ema fails because it does not start
                // with C:\c\. The check ignores case, and nothing is written when the path lies
                // outside the cache.
                string cacheDir = Path.GetFullPath(MacroCache.GetMacroCacheDirectory()).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!Path.GetFullPath(path).StartsWith(cacheDir, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                MacroCache.AssureCacheDirExists();
                byte[] macroAsBinary = Convert.FromBase64String(macroAsBase64);
                System.IO.File.WriteAllBytes(path, macroAsBinary);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the browser payload for one selected variant and sets the variant's CheckSum as a
        /// side effect. Placeholder data is read on the main thread; checksum and file work run on
        /// the calling thread.
        /// </summary>
        private JCloudMacroData ConvertVariantData(VariantReference variant, string projectname,
            XEcTMacroDataProvider macroDataProvider, bool attachFileContent)
        {
            var data = new JCloudMacroData
            {
                SelectedVariant = variant,
                MacroProjectName = projectname
            };

            EMainThreadDispatcher.GetMainThreadDispatcher().Invoke(() =>
            {
                data.PlaceholderData = macroDataProvider.GetPlaceholderData(data.SelectedVariant);
            });
            string filePath = AddMacroPath(data.SelectedVariant.MacroReference.FileName);
            // The checksum is computed from the stored FileName, while file content and caching
            // use the path resolved by AddMacroPath.
            string checksum =
                DispatchingHelper.MacroChecksumCalc.CalcMacroChecksum(data.SelectedVariant.MacroReference.FileName);
            data.SelectedVariant.MacroReference.CheckSum = checksum;
            // When content is attached, the file is not copied into the cache; otherwise it is
            // cached under its checksum.
            if (attachFileContent)
            {
                data.FileContent = FileHandler.GetFileAsBase64(filePath);
            }
            else
            {
                MacroCache.CopyMacroToCacheDirectory(filePath, checksum);
            }

            return data;
        }

        /// <summary>
        /// Returns a JSON array of top-level cache file names without extensions, which are the
        /// checksums used as names. When the directory is missing, the array is empty.
        /// </summary>
        public string GetCachedMacrosHashes()
        {
            var result = new List<String>();
            var macroCacheDirectory = MacroCache.GetMacroCacheDirectory();
            if (!Directory.Exists(macroCacheDirectory))
            {
                return JsonConvert.SerializeObject(result);
            }

            String[] filePaths = Directory.GetFiles(macroCacheDirectory);
            result.AddRange(System.Linq.Enumerable.Select(filePaths,System.IO.Path.GetFileNameWithoutExtension));
            return JsonConvert.SerializeObject(result);
        }
    }
}
