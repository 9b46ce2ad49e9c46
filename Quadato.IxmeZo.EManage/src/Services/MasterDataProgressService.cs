/*
 * Keeps an in-memory registry of master data sync progress objects keyed by their MasterDataId.
 * Callers can cancel, pause, resume, look up, list and drop entries by id. An entry must first be
 * added through TryRegisterUploadProgress, and the other methods then work on that same stored
 * instance. Flag changes are therefore seen by anyone holding a reference to it. Ids that are
 * null, empty or unregistered are quietly ignored rather than raising errors.
 */
using System.Collections.Generic;
using Quadato.IxmeZo.EManage.Models.MasterData;

namespace Quadato.IxmeZo.EManage.Services
{
    public class MasterDataProgressService
    {
        /// <summary>
        /// The first registration for an id wins: a later object with the same id is neither stored
        /// nor allowed to replace the earlier one.
        /// </summary>
        public void TryRegisterUploadProgress(MasterDataSyncProgress masterDataUploadProgress)
        {
            if (masterDataUploadProgress == null || string.IsNullOrEmpty(masterDataUploadProgress.MasterDataId))
            {
                return;
            }

            if (!uploadProgressDict.ContainsKey(masterDataUploadProgress.MasterDataId))
            {
                uploadProgressDict.Add(masterDataUploadProgress.MasterDataId, masterDataUploadProgress);
            }
        }

        /// <summary>
        /// An empty or unknown id counts as canceled, so a loop polling this stops once its entry
        /// has been removed or if it was never registered.
        /// </summary>
        public bool IsProgressCanceled(string masterDataId)
        {
            if (string.IsNullOrEmpty(masterDataId) || !uploadProgressDict.ContainsKey(masterDataId))
            {
                return true;
            }

            return uploadProgressDict[masterDataId].IsCanceled;
        }

        public void CancelProgress(string masterDataId)
        {
            if (string.IsNullOrEmpty(masterDataId))
            {
                return;
            }

            var progress = GetProgress(masterDataId);
            if (progress != null)
            {
                progress.IsCanceled = true;
            }
        }

        public void PauseProgress(string masterDataId)
        {
            if (string.IsNullOrEmpty(masterDataId))
            {
                return;
            }

            var progress = GetProgress(masterDataId);
            if (progress != null)
            {
                progress.IsPaused = true;
            }
        }

        public void ResumeProgress(string masterDataId)
        {
            if (string.IsNullOrEmpty(masterDataId))
            {
                return;
            }

            var progress = GetProgress(masterDataId);
            if (progress != null)
            {
                progress.IsPaused = false;
            }
        }

        public MasterDataSyncProgress GetProgress(string masterDataId)
        {
            if (!string.IsNullOrEmpty(masterDataId) && uploadProgressDict.ContainsKey(masterDataId))
            {
                return uploadProgressDict[masterDataId];
            }

            return null;
        }

        /// <summary>
        /// Returns a new list, so adding to it or removing from it leaves the registry unchanged.
        /// The progress objects inside it are still the shared instances.
        /// </summary>
        public List<MasterDataSyncProgress> GetAllProgress()
        {
            var progressList = new List<MasterDataSyncProgress>();

            foreach (var keyValuePair in uploadProgressDict)
            {
                if (keyValuePair.Value != null)
                {
                    progressList.Add(keyValuePair.Value);
                }
            }

            return progressList;
        }

        public void RemoveProgress(string masterDataId)
        {
            if (string.IsNullOrEmpty(masterDataId) || !uploadProgressDict.ContainsKey(masterDataId))
            {
                return;
            }

            uploadProgressDict.Remove(masterDataId);
        }

        private readonly Dictionary<string, MasterDataSyncProgress> uploadProgressDict = new Dictionary<string, MasterDataSyncProgress>();
    }
}
