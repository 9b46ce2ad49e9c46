/*
 * Reads files as Base64 and anchors relative file names to a default folder, applying PathMap
 * substitution before deciding whether a name is absolute.
 */
using Quadato.DorvaLix.Base;
using System;
using System.IO;

namespace Quadato.IxmeZo.EC
{
    public class FileHandler
    {
        public static string GetFileAsBase64(string macroFileName)
        {
            string fileContent = "";
            // Any read failure yields an empty string instead of an exception.
            try
            {
                fileContent = Convert.ToBase64String(File.ReadAllBytes(macroFileName));
                return fileContent;
            }
            catch (Exception)
            {
            }

            return fileContent;
        }

        public static string AddDefaultPathToRelativeFilename(string filename, string path)
        {
            if (!IsPathRelative(filename))
            {
                return filename;
            }
            // A relative name is joined to the folder and then substituted, e.g. "a.xml" with
            // "$(MD_XML)" becomes the substituted "$(MD_XML)\a.xml".
            return PathMap.SubstitutePath(path + @"\" + filename);
        }

        private static bool IsPathRelative(string path)
        {
            return !Path.IsPathRooted(PathMap.SubstitutePath(path));
        }
    }
}
