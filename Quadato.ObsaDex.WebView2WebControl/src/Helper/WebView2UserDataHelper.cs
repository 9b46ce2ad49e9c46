/*
 * Manages the WebView2 user data folder, which is separate for each QUADATO version under
 * %APPDATA%. When the user setting ClearBrowserCache is true, ClearBrowserCacheIfRequested renames
 * the folder out of the way, reports the result and deletes the renamed copy; it always sets the
 * flag back to false.
 */
using System;
using System.IO;
using Quadato.DorvaLix.Base;

namespace Quadato.ObsaDex.WebView2WebControl.Helper
{
    using Settings = Quadato.DorvaLix.Base.Settings;

    /// <summary>
    /// User data folder (cache, cookies) of the WebView2 controls.
    /// </summary>
    public class WebView2UserDataHelper
    {
        public static string ClearBrowserCacheSettingsPath => "USER.QuariLio.EData.InternetOptions.ClearBrowserCache";

        /// <summary>
        /// Returns %APPDATA%\QUADATO\wv2loc_storage\$(QUADATO_VERSION).
        /// </summary>
        public static string GetCacheStorage()
        {
            var appDataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // The version in the path gives every version its own folder.
            return Path.Combine(appDataDir, "QUADATO", "wv2loc_storage", PathMap.SubstitutePath("$(QUADATO_VERSION)"));
        }

        ///<summary>
        /// Clears the browser data if the setting "USER.QuariLio.EData.InternetOptions.ClearBrowserCache" is true,
        /// by removing the user data folder; afterwards the setting is set to false.
        ///</summary>
        public static void ClearBrowserCacheIfRequested()
        {
            var settings = new Settings();
            // A missing or false setting leaves everything as it is.
            if (!settings.ExistSetting(ClearBrowserCacheSettingsPath)
                || !settings.GetBoolSetting(ClearBrowserCacheSettingsPath, Settings.StorageType.eST_USER))
            {
                return;
            }

            try
            {
                RemoveCacheDirectory();
            }
            finally
            {
                // Reset in finally, so even a failed clearing is attempted only once per request.
                settings.SetBoolSetting(ClearBrowserCacheSettingsPath, false, Settings.StorageType.eST_USER);
            }
        }

        private static void RemoveCacheDirectory()
        {
            var cachePath = GetCacheStorage();
            if (!Directory.Exists(cachePath))
            {
                return;
            }

            // The suffix is the current local time as
            // day-month-year-hour-minute-second-hundredths, which keeps repeated clearings apart.
            var oldCachePath = cachePath + "_OLD_" + DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss-ff");
            try
            {
                // Renaming first frees the original path in a single step. If the move fails, for
                // example because files are locked, the data stays and only an error message is
                // shown.
                Directory.Move(cachePath, oldCachePath);
            }
            catch (Exception ex)
            {
                WebControlHelper.FixMessage("WebView2UserDataHelper: Cannot move browser data directory from " + cachePath + " to " + oldCachePath + ". Reason: " + ex.Message, MessageLevel.eL_DEBUG);
                WebControlHelper.FixMessage(WebControlHelper.Resources.ClearBrowserCacheError, MessageLevel.eL_ERROR);
                return;
            }

            // Success is reported as soon as the folder is moved, before its copy is deleted.
            WebControlHelper.FixMessage(WebControlHelper.Resources.ClearBrowserCacheSucess, MessageLevel.eL_INFO);

            try
            {
                Directory.Delete(oldCachePath, recursive: true);
            }
            catch (Exception ex)
            {
                // A copy that cannot be deleted stays on disk and only causes a warning.
                WebControlHelper.FixMessage("Cannot remove old browser data directory " + oldCachePath + ". Reason: " + ex.Message, MessageLevel.eL_WARNING);
            }
        }
    }
}
