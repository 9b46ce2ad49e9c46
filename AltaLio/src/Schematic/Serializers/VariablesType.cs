/*
 * A list of Variable elements with a lookup by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace AltaLio.Schematic.Serializers;

[Serializable]
[DesignerCategory("code")]
[DebuggerStepThrough]
public class VariablesType
{
  public VariablesType()
  {
    Variables = new List<VariableType>();
  }

  [XmlElement(ElementName = "Variable")]
  public List<VariableType> Variables { get; set; }

  /// <summary>
  /// Returns the value of the last variable whose name matches exactly; no match gives an empty
  /// string.
  /// </summary>
  public string GetValue(string VariableName)
  {

    string strVariableValue = "";

    foreach (var v in Variables)
    {
      if (v.Name.Equals(VariableName))
        strVariableValue = v.Value;
    }

    return strVariableValue;
  }
}
