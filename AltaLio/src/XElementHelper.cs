/*
 * Deserializes an XElement into T with XmlSerializer. An InvalidOperationException during reading,
 * which XmlSerializer raises for XML that does not fit T, is swallowed, and default(T) is
 * returned: null for classes.
 */
using System;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace AltaLio;



public class XElementHelper
{

  public static T Deserialize<T>(XElement xElement)
  {
    var xmlSerializer = new XmlSerializer(typeof(T));

    var result = default(T);
    try
    {
      result = (T)xmlSerializer.Deserialize(xElement.CreateReader());
    }
    catch (InvalidOperationException)
    {
    }

    return result;
  }
}
