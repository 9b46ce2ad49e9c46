/*
 * Handles the location level: the typical's MountingLocation string is split on two separators
 * from entries 7 and 8 of the tab-split list. Its parts fill Location_1 through Location_10 in
 * order, and parts beyond ten are logged with the location hierarchy code.
 */
using Quadato.DorvaLix.DataModel.Properties;
using AltaLio.Schematic.Serializers;

namespace AltaLio.ProjectStructure
{
    internal class ProjectStructureLocation : ProjectStructureElement
    {
        /// <summary>
        /// Checking Length &gt; 8 covers both indices, so at least 9 entries are needed.
        /// </summary>
        private const int ProjHierarchyLocationPrimarySeparatorId = 7;
        private const int ProjHierarchyLocationSecondarySeparatorId = 8;

        private string[] _projectLocationSeparators;

        /// <summary>
        /// Array order sets where each split part lands; the first part goes to Location_1.
        /// </summary>
        private readonly Page[] _propLocation =
        {
            Page.Location_1,
            Page.Location_2,
            Page.Location_3,
            Page.Location_4,
            Page.Location_5,
            Page.Location_6,
            Page.Location_7,
            Page.Location_8,
            Page.Location_9,
            Page.Location_10
        };

        public ProjectStructureLocation(IGenerationInfoManager generationInfoManager) : base(generationInfoManager)
        {
        }

        protected override Page[] PageSubPropertiesIds => _propLocation;

        public override void SetStructureSeparators(string[] projHierarchyCodedseparators)
        {
            // Shorter lists throw ArgumentOutOfRangeException, and the separators stay as they
            // were.
            if (projHierarchyCodedseparators.Length > ProjHierarchyLocationSecondarySeparatorId)
                _projectLocationSeparators = new[]
                {
                    projHierarchyCodedseparators[ProjHierarchyLocationPrimarySeparatorId],
                    projHierarchyCodedseparators[ProjHierarchyLocationSecondarySeparatorId]
                };
            else
                throw new System.ArgumentOutOfRangeException(nameof(projHierarchyCodedseparators));
        }

        protected override string[] ProjectStructureSeparators => _projectLocationSeparators;

        protected override string GetProperStructureTypicalValue(PageStructureType pageStructure)
        {
            return pageStructure.MountingLocation;
        }

        protected override void LogInvalidProjectHierarchy(string value)
        {
            LogInvalidProjectHierarchy(APIError.INVALID_PROJECT_HIERARCHY_LOCATION, value);
        }
    }
}
