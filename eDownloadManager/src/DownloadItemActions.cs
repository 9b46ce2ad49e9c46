/*
 * The actions a download item or a whole list can carry, and also the modes the window switches
 * between.
 */
namespace eDownloadManager
{
    public enum DownloadItemActions
    {
        NONE = 0,
        INITIALIZE,
        DOWNLOAD,
        DOWNLOAD_INSTALL,
        INSTALL,
        REMOVE_PATCH
    }
}
