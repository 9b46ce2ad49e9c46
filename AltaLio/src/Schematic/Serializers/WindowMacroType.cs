/*
 * CreateMacroWithHeader element. The macro path and variant are attributes; project path,
 * installation space name, AddChildren, description, reference point and header items are child
 * elements, the last under the name HeaderItems. The constructor gives every member except
 * InstallationSpaceName a non-null starting value. AddChildren is the only flag, and it defaults
 * to true.
 */
using System.Xml.Serialization;

using Quadato.DorvaLix.Base;

namespace AltaLio.Schematic.Serializers
{
    [XmlType("CreateMacroWithHeader")]
    public class WindowMacroType
    {

        public WindowMacroType()
        {
            MacroFilePath = string.Empty;
            MacroVariant = string.Empty;
            ProjectFullPath = string.Empty;

            ProjectFullPath = string.Empty;
            AddChildren = true;
            Description = string.Empty;
            ReferencePoint = new PointD3D();
            HeaderItems = new HeaderItemsType();
        }

        [XmlAttribute(AttributeName = "absPath")]
        public string MacroFilePath { get; set; }

        [XmlAttribute(AttributeName = "variant")]
        public string MacroVariant { get; set; }

        [XmlElement(ElementName = "ProjectFullPath")]
        public string ProjectFullPath { get; set; }

        [XmlElement(ElementName = "InstallationSpaceName")]
        public string InstallationSpaceName { get; set; }

        [XmlElement(ElementName = "AddChildren")]
        public bool AddChildren { get; set; }

        [XmlElement(ElementName = "Description")]
        public string Description { get; set; }

        [XmlElement(ElementName = "ReferencePoint")]
        public PointD3D ReferencePoint { get; set; }

        public HeaderItemsType HeaderItems { get; set; }
    }
}
