/*
 * Handles the user-defined level: the typical's UserDefined string is split on two separators from
 * entries 13 and 14 of the tab-split list. Its parts fill User_defined_1 through User_defined_10
 * in order, and parts beyond ten are logged with the user-defined hierarchy code.
 */
using Quadato.DorvaLix.DataModel.Properties;
using AltaLio.Schematic.Serializers;

namespace AltaLio.ProjectStructure
{
    internal class ProjectStructureUserDefined : ProjectStructureElement
    {
        /// <summary>
        /// These are the highest indices read by any level, so this level needs the longest list,
        /// at least 15 entries.
        /// </summary>
        private const int ProjHierarchyUserDefinedPrimarySeparatorId = 13;
        private const int ProjHierarchyUserDefinedSecondarySeparatorId = 14;

        /// <summary>
        /// The n-th split part goes to User_defined_n; positions past the tenth are not stored.
        /// </summary>
        private readonly Page[] _propUserdefined =
        {
            Page.User_defined_1,
            Page.User_defined_2,
            Page.User_defined_3,
            Page.User_defined_4,
            Page.User_defined_5,
            Page.User_defined_6,
            Page.User_defined_7,
            Page.User_defined_8,
            Page.User_defined_9,
            Page.User_defined_10
        };

        private string[] _projectUserDefinedSeparators;

        public ProjectStructureUserDefined(IGenerationInfoManager generationInfoManager) : base(generationInfoManager)
        {
        }

        protected override Page[] PageSubPropertiesIds => _propUserdefined;

        public override void SetStructureSeparators(string[] projHierarchyCodedseparators)
        {
            // A 14-entry list throws ArgumentOutOfRangeException, since 14 > 14 is false.
            if (projHierarchyCodedseparators.Length > ProjHierarchyUserDefinedSecondarySeparatorId)
                _projectUserDefinedSeparators = new[]
                {
                    projHierarchyCodedseparators[ProjHierarchyUserDefinedPrimarySeparatorId],
                    projHierarchyCodedseparators[ProjHierarchyUserDefinedSecondarySeparatorId]
                };
            else
                throw new System.ArgumentOutOfRangeException(nameof(projHierarchyCodedseparators));
        }

        protected override string[] ProjectStructureSeparators => _projectUserDefinedSeparators;

        protected override string GetProperStructureTypicalValue(PageStructureType pageStructure)
        {
            return pageStructure.UserDefined;
        }

        protected override void LogInvalidProjectHierarchy(string value)
        {
            LogInvalidProjectHierarchy(APIError.INVALID_PROJECT_HIERARCHY_USERDEFINED, value);
        }
    }
}
