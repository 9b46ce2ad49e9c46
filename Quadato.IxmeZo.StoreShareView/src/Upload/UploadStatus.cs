namespace Quadato.IxmeZo.StoreShareView.Upload
{
    /// <summary>
    /// Lifecycle states of an upload item; Succeeded, Failed and Skipped count as completed.
    /// </summary>
    public enum UploadStatus
    {
        NotAdded,
        Pending,
        Running,
        Succeeded,
        PendingRetry,
        Failed,
        Skipped
    }
}
