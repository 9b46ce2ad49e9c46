/*
 * XML-serializable filter whose repeated property child elements, each read as a
 * FilteringProperty, form the FilteringProps list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AltaLio.ProPanelXmlGenerator
{
    [XmlType("structureCriteriaFilter")]
    public class StructureCriteriaFilter
    {
        public const string NodeName = "structureCriteriaFilter";

        public StructureCriteriaFilter()
        {
            FilteringProps = new List<FilteringProperty>();
        }

        /// <summary>
        /// Keeps the given list reference as it is, so passing null leaves FilteringProps null.
        /// </summary>
        public StructureCriteriaFilter(List<FilteringProperty> filteringProps)
        {
            FilteringProps = filteringProps;
        }

        [XmlElement(ElementName = "property")]
        public List<FilteringProperty> FilteringProps { get; set; }
    }
}
