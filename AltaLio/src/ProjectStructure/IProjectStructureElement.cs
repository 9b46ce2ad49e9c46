/*
 * Declares the contract for one page hierarchy element, which copies or reassigns its structure
 * values between page property lists using coded separators.
 */
using AltaLio.Schematic.Serializers;
using Quadato.DorvaLix.DataModel;

namespace AltaLio.ProjectStructure
{
    public interface IProjectStructureElement
    {
        void CopyPageStructurePropertiesFromTo(PagePropertyList propertiesFrom, PagePropertyList propertiesTo);
        void SetStructureSeparators(string[] projHierarchyCodedseparators);
        void ReAssignPageStructureDataFromTypicalToPropertiesList(PageStructureType pageStructureValue, PagePropertyList dest);
    }
}
