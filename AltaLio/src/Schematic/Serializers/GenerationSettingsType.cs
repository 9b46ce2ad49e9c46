/*
 * Generation settings read by element name and exposed through IInfoManagerSettings. The
 * constructor sets an empty language and macros, LogLevel.Messages and MeasuringUnit.mm; the three
 * flags start false and Ladder starts null. The static NodeName matches the XmlType name, and
 * XmlSerializer does not write static fields.
 */
using System.Xml.Serialization;

namespace AltaLio.Schematic.Serializers
{
    [XmlType("Settings")]
    public class GenerationSettingsType : IInfoManagerSettings
    {
        public GenerationSettingsType()
        {
            Language = string.Empty;
            LogLevel = LogLevel.Messages;
            Unit = MeasuringUnit.mm;
            Macros = string.Empty;
        }

        [XmlElement(ElementName = "Language")]
        public string Language { get; set; }

        [XmlElement(ElementName = "LogLevel")]
        public LogLevel LogLevel { get; set; }

        [XmlElement(ElementName = "ShowLog")]
        public bool ShowLog { get; set; }

        [XmlElement(ElementName = "ScaleMacros")]
        public bool ScaleMacros { get; set; }

        [XmlElement(ElementName = "BreakOnErrors")]
        public bool BreakOnErrors { get; set; }

        [XmlElement(ElementName = "Unit")]
        public MeasuringUnit Unit { get; set; }

        [XmlElement(ElementName = "Ladder")]
        public string Ladder { get; set; }

        [XmlElement(ElementName = "Macros")]
        public string Macros { get; set; }

        [XmlIgnore]
        public static string NodeName = "Settings";
    }

}
