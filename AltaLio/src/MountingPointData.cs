/*
 * An XML-serializable mounting point: a mountingPoint element with a name attribute and a child
 * part element that has deviceTag, number and variant attributes. DeviceTag, PartNr and
 * PartVariant only read through to Part. They have no setter, so XmlSerializer leaves them out.
 */
using System.Xml.Serialization;

namespace AltaLio
{
    [XmlType("mountingPoint")]
    public class MountingPointData
    {
        /// <summary>
        /// Leaves Part null, so the read-through properties need a part element to have been read
        /// before they are used.
        /// </summary>
        protected MountingPointData()
        {
        }

        public MountingPointData(string name, string deviceTag, string partNr, string partVariant)
        {
            Name = name;
            // The flat arguments are stored in a new part object, so they are serialized as
            // attributes of the child element.
            Part = new MountingPointPartData { DeviceTag = deviceTag, Number = partNr, Variant = partVariant };
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        public string DeviceTag
        {
            get
            {
                return Part.DeviceTag;
            }
        }

        public string PartNr
        {
            get
            {
                return Part.Number;
            }
        }

        public string PartVariant
        {
            get
            {
                return Part.Variant;
            }
        }

        [XmlElement(ElementName = "part")]
        public MountingPointPartData Part;
    }

    public class MountingPointPartData
    {
        [XmlAttribute("deviceTag")]
        public string DeviceTag { get; set; }

        [XmlAttribute("number")]
        public string Number { get; set; }

        [XmlAttribute("variant")]
        public string Variant { get; set; }
    }
}
