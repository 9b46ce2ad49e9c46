// Strongly typed access to the string resources in Resources.resx.
namespace LorroVo.Utils.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("LorroVo.Utils.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ChecksumFailed
        {
            get { return ResourceManager.GetString("ChecksumFailed", resourceCulture); }
        }

        internal static string DocumentText
        {
            get { return ResourceManager.GetString("DocumentText", resourceCulture); }
        }

        internal static string DownloadAndIntegrateFiles
        {
            get { return ResourceManager.GetString("DownloadAndIntegrateFiles", resourceCulture); }
        }

        internal static string DownloadFiles
        {
            get { return ResourceManager.GetString("DownloadFiles", resourceCulture); }
        }

        internal static string DownloadingFileX
        {
            get { return ResourceManager.GetString("DownloadingFileX", resourceCulture); }
        }

        internal static string ErrorTitle
        {
            get { return ResourceManager.GetString("ErrorTitle", resourceCulture); }
        }

        internal static string FileAlreadyExists
        {
            get { return ResourceManager.GetString("FileAlreadyExists", resourceCulture); }
        }

        internal static string FileAlreadyExistsButOlder
        {
            get { return ResourceManager.GetString("FileAlreadyExistsButOlder", resourceCulture); }
        }

        internal static string FileExistsOverwriteFile
        {
            get { return ResourceManager.GetString("FileExistsOverwriteFile", resourceCulture); }
        }

        internal static string FunctionOnlyWithOpenProjectEM
        {
            get { return ResourceManager.GetString("FunctionOnlyWithOpenProjectEM", resourceCulture); }
        }

        internal static string GrafikMacroText
        {
            get { return ResourceManager.GetString("GrafikMacroText", resourceCulture); }
        }

        internal static string IDS_DOWNLOADED_FILE_INFO
        {
            get { return ResourceManager.GetString("IDS_DOWNLOADED_FILE_INFO", resourceCulture); }
        }

        internal static string IDS_DOWNLOADER_START
        {
            get { return ResourceManager.GetString("IDS_DOWNLOADER_START", resourceCulture); }
        }

        internal static string IDS_DOWNLOAD_FINISHED
        {
            get { return ResourceManager.GetString("IDS_DOWNLOAD_FINISHED", resourceCulture); }
        }

        internal static string IDS_DOWNLOAD_FINISHED_ONLY_ERRORS
        {
            get { return ResourceManager.GetString("IDS_DOWNLOAD_FINISHED_ONLY_ERRORS", resourceCulture); }
        }

        internal static string IDS_DOWNLOAD_FINISHED_WITH_ERRORS
        {
            get { return ResourceManager.GetString("IDS_DOWNLOAD_FINISHED_WITH_ERRORS", resourceCulture); }
        }

        internal static string IDS_DOWNLOAD_PAUSED
        {
            get { return ResourceManager.GetString("IDS_DOWNLOAD_PAUSED", resourceCulture); }
        }

        internal static string IDS_DOWNLOAD_STATUS
        {
            get { return ResourceManager.GetString("IDS_DOWNLOAD_STATUS", resourceCulture); }
        }

        internal static string IDS_ERR_MANIFEST_EMPTY
        {
            get { return ResourceManager.GetString("IDS_ERR_MANIFEST_EMPTY", resourceCulture); }
        }

        internal static string IDS_ERR_MANIFEST_PACKAGE_EMPTY
        {
            get { return ResourceManager.GetString("IDS_ERR_MANIFEST_PACKAGE_EMPTY", resourceCulture); }
        }

        internal static string IDS_ERR_NO_MANIFEST
        {
            get { return ResourceManager.GetString("IDS_ERR_NO_MANIFEST", resourceCulture); }
        }

        internal static string IDS_ERR_NO_MANIFEST_PACKAGES
        {
            get { return ResourceManager.GetString("IDS_ERR_NO_MANIFEST_PACKAGES", resourceCulture); }
        }

        internal static string IDS_NO_INTERNET_CONNECTION
        {
            get { return ResourceManager.GetString("IDS_NO_INTERNET_CONNECTION", resourceCulture); }
        }

        internal static string IDS_WARNING_EMPTY_PACKAGE
        {
            get { return ResourceManager.GetString("IDS_WARNING_EMPTY_PACKAGE", resourceCulture); }
        }

        internal static string ImportPart
        {
            get { return ResourceManager.GetString("ImportPart", resourceCulture); }
        }

        internal static string IntegrateFileX
        {
            get { return ResourceManager.GetString("IntegrateFileX", resourceCulture); }
        }

        internal static string IntegrateFiles
        {
            get { return ResourceManager.GetString("IntegrateFiles", resourceCulture); }
        }

        internal static string KonturenText
        {
            get { return ResourceManager.GetString("KonturenText", resourceCulture); }
        }

        internal static string LoadingConfigXFailedD
        {
            get { return ResourceManager.GetString("LoadingConfigXFailedD", resourceCulture); }
        }

        internal static string Macro3dText
        {
            get { return ResourceManager.GetString("Macro3dText", resourceCulture); }
        }

        internal static string MacroText
        {
            get { return ResourceManager.GetString("MacroText", resourceCulture); }
        }

        internal static string ManifestContainsNotPartXEM
        {
            get { return ResourceManager.GetString("ManifestContainsNotPartXEM", resourceCulture); }
        }

        internal static string NoLocalFile
        {
            get { return ResourceManager.GetString("NoLocalFile", resourceCulture); }
        }

        internal static string PartxmlText
        {
            get { return ResourceManager.GetString("PartxmlText", resourceCulture); }
        }

        internal static string PictureText
        {
            get { return ResourceManager.GetString("PictureText", resourceCulture); }
        }

        internal static string ProjectText
        {
            get { return ResourceManager.GetString("ProjectText", resourceCulture); }
        }
    }
}
