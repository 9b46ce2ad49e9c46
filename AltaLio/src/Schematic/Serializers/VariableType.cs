/*
 * Named variable: the name attribute plus the element text as value.
 */
using System;
using System.Xml.Serialization;

namespace AltaLio.Schematic.Serializers;

[Serializable]
public class VariableType
{
  [XmlAttribute(AttributeName = "name")]
  public string Name { get; set; }

  [XmlText()]
  public string Value { get; set; }
}
