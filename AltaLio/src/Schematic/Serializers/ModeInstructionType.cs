/*
 * Mode instruction whose type attribute holds the mode as text.
 */
using System;
using System.Xml.Serialization;

namespace AltaLio.Schematic.Serializers;

[Serializable]
public class ModeInstructionType : InstructionWithPageStructureType
{
  [XmlAttribute(AttributeName = "type")]
  public string Type { get; set; }
}
