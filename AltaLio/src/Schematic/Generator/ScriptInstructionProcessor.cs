/*
 * Runs a script file against a project through the command line interpreter's ExecuteScript
 * action, passing the script path and project path as the ScriptFile and ProjectName parameters.
 * Process logs SCRIPT_NOT_FOUND when either path is empty or the file doesn't exist, and
 * SCRIPT_EXECUTION_FAILED when Execute returns false.
 */
using Quadato.DorvaLix.ApplicationFramework;
using System.IO;

namespace AltaLio.Schematic.Generator
{
    internal class ScriptInstructionProcessor : ITypicalInstructionProcessor
    {
        private string _fullProjPath;
        private IGenerationInfoManager _generationInfoManager;
        private string _scriptPath;

        public ScriptInstructionProcessor(string scriptFileName, string fullProjPath, IGenerationInfoManager generationInfoManager)
        {
            _scriptPath = scriptFileName;
            _fullProjPath = fullProjPath;
            _generationInfoManager = generationInfoManager;
        }

        public string ActionText()
        {
            // Only the file-name part of the script path appears in the action text.
            return string.Format(ResourcesUtilities.Strings.IDS_EECONE_ACTION_TEXT_SCRIPT, Path.GetFileName(_scriptPath));
        }

        public void Process()
        {
            if (!string.IsNullOrEmpty(_scriptPath) && !string.IsNullOrEmpty(_fullProjPath) && File.Exists(_scriptPath))
            {
                CommandLineInterpreter commandLineInterpreter = new CommandLineInterpreter();
                ActionCallingContext actionContext = new ActionCallingContext();
                actionContext.AddParameter("ScriptFile", _scriptPath);
                actionContext.AddParameter("ProjectName", _fullProjPath);
                if (!commandLineInterpreter.Execute("ExecuteScript", actionContext))
                {
                    _generationInfoManager.AddMessage(APIError.SCRIPT_EXECUTION_FAILED, _scriptPath);
                }
            }
            else
                _generationInfoManager.AddMessage(APIError.SCRIPT_NOT_FOUND, _scriptPath);
        }
    }
}
