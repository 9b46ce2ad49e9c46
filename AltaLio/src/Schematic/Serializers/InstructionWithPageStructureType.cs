/*
 * Instruction base that adds a PageStructure child element.
 */
using System;
using System.Xml.Serialization;

namespace AltaLio.Schematic.Serializers;

[Serializable]
public class InstructionWithPageStructureType : InstructionType
{
  public PageStructureType PageStructure { get; set; }
}
