/*
 * String names of the actions this module handles: project upload and download, project info
 * queries, generic actions, file upload, and master data upload, sync, scheme listing and cancel,
 * pause and resume.
 */
namespace Quadato.IxmeZo.EManage.Models
{
    public static class EmanageAction
    {
        /// <summary>
        /// Each value is spelled exactly like its constant, so any code comparing against an
        /// incoming action name depends on the value and not on the identifier.
        /// </summary>
        public const string UploadCurrentProject = "UploadCurrentProject";
        public const string DownloadProject = "DownloadProject";
        public const string GetCurrentProjectInfo = "GetCurrentProjectInfo";
        public const string GetAllOpenProjectsInfo = "GetAllOpenProjectsInfo";
        public const string GenericAction = "GenericAction";
        public const string UploadFiles = "UploadFiles";

        public const string UploadMasterData = "UploadMasterData";
        public const string SynchronizeMasterData = "SynchronizeMasterData";
        public const string GetMasterDataSchemes = "GetMasterDataSchemes";
        public const string CancelMasterDataUpload = "CancelMasterDataUpload";
        public const string PauseMasterDataUpload = "PauseMasterDataUpload";
        public const string ResumeMasterDataUpload = "ResumeMasterDataUpload";
  }
}
