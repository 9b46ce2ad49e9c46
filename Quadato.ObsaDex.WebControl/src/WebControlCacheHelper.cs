using Quadato.DorvaLix.Base;
using Quadato.ObsaDex;
using Quadato.ObsaDex.WebControlRes;
using System;
using System.IO;

namespace Quadato.ObsaDex.WebControl
{
    internal class WebControlCacheHelper
    {
        public static string ClearBrowserCacheSettingsPath => "USER.QuariLio.EData.InternetOptions.ClearBrowserCache";

        /// <summary>
        /// Returns the path of the CEF cache
        /// </summary>
        /// <returns>
        /// Full path to the cache directory <br />
        /// empty string if the path could not be obtained
        /// </returns>
        internal static string GetCefCachePath()
        {
            try
            {
                var appDataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                return Path.Combine(appDataDir, "QUADATO", "chrloc_storage", PathMap.SubstitutePath("$(QUADATO_VERSION)"));
            }
            catch (Exception ex)
            {
                WebControlHelper.FixMessage("EplWebControlInitializer.cs: Cannot get Cef cache path: " + ex.Message, MessageLevel.eL_DEBUG);
            }
            return string.Empty;
        }

        ///<summary>
        ///Clears the CEF browser data if requested <br />
        /// - Clearing browser data is done by removing the CEF cache directory <br />
        /// - Clearing is requested by defining a setting "USER.QuariLio.EData.InternetOptions.ClearBrowserCache" with the value true <br />
        /// - Afterwards the setting will be cleared (set to false)
        ///</summary>
        internal static void ClearBrowserCacheIfRequested()
        {
            if (!CheckIfClearBrowserCacheRequested())
            {
                return;
            }

            try
            {
                RemoveCacheDirectory();
            }
            finally
            {
                RemoveClearBrowserCacheFlag();
            }
        }

        private static bool CheckIfClearBrowserCacheRequested()
        {
            var settings = new Settings();
            if (!settings.ExistSetting(ClearBrowserCacheSettingsPath))
            {
                return false;
            }

            return settings.GetBoolSetting(ClearBrowserCacheSettingsPath, Settings.StorageType.eST_USER);

        }

        private static void RemoveClearBrowserCacheFlag()
        {
            var settings = new Settings();
            if (!settings.ExistSetting(ClearBrowserCacheSettingsPath))
            {
                return;
            }
            settings.SetBoolSetting(ClearBrowserCacheSettingsPath, false, Settings.StorageType.eST_USER);
        }

        private static void RemoveCacheDirectory()
        {
            var cachePath = GetCefCachePath();

            if (!Directory.Exists(cachePath))
            {
                return;
            }

            var oldCachePath = cachePath + "_OLD_" + DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss-ff");
            try
            {
                Directory.Move(cachePath, oldCachePath);
            }
            catch (Exception ex)
            {
                WebControlHelper.FixMessage("WebControlCacheHelper: Cannot move browser data directory from " + cachePath + " to " + oldCachePath + ". Reason: " + ex.Message, MessageLevel.eL_DEBUG);
                WebControlHelper.FixMessage(WebControlHelper.Resources.ClearBrowserCacheError, MessageLevel.eL_ERROR);
                return;
            }

            WebControlHelper.FixMessage(WebControlHelper.Resources.ClearBrowserCacheSucess, MessageLevel.eL_INFO);

            try
            {
                //Ignore any errors – we don't want to block the start of the application: it could be still running, or the cache could be locked
                Directory.Delete(oldCachePath, recursive: true);
            }
            catch (Exception ex)
            {
                WebControlHelper.FixMessage("Cannot remove old browser data directory " + oldCachePath + ". Reason: " + ex.Message, MessageLevel.eL_WARNING);

            }

        }
    }
}
