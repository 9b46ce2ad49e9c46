/*
 * Builds the property list that names a generated page and picks its source by page type. For a
 * page that is not a zero page, every property in the project's page name template, plus the
 * counter, is filled from the typical's page structure. For a zero page, the values come from the
 * macro page. If the typical structure is not empty, the hierarchy values come from the typical
 * and only the counter comes from the macro page. Each property is handled by an element from
 * ProjectStructureFactory. The project and message manager given to Get are kept in static fields
 * that all helpers read.
 */
using AltaLio.ProjectStructure;
using AltaLio.Schematic.Serializers;
using Quadato.DorvaLix.DataModel;

namespace AltaLio.ProjectStructure
{
    /// <summary>
    /// Factory class for constructing page name property lists.
    /// </summary>
    static class PageFullNameFactory
    {
        /// <summary>
        /// This is set on every Get call and read by the template and separator helpers, so a later
        /// Get replaces it.
        /// </summary>
        private static Project _eplanProject;
        private static IGenerationInfoManager _generationInfoManager;


        public static PagePropertyList Get(PageStructureType pageStructure, Page pageFromMacro, Project eplanProject, IGenerationInfoManager generationInfoManager)
        {
            // Both static fields are set before branching, because the helpers read them instead
            // of taking parameters, and the message manager is passed on to every structure
            // element.
            _generationInfoManager = generationInfoManager;
            PagePropertyList retPropertyList = new PagePropertyList();
            _eplanProject = eplanProject;

            if (!pageStructure.IsZeroPage) 
            {
                retPropertyList = GetPageStructureBasedOnTypical(pageStructure);
            }
            else // IsZeroPage
            {
                // A zero page without a macro page has no source for its values, so an empty list
                // is returned.
                if (pageFromMacro == null)
                    return retPropertyList;
                if (pageStructure.IsEmpty)
                {
                    retPropertyList = GetPageStructureBasedOnMacroData(pageFromMacro);
                }
                else 
                {
                    // For example, a zero page whose typical gives hierarchy values keeps those
                    // values, while the page counter still comes from the macro page.
                    retPropertyList = GetPageStructureBasedOnMergedData(pageFromMacro, pageStructure);
                }
            }
            return retPropertyList;
        }

        private static PagePropertyList GetPageStructureBasedOnMergedData(Page pageFromMacro, PageStructureType pageStructure)
        {
            // prefer XML data than Macro data
            PagePropertyList retPropertyList = GetPageHierarchyStructureValuesFromTypical(pageStructure);
            AssignPageCounterFromMacroPage(pageFromMacro, retPropertyList);
            return retPropertyList;
        }

        private static PagePropertyList GetProjectPageNameTemplate()
        {
            PagePropertyList namePrototype = new PagePropertyList();
            // This fills namePrototype with the project's page name properties, and their ids
            // decide which structure elements run.
            _eplanProject.GetNamePrototype(Project.FunctionGroup.Page, namePrototype);
            return namePrototype;
        }

        

        private static PropertyValue GetProjectHierarchyStructureSeparators()
        {
            PropertyValue hierarchyStructureSeparatorsPropertyValue = new PropertyValue();
            // It defaults to an empty string so callers can always call ToString. The project
            // value replaces it only if the property exists and is not empty.
            hierarchyStructureSeparatorsPropertyValue.Set("");
            if(_eplanProject.Properties.Exists(Quadato.DorvaLix.DataModel.Properties.Project.PROJ_HIERARCHY_CODEDSEPARATORS)) // 10018
            {
                if(!_eplanProject.Properties.PROJ_HIERARCHY_CODEDSEPARATORS.IsEmpty)
                    hierarchyStructureSeparatorsPropertyValue = _eplanProject.Properties.PROJ_HIERARCHY_CODEDSEPARATORS;
            }
            return hierarchyStructureSeparatorsPropertyValue;
        }

        private static PagePropertyList GetPageStructureBasedOnMacroData(Page pageFromMacro)
        {
            PagePropertyList retPropertyList = GetPageHierarchyStructureValuesFromMacroPage(pageFromMacro);
            AssignPageCounterFromMacroPage(pageFromMacro, retPropertyList);
            return retPropertyList;
        }

        private static void AssignPageCounterFromMacroPage(Page pageFromMacro, PagePropertyList retPropertyList)
        {
            // Only the counter element is used here, without separators, to copy the counter from
            // the macro page's properties.
            IProjectStructureElement pageStructureElement = ProjectStructureFactory.Get(Quadato.DorvaLix.DataModel.Properties.Project.PROJ_HIERARCHY_COUNTER, _generationInfoManager);
            pageStructureElement.CopyPageStructurePropertiesFromTo(pageFromMacro.Properties, retPropertyList);
        }

        private static PagePropertyList GetPageHierarchyStructureValuesFromMacroPage(Page pageFromMacro)
        {
            PagePropertyList retPropertyList = new PagePropertyList();
            PagePropertyList pageNamingTemplate = GetProjectPageNameTemplate();
            // Each id in the template gets its own element, so a property that is not in the
            // template is never copied from the macro page.
            foreach (AnyPropertyId pageNamingTemplateProperty in pageNamingTemplate.ExistingIds)
            {
                IProjectStructureElement pageStructureElement = ProjectStructureFactory.Get(pageNamingTemplateProperty, _generationInfoManager);
                pageStructureElement.CopyPageStructurePropertiesFromTo(pageFromMacro.Properties, retPropertyList);
            }
            return retPropertyList;
        }

        private static PagePropertyList GetPageStructureBasedOnTypical(PageStructureType pageStructure)
        {
            PagePropertyList retPropertyList = GetPageHierarchyStructureValuesFromTypical(pageStructure);
            AssignPageCounterFromTypical(pageStructure, retPropertyList);
            return retPropertyList;
        }

        private static void AssignPageCounterFromTypical(PageStructureType pageStructure, PagePropertyList retPropertyList)
        {
            PropertyValue hierarchyStructureSeparators = GetProjectHierarchyStructureSeparators();
            // Unlike the macro page path, the typical path hands the project's coded separators to
            // the element as a string.
            IProjectStructureElement pageStructureElement = ProjectStructureFactory.Get(Quadato.DorvaLix.DataModel.Properties.Project.PROJ_HIERARCHY_COUNTER, hierarchyStructureSeparators.ToString(), _generationInfoManager);
            pageStructureElement.ReAssignPageStructureDataFromTypicalToPropertiesList(pageStructure, retPropertyList);
        }

        // properties without number
        private static PagePropertyList GetPageHierarchyStructureValuesFromTypical(PageStructureType pageStructure)
        {
            PagePropertyList retPropertyList = new PagePropertyList();

            PropertyValue hierarchyStructureSeparators = GetProjectHierarchyStructureSeparators();
            PagePropertyList pageStructureProperties = GetProjectPageNameTemplate();
            foreach (AnyPropertyId pageStructureProperty in pageStructureProperties.ExistingIds)
            {
                // The separators are fetched once before the loop. Each element writes its own
                // values into retPropertyList.
                IProjectStructureElement pageStructureElement = ProjectStructureFactory.Get(pageStructureProperty, hierarchyStructureSeparators.ToString(), _generationInfoManager);
                pageStructureElement.ReAssignPageStructureDataFromTypicalToPropertiesList(pageStructure, retPropertyList);
            }

            return retPropertyList;
        }
    }
}
