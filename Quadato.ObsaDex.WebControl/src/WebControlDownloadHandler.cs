/*
 * Routes CefSharp downloads into the directory that was used last, remembered in a user setting,
 * with the Downloads folder under the user profile as the fallback. OnBeforeDownload raises its
 * event, then continues the download with a full target path and the save dialog shown.
 * OnDownloadUpdated raises its event on every update and, once a download completes, writes that
 * file's folder back to the same setting, storing an empty string for the default folder. The
 * setting is only read or written when it already exists.
 */
using CefSharp;
using Quadato.DorvaLix.Base;
using System;
using System.IO;

namespace Quadato.ObsaDex.WebControl
{
    internal class WebControlDownloadHandler : IDownloadHandler
    {
        private const string SettingDownloadDir = "USER.Quadato@ObsaDex@WPF.WebControl.DownloadDir";
        public event EventHandler<DownloadItem> OnBeforeDownloadHandler;
        public event EventHandler<DownloadItem> OnDownloadUpdatedHandler;

        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            // Subscribers are notified before the callback check, so they also see downloads whose
            // callback was already disposed.
            OnBeforeDownloadHandler?.Invoke(this, downloadItem);

            //For re-download cancelled items
            //Cancelled file
            if (callback.IsDisposed)
            {
                return;
            }
            //Force download in the last available directory
            var fileFullName = string.IsNullOrEmpty(Path.GetDirectoryName(downloadItem.SuggestedFileName)) ? Path.Combine(GetDownloadDirectory(), downloadItem.SuggestedFileName) : downloadItem.SuggestedFileName;

            // A bare suggested name such as report.pdf is placed in the remembered directory,
            // while a name that already contains a folder is used as given; the using disposes the
            // callback right after Continue, and showDialog true still lets the user change the
            // preset path.
            using (callback)
                callback.Continue(fileFullName, showDialog: true);

        }

        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            OnDownloadUpdatedHandler?.Invoke(this, downloadItem);

            // Updates before completion only raise the event; the directory is remembered only for
            // finished downloads.
            if (!downloadItem.IsComplete)
            {
                return;
            }

            var currentDownloadDir = Path.GetDirectoryName(downloadItem.FullPath);
            // The comparison is exact and case-sensitive, so a path that differs from the default
            // only in letter case is stored rather than cleared.
            if (GetDefaultDirectory().Equals(currentDownloadDir))
            {
                //Sets empty path as now it is in the default directory
                currentDownloadDir = string.Empty;
            }

            var settings = new Settings();

            // The setting is never created here; the folder is remembered only if it already
            // exists.
            if (settings.ExistSetting(SettingDownloadDir))
            {
                settings.SetStringSetting(SettingDownloadDir, currentDownloadDir, Settings.StorageType.eST_USER);
            }
        }

        private static string GetDownloadDirectory()
        {
            var settings = new Settings();

            var previusDownloadDir = string.Empty;
            if (settings.ExistSetting(SettingDownloadDir))
            {
                previusDownloadDir = settings.GetStringSetting(SettingDownloadDir, Settings.StorageType.eST_USER);
            }

            // An unset or empty setting falls back to the default folder, which is why
            // OnDownloadUpdated stores an empty string for it.
            if (string.IsNullOrEmpty(previusDownloadDir))
                previusDownloadDir = GetDefaultDirectory();

            return previusDownloadDir;
        }

        private static string GetDefaultDirectory()
        {
            // Built by appending \Downloads to the profile path, e.g. a profile at
            // C:\Users\<profile> gives C:\Users\<profile>\Downloads.
            return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\Downloads";
        }

        public bool CanDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, string url, string requestMethod)
        {
            // Every request is allowed; no filtering by URL or method happens here.
            return true;
        }
    }
}
