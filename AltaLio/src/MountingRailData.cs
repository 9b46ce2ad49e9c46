/*
 * The XML shape of a rail: a rail element with name and originName attributes, repeated
 * placeableFunction children and one structureCriteriaFilter child.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AltaLio
{
    [XmlType("rail")]
    public class MountingRailData
    {
        /// <summary>
        /// Fills every member with a non-null default, so a rail read without these elements still
        /// has an empty list and a filter object.
        /// </summary>
        public MountingRailData()
        {
            OriginName = string.Empty;
            Name = string.Empty;
            PlaceableFunctions = new List<ProPanelXmlGenerator.PlaceableFunction>();
            FilteringCriteria = new ProPanelXmlGenerator.StructureCriteriaFilter();
        }

        /// <summary>
        /// Stores the references exactly as given, nulls included, with no copy of the list.
        /// </summary>
        public MountingRailData(string name, string originName, List<ProPanelXmlGenerator.PlaceableFunction> placeableFunctions, ProPanelXmlGenerator.StructureCriteriaFilter filerCriteria)
        {
            Name = name;
            OriginName = originName;
            PlaceableFunctions = placeableFunctions;
            FilteringCriteria = filerCriteria;
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("originName")]
        public string OriginName { get; set; }

        /// <summary>
        /// Because XmlElement is used on the list, its items appear as repeated sibling elements
        /// with no wrapping element around them.
        /// </summary>
        [XmlElement(ElementName = "placeableFunction")]
        public List<ProPanelXmlGenerator.PlaceableFunction> PlaceableFunctions { get; set; }

        [XmlElement("structureCriteriaFilter")]
        public ProPanelXmlGenerator.StructureCriteriaFilter FilteringCriteria { get; set; }
    }
}
