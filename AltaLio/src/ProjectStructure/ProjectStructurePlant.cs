/*
 * Handles the plant level: the typical's HigherLevelFunction string is split on two separators
 * from entries 3 and 4 of the tab-split list. Its parts fill High_level_function_part1 through
 * part10 in order, and parts beyond ten are logged with the plant hierarchy code.
 */
using Quadato.DorvaLix.DataModel.Properties;
using AltaLio.Schematic.Serializers;

namespace AltaLio.ProjectStructure
{
    internal class ProjectStructurePlant : ProjectStructureElement
    {
        /// <summary>
        /// Needs at least 5 entries; the check Length &gt; 4 covers both indices.
        /// </summary>
        private const int ProjHierarchyPlantPrimarySeparatorId = 3;
        private const int ProjHierarchyPlantSecondarySeparatorId = 4;

        /// <summary>
        /// Order matters: the first split part goes to part1, the second to part2, and so on.
        /// </summary>
        private readonly Page[] _propPlant =
        {
            Page.High_level_function_part1,
            Page.High_level_function_part2,
            Page.High_level_function_part3,
            Page.High_level_function_part4,
            Page.High_level_function_part5,
            Page.High_level_function_part6,
            Page.High_level_function_part7,
            Page.High_level_function_part8,
            Page.High_level_function_part9,
            Page.High_level_function_part10
        };

        private string[] _projectPlantSeparators;

        public ProjectStructurePlant(IGenerationInfoManager generationInfoManager) : base(generationInfoManager)
        {
        }

        protected override Page[] PageSubPropertiesIds => _propPlant;

        public override void SetStructureSeparators(string[] projHierarchyCodedseparators)
        {
            // A 4-entry list throws ArgumentOutOfRangeException, since 4 > 4 is false.
            if (projHierarchyCodedseparators.Length > ProjHierarchyPlantSecondarySeparatorId)
                _projectPlantSeparators = new[]
                {
                    projHierarchyCodedseparators[ProjHierarchyPlantPrimarySeparatorId],
                    projHierarchyCodedseparators[ProjHierarchyPlantSecondarySeparatorId]
                };
            else
                throw new System.ArgumentOutOfRangeException(nameof(projHierarchyCodedseparators));
        }

        protected override string[] ProjectStructureSeparators => _projectPlantSeparators;

        protected override string GetProperStructureTypicalValue(PageStructureType pageStructure)
        {
            // Reads HigherLevelFunction; the installation-number level reads
            // HigherLevelFunctionNumber instead.
            return pageStructure.HigherLevelFunction;
        }

        protected override void LogInvalidProjectHierarchy(string value)
        {
            LogInvalidProjectHierarchy(APIError.INVALID_PROJECT_HIERARCHY_PLANT, value);
        }
    }
}
