/*
 * Builds the portal.php links used to talk to the data portal. Each link starts from the base URL
 * setting and adds the action, context, GUI and content languages, the application version and the
 * protocol parameter from Protocol. The context is worked out once and cached in a static field.
 * The nested classes hold the action names and context parameter keys that the action handlers
 * share.
 */
using System;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.System;

namespace Quadato.QuariLio.EData
{
    public class DataPortalUtils
    {
        public const string REGBASE = "EPLAN\\EDP AddOn\\1.1.0";

        /// <summary>
        /// Starts empty. GetContext fills it on its first call and returns the cached value after
        /// that.
        /// </summary>
        private static string m_Context = "";

        public static string GetDataPortalLink()
        {
            string baseUrl = new Settings().GetStringSetting(SettingsPaths.SETTING_BASEURL, 0);
            string version = new EplApplication().Version;
            // "portal.php" is appended straight after the base setting, so that setting must end
            // with a path separator. With the fixed protocol of 1.1, the link ends in
            // "&ev=<version>&edpp=1.1".
            return baseUrl + "portal.php?action=start&context=" + GetContext()
                + "&lang=" + GetGuiLanguage()
                + "&clang=" + GetContentLanguage()
                + "&ev=" + version
                + "&" + Protocol.VersionAsCgiParameter;
        }

        public static string GetUserConfirmPortalLink()
        {
            string baseUrl = new Settings().GetStringSetting(SettingsPaths.SETTING_BASEURL, 0);
            string version = new EplApplication().Version;
            // Unlike the start link, the context here is fixed to "register" and no content
            // language is sent.
            return baseUrl + "portal.php?action=user-confirm&context=register&lang=" + GetGuiLanguage()
                + "&ev=" + version
                + "&" + Protocol.VersionAsCgiParameter;
        }

        public static string GetVersionPortalLink()
        {
            string baseUrl = new Settings().GetStringSetting(SettingsPaths.SETTING_BASEURL, 0);
            string version = new EplApplication().Version;
            // Only the GUI language, the application version and the protocol version go with the
            // getversion action.
            return baseUrl + "portal.php?action=getversion&lang=" + GetGuiLanguage()
                + "&ev=" + version
                + "&" + Protocol.VersionAsCgiParameter;
        }

        public static string GetListLocalPartsLink()
        {
            string baseUrl = new Settings().GetStringSetting(SettingsPaths.SETTING_BASEURL, 0);
            string version = new EplApplication().Version;
            // Uses the same parameters as the start link; only the action differs.
            return baseUrl + "portal.php?action=part-listlocalparts&context=" + GetContext()
                + "&lang=" + GetGuiLanguage()
                + "&clang=" + GetContentLanguage()
                + "&ev=" + version
                + "&" + Protocol.VersionAsCgiParameter;
        }

        public static string GetPartDifferencesLink()
        {
            string baseUrl = new Settings().GetStringSetting(SettingsPaths.SETTING_BASEURL, 0);
            string version = new EplApplication().Version;
            // Uses the same parameters as the start link, with the part-differences action.
            return baseUrl + "portal.php?action=part-differences&context=" + GetContext()
                + "&lang=" + GetGuiLanguage()
                + "&clang=" + GetContentLanguage()
                + "&ev=" + version
                + "&" + Protocol.VersionAsCgiParameter;
        }

        public static string GetUpdatePartsLink()
        {
            string baseUrl = new Settings().GetStringSetting(SettingsPaths.SETTING_BASEURL, 0);
            // This link has no language, version or protocol parameters, only the import action
            // and the fixed manifest value "localparts".
            return baseUrl + "portal.php?action=api-importPart&manifest=localparts";
        }

        public static string GetGuiLanguage()
        {
            return new W3.Utils.EplGuiLanguage().getGuiLanguage();
        }

        public static string GetLoginPortalLink()
        {
            // Returns the bare portal.php address with no query string.
            return new Settings().GetStringSetting(SettingsPaths.SETTING_BASEURL, 0) + "portal.php";
        }

