/*
 * XML-serializable pair of a name and an object ID, written as the name and p8ObjectID attributes
 * of a property element.
 */
using System.Xml.Serialization;

namespace AltaLio.ProPanelXmlGenerator
{
    [XmlType("property")]
    public class PlaceableFunction
    {
        /// <summary>
        /// XmlSerializer needs this constructor; both attributes start empty, not null.
        /// </summary>
        public PlaceableFunction()
        {
            Name = string.Empty;
            Id = string.Empty;
        }

        public PlaceableFunction(string name, string dbObjId)
        {
            Name = name;
            Id = dbObjId;
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("p8ObjectID")]
        public string Id { get; set; }
    }
}
