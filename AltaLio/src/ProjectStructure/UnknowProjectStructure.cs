/*
 * Element returned for property IDs the factory does not recognize. Every override throws an
 * exception carrying the class name, so copying, reassigning or setting separators with it fails
 * at once.
 */
using System;
using Quadato.DorvaLix.DataModel.Properties;

namespace AltaLio.ProjectStructure
{
    internal class UnknowProjectStructure : ProjectStructureElement
    {
        /// <summary>
        /// No info manager is passed; the throwing overrides mean none is ever reached.
        /// </summary>
        public UnknowProjectStructure() : base(null)
        {
        }

        protected override Page[] PageSubPropertiesIds => throw new Exception(nameof(UnknowProjectStructure));

        public override void SetStructureSeparators(string[] projHierarchyCodedseparators)
        {
            throw new Exception(nameof(UnknowProjectStructure));
        }

        protected override string[] ProjectStructureSeparators => throw new Exception(nameof(UnknowProjectStructure));

        protected override string GetProperStructureTypicalValue(Schematic.Serializers.PageStructureType pageStructure)
        {
            throw new Exception(nameof(UnknowProjectStructure));
        }

        protected override void LogInvalidProjectHierarchy(string value)
        {
            throw new Exception(nameof(UnknowProjectStructure));
        }
    }
}