        public static string GetContentLanguage()
        {
            // Reads the displayed translation language setting.
            string language = new Settings().GetStringSetting("USER.TRANSLATE.DISPLAYED_LANGUAGE", 0);
            // Any value other than the "##_##" marker is used as it is. The marker makes the
            // method fall back to the GUI language.
            if (language != "##_##")
            {
                return language;
            }
            return GetGuiLanguage();
        }

        public static string GetContext()
        {
            // The variant is checked only while the cache is empty, so the first result stays for
            // the rest of the process.
            if (m_Context.Length == 0)
            {
                // An application variant of exactly "CPM" gives "cpm"; every other variant gives
                // "sidebar".
                if (new EplApplication().Variant == "CPM")
                {
                    m_Context = "cpm";
                }
                else
                {
                    m_Context = "sidebar";
                }
            }
            return m_Context;
        }

        public static bool IsSlaveServerChecked { get; set; }

        public static string SlaveServer { get; set; }

        /// <summary>
        /// Names of registered actions. Several are the names the handlers in this program give in
        /// OnRegister, and X_DL_ASSIGN_PART_ACTION is the action that the assign-part handler looks
        /// up and runs.
        /// </summary>
        public class Actions
        {
            /// <summary>
            /// Each EqX handler name below is this prefix followed by an api- action name, for
            /// example api-assignPart.
            /// </summary>
            public const string E_DATA_ACTION_EQX_PREP = "EDataActionEqXHandler_";
            public const string X_DATA_PORTAL_NAVIGATOR_TOGGLE = "XDataPortalNavigatorToggle";
            public const string X_DL_INSERT_DEVICE_ACTION = "XDLInsertDeviceAction";
            public const string X_DL_ASSIGN_PART_ACTION = "XEGActionAssignPart";
            public const string X_DL_INSERT_MACRO_ACTION = "XGedStartInteractionAction";
            public const string E_DATA_UPLOAD_FILE_ACTION = "EDataUploadFileAction";
            public const string E_DATA_UPDATE_PARTS_ACTION = "EDataUpdatePartsAction";
            public const string E_DATA_EXTENSION_HANDLER_PART_XML = "EDataExtensionHandler_part_xml";
            public const string E_DATA_ACTION_EQX_HANDLER_PLACE_DEVICE = "EDataActionEqXHandler_api-placeDevice";
            public const string E_DATA_ACTION_EQX_HANDLER_PLACE_MACRO = "EDataActionEqXHandler_api-placeMacro";
            public const string E_DATA_ACTION_EQX_HANDLER_IMPORT_PART = "EDataActionEqXHandler_api-importPart";
            public const string E_DATA_ACTION_EQX_HANDLER_IMPORT_DEVICELIST = "EDataActionEqXHandler_api-importDeviceList";
            public const string E_DATA_ACTION_EQX_HANDLER_OPEN_SETTINGS = "EDataActionEqXHandler_api-openSettings";
            public const string E_DATA_ACTION_EQX_HANDLER_ASSIGN_PART = "EDataActionEqXHandler_api-assignPart";
            public const string E_DATA_ACTION_EQX_HANDLER_START_LOCALPARTCHECK = "EDataActionEqXHandler_api-startlocalpartcheck";
            public const string E_DATA_ACTION_EQX_HANDLER_SKIP_LOCALPARTCHECK = "EDataActionEqXHandler_api-skiplocalpartcheck";
            public const string E_DATA_ACTION_EQX_HANDLER_SHOW_DIFFS = "EDataActionEqXHandler_api-showdiffs";
        }

        /// <summary>
        /// Parameter keys for action contexts. "Link" and "Result" are the keys the handlers read
        /// and write.
        /// </summary>
        public class ApiSymbols
        {
            public const string CAPTION = "Caption";
            public const string LINK = "Link";
            public const string RESULT = "Result";
            public const string TARGET_FRAME = "TargetFrame";
            public const string HEADER = "Header";
            public const string PART_NR = "PartNr";
            public const string PART_VARIANT = "PartVariant";
            public const string NAME = "Name";
            public const string FILENAME = "filename";
            public const string VARIANT = "variant";
            public const string MacroFuncType = "MacroFuncType";
        }
    }
}
