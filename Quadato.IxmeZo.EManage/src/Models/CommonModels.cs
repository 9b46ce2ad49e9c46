/*
 * Defines the JSON transfer objects that eManage exchanges with the main window and menu, plus a
 * descriptor for master data files. ProjectInformation is built from a Project and marks whether
 * it is the current project. EmanageActionResult is created through its factories or constructors
 * and turned into text with ToJson. MasterDataFileInfo is built from a FileInfo, classified by
 * backup type, and Compress may then repoint AbsolutePath to a backup or zip file in a temp
 * directory.
 */
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.HEServices;
using Quadato.DorvaLix.HEServices.Backup;
using Quadato.IxmeZo.EManage.Services;
using Newtonsoft.Json;
using System;
using System.IO;

namespace Quadato.IxmeZo.EManage.Models
{
    /// <summary>
    /// All three flags are readonly and set to true, so changing them means editing this source.
    /// </summary>
    public static class BackupSettings
    {
        public static readonly bool IncludeExtDocs = true;
        public static readonly bool IncludeImages = true;
        public static readonly bool CopyRefData = true;
    }

    /// <summary>
    /// Dto used for communication with sofware main window and menu
    /// </summary>
    public class ProjectInformation
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("selected")]
        public bool Selected { get; set; }

        [JsonProperty("databaseIdentifier")]
        public UInt32 DatabaseIdentifier { get; set; }

        [JsonProperty("isReadonly")]
        public bool IsReadonly { get; set; }

        [JsonProperty("typeOfProject")]
        public UInt32 TypeOfProject { get; set; }

        [JsonProperty("cloudId")]
        public string CloudId { get; set; }

        public ProjectInformation(Project project)
        {
            // The current project is fetched with project and selection locking turned off;
            // Selected ends up true only when it compares equal to the project passed in.
            var currentProject = new SelectionSet { LockProjectByDefault = false, LockSelectionByDefault = false }.GetCurrentProject(false);
            var open = currentProject == project;

            var cloudId = string.Empty;

            if (!project.Properties.PROJ_CLOUD_PROJECT_ID.IsEmpty)
            {
                cloudId = (string)project.Properties.PROJ_CLOUD_PROJECT_ID;
            }

            uint projectType = 1;

            try
            {
                projectType = (uint)((int)project.TypeOfProject);
            }
            catch (Exception e)
            {
                new BaseException(e.Message, MessageLevel.Error).FixMessage();
            }            

            Name = project.ProjectName;
            Path = project.ProjectFullName;
            Selected = open;
            DatabaseIdentifier = project.DatabaseIdentifier;
            IsReadonly = project.IsReadOnly;
            TypeOfProject = projectType;
            CloudId = cloudId;
        }
    }

    /// <summary>
    /// Dto for results of any eManage action
    /// </summary>
    public class EmanageActionResult
    {
        public static EmanageActionResult Success(string result, object[] callbackParameters = null)
        {
            return new EmanageActionResult(result, true, callbackParameters);
        }

        public static EmanageActionResult Failed(string result, object[] callbackParameters = null)
        {
            return new EmanageActionResult(result, false, callbackParameters);
        }

        public static EmanageActionResult Failed(string result, string callbackParameter)
        {
            return Failed(result, new object[] { callbackParameter });
        }

        /// <summary>
        /// Each read builds a new instance with IsSuccess false and no callback data.
        /// </summary>
        public static EmanageActionResult Canceled => new EmanageActionResult("Operation canceled.");

        [JsonProperty("result")]
        public string Result { get; set; }

        [JsonProperty("isSuccess")]
        public bool IsSuccess { get; set; }

        [JsonProperty("callbackParameters")]
        public object[] CallbackParameters { get; set; }

        [JsonProperty("callbackFunctionKey")]
        public string CallbackFunctionKey { get; set; }

        /// <summary>
        /// Only Result is set here, so IsSuccess stays false and the callback fields stay null
        /// unless a chained constructor fills them.
        /// </summary>
        public EmanageActionResult(string result)
        {
            Result = result;
        }

        public EmanageActionResult(string result, string callbackFunctionKey) : this(result)
        {
            CallbackFunctionKey = callbackFunctionKey;
        }

        public EmanageActionResult(string result, bool isSuccess) : this(result)
        {
            IsSuccess = isSuccess;
        }

        public EmanageActionResult(string result, bool isSuccess, object[] callbackParameters) : this(result, isSuccess)
        {
            CallbackParameters = callbackParameters;
        }

        /// <summary>
        /// Serialize current dto to valid JSON object
        /// </summary>
        /// <returns></returns>
        public string ToJson()
        {
            // Keys come from the JsonProperty names, such as "isSuccess"; with default settings,
            // null callback fields are written as null.
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// Universal dto that returns meta data for current uploded project
    /// </summary>
    public class ProjectUploadResult
    {
        [JsonProperty("conversationId")]
        public string ConversationId { get; set; }

        [JsonProperty("actionInfoId")]
        public string ActionInfoId { get; set; }
    }

    /// <summary>
    /// File system path with optionally assigned backup type
    /// </summary>
    public class MasterDataFileInfo
    {
        public string AbsolutePath { get; set; }

        public string SubPath { get; set; }

        public string Name { get; set; }
        
        public MasterDataType? BackupType { get; set; }
        public DateTime LastModificationDate { get; set; }
        public MasterDataPath MasterDataPath { get; set; }

        public bool IsBackedUp { get; set; }

        public long Size { get; set; }

        public MasterDataFileInfo(FileInfo fileInfo, MasterDataPath mdPath, string categoryPath)
        {
            var mdPathResolver = new MasterDataPathResolver();

            AbsolutePath = fileInfo.FullName;
            Name = fileInfo.Name;
            // SubPath is the folder part below categoryPath; for example, category "C:\MD\Parts"
            // and file "C:\MD\Parts\a\b\x.eod" give "\a\b\x.eod", and trimming the name leaves
            // "\a\b\".
            SubPath = AbsolutePath.Replace(categoryPath, string.Empty);
            SubPath = SubPath.Substring(0, SubPath.Length - fileInfo.Name.Length);

            LastModificationDate = fileInfo.LastWriteTimeUtc;

            MasterDataPath = mdPath;
            Size = fileInfo.Length;

            // A null BackupType marks the file as not backup-able, which decides the branch
            // Compress takes.
            BackupType = MasterDataCompressionUtility.GetFileBackupType(Name, MasterDataPath);
        }

        public bool IsSymbolFile()
        {
            if (string.IsNullOrEmpty(Name))
            {
                return false;
            }

            // The extension is lowercased so that ".EOD" and ".eod" match alike.
            var extension = Path.GetExtension(Name).ToLowerInvariant();
            if (extension == ".eod" || extension == ".eox" || extension == ".lck" || extension == ".flk" || extension == ".fdb")
            {
                return true;
            }

            return false;
        }

        public bool IsBackupAble()
        {
            return BackupType != null;
        }

        public string GetHash()
        {
            // The key joins the category value with SubPath in forward-slash form and the name;
            // for example, "\a\b\" and "x.eod" give the category text followed by "/a/b/x.eod".
            return MasterDataCategoryMapper.ConvertMasterDataPathToPssCategoryType(MasterDataPath) + SubPath.Replace('\\', '/') + Name; 
        }

        public string GetFileNameWithBackupExtension()
        {
            // BackupType.Value throws when BackupType is null, so call this only when IsBackupAble
            // is true.
            var backupExtension = MasterDataCompressionUtility.GetBackupExtension(BackupType.Value);
            return Name + backupExtension;
        }


        /// <summary>
        /// Backup-able files always go through BackupItem, whatever their size; other files are
        /// zipped only at or above the limit, so with a limit of 1048576 a 2 MB file is zipped and
        /// a 500 KB one is left alone. An empty returned path leaves AbsolutePath on the original
        /// file and IsBackedUp false, and Name never changes.
        /// </summary>
        public void Compress(int fileSizeLimitUntilZip, string tempDirectory)
        {
            if (IsBackupAble())
            {
                var backupFilePath = MasterDataCompressionUtility.BackupItem(this, tempDirectory);
                if (backupFilePath != string.Empty)
                {
                    AbsolutePath = backupFilePath;
                    IsBackedUp = true;
                }
            }
            else if (Size >= fileSizeLimitUntilZip)
            {
                var zipPath = MasterDataCompressionUtility.ZipItem(this, tempDirectory);
                if (zipPath != string.Empty)
                {
                    AbsolutePath = zipPath;
                    IsBackedUp = true;
                }
            }
        }
    }
}
