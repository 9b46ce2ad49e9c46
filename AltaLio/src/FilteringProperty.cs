/*
 * Holds one filter entry for XML: ID, description, active and negated flags become attributes, and
 * Value becomes the element text. The protected parameterless constructor sets every member except
 * Active, which keeps its default false.
 */
namespace AltaLio;

public class FilteringProperty
{
  protected FilteringProperty()
  {
    ID = 0;
    Description = string.Empty;
    Value = string.Empty;
    Negated = false;
  }

  /// <summary>
  /// Chains to the three-argument constructor with an empty Value.
  /// </summary>
  public FilteringProperty(int id, string description): this(id, description, string.Empty)
  {
  }

  public FilteringProperty(int id, string description, string val)
  {
    ID = id;
    Description = description;
    Value = val;
    Negated = false;
    Active = false;
  }

  [System.Xml.Serialization.XmlAttributeAttribute()]
  public int ID { get; set; }

  [System.Xml.Serialization.XmlAttributeAttribute("description")]
  public string Description { get; set; }

  [System.Xml.Serialization.XmlAttributeAttribute("active")]
  public bool Active { get; set; }

  [System.Xml.Serialization.XmlAttributeAttribute("negated")]
  public bool Negated { get; set; }

  [System.Xml.Serialization.XmlTextAttribute()]
  public string Value { get; set; }
}
