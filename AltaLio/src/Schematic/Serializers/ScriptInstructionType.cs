/*
 * Script instruction naming its script file in the FileName attribute.
 */
using System;
using System.Xml.Serialization;

namespace AltaLio.Schematic.Serializers;

[Serializable]
public class ScriptInstructionType : InstructionWithPageStructureType
{
  [XmlAttribute(AttributeName = "FileName")]
  public string FileName { get; set; }
}
