/*
 * Maps a project-structure property ID to the ProjectStructureElement subclass for that hierarchy
 * level. The second overload also hands the element a tab-separated separator string, from which
 * each subclass reads its own fixed positions.
 */
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Properties;
using Project = Quadato.DorvaLix.DataModel.Properties.Project;

namespace AltaLio.ProjectStructure
{
    public static class ProjectStructureFactory
    {
        /// <summary>
        /// Returns a new instance on each call, so elements share no separator state.
        /// </summary>
        public static IProjectStructureElement Get(AnyPropertyId projStructurePropertyId,
            IGenerationInfoManager generationInfoManager)
        {
            if (projStructurePropertyId == Project.FunctionalAssignment)
                return new ProjectStructureFunctionalAssignment(generationInfoManager);
            if (projStructurePropertyId == Project.Plant)
                return new ProjectStructurePlant(generationInfoManager);
            if (projStructurePropertyId == Project.PlaceOfInstallation)
                return new ProjectStructurePlaceOfInstalation(generationInfoManager);
            if (projStructurePropertyId == Project.Location)
                return new ProjectStructureLocation(generationInfoManager);
            if (projStructurePropertyId == Project.InstallationNumber)
                return new ProjectStructureInstallationNumber(generationInfoManager);
            if (projStructurePropertyId == Project.DocumentType)
                return new ProjectStructureDocumentType(generationInfoManager);
            if (projStructurePropertyId == Project.AdditionalInformationField)
                return new ProjectStructureUserDefined(generationInfoManager);
            if (projStructurePropertyId == Project.PageCounter)
                return new ProjectStructurePageNumber(generationInfoManager);

            // Unmatched IDs get UnknowProjectStructure, whose members all throw, so the
            // two-argument overload throws for such IDs.
            return new UnknowProjectStructure();
        }

        public static IProjectStructureElement Get(AnyPropertyId projStructurePropertyId,
            string projHierarchyCodedseparators, IGenerationInfoManager generationInfoManager)
        {
            var projectStructureElement = Get(projStructurePropertyId, generationInfoManager);
            // Example: 15 tab-separated entries satisfy every level, because the user-defined
            // level reads index 14; fewer entries make some levels throw
            // ArgumentOutOfRangeException.
            projectStructureElement.SetStructureSeparators(projHierarchyCodedseparators.Split('\t'));
            return projectStructureElement;
        }
    }
}
