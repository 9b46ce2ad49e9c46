using System;
using System.IO;
using System.Windows.Forms;

namespace Quadato.SOA.Utils
{
    /// <summary>
    /// temporary file
    /// </summary>
    public class TempFile
    {
        /// <summary>
        /// try to delete a file and don't fail
        /// </summary>
        /// <param name="filepath">full path and file name</param>
        public static void delete(string filepath)
        {
            if (File.Exists(filepath))
            {
                // set normal attributes, because
                // Attribute: Read-Only File or Hidden File
                // File.Delete() throws an exception
                File.SetAttributes(filepath, FileAttributes.Normal);
                File.Delete(filepath);
            }
        }
        /// <summary>
        /// generates a full path for a temporary file name with given prefix and suffix
        /// </summary>
        /// <param name="prefix">prefix of the file name</param>
        /// <param name="suffix">suffix of the file name</param>
        /// <returns></returns>
        public static string getTempFile(string prefix, string suffix)
        {
            Guid g = Guid.NewGuid();
            string tempFilePath = Path.GetTempPath();
            string filepath = tempFilePath + prefix + g.ToString() + "." + suffix;
            int count = 1;
            while (File.Exists(filepath))
            {
                filepath = tempFilePath + prefix + g.ToString() + "."+count.ToString()+"." + suffix;
                count++;
            }           
            return filepath;
        }
        /// <summary>
        /// generates a full path for a temporary directory name with given prefix
        /// </summary>
        /// <param name="prefix">prefix of the file name</param>
        /// <returns></returns>
        public static string getTempDir(string prefix)
        {
            Guid g = Guid.NewGuid();
            string tempFilePath = Path.GetTempPath();
            string dirpath = tempFilePath + prefix + g.ToString();
            int count = 1;
            while (System.IO.Directory.Exists(dirpath))
            {
                dirpath = tempFilePath + prefix + g.ToString() + "." + count.ToString();
                count++;
            }
            return dirpath;
        }
    }
}
