/*
 * Base for one level of the project hierarchy: each subclass names its page sub-properties, its
 * separators, the PageStructureType field it reads and the error code it logs.
 * ReAssignPageStructureDataFromTypicalToPropertiesList clears those sub-properties and refills
 * them from the split field value. CopyPageStructurePropertiesFromTo copies them between property
 * lists. The separators are set only through SetStructureSeparators, which the factory's
 * two-argument overload calls.
 */
using System;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Properties;
using AltaLio.Schematic.Serializers;
using Page = Quadato.DorvaLix.DataModel.Properties.Page;

namespace AltaLio.ProjectStructure
{
    internal abstract class ProjectStructureElement : IProjectStructureElement
    {
        private readonly IGenerationInfoManager _generationInfoManager;

        public ProjectStructureElement(IGenerationInfoManager generationInfoManager)
        {
            _generationInfoManager = generationInfoManager;
        }

        protected abstract Page[] PageSubPropertiesIds { get; }
        public abstract void SetStructureSeparators(string[] projHierarchyCodedseparators);

        protected abstract string[] ProjectStructureSeparators { get; }

        public void CopyPageStructurePropertiesFromTo(PagePropertyList propertiesFrom, PagePropertyList propertiesTo)
        {
            foreach (var pageChildProperty in PageSubPropertiesIds)
            {
                var pv = propertiesFrom.get_Property(pageChildProperty);
                // Stops at the first empty source property, so properties after a gap are not
                // copied and keep their old values in the target.
                if (pv.IsEmpty) return;
                propertiesTo.set_Property(pageChildProperty, pv);
            }
        }

        public void ReAssignPageStructureDataFromTypicalToPropertiesList(PageStructureType pageStructure,
            PagePropertyList dest)
        {
            var pageStructValue = GetProperStructureTypicalValue(pageStructure);

            // Clearing first means a shorter value leaves no stale parts from earlier contents.
            ResetSubProperties(dest);

            AssignSubStructurePropertiesBasedOnString(dest, pageStructValue);
        }

        protected abstract string GetProperStructureTypicalValue(PageStructureType pageStructure);

        protected abstract void LogInvalidProjectHierarchy(string value);

        protected void LogInvalidProjectHierarchy(APIError errorCode, params string[] args)
        {
            _generationInfoManager.AddMessage(errorCode, args);
        }

        private void AssignSubStructurePropertiesBasedOnString(PagePropertyList dest, string pageStructureValue)
        {
            var id = 0;
            var propValue = new PropertyValue();

            var subStructureValues =
                pageStructureValue.Split(ProjectStructureSeparators, StringSplitOptions.RemoveEmptyEntries);

            foreach (var subStructureValue in subStructureValues)
            {
                // Any empty part ends assignment, leaving the later sub-properties cleared.
                if (!AssignPropertyValueWithString(subStructureValue, ref propValue)) return;
                // Parts beyond the sub-property count are not stored; each extra part logs the
                // whole value once.
                if (PageSubPropertiesIds.Length > id)
                {
                    dest.set_Property(PageSubPropertiesIds[id], propValue);
                    id++;
                }
                else
                    LogInvalidProjectHierarchy(pageStructureValue);
            }
        }

        private static bool AssignPropertyValueWithString(string propValue, ref PropertyValue pv)
        {
            if (pv == null) throw new ArgumentNullException(nameof(pv));

            pv = propValue;

            return !pv.IsEmpty;
        }

        private void ResetSubProperties(PagePropertyList dest)
        {
            foreach (var pageChildProperty in PageSubPropertiesIds) dest.set_Property(pageChildProperty, "");
        }
    }
}
