/*
 * Base for instructions; row is the only shared attribute.
 */
using System;
using System.Xml.Serialization;

namespace AltaLio.Schematic.Serializers;

[Serializable]
public class InstructionType
{
  [XmlAttribute(AttributeName = "row")]
  public int Row { get; set; }
}
