// Host stand-in (not the real platform): backups of single master-data files and their restore. A backup here is a
// zip archive holding the file under its name.
using System.IO;
using System.IO.Compression;

namespace Quadato.DorvaLix.HEServices.Backup
{
    public enum MasterDataType { Symbol, Title, Article, Function_template, AutomationPower, BasicObject, Staging, ParameterFields, Multilanguage }

    public partial class Backup
    {
        /// <summary>Writes the backup of a master-data file of the given type.</summary>
        public void MasterData(string strSourceFile, string strBackupFile, MasterDataType type)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            File.Copy(strSourceFile, Path.Combine(folder, Path.GetFileName(strSourceFile)));
            if (File.Exists(strBackupFile))
                File.Delete(strBackupFile);
            ZipFile.CreateFromDirectory(folder, strBackupFile);
            Directory.Delete(folder, true);
        }
    }

    public partial class Restore
    {
        /// <summary>Restores the master-data file of a backup into the folder (an existing file is replaced).</summary>
        public void MasterData(string strBackupFile, string strDestinationFolder)
        {
            Archives.Extract(strBackupFile, strDestinationFolder);
        }
    }

    /// <summary>Zip archives of folders, extracted over what is there.</summary>
    internal static class Archives
    {
        /// <summary>Extracts the archive into the folder; returns the paths of the files written.</summary>
        internal static string[] Extract(string strArchive, string strFolder)
        {
            string temp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            ZipFile.ExtractToDirectory(strArchive, temp);
            string[] files = Directory.GetFiles(temp, "*", SearchOption.AllDirectories);
            for (int i = 0; i < files.Length; i++)
            {
                string target = Path.Combine(strFolder, files[i].Substring(temp.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(files[i], target, true);
                files[i] = target;
            }
            Directory.Delete(temp, true);
            return files;
        }
    }
}
