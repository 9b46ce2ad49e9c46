/*
 * Wraps XmlSerializer to turn objects into XML strings or XElements and back; file reading goes
 * through the string path.
 */
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace LorroVo.Utils
{
	public class Serializer
	{
		public static string SerializeToString(object obj)
		{
			// Uses the runtime type, so an object of a derived type serializes with its own
			// members.
			XmlSerializer ser = new XmlSerializer(obj.GetType());

			using (StringWriter result = new StringWriter())
			{
				// Mapping the empty prefix to the empty namespace stops the serializer from adding
				// its default xsi and xsd declarations to the root element.
				XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
				namespaces.Add("", "");

				ser.Serialize(result, obj, namespaces);
				return result.ToString();
			}
		}

		public static T DeserializeFromString<T>(string xml)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));

			using (StringReader reader = new StringReader(xml))
			{
				return (T)serializer.Deserialize(reader);
			}
		}

		public static T DeserializeFromFile<T>(string path)
		{
			using (StreamReader reader = new StreamReader(path))
			{
				return DeserializeFromString<T>(reader.ReadToEnd());
			}
		}

		public static XElement SerializeToXElement(object obj)
		{
			// Goes through the string, so the element is a fresh parse of the serialized text.
			return XElement.Parse(SerializeToString(obj));
		}

		public static T SerializeFromXElement<T>(XElement xElement)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));

			return (T)serializer.Deserialize(xElement.CreateReader());
		}
	}
}
