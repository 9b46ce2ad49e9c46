/*
 * Runs a batch job without UI: after a licence check it parses the parameter text, opens or reuses
 * the named macro library, makes it the current macro project and hands the parsed parameters to a
 * JavaScript entry point in an offscreen browser. Exceptions from these steps are caught and
 * reported as messages, after which the static silent-mode flag and the macro export mode are
 * reset. The macro library is closed afterwards only if this run opened it.
 */
using System;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Eplan.ECBridge;
using Quadato.IxmeZo.EC.UI;
using System.Collections.Generic;

namespace Quadato.IxmeZo.EC
{
    public class BatchRunner
    {
        /// <summary>
        /// Set at the start of ExecuteProjectBuilder and cleared after its exception handling.
        /// </summary>
        public static bool IsSilentModeRunning;

        public static void ExecuteProjectBuilder(string parameters)
        {
            IsSilentModeRunning = true;

            Project project = null;
            bool bProjectWasOpen = false;

            try
            {
                XEcTLicenseManager lic = new XEcTLicenseManager();
                if (!lic.CheckModuleLicense(Quadato.EC.Contracts.Common.EModuleType.emtSilentMode))
                {
                    throw new BaseException(XEcResstringProvider.GetErrLicSilentmode(), MessageLevel.Error);
                }

                var browserParameters = new BatchParameterDictionaryOnPremise();
                browserParameters.ParseParameters(parameters);

                // Both out values are filled before SetCurrentMacroProject can throw, so if a
                // non-macro project is rejected, the cleanup below still closes one this run
                // opened.
                GetMacroLibrary(browserParameters.MacroLibrary, out project, out bProjectWasOpen);
                SetCurrentMacroProject(project, browserParameters.MacroLibrary);

                var browserConfiguration = BrowserRepository.GetBrowserConfiguration("ConfiguratorUI");
                using (var offscreenBrowserCallOnPremise = new OffscreenBrowserCallOnPremise())
                {
                    offscreenBrowserCallOnPremise.RunOffscreenJs(
                        BrowserUtility.GetDefaultUrl(browserConfiguration, "ConfiguratorUI"),
                        "silentMode.entryPoint", browserParameters);
                }

            }
            catch (BaseException ex)
            {
                ex.FixMessage();
            }
            catch (Exception ex)
            {
                new BaseException(ex.Message, MessageLevel.Error).FixMessage();
            }
            IsSilentModeRunning = false;
            // Restores the static export mode that an exportallmacros parameter may have changed
            // during parsing.
            XEcTMacroDataProvider.ExportMode = XEcTMacroDataProvider.TExportMode.emDoNotExportMacros;
            if ((!bProjectWasOpen) && (project != null))
            {
                project.Close();
            }
        }

        private static void SetCurrentMacroProject(Project project, string library)
        {
            // A project that opened but is not a macro project is rejected, with the library name
            // in the message.
            if (project.TypeOfProject != Project.ProjectType.Macro)
            {
                throw new BaseException(XEcResstringProvider.GetPrjtypeNotMacroMessage().Replace("%1", library), MessageLevel.Error);
            }
            XEcProjectManager.Instance.CurrentMacroProjectId = (ushort)project.DatabaseIdentifier;
        }

        private static Dictionary<string, string> CreateParameterDictionary(string parameters)
        {
            var dictParameters = new Dictionary<string, string>();
            var arrParameterLines = parameters.Split('\n');
            for (var i = 0; i < arrParameterLines.Length - 1; i += 2)
            {
                // Alternating lines become lowercased names and values as in ParseParameters but
                // without special handling; a trailing unpaired line is dropped and a duplicate
                // name throws.
                dictParameters.Add(arrParameterLines[i].ToLower(), arrParameterLines[i + 1]);
            }
            return dictParameters;
        }

        private static void GetMacroLibrary(string library, out Project project, out bool bProjectWasOpen)
        {
            ProjectManager projectManager = new ProjectManager();
            projectManager.LockProjectByDefault = false;

            project = projectManager.GetProject(library);
            // A project found already open is left open after the run.
            bProjectWasOpen = (project != null);

            if (!bProjectWasOpen)
            {
                project = projectManager.OpenProject(library, ProjectManager.OpenMode.OpenForMacroLibrary);
            }

            if (project == null)
            {
                throw new BaseException(XEcResstringProvider.GetPrjOpenFailedMessage().Replace("%1", library), MessageLevel.Error);
            }
        }
    }
}
