/*
 * InsertMacro instruction: macro path, variant, representation type and a delete flag as
 * attributes, plus sequencer data and variables as child elements. The constructor fills every
 * reference member with an empty string or empty object, so these members start non-null.
 */
using System;
using System.Xml.Serialization;

namespace AltaLio.Schematic.Serializers;

[Serializable]
public class InsertMacroInstructionType : InstructionWithPageStructureType
{
  public InsertMacroInstructionType()
  {
    MacroFilePath = string.Empty;
    MacroVariant = string.Empty;
    MacroRepresentationType = string.Empty;
    PageStructure = new PageStructureType();
    SequencerData = new SequencerDataType();
    Variables = new VariablesType();
  }

  [XmlAttribute(AttributeName = "absPath")]
  public string MacroFilePath { get; set; }

  [XmlAttribute(AttributeName = "variant")]
  public string MacroVariant { get; set; }

  [XmlAttribute(AttributeName = "representationType")]
  public string MacroRepresentationType { get; set; }

  [XmlAttribute(AttributeName = "deleteOnlyGeneratedPages")]
  public bool DeleteOnlyAutomaticalyGeneratedPages { get; set; }

  public SequencerDataType SequencerData { get; set; }

  public VariablesType Variables { get; set; }
}
