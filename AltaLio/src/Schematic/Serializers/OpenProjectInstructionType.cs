/*
 * OpenProject element giving a file name and an exclusive flag.
 */
using System;
using System.Xml.Serialization;

namespace AltaLio.Schematic.Serializers;

[Serializable]
public class OpenProjectInstructionType
{
  [XmlAttribute(AttributeName = "fileName")]
  public string FileName { get; set; }

  [XmlAttribute(AttributeName = "exclusive")]
  public bool Exclusive { get; set; }
}
