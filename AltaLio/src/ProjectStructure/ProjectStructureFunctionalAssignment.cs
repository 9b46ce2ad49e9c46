/*
 * Handles the functional-assignment level of the project hierarchy. The typical's
 * FunctionalAssignment string is split on two separators, taken from entries 1 and 2 of the
 * tab-split separator list. Its parts fill up to ten Functional_Designation page properties in
 * order. Parts past the tenth are logged with the functional-assignment hierarchy code.
 */
using Quadato.DorvaLix.DataModel.Properties;
using AltaLio.Schematic.Serializers;

namespace AltaLio.ProjectStructure
{
    internal class ProjectStructureFunctionalAssignment : ProjectStructureElement
    {
        /// <summary>
        /// Both indices must exist; checking the higher one, 2, covers index 1 too.
        /// </summary>
        private const int ProjHierarchyFunctionalAssignmentPrimarySeparatorId = 1;
        private const int ProjHierarchyFunctionalAssignmentSecondarySeparatorId = 2;

        /// <summary>
        /// Order matters: the n-th split part goes to the n-th entry, so "A.B" with "." as a
        /// separator puts A in Part1 and B in Part2.
        /// </summary>
        private readonly Page[] _functionalAssignmentSubProperties =
        {
            Page.Functional_Designation_Part1,
            Page.Functional_Designation_Part2,
            Page.Functional_Designation_Part3,
            Page.Functional_Designation_Part4,
            Page.Functional_Designation_Part5,
            Page.Functional_Designation_Part6,
            Page.Functional_Designation_Part7,
            Page.Functional_Designation_Part8,
            Page.Functional_Designation_Part9,
            Page.Functional_Designation_Part10
        };

        private string[] _projectFunctionalAssignmentSeparators;

        public ProjectStructureFunctionalAssignment(IGenerationInfoManager generationInfoManager) : base(
            generationInfoManager)
        {
        }

        protected override Page[] PageSubPropertiesIds => _functionalAssignmentSubProperties;

        public override void SetStructureSeparators(string[] projHierarchyCodedseparators)
        {
            // A list of 3 entries passes, since 3 > 2; a list of 2 entries throws
            // ArgumentOutOfRangeException.
            if (projHierarchyCodedseparators.Length > ProjHierarchyFunctionalAssignmentSecondarySeparatorId)
                _projectFunctionalAssignmentSeparators = new[]
                {
                    projHierarchyCodedseparators[ProjHierarchyFunctionalAssignmentPrimarySeparatorId],
                    projHierarchyCodedseparators[ProjHierarchyFunctionalAssignmentSecondarySeparatorId]
                };
            else
                throw new System.ArgumentOutOfRangeException(nameof(projHierarchyCodedseparators));
        }

        protected override string[] ProjectStructureSeparators => _projectFunctionalAssignmentSeparators;

        protected override string GetProperStructureTypicalValue(PageStructureType pageStructure)
        {
            return pageStructure.FunctionalAssignment;
        }

        protected override void LogInvalidProjectHierarchy(string value)
        {
            LogInvalidProjectHierarchy(APIError.INVALID_PROJECT_HIERARCHY_FUNCTIONALASSIGNMENT, value);
        }
    }
}
