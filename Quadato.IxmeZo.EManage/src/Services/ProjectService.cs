/*
 * ProjectService backs up the currently open project into a fresh temporary folder, optionally
 * zips its image, document and external files beside that archive, and appends the project GUID to
 * the upload URL in the shared context. It then uploads every produced file and cleans up. In the
 * other direction it downloads an archive from the context's download URL and restores it. It also
 * reports project properties as hand-built JSON strings, uploads comma-separated file lists taken
 * from context parameters, and forwards generic actions with all context parameters. Cancellation
 * is polled on the Progress object between steps. The file-system helpers catch their own
 * exceptions, report them as BaseException messages and continue or return false.
 */
using Quadato.BackupRestore;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.HEServices;
using Quadato.IxmeZo.EManage.Interfaces;
using Quadato.IxmeZo.EManage.Models;
using Quadato.IxmeZo.EManage.Properties;
using Quadato.IxmeZo.EManage.Utilities;
using LorroVo.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Quadato.IxmeZo.EManage.Services
{
    /// <summary>
    /// Service responsible for uploading/downloading current project
    /// </summary>
    public class ProjectService
    {
        /// <summary>
        /// Built in the constructor from the same context object this class reads and writes, so
        /// changes made here to that context are seen by both.
        /// </summary>
        private readonly IEManageService eManageService;
        private readonly EmanageContext context;
        /// <summary>
        /// Created per instance; backup, restore, generic actions and removal of downloaded or
        /// created files all go through it.
        /// </summary>
        private readonly IPlatformService platformService = new PlatformService();

        public ProjectService(EmanageContext context)
        {
            this.context = context;
            eManageService = new EManageService(context);
        }

        /// <summary>
        /// Upload current opened eplan project as .zip archive
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        public EmanageActionResult UploadCurrentProject(Progress progress)
        {
            // Checked before any work so a cancelled run creates no temporary folder.
            if (progress.Canceled())
            {
                return EmanageActionResult.Canceled;
            }

            // Fill returns null when neither the unlocked nor the locked lookup finds a current
            // project.
            var currentProjectInfo = CurrentProjectInfo.Fill();
            if (currentProjectInfo == null)
            {
                return EmanageActionResult.Failed("No Project selected");
            }

            // Create a temp folder for zip
            var backupArchivePath = Path.Combine(Path.GetTempPath(), $"{"eManage"}_{Path.GetRandomFileName()}");

            // The main archive is the project name plus ".zw1", for example "Plant.zw1". The side
            // archives reuse this name with a suffix, such as "Plant.zw1.images", and all of them
            // live in backupArchivePath.
            var archiveProjectFileName = $"{currentProjectInfo.ProjectName}.zw1";
            var backupResult = BackupProject(currentProjectInfo.ProjectLinkFilePath, backupArchivePath, archiveProjectFileName, progress);

            // A cancelled run reports Canceled whether or not the backup succeeded. An uncancelled
            // failure returns the backup's own result. The temporary folder is deleted in both
            // cases.
            if (!backupResult.IsSuccess && !progress.Canceled())
            {
                DeleteFolderRecursively(backupArchivePath);

                return backupResult;
            }
            else if (progress.Canceled())
            {
                DeleteFolderRecursively(backupArchivePath);

                return EmanageActionResult.Canceled;
            }

            // Names stay relative to backupArchivePath. The packing helpers append each side
            // archive they manage to create, and the same list drives both upload and cleanup.
            var filesForUpload = new List<string> { archiveProjectFileName };
            // Project images and documents are packed before the external documents reported by
            // the backup.
            if (ShouldUploadExternalFiles()) 
            {
                PackProjectExternalFiles(backupArchivePath, archiveProjectFileName, currentProjectInfo.ProjectImageDirectory, currentProjectInfo.ProjectDocumentDirectory, ref filesForUpload);
                PackExternalFiles(backupArchivePath, archiveProjectFileName, ref filesForUpload);
            }  
            
            // The temporary folder is only deleted after the files were handed to the platform
            // service for removal.
            if (progress.Canceled())
            {
                RemoveCreatedFiles(backupArchivePath, filesForUpload);
                DeleteFolderRecursively(backupArchivePath);
                return EmanageActionResult.Canceled;
            }

            // Must run before UploadProject so the GUID is part of the upload URL. It changes
            // context.ProjectUploadUrl in place.
            AddProjecGuidToQueryParams(currentProjectInfo.CurrentProjectGUID);

            var uploadResult = UploadProject(backupArchivePath, filesForUpload, progress);

            // Cleanup follows the upload whatever its result, so the returned result is the only
            // trace of the files.
            RemoveCreatedFiles(backupArchivePath, filesForUpload);
            DeleteFolderRecursively(backupArchivePath);

            return uploadResult;
        }

        /// <summary>
        /// Starts at true, so any exception while reading the setting means external files are
        /// packed.
        /// </summary>
        private bool ShouldUploadExternalFiles()
        {
            bool addAdditionalFiles = true;

            try
            {
                var settings = new Settings();
                addAdditionalFiles = settings.GetBoolSetting("USER.PrjManagementGUI.EManageAddExternalFiles", 0);
            }
            catch (Exception)
            {
            }

            return addAdditionalFiles;
        }

        /// <summary>
        /// Collects the external documents reported by the backup wrapper into an "externals"
        /// subfolder and zips it as "&lt;archive&gt;.externals". The copied folder is deleted only
        /// after a successful zip. If zipping fails it stays until the whole temporary folder is
        /// removed.
        /// </summary>
        private void PackExternalFiles(string destinationPath, string archiveFileName, ref List<string> filesForUpload)
        {
            var usedExternalDocuments = XBackupRestoreWrapper.GetUsedExternalDocumentsInLastBackupAndReset();
            if (usedExternalDocuments == null || usedExternalDocuments.Count == 0)
            {
                return;
            }

            var collectedExternalsFolder = Path.Combine(destinationPath, "externals");
            if (TransferExternalFiles(collectedExternalsFolder, usedExternalDocuments))
            {
                if (PackExternalFilesDirectory(destinationPath, archiveFileName, collectedExternalsFolder, ".externals"))
                {
                    filesForUpload.Add($"{archiveFileName}.externals");

                    DeleteFolderRecursively(collectedExternalsFolder);
                }
            }
        }

        /// <summary>
        /// A directory is zipped separately only when BackupSettings says it is not included in the
        /// backup. It is zipped in place from the project's own directory, not copied first.
        /// </summary>
        private void PackProjectExternalFiles(string destinationPath, string archiveFileName, string imageDirectory, string documentDirectory, ref List<string> filesForUpload)
        {
            if (!BackupSettings.IncludeImages)
            {
                if (PackExternalFilesDirectory(destinationPath, archiveFileName, imageDirectory, ".images"))
                {
                    filesForUpload.Add($"{archiveFileName}.images");
                }
            }

            if (!BackupSettings.IncludeExtDocs)
            {
                if (PackExternalFilesDirectory(destinationPath, archiveFileName, documentDirectory, ".docs"))
                {
                    filesForUpload.Add($"{archiveFileName}.docs");
                }
            }
        }

        /// <summary>
        /// A missing directory yields false, so no name is added to the upload list.
        /// </summary>
        private bool PackExternalFilesDirectory(string destinationPath, string archiveFileName, string directory, string extension)
        {
            if (!Directory.Exists(directory))
            {
                return false;
            }

            return ZipResultFolder(directory, Path.Combine(destinationPath, archiveFileName + extension));
        }

        /// <summary>
        /// Directory.GetFiles lists only top-level files. A folder holding only subfolders
        /// therefore returns false, although CreateFromDirectory would include subfolders.
        /// </summary>
        private bool ZipResultFolder(string packedDirectory, string zipPath)
        {
            try
            {
                string[] filesToArchive = Directory.GetFiles(packedDirectory);
                if (filesToArchive.Length == 0)
                {
                    return false;
                }

                // The target path is mapped through PathMap first. An existing zip is deleted
                // because ZipFile.CreateFromDirectory throws when the target file exists.
                zipPath = PathMap.SubstitutePath(zipPath);

                if (File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }

                ZipFile.CreateFromDirectory(packedDirectory, zipPath);
                return true;
            }
            catch (Exception e)
            {
                new BaseException(e.Message, MessageLevel.Error).FixMessage();
            }
            return false;
        }

        /// <summary>
        /// Failures are only reported, so a folder that could not be created shows up later as
        /// failed copies.
        /// </summary>
        private void CreateFolder(string collectedExternalsFolder)
        {
            try
            {
                if (!Directory.Exists(collectedExternalsFolder))
                {
                    Directory.CreateDirectory(collectedExternalsFolder);
                }
            }
            catch (Exception e)
            {
                new BaseException(e.Message, MessageLevel.Error).FixMessage();
            }
        }

        /// <summary>
        /// A missing folder is a no-op, and delete errors are reported, not thrown, so cleanup
        /// never aborts the caller.
        /// </summary>
        private void DeleteFolderRecursively(string collectedExternalsFolder)
        {
            try
            {
                if (Directory.Exists(collectedExternalsFolder))
                {
                    Directory.Delete(collectedExternalsFolder, true);
                }
            }
            catch (Exception e)
            {
                new BaseException(e.Message, MessageLevel.Error).FixMessage();
            }
        }

        /// <summary>
        /// Copies each listed file under a new GUID name, so files with equal names from different
        /// folders cannot collide. It writes an info file mapping each GUID name back to the
        /// unmapped source path, as "guid;path". Returns true when at least one file was copied.
        /// Example: three externals with one failing copy gives two files, two info lines, and
        /// true.
        /// </summary>
        private bool TransferExternalFiles(string collectedExternalsFolder, List<string> externals)
        {
            const string INFO_FILE_NAME = "_EXTERNALS_INFO.txt";
            var infoLines = new List<string>();
            var collectedCount = 0;

            CreateFolder(collectedExternalsFolder);

            foreach (var externalFilePathSource in externals)
            {
                try
                {
                    var fileName = System.Guid.NewGuid().ToString();
                    File.Copy(PathMap.SubstitutePath(externalFilePathSource), Path.Combine(collectedExternalsFolder, fileName));
                    infoLines.Add($"{fileName};{externalFilePathSource}");
                    ++collectedCount;
                }
                catch (Exception e)
                {
                    new BaseException(e.Message, MessageLevel.Error).FixMessage();
                }
            }

            // infoLines grows only on a successful copy, so when nothing was copied the folder is
            // deleted and no info file is written into it.
            var success = collectedCount > 0;
            if (!success)
            {
                DeleteFolderRecursively(collectedExternalsFolder);
            }

            if (infoLines.Count > 0)
            {
                try
                {
                    // The info file sits inside the collected folder, so it ends up in the
                    // ".externals" zip with the copies.
                    File.WriteAllLines(Path.Combine(collectedExternalsFolder, INFO_FILE_NAME), infoLines);
                }
                catch (Exception e)
                {
                    new BaseException(e.Message, MessageLevel.Error).FixMessage();
                }
            }

            return success;
        }

        /// <summary>
        /// Converts the relative names to full paths under destinationPath before handing them to
        /// the platform service.
        /// </summary>
        private void RemoveCreatedFiles(string destinationPath, List<string> filesForUpload)
        {
            var filesToRemove = new List<string>();

            foreach (var filename in filesForUpload)
            {
                filesToRemove.Add(Path.Combine(destinationPath, filename));
            }

            platformService.RemoveDownloadedFiles(filesToRemove);
        }

        /// <summary>
        /// Appends "projectGUID=&lt;url-encoded guid&gt;" to the upload URL, using "?" when the URL
        /// has no query yet and "&amp;" otherwise. Nothing changes when either the URL or the
        /// encoded GUID is empty.
        /// </summary>
        private void AddProjecGuidToQueryParams(string currentProjectGuid)
        {
            string encodedGuid = WebUtility.UrlEncode(currentProjectGuid);
            if (!string.IsNullOrEmpty(context.ProjectUploadUrl) && !string.IsNullOrEmpty(encodedGuid))
            {
                string projectGuidParam = "projectGUID=" + encodedGuid;
                if (context.ProjectUploadUrl.IndexOf("?") >= 0)
                {
                    projectGuidParam = "&" + projectGuidParam;
                }
                else
                {
                    projectGuidParam = "?" + projectGuidParam;
                }

                context.ProjectUploadUrl += projectGuidParam;
            }
        }

        /// <summary>
        /// Download current source project as .zip archive
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        public EmanageActionResult DownloadAndOpenProject(Progress progress)
        {
            // Checked before the download starts, so nothing is fetched for an already cancelled
            // run.
            if (progress.Canceled())
            {
                return EmanageActionResult.Canceled;
            }

            // Download file
            var downloadPath = Path.GetTempPath();

            try
            {
                // Holds the last whole percentage reported. Progress advances one step per
                // increase, however large. For example, going from 3.2 to 5.7 percent moves
                // currentProgress from 3 to 5 but calls Step(1) once.
                var currentProgress = 0;
                eManageService.DownloadFile(context.ProjectGetSasUrl, downloadPath, (totalFileSize, totalBytesDownloaded, progressPercentage, client) =>
                    {
                        // Cancellation inside the progress callback asks the download client to
                        // stop. The result is then decided by the Canceled checks after the
                        // download or in the catch block.
                        if (progress.Canceled())
                        {
                            client.CancelDownload();
                        }
                        if (currentProgress < (int)progressPercentage.Value)
                        {
                            currentProgress = (int)progressPercentage.Value;

                            progress.Step(1);
                        }
                    }, fileName =>
                    {
                        // Runs when the file name is known. It opens a 100-step progress part that
                        // the percentage callback then fills.
                        progress.BeginPart(100, fileName);
                        progress.SetNeededSteps(100);

                        downloadPath = Path.Combine(downloadPath, fileName);
                    }, CancellationToken.None);

                progress.EndPart();

                if (progress.Canceled())
                {
                    return EmanageActionResult.Canceled;
                }

                // The archive is restored into the "$(MD_PROJECTS)" path string as passed. A false
                // return becomes a failed result, and the finally block still removes the
                // download.
                if (!platformService.RestoreProject("$(MD_PROJECTS)", downloadPath))
                {
                    return EmanageActionResult.Failed("Restoring backup failed");
                }

                if (progress.Canceled())
                {
                    return EmanageActionResult.Canceled;
                }
            }
            catch (Exception e)
            {
                new BaseException(e.Message, MessageLevel.Error).FixMessage();

                if (progress.Canceled())
                {
                    return EmanageActionResult.Canceled;
                }

                return EmanageActionResult.Failed("Could not restore project");
            }
            finally
            {
                // Runs on every exit, including success, so the downloaded archive never stays in
                // the temporary folder.
                platformService.RemoveDownloadedFiles(new List<string> { downloadPath });
            }

            return EmanageActionResult.Success("Project opened");
        }

        /// <summary>
        /// Uses the same unlocked-then-locked lookup as CurrentProjectInfo.Fill. The properties
        /// JSON string is returned as a single-element array.
        /// </summary>
        public EmanageActionResult GetCurrentProjectInfo()
        {
            var selectionSet = new SelectionSet { LockProjectByDefault = false, LockSelectionByDefault = false };
            var currentProject = selectionSet.GetCurrentProject(false);
            if (currentProject == null)
            {
                currentProject = selectionSet.GetCurrentProject(true);
            }

            if (currentProject == null)
            {
                return EmanageActionResult.Failed("No Project selected");
            }

            var projectProperties = CollectProjectProperties(currentProject);
            return EmanageActionResult.Success("Project found", new [] { projectProperties });
        }

        /// <summary>
        /// The result array alternates per open project: a ProjectInformation object, then its
        /// properties JSON string. For n projects there are 2n entries, with the information
        /// objects at even indexes.
        /// </summary>
        public EmanageActionResult GetAllOpenProjectsInfo()
        {
            // Projects are locked by default and the loop runs inside a LockingStep.
            var projectManager = new ProjectManager { LockProjectByDefault = true };

            var projects = new List<object>();

            using (new LockingStep())
            {
                foreach (var project in projectManager.OpenProjects)
                {
                    var projectProperties = CollectProjectProperties(project);

                    var projInfo = new ProjectInformation(project); 
                    projects.Add(projInfo);
                    projects.Add(projectProperties);
                }
            }

            return EmanageActionResult.Success("Project found", projects.ToArray());
        }

        /// <summary>
        /// The "Files" parameter is split by comma and passed on as given, so entries must already
        /// be usable paths.
        /// </summary>
        public EmanageActionResult UploadFiles(Progress progress) {
            if (!TryGetValueList(context, param: "Files", out List<string> filenames))
            {
                return EmanageActionResult.Failed("No files specified");
            }

            return this.UploadFilesInternal(filenames);
        }

        /// <summary>
        /// Returns false for a null context, null or empty parameters, a missing key or an empty
        /// value. Values are split on commas without trimming: "a.zip, b.zip" yields "a.zip" and "
        /// b.zip", and "a,,b" keeps an empty middle entry.
        /// </summary>
        private static bool TryGetValueList(EmanageContext eManageContext, string param, out List<string> value)
        {
            if (
                   eManageContext?.Parameters != null
                && eManageContext.Parameters.Count > 0
                && eManageContext.Parameters.TryGetValue(param, out var itemList)
                && !string.IsNullOrEmpty(itemList))
            {
                value = new List<string>();
                value.AddRange(itemList.Split(','));
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Writes one "id": value pair and returns whether it wrote anything. The caller uses that
        /// to decide whether the next pair needs a leading comma. Keys are written as the id string
        /// without escaping; values go through JsonConvert.
        /// </summary>
        private bool DumpProperty(StringBuilder properties, PropertyValue property, AnyPropertyId id, bool first) {
            // An indexed property with at least one index is always written, even as "id":[] when
            // every indexed value is empty.
            if (id.Definition.IsIndexed) {
                // skip properties with empty indexed value
                if (property.Indexes.Length == 0) {
                    return false;
                }

                if (!first) {
                    properties.Append(",");
                }

                properties.Append("\"" + property.Definition.Id.AsString + "\":[");
                DumpPropertyIndexes(properties, property);
                properties.Append("]");

                return true;
            }

            // skip empty properties
            if (property.IsEmpty || string.IsNullOrEmpty(property.ToString())) {
                return false;
            }

            if (!first) {
                properties.Append(",");
            }
            properties.Append("\"" + property.Definition.Id.AsString + "\":" +
                                JsonConvert.SerializeObject(property.ToString()));

            return true;
        }

        /// <summary>
        /// Writes each non-empty indexed value as a one-key object. Indexes 1 and 3 with values "a"
        /// and "b" give {"1":"a"},{"3":"b"}. firstIndex turns false only after a write, so skipped
        /// leading entries leave no stray comma.
        /// </summary>
        private void DumpPropertyIndexes(StringBuilder properties, PropertyValue property)
        {
            var firstIndex = true;

            foreach (var index in property.Indexes) {
                var indexedValue = property[index];

                // skip empty indexed properties
                if (indexedValue.IsEmpty || string.IsNullOrEmpty(indexedValue.ToString())) {
                    continue;
                }

                if (!firstIndex) {
                    properties.Append(",");
                }

                properties.Append($"{{\"{index}\":{JsonConvert.SerializeObject(indexedValue.ToString())}}}");

                firstIndex = false;
            }
        }

        /// <summary>
        /// Collect Eplan project main properties
        /// </summary>
        /// <param name="currentProject"></param>
        /// <returns></returns>
        private string CollectProjectProperties(Project currentProject)
        {
            // Builds one JSON object per project. Properties the project does not have are
            // skipped, and first turns false only after the first pair is written.
            var properties = new StringBuilder("{");
            var first = true;

            foreach (var propertyIdDefinition in GetPropertiesToCollect(context)) {
                if (!currentProject.Properties.Exists((AnyPropertyId)propertyIdDefinition)) {
                    continue;
                }

                var propertyDefinition = currentProject.Properties[(AnyPropertyId)propertyIdDefinition];
                if (DumpProperty(properties, propertyDefinition, (AnyPropertyId)propertyIdDefinition, first)) {
                    first = false;
                }
            }

            properties.Append("}");
            return properties.ToString();
        }

        /// <summary>
        /// Parses the "Properties" parameter as ushort ids and drops entries that are non-numeric
        /// or outside 0 to 65535. "10011,abc,70000" yields just 10011. When nothing valid remains,
        /// every project property id is collected instead.
        /// </summary>
        private static List<int> GetPropertiesToCollect(EmanageContext context) {
            var propertyIDList = new List<int>();

            if (TryGetValueList(context, "Properties", out var propertyIDs)) {
                foreach (var item in propertyIDs) {
                    if (ushort.TryParse(item, out var propId)) {
                        propertyIDList.Add(propId);
                    }
                }
            }

            // if no properties specified, collect all project properties
            if (propertyIDList.Count == 0) {
                foreach (var id in Quadato.DorvaLix.DataModel.Properties.Project.AllProjectPropIDs) {
                    propertyIDList.Add(id.Definition.Id.AsInt);
                }
            }

            return propertyIDList;
        }

        /// <summary>
        /// Execute Eplan API action and return result
        /// </summary>
        /// <param name="action"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public EmanageActionResult ExecuteGenericAction(string action, Progress progress)
        {
            if (progress.Canceled())
            {
                return EmanageActionResult.Canceled;
            }

            var output = string.Empty;

            // Every context parameter is copied into the action context. The action's output text
            // is returned as the single callback parameter on both success and failure.
            var actionContext = new ActionCallingContext();
            foreach (var param in context.Parameters)
            {
                actionContext.AddParameter(param.Key, param.Value);
            }

            var success = platformService.ExecuteGenericAction(action, actionContext, ref output);

            var callbackParameters = new object[] { output };
            if (!success)
            {
                return EmanageActionResult.Failed("Action execution failed.", callbackParameters);
            }

            return EmanageActionResult.Success(
                "Action executed.",
                callbackParameters
            );
        }

        /// <summary>
        /// Upload given files to external storage 
        /// </summary>
        /// <param name="destinationPath"></param>
        /// <param name="fileNames"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        private EmanageActionResult UploadProject(string destinationPath, List<string> fileNames, Progress progress)
        {

            // Bad arguments throw instead of returning a failed result.
            if (string.IsNullOrEmpty(destinationPath))
            {
                throw new ArgumentException("No destination-path passed.", nameof(destinationPath));
            }

            if (fileNames == null || fileNames.Count == 0)
            {
                throw new ArgumentException("No archive filename specified.", nameof(fileNames));
            }

            if (progress.Canceled())
            {
                return EmanageActionResult.Canceled;
            }

            var fullFileNames = new List<string>();
            foreach (var fileName in fileNames)
            {
                var archiveFileNameFull = Path.Combine(destinationPath, fileName);
                fullFileNames.Add(archiveFileNameFull);
            }

            // Sets the GUI language before the resource string is read. The 100-step part opened
            // here is not closed in this method.
            ResourcesCulture.UseGuiLanguage();
            progress.BeginPart(100, Resources.IDS_SAVEADDITIOALLY_PROJECT);

            return UploadFilesInternal(fullFileNames);
        }

        private EmanageActionResult UploadFilesInternal(List<string> fullFileNames)
        {
            try
            {
                // Upload using eplan cloud soulution wrapper
                var result = eManageService.UploadToProjectStore(fullFileNames.ToArray());

                // On success the response body is deserialized into ProjectUploadResult, blocking
                // on .Result. On failure the status and reason are reported, and a non-empty body
                // is returned as the error detail. A TaskCanceledException, which HttpClient also
                // raises on timeouts, becomes Canceled. Other exceptions propagate to the caller.
                if (result.IsSuccessStatusCode)
                {
                    var response = JsonConvert.DeserializeObject<ProjectUploadResult>(result.Content.ReadAsStringAsync().Result);
                    return EmanageActionResult.Success("Project successfully uploaded.", new object[] { response });
                }
                else
                {
                    new BaseException("Upload files error. StatusCode: " + result.StatusCode.ToString() + @", Message: " + result.ReasonPhrase, MessageLevel.Error).FixMessage();
                    var errors = result.Content.ReadAsStringAsync()?.Result;

                    if (!string.IsNullOrEmpty(errors))
                    {
                        return EmanageActionResult.Failed("Project upload failed.", new object[] { errors });
                    }

                    return EmanageActionResult.Failed("Project upload failed.");
                }
            }
            catch (TaskCanceledException)
            {
                return EmanageActionResult.Canceled;
            }
        }

        /// <summary>
        /// Backup project with given full path to project file - *.elk in eplan
        /// </summary>
        /// <param name="projectFullPath"></param>
        /// <param name="destinationPath"></param>
        /// <param name="archiveFileName"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        private EmanageActionResult BackupProject(string projectFullPath, string destinationPath, string archiveFileName, Progress progress)
        {

            // Bad arguments throw instead of returning a failed result.
            if (string.IsNullOrEmpty(destinationPath))
            {
                throw new ArgumentException("No destination-path passed.", nameof(destinationPath));
            }

            if (string.IsNullOrEmpty(archiveFileName))
            {
                throw new ArgumentException("No archive filename specified.", nameof(archiveFileName));
            }

            if (progress.Canceled())
            {
                return EmanageActionResult.Canceled;
            }

            // Starts as a failure, so a false return from the platform backup yields "Backup
            // failed". Only a BaseException with a message replaces it with a failure carrying
            // that message. Other exception types propagate and skip EndPart.
            var resultDto = EmanageActionResult.Failed("Backup failed");

            ResourcesCulture.UseGuiLanguage();
            // The backup is weighted 80 in the progress.
            progress.BeginPart(80, Resources.IDS_BACKUP_PROJECT);

            try
            {

                // Backup using eplan backup api
                if (platformService.BackupProject(projectFullPath, destinationPath, archiveFileName))
                {
                    resultDto = EmanageActionResult.Success("Backup successfully backed up.");
                }
            }
            catch (BaseException e)
            {
                if (!string.IsNullOrEmpty(e.Message))
                {
                    resultDto = EmanageActionResult.Failed("Backup failed", new object[] { e.Message });
                }
            }
            
            progress.EndPart();

            return resultDto;
        }

        /// <summary>
        /// Get download url for project archive
        /// </summary>
        /// <returns></returns>
        private string GetProjectDownloadUrl(Progress progress)
        {
            // Wraps the URL request in a progress part with zero steps, so only its title is
            // shown.
            ResourcesCulture.UseGuiLanguage();
            progress.BeginPart(0, Resources.IDS_PREPARE_DOWNLOAD);

            var url = eManageService.GetProjectDownloadUrl();

            progress.EndPart();

            return url;
        }

        /// <summary>
        /// The constructor is private, so instances come only from Fill as a snapshot of the
        /// current project at call time.
        /// </summary>
        private class CurrentProjectInfo
        {
            private CurrentProjectInfo()
            {
            }

            public static CurrentProjectInfo Fill()
            {
                var selectionSet = new SelectionSet { LockProjectByDefault = false, LockSelectionByDefault = false };
                var project = selectionSet.GetCurrentProject(false);
                if (project == null)
                {
                    project = selectionSet.GetCurrentProject(true);
                }

                if (project == null)
                {
                    return null;
                }

                // When PROJ_GUID is empty a random GUID is used. It is not stored on the project,
                // so such a project gets a different GUID on each call.
                return new CurrentProjectInfo
                {
                    CurrentProjectGUID = string.IsNullOrEmpty(project.Properties.PROJ_GUID.ToString())
                        ? Guid.NewGuid().ToString()
                        : project.Properties.PROJ_GUID.ToString(),
                    ProjectImageDirectory = project.ImageDirectory,
                    ProjectDocumentDirectory = project.DocumentDirectory,
                    ProjectName = project.ProjectName,
                    ProjectLinkFilePath = project.ProjectLinkFilePath
                };
            }

            /// <summary>
            /// All properties are set only in Fill.
            /// </summary>
            public string CurrentProjectGUID { get; private set; }

            public string ProjectImageDirectory { get; private set; }

            public string ProjectDocumentDirectory { get; private set; }

            public string ProjectName { get; private set; }

            public string ProjectLinkFilePath { get; private set; }
        }
    }
}
