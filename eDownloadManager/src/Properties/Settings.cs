/*
 * The program's settings: the folders and the chosen mode are kept per user, the download source,
 * its query parameters ({0} id, {1} version), the version filter and the debug level come from the
 * application's configuration.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace eDownloadManager.Properties
{
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized.
        /// Default hands out this one shared instance.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default { get { return defaultInstance; } }

        /// <summary>
        /// User-scoped settings have setters and are kept per user. Application-scoped ones below
        /// expose only getters and come from the application's configuration, using the attribute's
        /// default when the configuration omits them.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string DownloadFolder { get { return (string)this["DownloadFolder"]; } set { this["DownloadFolder"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string InstallFolder { get { return (string)this["InstallFolder"]; } set { this["InstallFolder"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool CheckForUpdateAtStartup { get { return (bool)this["CheckForUpdateAtStartup"]; } set { this["CheckForUpdateAtStartup"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool UseLocalDownloadFolder { get { return (bool)this["UseLocalDownloadFolder"]; } set { this["UseLocalDownloadFolder"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool NoDownloadFolder { get { return (bool)this["NoDownloadFolder"]; } set { this["NoDownloadFolder"] = value; } }

        [ApplicationScopedSetting, DefaultSettingValue("https://download.example/setup/")]
        public string QuadatoDownloadSource { get { return (string)this["QuadatoDownloadSource"]; } }

        /// <summary>
        /// Filled by string.Format. For example, id "abc" and version "2.9.4" give
        /// "packages.txt?id=abc&amp;version=2.9.4", which is appended to the download source.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("packages.txt?id={0}&version={1}")]
        public string ServerParameters { get { return (string)this["ServerParameters"]; } }

        /// <summary>
        /// The default XML deserializes to an empty StringCollection, so callers get an empty
        /// filter rather than null.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public StringCollection VersionFilter { get { return (StringCollection)this["VersionFilter"]; } }

        /// <summary>
        /// Zero unless the configuration sets another level.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int DebugLevel { get { return (int)this["DebugLevel"]; } }
    }
}
