// Strongly typed access to the string resources in Resources.resx.
namespace Quadato.QuariLio.EData.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("Quadato.QuariLio.EData.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ActionError
        {
            get { return ResourceManager.GetString("ActionError", resourceCulture); }
        }

        internal static string AssignPart
        {
            get { return ResourceManager.GetString("AssignPart", resourceCulture); }
        }

        internal static string CannotFindFileWithResults
        {
            get { return ResourceManager.GetString("CannotFindFileWithResults", resourceCulture); }
        }

        internal static string CannotFindUrlParameter
        {
            get { return ResourceManager.GetString("CannotFindUrlParameter", resourceCulture); }
        }

        internal static string CannotOpenPageWithResults
        {
            get { return ResourceManager.GetString("CannotOpenPageWithResults", resourceCulture); }
        }

        internal static string CannotShowDifferences
        {
            get { return ResourceManager.GetString("CannotShowDifferences", resourceCulture); }
        }

        internal static string Cogineer
        {
            get { return ResourceManager.GetString("Cogineer", resourceCulture); }
        }

        internal static string CollectParts
        {
            get { return ResourceManager.GetString("CollectParts", resourceCulture); }
        }

        internal static string Component
        {
            get { return ResourceManager.GetString("Component", resourceCulture); }
        }

        internal static string ConnectionSuccessful
        {
            get { return ResourceManager.GetString("ConnectionSuccessful", resourceCulture); }
        }

        internal static string ConnectionTest
        {
            get { return ResourceManager.GetString("ConnectionTest", resourceCulture); }
        }

        internal static string DataPortalError
        {
            get { return ResourceManager.GetString("DataPortalError", resourceCulture); }
        }

        internal static string DataProcessing
        {
            get { return ResourceManager.GetString("DataProcessing", resourceCulture); }
        }

        internal static string DetectContainedFiles
        {
            get { return ResourceManager.GetString("DetectContainedFiles", resourceCulture); }
        }

        internal static string DownloadFiles
        {
            get { return ResourceManager.GetString("DownloadFiles", resourceCulture); }
        }

        internal static string DownloadManager
        {
            get { return ResourceManager.GetString("DownloadManager", resourceCulture); }
        }

        internal static string EPulse
        {
            get { return ResourceManager.GetString("EPulse", resourceCulture); }
        }

        internal static string EPulseDataPortal
        {
            get { return ResourceManager.GetString("EPulseDataPortal", resourceCulture); }
        }

        internal static string EView
        {
            get { return ResourceManager.GetString("EView", resourceCulture); }
        }

        internal static string EplanIssue
        {
            get { return ResourceManager.GetString("EplanIssue", resourceCulture); }
        }

        internal static string EplanIssueData
        {
            get { return ResourceManager.GetString("EplanIssueData", resourceCulture); }
        }

        internal static string EplanMasterdata
        {
            get { return ResourceManager.GetString("EplanMasterdata", resourceCulture); }
        }

        internal static string Error
        {
            get { return ResourceManager.GetString("Error", resourceCulture); }
        }

        internal static string ErrorImportDevice
        {
            get { return ResourceManager.GetString("ErrorImportDevice", resourceCulture); }
        }

        internal static string FileName
        {
            get { return ResourceManager.GetString("FileName", resourceCulture); }
        }

        internal static string FileStatus
        {
            get { return ResourceManager.GetString("FileStatus", resourceCulture); }
        }

        internal static string FileType
        {
            get { return ResourceManager.GetString("FileType", resourceCulture); }
        }

        internal static string FileUpload
        {
            get { return ResourceManager.GetString("FileUpload", resourceCulture); }
        }

        internal static string FileUploadFiled
        {
            get { return ResourceManager.GetString("FileUploadFiled", resourceCulture); }
        }

        internal static string HandleRequestImportFailed
        {
            get { return ResourceManager.GetString("HandleRequestImportFailed", resourceCulture); }
        }

        internal static string ImportConfigDialogTitle
        {
            get { return ResourceManager.GetString("ImportConfigDialogTitle", resourceCulture); }
        }

        internal static string ImportDeviceList
        {
            get { return ResourceManager.GetString("ImportDeviceList", resourceCulture); }
        }

        internal static string ImportParts
        {
            get { return ResourceManager.GetString("ImportParts", resourceCulture); }
        }

        internal static string ImportToPartsDatabaseFailed
        {
            get { return ResourceManager.GetString("ImportToPartsDatabaseFailed", resourceCulture); }
        }

        internal static string Initalization
        {
            get { return ResourceManager.GetString("Initalization", resourceCulture); }
        }

        internal static string InsertMacro
        {
            get { return ResourceManager.GetString("InsertMacro", resourceCulture); }
        }

        internal static string IntegrateFiles
        {
            get { return ResourceManager.GetString("IntegrateFiles", resourceCulture); }
        }

        internal static string InvalidActionParameterName
        {
            get { return ResourceManager.GetString("InvalidActionParameterName", resourceCulture); }
        }

        internal static string InvalidQueryInURL
        {
            get { return ResourceManager.GetString("InvalidQueryInURL", resourceCulture); }
        }

        internal static string LoginFailed
        {
            get { return ResourceManager.GetString("LoginFailed", resourceCulture); }
        }

        internal static string LoginFailedDueToNetworkErrorX
        {
            get { return ResourceManager.GetString("LoginFailedDueToNetworkErrorX", resourceCulture); }
        }

        internal static string MissingPartsDatabase
        {
            get { return ResourceManager.GetString("MissingPartsDatabase", resourceCulture); }
        }

        internal static string NoInternetConnection
        {
            get { return ResourceManager.GetString("NoInternetConnection", resourceCulture); }
        }

        internal static string NoPageInGraphicalEditor
        {
            get { return ResourceManager.GetString("NoPageInGraphicalEditor", resourceCulture); }
        }

        internal static string NoProject
        {
            get { return ResourceManager.GetString("NoProject", resourceCulture); }
        }

        internal static string OnlineHelp
        {
            get { return ResourceManager.GetString("OnlineHelp", resourceCulture); }
        }

        internal static string PartCompare
        {
            get { return ResourceManager.GetString("PartCompare", resourceCulture); }
        }

        internal static string PartCompareActionFailed
        {
            get { return ResourceManager.GetString("PartCompareActionFailed", resourceCulture); }
        }

        internal static string PartCompareChecksumFailed
        {
            get { return ResourceManager.GetString("PartCompareChecksumFailed", resourceCulture); }
        }

        internal static string PartNotFoundInDB
        {
            get { return ResourceManager.GetString("PartNotFoundInDB", resourceCulture); }
        }

        internal static string PlaceDeviceNotPossible
        {
            get { return ResourceManager.GetString("PlaceDeviceNotPossible", resourceCulture); }
        }

        internal static string PlaceDeviceTitle
        {
            get { return ResourceManager.GetString("PlaceDeviceTitle", resourceCulture); }
        }

        internal static string ProjectReadOnly
        {
            get { return ResourceManager.GetString("ProjectReadOnly", resourceCulture); }
        }

        internal static string ScriptMustStartWithHTTP
        {
            get { return ResourceManager.GetString("ScriptMustStartWithHTTP", resourceCulture); }
        }

        internal static string SendParts
        {
            get { return ResourceManager.GetString("SendParts", resourceCulture); }
        }

        internal static string SettingsClearBrowserCacheDeciderText
        {
            get { return ResourceManager.GetString("SettingsClearBrowserCacheDeciderText", resourceCulture); }
        }

        internal static string SettingsClearBrowserCacheDeciderTitle
        {
            get { return ResourceManager.GetString("SettingsClearBrowserCacheDeciderTitle", resourceCulture); }
        }

        internal static string SettingsDDDTitle
        {
            get { return ResourceManager.GetString("SettingsDDDTitle", resourceCulture); }
        }

        internal static string SettingsDialogTitle
        {
            get { return ResourceManager.GetString("SettingsDialogTitle", resourceCulture); }
        }

        internal static string SettingsOK
        {
            get { return ResourceManager.GetString("SettingsOK", resourceCulture); }
        }

        internal static string SettingsProxyAddressBad
        {
            get { return ResourceManager.GetString("SettingsProxyAddressBad", resourceCulture); }
        }

        internal static string SettingsProxyAddressEmpty
        {
            get { return ResourceManager.GetString("SettingsProxyAddressEmpty", resourceCulture); }
        }

        internal static string SettingsProxyBad
        {
            get { return ResourceManager.GetString("SettingsProxyBad", resourceCulture); }
        }

        internal static string SettingsProxyChanged
        {
            get { return ResourceManager.GetString("SettingsProxyChanged", resourceCulture); }
        }

        internal static string SettingsProxyPortBad
        {
            get { return ResourceManager.GetString("SettingsProxyPortBad", resourceCulture); }
        }

        internal static string SettingsProxyPortEmpty
        {
            get { return ResourceManager.GetString("SettingsProxyPortEmpty", resourceCulture); }
        }

        internal static string ShowDifferences
        {
            get { return ResourceManager.GetString("ShowDifferences", resourceCulture); }
        }

        internal static string UnknownError
        {
            get { return ResourceManager.GetString("UnknownError", resourceCulture); }
        }

        internal static string UpdateViaDataPortal
        {
            get { return ResourceManager.GetString("UpdateViaDataPortal", resourceCulture); }
        }

        internal static string UserExperience
        {
            get { return ResourceManager.GetString("UserExperience", resourceCulture); }
        }
    }
}
