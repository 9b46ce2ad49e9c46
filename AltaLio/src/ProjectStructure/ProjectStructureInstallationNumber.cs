/*
 * Handles the installation-number level, which fills one page property, Installation_Number. The
 * typical's HigherLevelFunctionNumber is split on the separator at entry 9 of the tab-split list.
 * With only one target, every part after the first is logged as an invalid installation-number
 * hierarchy.
 */
using Quadato.DorvaLix.DataModel.Properties;
using AltaLio.Schematic.Serializers;

namespace AltaLio.ProjectStructure
{
    internal class ProjectStructureInstallationNumber : ProjectStructureElement
    {
        private const int ProjHierarchyInstallationNumberPrimarySeparatorId = 9;

        private readonly Page[] _propInstallationnumber = {Page.Installation_Number};

        private string[] _projectInstallationNumberSeparators;

        public ProjectStructureInstallationNumber(IGenerationInfoManager generationInfoManager) : base(
            generationInfoManager)
        {
        }

        protected override Page[] PageSubPropertiesIds => _propInstallationnumber;

        public override void SetStructureSeparators(string[] projHierarchyCodedseparators)
        {
            // Requires at least 10 entries, since the check is Length > 9.
            if (projHierarchyCodedseparators.Length > ProjHierarchyInstallationNumberPrimarySeparatorId)
                _projectInstallationNumberSeparators = new[]
                {
                    projHierarchyCodedseparators[ProjHierarchyInstallationNumberPrimarySeparatorId]
                };
            else
                throw new System.ArgumentOutOfRangeException(nameof(projHierarchyCodedseparators));
        }

        protected override string[] ProjectStructureSeparators => _projectInstallationNumberSeparators;

        protected override string GetProperStructureTypicalValue(PageStructureType pageStructure)
        {
            // The source field is HigherLevelFunctionNumber, while the plant level reads
            // HigherLevelFunction.
            return pageStructure.HigherLevelFunctionNumber;
        }

        protected override void LogInvalidProjectHierarchy(string value)
        {
            LogInvalidProjectHierarchy(APIError.INVALID_PROJECT_HIERARCHY_INSTALLATIONNUMBER,value);
        }
    }
}
