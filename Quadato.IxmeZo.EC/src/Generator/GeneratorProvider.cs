/*
 * Entry point for generating projects and exporting macros. Each call raises a static counter for
 * its duration so that IsGeneratorRunning reports activity. Generate resolves the project, copies
 * the instruction file into the project's .edb folder and hands that copy to EvriLia with
 * the configurator's current dispatcher. Failures are reported as messages rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Quadato.DorvaLix.Base;
using Quadato.EC.Contracts.Generator;

namespace Quadato.IxmeZo.EC.Generator
{
    class GeneratorProvider : IGeneratorProvider
    {
        #region Attributes

        private static int _nImportCounter;

        #endregion

        #region Methods

        public static bool IsGeneratorRunning()
        {
            return (_nImportCounter > 0);
        }

        public string Generate(string targetProjectName, string xmlfile)
        {
            string result = string.Empty;
            IEplanPathUtils pathUtils = new EplanPathUtils();

            // Every Exception is caught below, so the decrement after the catch is reached and the
            // counter returns to its earlier value.
            _nImportCounter++;
            try
            {            
                PreConditionChecks();
                string projectPath = pathUtils.GetProjectFullPath(targetProjectName);
                // Example: ...\Demo.elk becomes ...\Demo.edb, and ...\Demo also becomes
                // ...\Demo.edb. The result is used as a directory.
                string strESFProjectPath = projectPath.EndsWith(".elk", StringComparison.OrdinalIgnoreCase) || projectPath.EndsWith(".ell", StringComparison.OrdinalIgnoreCase)
                                           ? Path.ChangeExtension(projectPath, "edb")
                                           : projectPath + ".edb";
                string filename = Path.GetFileName(xmlfile);
                string generatedPath = Path.Combine(strESFProjectPath, filename ?? string.Empty);
                var generator = new EvriLia(WebViewConfiguratorDispatcher.CurrentDispatcher);
                if(!Directory.Exists(strESFProjectPath))
                    Directory.CreateDirectory(strESFProjectPath);
                // An earlier copy with the same file name is overwritten, and generation reads the
                // copy, not the original.
                File.Copy(xmlfile, generatedPath, true);
                generator.Generate(generatedPath, false);
            }
            catch (Exception exc)
            {
                // The message is returned to the caller in every case but shown to the user only
                // outside silent mode. An empty string means success.
                result = exc.Message;
                if (!BatchRunner.IsSilentModeRunning)
                {
                    new BaseException(exc.Message, MessageLevel.Error).FixMessage();
                }
            }
            finally
            {
                ((IDisposable)pathUtils).Dispose();
            }
            _nImportCounter--;
            return result;
        }

        public void ExportMacrosToFiles(IList<IMacroCommunicationObject> macros)
        {
            _nImportCounter++;
            try
            {
                if (WebViewConfiguratorDispatcher.CurrentDispatcher != null)
                    WebViewConfiguratorDispatcher.CurrentDispatcher
                                                 .Invoke(() =>
                                                 {
                                                     XEcTMacroDataProvider.ExportMacrosFromMacroProject(macros);
                                                 });
                else
                    XEcTMacroDataProvider.ExportMacrosFromMacroProject(macros);
            }
            catch (Exception exc)
            {
                new BaseException(exc.Message, MessageLevel.Error).FixMessage();
            }

            _nImportCounter--;
        }

        private static void PreConditionChecks()
        {
            // Generation is refused only when the web view was initialised but has no current
            // dispatcher. Otherwise EvriLia receives CurrentDispatcher, and when that is
            // null it runs on the calling thread.
            if (WebViewConfiguratorDispatcher.IsInitialized && (WebViewConfiguratorDispatcher.CurrentDispatcher == null))
                throw new Exception("Web view for Configurator was not initialized. Generation is aborted.");
        }

        #endregion
    }
}
