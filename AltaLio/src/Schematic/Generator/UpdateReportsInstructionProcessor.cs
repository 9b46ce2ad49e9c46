/*
 * Regenerates the project's reports through the Reports service. Any exception is caught and
 * logged as API_EXCEPTION with its message, so it never reaches the generator loop, which rethrows
 * other exceptions.
 */
using System;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.HEServices;

namespace AltaLio.Schematic.Generator
{
    internal class UpdateReportsInstructionProcessor : ITypicalInstructionProcessor
    {
        private IGenerationInfoManager _generationInfoManager;
        private Project _project;

        public UpdateReportsInstructionProcessor(Project proj, IGenerationInfoManager generationInfoManager)
        {
            _generationInfoManager = generationInfoManager;
            _project = proj;
        }

        public string ActionText()
        {
            return string.Format(ResourcesUtilities.Strings.IDS_EECONE_ACTION_TEXT_REPORTS, _project.ProjectName);
        }

        public void Process()
        {
            try
            {
                Quadato.DorvaLix.HEServices.Reports reports = new Reports();
                reports.GenerateProject(_project);
            }
            catch (Exception e)
            {
                _generationInfoManager.AddMessage(APIError.API_EXCEPTION, e.Message);
                return;
            }
        }
    }
}
