/*
 * Imports a base64-encoded archive sent by a page script. The data is written to a uniquely named
 * temp file, its entries are extracted flat into the macro cache directory, and generation runs
 * from the instruction file found there. A static counter tracks imports in progress, and the
 * offscreen browser base reads it through IsImportRunning. The class is COM-visible so browser
 * scripts can call it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;

namespace Quadato.IxmeZo.ECCloud
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public partial class EdzHandler
    {
        private const string InstructionFileName = "ec-instructions.xml";

        /// <summary>
        /// Incremented on entry and decremented in the finally block, so a failed import still
        /// returns the counter to its previous value.
        /// </summary>
        private static int _nImportCounter = 0;

        public static bool IsImportRunning()
        {
            return _nImportCounter > 0;
        }

        private static void ExtractMacrosToFlatStructure(string tempFileName)
        {
            using (var zipArchive = ZipFile.OpenRead(tempFileName))
            {
                var macroCacheDirectory = MacroCache.GetMacroCacheDirectory();
                Directory.CreateDirectory(macroCacheDirectory);

                foreach (var entry in zipArchive.Entries)
                {
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        // folder entries carry no file name and hold nothing to extract
                        continue;
                    }

                    // Only the entry name is used, so folders inside the archive are flattened.
                    // When two entries share a name, the later one is skipped.
                    var targetPath = Path.Combine(macroCacheDirectory, entry.Name);
                    // The instruction file is always replaced so that generation reads the one
                    // from this archive; other existing files are kept.
                    if (File.Exists(targetPath) && entry.Name.Equals(InstructionFileName))
                    {
                        // remove ec-instructions.xml
                        File.Delete(targetPath);
                    }

                    if (File.Exists(targetPath))
                    {
                        // keep the macro to support QUADATO behavior where the macro is saved in the project directory
                        continue;
                    }
                    
                    entry.ExtractToFile(targetPath);
                }
            }
        }

        public string GenerateFromEdzWithUseMacroCache(string edzBase64Content)
        {
            _nImportCounter++;
            var tempFileName = GenerateRandomFilePath();
            var instructionsFileName = Path.Combine(MacroCache.GetMacroCacheDirectory(), InstructionFileName);

            try
            {
                ConvertDataToFile(edzBase64Content, tempFileName);
                ExtractMacrosToFlatStructure(tempFileName);
                CallGeneration(instructionsFileName);
            }
            catch (Exception ex)
            {
                // Any failure returns the exception message to the script instead of throwing. An
                // empty string means success.
                return ex.Message;
            }
            finally
            {
                // Runs on both success and failure. It deletes the temp archive and the extracted
                // instruction file but leaves the extracted macros in the cache.
                RemoveTemporaryFiles(tempFileName, instructionsFileName);
                _nImportCounter--;
            }

            return string.Empty;
        }

        private static string GenerateRandomFilePath()
        {
            return Path.Combine(Path.GetTempPath(), "ec-" + Guid.NewGuid() + ".edz");
        }

        private static void ConvertDataToFile(string edzBase64Content, string tempFileName)
        {
            byte[] fileBytes = Convert.FromBase64String(edzBase64Content);
            File.WriteAllBytes(tempFileName, fileBytes);
        }

        private static void RemoveTemporaryFiles(string tempFileName, string instructionsFileName)
        {
            if (File.Exists(tempFileName))
            {
                File.Delete(tempFileName);
            }

            if (File.Exists(instructionsFileName))
            {
                File.Delete(instructionsFileName);
            }
        }
    }
}
