/*
 * Handles the place-of-installation level: the typical's InstallationSite string is split on two
 * separators from entries 5 and 6 of the tab-split list. Its parts fill Place_of_Installation_1
 * through Place_of_Installation_10 in order. Parts beyond ten are logged with the
 * place-of-installation hierarchy code.
 */
using Quadato.DorvaLix.DataModel.Properties;
using AltaLio.Schematic.Serializers;

namespace AltaLio.ProjectStructure
{
    internal class ProjectStructurePlaceOfInstalation : ProjectStructureElement
    {
        /// <summary>
        /// The check on the higher index, 6, also guarantees index 5, so at least 7 entries are
        /// needed.
        /// </summary>
        private const int ProjHierarchyPlaceOfInstalationPrimarySeparatorId = 5;
        private const int ProjHierarchyPlaceOfInstalationSecondarySeparatorId = 6;

        /// <summary>
        /// The n-th split part goes to the n-th entry: with separators "." and "+", "A+B" puts A in
        /// Place_of_Installation_1 and B in Place_of_Installation_2.
        /// </summary>
        private readonly Page[] _propPlaceofinstallation =
        {
            Page.Place_of_Installation_1,
            Page.Place_of_Installation_2,
            Page.Place_of_Installation_3,
            Page.Place_of_Installation_4,
            Page.Place_of_Installation_5,
            Page.Place_of_Installation_6,
            Page.Place_of_Installation_7,
            Page.Place_of_Installation_8,
            Page.Place_of_Installation_9,
            Page.Place_of_Installation_10
        };

        private string[] _projectPlaceOfInstalationSeparators;

        public ProjectStructurePlaceOfInstalation(IGenerationInfoManager generationInfoManager) : base(
            generationInfoManager)
        {
        }

        protected override Page[] PageSubPropertiesIds => _propPlaceofinstallation;

        public override void SetStructureSeparators(string[] projHierarchyCodedseparators)
        {
            // Shorter lists throw ArgumentOutOfRangeException and leave the separators unchanged.
            if (projHierarchyCodedseparators.Length > ProjHierarchyPlaceOfInstalationSecondarySeparatorId)
                _projectPlaceOfInstalationSeparators = new[]
                {
                    projHierarchyCodedseparators[ProjHierarchyPlaceOfInstalationPrimarySeparatorId],
                    projHierarchyCodedseparators[ProjHierarchyPlaceOfInstalationSecondarySeparatorId]
                };
            else
                throw new System.ArgumentOutOfRangeException(nameof(projHierarchyCodedseparators));
        }

        protected override string[] ProjectStructureSeparators => _projectPlaceOfInstalationSeparators;

        protected override string GetProperStructureTypicalValue(PageStructureType pageStructure)
        {
            return pageStructure.InstallationSite;
        }

        protected override void LogInvalidProjectHierarchy(string value)
        {
            LogInvalidProjectHierarchy(APIError.INVALID_PROJECT_HIERARCHY_PLACEOFINSTALLATION, value);
        }
    }
}
