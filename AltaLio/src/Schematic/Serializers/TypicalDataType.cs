/*
 * One Typical: type and source attributes plus an Instructions array. Each child's element name,
 * Mode, Script, UpdateReports or InsertMacro, picks its instruction class, and document order is
 * kept. The constructor starts with an empty array and an empty Source.
 */
using System.Xml.Serialization;

namespace AltaLio.Schematic.Serializers
{
    [XmlType("Typical")]
    public class TypicalDataType
    {
        public TypicalDataType()
        {
            Instructions = new InstructionType[0];
            Source = string.Empty;
        }

        [XmlAttribute(AttributeName = "type")]
        public string Type { get; set; }

        [XmlAttribute(AttributeName = "source")]
        public string Source { get; set; }

        [XmlArray("Instructions")]
        [XmlArrayItem(typeof(ModeInstructionType), ElementName = "Mode")]
        [XmlArrayItem(typeof(ScriptInstructionType), ElementName = "Script")]
        [XmlArrayItem(typeof(UpdateReportsInstructionType), ElementName = "UpdateReports")]
        [XmlArrayItem(typeof(InsertMacroInstructionType), ElementName = "InsertMacro")]

        public InstructionType[] Instructions { get; set; }

        [XmlIgnore]
        public static string NodeName = "Typical";

    }
}
