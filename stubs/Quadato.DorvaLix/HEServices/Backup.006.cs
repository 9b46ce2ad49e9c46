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
            if (File.Exists(strBackupFile))
                File.Delete(strBackupFile);
            using (ZipArchive archive = ZipFile.Open(strBackupFile, ZipArchiveMode.Create))
                archive.CreateEntryFromFile(strSourceFile, Path.GetFileName(strSourceFile));
        }
    }

    public partial class Restore
    {
        /// <summary>Restores the master-data file of a backup into the folder (an existing file is replaced).</summary>
        public void MasterData(string strBackupFile, string strDestinationFolder)
        {
            using (ZipArchive archive = ZipFile.OpenRead(strBackupFile))
                foreach (ZipArchiveEntry entry in archive.Entries)
                    entry.ExtractToFile(Path.Combine(strDestinationFolder, entry.Name), true);
        }
    }
}
