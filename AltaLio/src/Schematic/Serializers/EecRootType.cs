/*
 * Root of the generation XML. It holds optional open, close and complete project elements, a
 * Settings element and a Typicals array of Typical items. The constructor starts the array empty
 * rather than null.
 */
using System.Xml.Serialization;

namespace AltaLio.Schematic.Serializers
{
    [XmlType("EecRoot")]
    public class EecRootType
    {
        public EecRootType()
        {
            TypicalsList = new TypicalDataType[0];
        }

        [XmlElement(ElementName = "OpenProject")]
        public OpenProjectInstructionType OpenProject { get; set; }

        [XmlElement(ElementName = "Settings")]
        public GenerationSettingsType GenerationSettingsType { get; set; }

        [XmlArray(ElementName = "Typicals")]
        [XmlArrayItem("Typical")]
        public TypicalDataType[] TypicalsList { get; set; }

        [XmlElement(ElementName = "CloseProject")]
        public CloseProjectInstructionType CloseProject { get; set; }

        [XmlElement(ElementName = "CompleteProject")]
        public CompleteProjectInstructionType CompleteProject { get; set; }

    }
}
