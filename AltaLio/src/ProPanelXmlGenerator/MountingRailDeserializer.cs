/*
 * Turns an XML element into a MountingRailData object with XmlSerializer, and gives null when the
 * XML does not fit that type.
 */
using System.Xml.Linq;
using System.Xml.Serialization;

namespace AltaLio.ProPanelXmlGenerator
{
    public class MountingRailDeserializer
    {
        public static MountingRailData ToMountingRailData(XElement xmlElement)
        {
            var serializer = new XmlSerializer(typeof(MountingRailData));

            MountingRailData mountingRailData = null;

            // Malformed or mismatched XML raises InvalidOperationException, which is swallowed
            // here so the method returns null.
            try
            {
                mountingRailData = serializer.Deserialize(xmlElement.CreateReader()) as MountingRailData;
            }
            catch (System.InvalidOperationException)
            {
            }

            return mountingRailData;
        }
    }
}
