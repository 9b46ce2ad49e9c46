/*
 * Handles the page-counter level: the typical's PageName is split on a dot into at most two stored
 * parts, which fill Offpage_reference_number and its Part2.
 */
using Quadato.DorvaLix.DataModel.Properties;
using AltaLio.Schematic.Serializers;

namespace AltaLio.ProjectStructure
{
    internal class ProjectStructurePageNumber : ProjectStructureElement
    {
        private readonly Page[] _propCounter = {Page.Offpage_reference_number, Page.Offpage_reference_number_Part2};

        private string[] _projectPageNumberSeparators;

        public ProjectStructurePageNumber(IGenerationInfoManager generationInfoManager) : base(generationInfoManager)
        {
        }

        protected override Page[] PageSubPropertiesIds => _propCounter;

        public override void SetStructureSeparators(string[] projHierarchyCodedseparators)
        {
            // Ignores the coded list and always splits on ".": "12.3" gives 12 and 3, while
            // "1.2.3" also logs an invalid counter hierarchy for the third part.
            _projectPageNumberSeparators = new[] {"."};
        }

        protected override string[] ProjectStructureSeparators => _projectPageNumberSeparators;

        protected override string GetProperStructureTypicalValue(PageStructureType pageStructure)
        {
            return pageStructure.PageName;
        }

        protected override void LogInvalidProjectHierarchy(string value)
        {
            LogInvalidProjectHierarchy(APIError.INVALID_PROJECT_HIERARCHY_COUNTER, value);
        }
    }
}
