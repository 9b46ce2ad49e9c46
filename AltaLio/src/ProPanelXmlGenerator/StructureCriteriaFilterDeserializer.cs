/*
 * Reads an XML element into a StructureCriteriaFilter with XmlSerializer, and returns null if the
 * element cannot be read as that type.
 */
using System.Xml.Linq;
using System.Xml.Serialization;

namespace AltaLio.ProPanelXmlGenerator
{
    public class StructureCriteriaFilterDeserializer
    {
        public static StructureCriteriaFilter ToFilteringCriteria(XElement xmlElement)
        {
            var serializer = new XmlSerializer(typeof(StructureCriteriaFilter));

            StructureCriteriaFilter structureCriteriaFilter = null;

            // Deserialization failures surface as InvalidOperationException and are dropped,
            // leaving the result null.
            try
            {
                structureCriteriaFilter = serializer.Deserialize(xmlElement.CreateReader()) as StructureCriteriaFilter;
            }
            catch (System.InvalidOperationException)
            {
            }

            return structureCriteriaFilter;
        }
    }
}
