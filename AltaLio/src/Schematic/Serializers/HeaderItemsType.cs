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
public class HeaderItemsType
{
  public HeaderItemsType()
  {
    HeaderItems = new List<VariableType>();
  }

  [XmlElement(ElementName = "Variable")]
  public List<VariableType> HeaderItems { get; set; }

  /// <summary>
  /// Scans all items, so with duplicate names the last match wins; no match gives an empty string.
  /// The comparison is ordinal and case-sensitive.
  /// </summary>
  public string GetValue(string headerItemTypeName)
  {
    string headerItemValue = "";

    foreach (var head in HeaderItems)
    {
      if (head.Name.Equals(headerItemTypeName))
        headerItemValue = head.Value;
    }

    return headerItemValue;
  }
}
