using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.HEServices;
using Quadato.DorvaLix.HEServices.Backup;
using Quadato.IxmeZo.EManage.Models;
using System;
using System.IO;
using System.IO.Compression;

namespace Quadato.IxmeZo.EManage.Services
{
    public static class MasterDataCompressionUtility
    {
        /// <summary>
        /// Method that check if a master data file belongs to a backup type.
        /// Master data is resource reference type AND master data is a file type AND master data type belongs to a file type (ema, alk, etc)
        /// </summary>
        /// <param name="fileName">Name of the file</param>
        /// <param name="masterDataPath">Path of the master data</param>
        /// <returns>File Backup type or NULL</returns>
        public static MasterDataType? GetFileBackupType(string fileName, MasterDataPath masterDataPath)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;

            string fileExt = Path.GetExtension(fileName).ToLowerInvariant();

            switch (fileExt)
            {
                case ".zw9":
                    return MasterDataType.Symbol;
                case ".ept":
                    return MasterDataType.Title;
                case ".slk":
                    return MasterDataType.Article;
                case ".fn1":
                    return MasterDataType.Function_template;
                case ".fc1":
                case ".fc2":
                    return MasterDataType.AutomationPower;
                case ".ema":
                case ".emp":
                case ".ems":
                    return MasterDataType.Staging;
                case ".mdb":
                    if (masterDataPath == MasterDataPath.MD_PARTS)
                    {
                        return MasterDataType.ParameterFields;
                    }
                    else if (masterDataPath == MasterDataPath.MD_TRANSLATE)
                    {
                        return MasterDataType.Multilanguage;
                    }
                    break;
                case ".alk":
                    return MasterDataType.ParameterFields;
                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Method that returns Backup extention for a master data type.
        /// </summary>
        /// <param name="masterDataType">Master Data Type</param>
        /// <returns>Backup extension</returns>
        public static string GetBackupExtension(MasterDataType masterDataType)
        {
            switch (masterDataType)
            {
                case MasterDataType.Symbol:
                    return ".zx1";
                case MasterDataType.Title:
                    return ".zx2";
                case MasterDataType.Article:
                    return ".zw2";
                case MasterDataType.Function_template:
                    return ".zw3";
                case MasterDataType.AutomationPower:
                    return ".zwa";
                case MasterDataType.BasicObject:
                    return ".zw4";
                case MasterDataType.Staging:
                    return ".zw5";
                case MasterDataType.ParameterFields:
                    return ".zw6";
                case MasterDataType.Multilanguage:
                    return ".zw7";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Plain zipping of a masterdata item.
        /// </summary>
        /// <param name="fileInfo">File info object, it's name is changed along zipping</param>
        /// <param name="backupDirName">Directory for temp files</param>
        /// <returns>zipped file path</returns>
        public static string ZipItem(MasterDataFileInfo fileInfo, string backupDirName)
        {
            // temp dir creation
            string folder = CreateTempFolder(backupDirName);

            if (fileInfo == null || Path.GetExtension(fileInfo.Name) == ".zip")
                return string.Empty;

            try
            {
                // set temp file paths
                string fileTempDir = folder + "\\" + fileInfo.Name + ".tmp";
                string file = folder + "\\" + fileInfo.Name + ".zip";

                // clean temp data for master data
                if (Directory.Exists(fileTempDir))
                    Directory.Delete(fileTempDir, true);

                if (File.Exists(file))
                    File.Delete(file);

                // create master data temp dir
                Directory.CreateDirectory(fileTempDir);

                // copy the master data to a temp master data dir
                File.Copy(fileInfo.AbsolutePath, fileTempDir + "\\" + fileInfo.Name);

                // perform zip data of specific file
                ZipFile.CreateFromDirectory(fileTempDir, file);

                // clean unnecessary data
                Directory.Delete(fileTempDir, true);

                FileInfo zippedFileInfo = new FileInfo(file);

                // update the information in the file info element
                fileInfo.Size = zippedFileInfo.Length;

                return file;
            }
            catch (Exception)
            {
                new BaseException(Properties.Resources.IDS_COULD_NOT_BE_ZIPPED.Replace("%1", fileInfo.Name), MessageLevel.Error).FixMessage();
            }

            return string.Empty;
        }

        /// <summary>
        /// Host backup of a masterdata item.
        /// </summary>
        /// <param name="fileInfo">File info object, it's size is changed along the backup</param>
        /// <param name="backupDirName">Directory for temp files</param>
        /// <returns>backup file path</returns>
        public static string BackupItem(MasterDataFileInfo fileInfo, string backupDirName)
        {
            // temp dir creation
            string folder = CreateTempFolder(backupDirName);

            try
            {
                string file = folder + "\\" + fileInfo.GetFileNameWithBackupExtension();

                new Backup().MasterData(fileInfo.AbsolutePath, file, fileInfo.BackupType.Value);

                // update the information in the file info element
                fileInfo.Size = new FileInfo(file).Length;

                return file;
            }
            catch (Exception)
            {
                new BaseException(Properties.Resources.IDS_COULD_NOT_BE_BACKUPED.Replace("%1", fileInfo.Name), MessageLevel.Error).FixMessage();
            }

            return string.Empty;
        }

        /// <summary>
        /// Method that restore the masterdata into the main masterdata folder structure
        /// </summary>
        /// <param name="itemPath">zip file</param>
        /// <param name="cloudModificationDate">modification date of the cloud item</param>
        public static void ExtractItem(string itemPath, DateTime cloudModificationDate)
        {
            if (itemPath == null || !File.Exists(itemPath))
                return;

            try
            {
                if (Path.GetExtension(itemPath) != ".zip")
                {
                    // restore the backup
                    Restore restore = new Restore();
                    restore.MasterData(itemPath, Path.GetDirectoryName(itemPath));
                }
                else
                {
                    string extractedFilePath = itemPath.Substring(0, itemPath.Length - 4);
                    string previousFilePath = null;
                    if (File.Exists(extractedFilePath))
                    {
                        previousFilePath = Path.GetTempFileName();
                        File.Copy(extractedFilePath, previousFilePath, true);
                        File.Delete(extractedFilePath);
                    }

                    // restore the zipped file
                    try
                    {
                        ZipFile.ExtractToDirectory(itemPath, Path.GetDirectoryName(itemPath));
                    }
                    catch (Exception)
                    {
                        if (previousFilePath != null)
                        {
                            File.Copy(previousFilePath, extractedFilePath, true);
                            File.Delete(previousFilePath);
                        }
                        throw;
                    }

                    if (previousFilePath != null)
                        File.Delete(previousFilePath);

                    if (File.Exists(extractedFilePath))
                    {
                        File.SetLastAccessTime(extractedFilePath, cloudModificationDate);
                        File.SetLastWriteTime(extractedFilePath, cloudModificationDate);
                    }
                }
            }
            catch (Exception)
            {
                new BaseException(Properties.Resources.IDS_COULD_NOT_RESTORE.Replace("%1", Path.GetFileName(itemPath)), MessageLevel.Error).FixMessage();
            }
        }

        #region Private Methods

        /// <summary>
        /// Method that creates the temporary backup folder
        /// </summary>
        /// <param name="backupDirName">Content of temp folder</param>
        /// <returns>Backup path</returns>
        private static string CreateTempFolder(string backupDirName)
        {
            string path = Path.GetTempPath() + "EPLAN\\Backups\\" + backupDirName;

            if (!Directory.Exists(path))
            {
                path = Directory.CreateDirectory(path).FullName;
            }

            return path;
        }
        #endregion
    }
}
