/*
 * Handles the document-type level of the project hierarchy, which fills one page property,
 * Document_type. Its separator is entry 11 of the tab-split separator list. The base class splits
 * the typical's DocumentType on that separator, so a second part has no target and is logged as an
 * invalid document-type hierarchy.
 */
using Quadato.DorvaLix.DataModel.Properties;
using AltaLio.Schematic.Serializers;

namespace AltaLio.ProjectStructure
{
    internal class ProjectStructureDocumentType : ProjectStructureElement
    {
        /// <summary>
        /// The list needs at least 12 entries, since the check is Length &gt; 11; shorter lists
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        private const int ProjHierarchyDocumentTypePrimarySeparatorId = 11;

        private readonly Page[] _propDoctype = {Page.Document_type};

        private string[] _projectDocumentTypeSeparators;

        public ProjectStructureDocumentType(IGenerationInfoManager generationInfoManager) : base(generationInfoManager)
        {
        }

        protected override Page[] PageSubPropertiesIds => _propDoctype;

        public override void SetStructureSeparators(string[] projHierarchyCodedseparators)
        {
            if (projHierarchyCodedseparators.Length > ProjHierarchyDocumentTypePrimarySeparatorId)
                _projectDocumentTypeSeparators = new[] {projHierarchyCodedseparators[ProjHierarchyDocumentTypePrimarySeparatorId]};
            else
                throw new System.ArgumentOutOfRangeException(nameof(projHierarchyCodedseparators));
        }

        protected override string[] ProjectStructureSeparators => _projectDocumentTypeSeparators;

        protected override string GetProperStructureTypicalValue(PageStructureType pageStructure)
        {
            return pageStructure.DocumentType;
        }

        protected override void LogInvalidProjectHierarchy(string value)
        {
            LogInvalidProjectHierarchy(APIError.INVALID_PROJECT_HIERARCHY_DOCTYPE, value);
        }
    }
}
