/*
 * Reads one XML element into MountingPointData with XmlSerializer. It returns null instead of
 * throwing when the element does not match, for example when the root is not named mountingPoint.
 */
using System.Xml.Linq;
using System.Xml.Serialization;

namespace AltaLio
{
    public class MountingPointDataDeserializer
    {
        public static MountingPointData ToMountingPointData(XElement xmlElement)
        {
            // A new serializer is built on every call, and no state is kept between calls.
            var mountingPointDataSerializer = new XmlSerializer(typeof(MountingPointData));
            MountingPointData mountingPointData = null;
            try
            {
                mountingPointData = mountingPointDataSerializer.Deserialize(xmlElement.CreateReader()) as MountingPointData;
            }
            catch (System.InvalidOperationException)
            {
                // here comes only if the XML element is not matching the definition
            }

            return mountingPointData;
        }
    }
}
