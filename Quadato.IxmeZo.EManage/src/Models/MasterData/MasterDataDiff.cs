/*
 * Compares a local master data file with its cloud item and stores the action needed as a
 * DiffState. Both constructors store the pair and run one of two rules at once: the upload rule,
 * where local files win, or the synchronize rule, where the cloud wins. The rules look only at
 * which side is present and at the two modification timestamps.
 */
using System;
using Quadato.DorvaLix.Base;

namespace Quadato.IxmeZo.EManage.Models.MasterData
{
    /// <summary>
    /// Only Equal, Upload, Download, UpdateCloud, UpdateLocal and DeleteCloud are assigned by the
    /// rules in this file.
    /// </summary>
    public enum DiffState
    {
        Equal,
        Upload,
        Download,
        UpdateCloud,
        UpdateLocal,
        DeleteCloud,
        DeleteLocal
    }

    public class MasterDataDiff
    {
        /// <summary>
        /// isUpload picks the rule; the state is fixed at construction, and changing either
        /// property later has no effect unless a Compute method is called again.
        /// </summary>
        public MasterDataDiff(MasterDataFileInfo masterDataFileInfo, MasterDataItemResponse masterDataItemResponse, bool isUpload)
        {
            this.MasterDataFileInfo = masterDataFileInfo;
            this.MasterDataItemResponse = masterDataItemResponse;
            
            if (isUpload == true)
            {
                this.ComputeDiffUpload();
            }
            else
            {
                this.ComputeDiffSynchronize();
            }
        }

        /// <summary>
        /// Cloud-only entry: the file info stays null, so the upload rule gives DeleteCloud and the
        /// synchronize rule gives Download when the item is not null.
        /// </summary>
        public MasterDataDiff(MasterDataItemResponse masterDataItemResponse, bool isUpload)
        {
            this.MasterDataItemResponse = masterDataItemResponse;
            
            if (isUpload == true)
            {
                this.ComputeDiffUpload();
            }
            else
            {
                this.ComputeDiffSynchronize();
            }
        }

        /// <summary>
        /// Local only gives Upload, cloud only gives DeleteCloud, and both present with the local
        /// file strictly newer gives UpdateCloud. Any other case is Equal, including both null or a
        /// cloud item that is newer or equally new. Example: local modified 10:05, cloud edited
        /// 10:00, so DateTime.Compare is positive and the state is UpdateCloud.
        /// </summary>
        public void ComputeDiffUpload()
        {
            if (this.MasterDataFileInfo != null && this.MasterDataItemResponse == null)
            {
                this.DiffState = DiffState.Upload;
            }
            else if (this.MasterDataFileInfo == null && this.MasterDataItemResponse != null)
            {
                this.DiffState = DiffState.DeleteCloud;
            }
            else if (this.MasterDataFileInfo != null && this.MasterDataItemResponse != null && DateTime.Compare(this.MasterDataFileInfo.LastModificationDate, this.MasterDataItemResponse.LastEdited) > 0)
            {
                this.DiffState = DiffState.UpdateCloud;
            }
            else
            {
                this.DiffState = DiffState.Equal;
            }
        }

        /// <summary>
        /// Cloud only gives Download, and both present with the cloud strictly newer gives
        /// UpdateLocal. Anything else is Equal, including a file that exists only locally, because
        /// synchronizing never pushes local files. Example: cloud 10:05, local 10:00 gives
        /// UpdateLocal; the reverse gives Equal.
        /// </summary>
        public void ComputeDiffSynchronize()
        {
            if (this.MasterDataFileInfo == null && this.MasterDataItemResponse != null)
            {
                this.DiffState = DiffState.Download;
            }
            else if (this.MasterDataFileInfo != null && this.MasterDataItemResponse != null && DateTime.Compare(this.MasterDataItemResponse.LastEdited, this.MasterDataFileInfo.LastModificationDate) > 0)
            {
                this.DiffState = DiffState.UpdateLocal;
            }
            else
            {
                this.DiffState = DiffState.Equal;
            }
        }

        public MasterDataFileInfo MasterDataFileInfo
        {
            get; set;
        }
        public MasterDataItemResponse MasterDataItemResponse
        {
            get; set;
        }
        /// <summary>
        /// Private setter: only the two Compute methods can change the state.
        /// </summary>
        public DiffState DiffState
        {
            get; private set;
        }
    }
}
