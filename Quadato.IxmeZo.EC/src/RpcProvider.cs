/*
 * Serves text-based calls from a browser-hosted UI: CallAction splits each call into an action
 * name and a parameter string and routes it to a private handler that returns a string. Actions
 * touching projects, file dialogs or the command line run synchronously on the dispatcher's
 * thread, with the result captured by the lambda; the rest run on the calling thread.
 * Project-scoped settings and translations use the current macro project from XEcProjectManager.
 * The stored PAT setting is encrypted on write, decrypted on read and checked online before a
 * generator run.
 */
using System;
using Eplan.ECBridge;
using Quadato.IxmeZo.EC.UI;
using System.Windows.Input;
using System.Windows.Threading;
using Quadato.EC.Contracts.Common;
using System.Collections.Generic;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.IxmeZo.EC.DispatchingHelper;

namespace Quadato.IxmeZo.EC
{
    public partial class RpcProvider : IRpcProvider
    {
        /// <summary>
        /// TranslateText runs its work inline when this is null, while the other dispatched actions
        /// call Invoke on it directly.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        public RpcProvider(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Calls an action.
        /// </summary>
        /// <param name="action">Action name, followed by a space and the parameters of the action.</param>
        public string CallAction(string action)
        {
            string result;

            // Only the first space separates name from parameters, e.g. "GetSetting USER.A.B 1"
            // gives name "GetSetting" and parameters "USER.A.B 1".
            int indexOfFirstSpace = action.IndexOf(" ", StringComparison.InvariantCulture);
            string actionName;
            string parameters;
            if (indexOfFirstSpace != -1)
            {
                actionName = action.Substring(0, indexOfFirstSpace);
                parameters = action.Substring(indexOfFirstSpace + 1);
            }
            else
            {
                actionName = action;
                parameters = string.Empty;
            }
            // An unrecognised action name falls through every branch and returns null.
            result = null;

            // Action names match case-insensitively.
            if (string.Compare(actionName, "GetSetting", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = GetSetting(parameters);
            }
            else if (string.Compare(actionName, "SetStringSetting", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = SetStringSetting(parameters);
            }
            else if (string.Compare(actionName, "TranslateText", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = TranslateText(parameters, false);
            }
            else if (string.Compare(actionName, "TranslateTextFromGuiLang", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = TranslateText(parameters, true);
            }
            else if (string.Compare(actionName, "ImportStringIntoDictionary", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = ImportStringIntoDictionary(parameters);
            }
            else if (string.Compare(actionName, "GetHelpUrl", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = Utility.GetHelpUrl();
            }
            else if (string.Compare(actionName, "CloseProject", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Invoke blocks until the lambda has run on the dispatcher thread, so result is
                // assigned before the return below.
                _ = _dispatcher.Invoke(() => result = CloseProject(parameters));
            }
            else if (string.Compare(actionName, "CloseAllProjects", StringComparison.OrdinalIgnoreCase) == 0)
            {
                _ = _dispatcher.Invoke(() => result = CloseAllProjects());
            }
            else if (string.Compare(actionName, "IsEducationVersion", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // This action answers "1" or "0", whereas the project actions return "True" or
                // "False" from bool.ToString.
                result = XEcTLicenseManager.IsEducationLicense() ? "1" : "0";
            }
            else if (string.Compare(actionName, "GetKey", StringComparison.OrdinalIgnoreCase) == 0)
            {
                XEcEduKeyProvider helper = new XEcEduKeyProvider();
                result = helper.GetKey();
            }
            else if (string.Compare(actionName, "GetSelectedMacroVariants", StringComparison.OrdinalIgnoreCase) == 0)
            {
                _ = _dispatcher.Invoke(() => result = GetSelectedMacroVariants());
            }
            else if (string.Compare(actionName, "OpenProject", StringComparison.OrdinalIgnoreCase) == 0)
            {
                _ = _dispatcher.Invoke(() => result = OpenProject(parameters));
            }
            else if (string.Compare(actionName, "CreateProject", StringComparison.OrdinalIgnoreCase) == 0)
            {
                _ = _dispatcher.Invoke(() => result = CreateProject(parameters));
            }
            else if (string.Compare(actionName, "RestoreProjectIntoDirectoryFromArchive", StringComparison.OrdinalIgnoreCase) == 0)
            {
                _ = _dispatcher.Invoke(() => result = RestoreProjectIntoDirectoryFromArchive(parameters));
            }
            else if (string.Compare(actionName, "SelectFolder", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = SelectFolder(parameters);
            }
            else if (string.Compare(actionName, "SelectFile", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = SelectFile(parameters);
            }
            else if (string.Compare(actionName, "GetUiLanguage", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = GetUiLanguage();
            }
            else if (string.Compare(actionName, "IsActionAvailable", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = IsActionAvailable(parameters);
            }
            else if (string.Compare(actionName, "ExecuteCommandLine", StringComparison.OrdinalIgnoreCase) == 0)
            {
                _ = _dispatcher.Invoke(() => result = ExecuteCommandLine(parameters));
            }
            else if (string.Compare(actionName, "AddSystemMessage", StringComparison.OrdinalIgnoreCase) == 0)
            { 
                result = AddSystemMessage(parameters);
            }
            else if (string.Compare(actionName, "CallGenerator", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = CallGenerator(parameters);
            }
            return result;
        }

        private string SelectFile(string parameters)
        {
            string result = string.Empty;
            var dictParameters = Eplan.ECBridge.XEcCommandLineHelper.ParseCommandline(parameters.Trim());
            string defaultFolder = GetOptionalParameter(dictParameters, "default");
            string defaultFile = GetOptionalParameter(dictParameters, "selectedfile");
            // A missing filetypes parameter throws ArgumentException out of CallAction; the two
            // optional ones default to empty strings.
            string extensions = GetMandatoryParameter(dictParameters, "filetypes");

            _ = _dispatcher.Invoke(() => result = XEcDecisionHelper.SelectFile(defaultFolder, extensions, defaultFile));   // this action needs in any case the main thread of the application
            return result;
        }

        /// <summary>
        /// The parameter name is substituted for "%1" in the localized missing-parameter message.
        /// </summary>
        private static string GetMandatoryParameter(Dictionary<string, string> dictParameters, string parameterName)
        {
            string result;
            if (!dictParameters.TryGetValue(parameterName, out result))
            {
                throw new ArgumentException(XEcResstringProvider.GetErrMissingParameter().Replace("%1", parameterName));
            }
            return result;
        }

        private static string GetOptionalParameter(Dictionary<string, string> dictParameters, string parameterName)
        {
            string result;
            if (!dictParameters.TryGetValue(parameterName, out result))
            {
                result = string.Empty;
            }
            return result;
        }

        private string SelectFolder(string parameters)
        {
            string result = string.Empty;
            var dictParameters = Eplan.ECBridge.XEcCommandLineHelper.ParseCommandline(parameters.Trim());
            string defaultFolder = GetOptionalParameter(dictParameters, "default");
            _dispatcher.Invoke(() =>
            {
                // The cast gives null unless a browser control holds keyboard focus, and the
                // dialog then gets a null title.
                var eventSource = Keyboard.FocusedElement as ECBrowserControl;
                result = XEcDecisionHelper.SelectFolder(defaultFolder, eventSource?.CoreWebView2.DocumentTitle);   // this action needs in any case the main thread of the application
            });
            return result;
        }

        private string CloseAllProjects()
        {
            bool succeeded = true;
            try
            {
                // Projects are closed one by one; the first failure stops the loop and reports
                // "False", while projects closed before it stay closed.
                Project[] projects = GetOpenedProjects();
                foreach (Project project in projects)
                {
                    project.Close();
                }
            }
            catch (Exception)
            {
                succeeded = false;
            }
            return succeeded.ToString();
        }

        private static Project[] GetOpenedProjects()
        {
            ProjectManager projectManager = new ProjectManager();
            projectManager.LockProjectByDefault = false;
            return projectManager.OpenProjects;
        }

        private static string CloseProject(string projectFullPath)
        {
            bool succeeded = true;
            try
            {
                Project[] projects = GetOpenedProjects();
                // Normalising the path lets relative input match the stored link file path; an
                // invalid path throws and is reported as "False".
                string Path = System.IO.Path.GetFullPath(projectFullPath);

                foreach (Project project in projects)
                {
                    // Only the first matching project is closed, and no match at all still reports
                    // "True".
                    if (string.Compare(project.ProjectLinkFilePath, Path, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        project.Close();
                        break;
                    }
                }
            }
            catch (Exception)
            {
                succeeded = false;
            }
            return succeeded.ToString();
        }

        private static string OpenProject(string parameters)
        {
            var dictParameters = Eplan.ECBridge.XEcCommandLineHelper.ParseCommandline(parameters.Trim());
            string location = GetMandatoryParameter(dictParameters, "projectfullname");
            XEcTProjectService service = new XEcTProjectService();
            // The open result comes back as "True" or "False"; a missing projectfullname throws
            // instead.
            bool succeeded = service.OpenProject(location);
            return succeeded.ToString();
        }

        private static string CreateProject(string parameters)
        {
            var dictParameters = Eplan.ECBridge.XEcCommandLineHelper.ParseCommandline(parameters.Trim());            
            string projectFullname = GetMandatoryParameter(dictParameters, "projectfullname");
            string projectTemplate = GetMandatoryParameter(dictParameters, "projecttemplate");
            XEcTProjectService service = new XEcTProjectService();
            bool succeeded = service.createProject(projectFullname, projectTemplate);
            return succeeded.ToString();
        }

        private static string RestoreProjectIntoDirectoryFromArchive(string parameters)
        {
            var dictParameters = Eplan.ECBridge.XEcCommandLineHelper.ParseCommandline(parameters.Trim());
            string projectName = GetMandatoryParameter(dictParameters, "projectname");
            string projectDir = GetMandatoryParameter(dictParameters, "projectdir");
            string projectArchive = GetMandatoryParameter(dictParameters, "projectarchive");
            XEcTProjectService service = new XEcTProjectService();
            // The service's string result is passed back unchanged.
            return service.RestoreProjectIntoDirectoryFromArchive(projectName, projectDir, projectArchive);
        }

        private static string GetSetting(string parameters)
        {
            int indexOfFirstSpace = parameters.IndexOf(" ", StringComparison.InvariantCulture);
            string setting;
            int index = 0;
            if (indexOfFirstSpace != -1)
            {
                setting = parameters.Substring(0, indexOfFirstSpace);
                // TryParse leaves 0 on failure, so "USER.A.B x" reads index 0.
                int.TryParse(parameters.Substring(indexOfFirstSpace + 1), out index);
            }
            else
            {
                setting = parameters;
            }
            // The GUI language is answered from the Languages API instead of the settings store.
            return setting != "USER.SYSTEM.GUI.LANGUAGE" ? GetSetting(setting, index) : GetUiLanguage();
        }

        private static string GetSetting(string settingPath, int index)
        {
            string settingValue;

            // A PROJECT. prefix means the setting lives in the current macro project, whose state
            // is refreshed first if flagged dirty.
            if (settingPath.StartsWith("PROJECT.", StringComparison.OrdinalIgnoreCase))
            {
                if (XEcProjectManager.Instance.ProjectStateDirty)
                {
                    XEcProjectManager.Instance.CheckCurrentProject();
                }
                string macroPrjName = XEcProjectManager.Instance.CurrentMacroProject;
                // A missing macro project or a missing setting yields null rather than an error.
                if (string.IsNullOrEmpty(macroPrjName))
                {
                    return null;
                }
                ProjectManager projectMgr = new ProjectManager();
                projectMgr.LockProjectByDefault = false;
                ProjectSettings prjSettings = new ProjectSettings(projectMgr.GetProject(macroPrjName));
                // Strips the prefix, e.g. "PROJECT.A.B" becomes "A.B".
                string ppSettingPath = settingPath.Substring("PROJECT.".Length);                
                if (!prjSettings.ExistSetting(ppSettingPath))
                {
                    return null;
                }
                settingValue = prjSettings.GetStringSetting(ppSettingPath, index);
            }
            else
            {
                Settings settings = new Settings();
                if (!settings.ExistSetting(settingPath))
                {
                    return null;
                }
                settingValue = settings.GetStringSetting(settingPath, index);
            }

            // Only the PAT setting is stored encrypted, so only it is decrypted after reading.
            if (!IsEncryptedSetting(settingPath))
                return settingValue;

            return XEcSettingsHelper.decryptString(settingValue);

        }

        private static string SetStringSetting(string parameters)
        {
            int indexOfFirstSpace = parameters.IndexOf(" ", StringComparison.InvariantCulture);
            // The value is everything after the first space and may itself contain spaces; with no
            // space an error text is returned instead of throwing.
            if (indexOfFirstSpace == -1)
            {
                return "Invalid parameter count";
            }
            string setting = parameters.Substring(0, indexOfFirstSpace);
            string value = parameters.Substring(indexOfFirstSpace + 1);
            return SetStringSetting(setting, value);
        }

        private static string SetStringSetting(string settingPath, string value)
        {
            // Encrypting before the branch means both the project and the user store receive the
            // encrypted text.
            if (IsEncryptedSetting(settingPath))
                value = XEcSettingsHelper.encryptString(value);

            if (settingPath.StartsWith("PROJECT.", StringComparison.OrdinalIgnoreCase))
            {
                if (XEcProjectManager.Instance.ProjectStateDirty)
                {
                    XEcProjectManager.Instance.CheckCurrentProject();
                }
                string macroPrjName = XEcProjectManager.Instance.CurrentMacroProject;
                if (string.IsNullOrEmpty(macroPrjName))
                {
                    // A missing macro project is reported as returned text, not as an exception.
                    return "Macroproject is missing";
                }
                ProjectManager projectMgr = new ProjectManager();
                projectMgr.LockProjectByDefault = false;
                ProjectSettings prjSettings = new ProjectSettings(projectMgr.GetProject(macroPrjName));
                string ppSettingPath = settingPath.Substring("PROJECT.".Length);
                if (prjSettings.ExistSetting(ppSettingPath))
                {
                    prjSettings.SetStringSetting(ppSettingPath, value);
                }
                else
                {
                    // A new setting is created with the value as its only entry and an empty
                    // second array.
                    prjSettings.AddStringSetting(ppSettingPath, new string[] { value }, new string[] { });
                }
            }
            else
            {
                Settings settings = new Settings();
                if (settings.ExistSetting(settingPath))
                {
                    // An existing user setting is overwritten at index 0 only.
                    settings.SetStringSetting(settingPath, value, 0);
                }
                else
                {
                    settings.AddStringSetting(settingPath, new string[] { value }, new string[] { });
                }
            }
            // An empty string signals success to the caller.
            return string.Empty;
        }

        private string TranslateText(string parameters, bool fromGuiString)
        {
            // Without a current macro project no translation is attempted and null is returned.
            string macroPrjName = XEcProjectManager.Instance.CurrentMacroProject;
            if (string.IsNullOrEmpty(macroPrjName))
            {
                return null;
            }
            ProjectManager projectMgr = new ProjectManager();
            projectMgr.LockProjectByDefault = false;
            Project prj = projectMgr.GetProject(macroPrjName);
            MultiLangString mls = null;
            // Both branches build mls inside a lambda so the same work can run on the dispatcher
            // thread or inline.
            if (fromGuiString)
            {
                Action action = () =>
                {
                    XEcTranslationHelper transHelper = new XEcTranslationHelper();
                    mls = transHelper.TranslateTextFromGuiLanguage(parameters, prj);
                };
                if (_dispatcher != null)
                {
                    _dispatcher.Invoke(action);   // this action needs in any case the main thread of the application
                }
                else
                {
                    action();
                }
            }
            else
            {
                Action action = () =>
                {
                    EplApi.HEServices.Translate translate = new EplApi.HEServices.Translate();
                    mls = translate.TranslateText(parameters, prj);
                };

                if (_dispatcher != null)
                {
                    _dispatcher.Invoke(action);   // this action needs in any case the main thread of the application
                }
                else
                {
                    action();
                }
            }
            return mls.GetAsString();
        }

        private static string ImportStringIntoDictionary(string parameters)
        {
            string macroPrjName = XEcProjectManager.Instance.CurrentMacroProject;
            if (string.IsNullOrEmpty(macroPrjName))
            {
                return null;
            }

            EplApi.HEServices.Translate translate = new EplApi.HEServices.Translate();
            string lang = GetUiLanguage();
            // GetTempFileName creates the file, which CreateLangImportFile overwrites and which is
            // deleted after the import.
            string fileName = System.IO.Path.GetTempFileName();

            // Each line of the parameters becomes one text in the import file, all tagged with the
            // GUI language.
            string[] str = parameters.Split('\n');
            CreateLangImportFile(fileName, lang, str);
            bool succeeded = translate.ImportDatabaseTexts(fileName, "", lang);
            System.IO.File.Delete(fileName);
            if (!succeeded)
            {
                // "1" signals a failed import, an empty string success.
                return "1";
            }
            return string.Empty;
        }

        private static void CreateLangImportFile(string filename, string language, string[] texts)
        {
            System.IO.FileStream fs = null;
            try
            {
                fs = new System.IO.FileStream(filename, System.IO.FileMode.Create);
                using (System.IO.StreamWriter sr = new System.IO.StreamWriter(fs, System.Text.Encoding.UTF8))
                {
                    // Once the writer owns the stream, fs is cleared so finally does not dispose
                    // it a second time; if the StreamWriter constructor throws, finally disposes
                    // the stream instead.
                    fs = null;
                    sr.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                    // numTexts equals the number of lines passed in, empty ones included.
                    sr.WriteLine("<EplanLanguageDbRoot Languages=\"" + language + "\" numTexts=\"" + texts.Length + "\" numTerms=\"0\" numNonTranslate=\"0\">");
                    sr.WriteLine(" <TextSection>");
                    foreach (string text in texts)
                    {
                        sr.WriteLine("  <MT>");
                        // SecurityElement.Escape replaces XML-special characters so arbitrary text
                        // cannot break the element.
                        sr.WriteLine("   <T xml:lang=\"" + language + "\">" + System.Security.SecurityElement.Escape(text) + "</T>");
                        sr.WriteLine("  </MT>");
                    }
                    sr.WriteLine(" </TextSection>");
                    sr.WriteLine(" <TermSection/>");
                    sr.WriteLine(" <NonTranslateSection/>");
                    sr.WriteLine("</EplanLanguageDbRoot>");
                }
            }
            finally
            {
                fs?.Dispose();
            }
        }

        private static string GetSelectedMacroVariants()
        {
            IList<Tuple<Quadato.EC.Contracts.Macro.VariantReference, string>> variants = XEcTMacroDataProvider.GetAllSelectedVariants();
            // Builds one line per selected variant, tab-separated as file name, representation
            // type, variant ID and checksum, joined by newlines with no trailing one; no variants
            // give an empty string.
            string result = string.Empty;
            bool first = true;
            foreach (Tuple<Quadato.EC.Contracts.Macro.VariantReference, string> variant in variants)
            {
                Quadato.EC.Contracts.Macro.VariantReference variantRef = variant.Item1;
                if (first)
                    first = false;
                else
                    result += "\n";
                // The checksum is calculated from the macro file name that each variant refers to.
                string checksum = IxmeZo.EC.DispatchingHelper.MacroChecksumCalc.CalcMacroChecksum(variantRef.MacroReference.FileName);
                result += variantRef.MacroReference.FileName + "\t" + variantRef.RepresentationTypeId.ToString() + "\t" + variantRef.VariantId.ToString() + "\t" + checksum;
            }
            return result;
        }

        private static string GetUiLanguage()
        {
            Languages languages = new Languages();
            return languages.GuiLanguage.GetString();
        }

        private static string IsActionAvailable(string actionname)
        {
            var actionManager = new Quadato.DorvaLix.ApplicationFramework.ActionManager();
            // Reports "True" when the action manager finds an action by that name.
            return (actionManager.FindAction(actionname, true) != null).ToString();
        }

        private static string AddSystemMessage(string parameters)
        {
            string result;
            // The first word is the level and the rest the message, e.g. "Error Disk full" reports
            // "Disk full" at level Error; with no space nothing is reported and an empty string
            // returns.
            int indexOfFirstSpace = parameters.IndexOf(" ", StringComparison.InvariantCulture);
            if (indexOfFirstSpace == -1)
            {
                return string.Empty;
            }
            string level = parameters.Substring(0, indexOfFirstSpace);
            string message = parameters.Substring(indexOfFirstSpace + 1);
            MessageLevel messageLevel;
            // This Enum.TryParse overload is case-sensitive and also accepts numeric values.
            bool ok = Enum.TryParse<MessageLevel>(level, out messageLevel);
            if (!ok)
            {
                result = "Unknown MessageLevel: " + level;
            }
            else
            {
                new BaseException(message, messageLevel).FixMessage();
                result = string.Empty;
            }
            return result;
        }

        private string CallGenerator(string instructionFilePath)
        {
            // Generation runs only after the stored PAT passes the online check; otherwise "False"
            // is returned without calling the generator.
            if (!IsGenerationAllowed())
                return false.ToString();
            Generator.EvriLia generator = new Generator.EvriLia(_dispatcher);
            generator.Generate(instructionFilePath, true);
            return true.ToString();
        }

        private static bool IsGenerationAllowed()
        {
            // GetSetting decrypts the PAT because its path matches IsEncryptedSetting.
            return PatCheck.CheckPat(GetSetting("USER.Eplan@IxmeZo@EC.PAT", 0));
        }

        private static bool IsEncryptedSetting(string setting)
        {
            // The match is exact and case-sensitive, so any other spelling of the path is stored
            // and read as plain text.
            return setting.Equals("USER.Eplan@IxmeZo@EC.PAT");
        }
    }
}
