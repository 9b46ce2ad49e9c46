/*
 * Keeps copies of macro files in a cache directory under the user's temp folder, named by checksum
 * plus the original extension, so a file with a given checksum is copied only once. The archive
 * import uses the same directory helpers and extracts into the same folder.
 */
using Quadato.IxmeZo.ECCloud.UI;
using System.IO;

namespace Quadato.IxmeZo.ECCloud
{
    /// <summary>
    /// Copies macro generator code to a central location according to its hash so that repeated imports are fast.
    /// </summary>
    public class MacroCache
    {
        public static void CopyMacroToCacheDirectory(string macroFileName, string checksum)
        {
            var hashedFilename = GetHashedMacroName(macroFileName, checksum);
            if (File.Exists(hashedFilename))
            {
                return;
            }

            // An empty checksum would produce a name that is only the extension, so nothing is
            // cached in that case.
            if (string.IsNullOrEmpty(checksum))
            {
                return;
            }

            AssureCacheDirExists();
            File.Copy(macroFileName, hashedFilename);
        }

        public static string GetMacroCacheDirectory()
        {
            return Path.Combine(Path.GetTempPath(), "Cogineer", "Macros") + Path.DirectorySeparatorChar;
        }

        public static string GetHashedMacroName(string macro, string checksum)
        {
            // For example, a macro "file.ext" with checksum "abc" maps to the cache directory path
            // followed by "abc.ext".
            return GetMacroCacheDirectory() + checksum + Path.GetExtension(macro);
        }

        public static void AssureCacheDirExists()
        {
            var cacheDir = GetMacroCacheDirectory();
            if (!Directory.Exists(cacheDir))
            {
                Directory.CreateDirectory(cacheDir);
            }
        }
    }
}
