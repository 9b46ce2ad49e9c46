/*
 * Keeps an in-memory State of elements and their string properties, plus a dictionary from UId to
 * Element for fast lookup, and loads or saves that state under a settings node. The dictionary
 * must mirror m_state.Elements: Load rebuilds it from the loaded state, and Update adds each new
 * element to both at once. Callers check with Contains before calling GetValue, since GetValue
 * throws for an unknown UId.
 */
using System.Collections.Generic;
using Quadato.DorvaLix.Base;

namespace Quadato.ObsaDex.WPF.Controls.Persistency
{
    internal class ElementStatePersistency
    {
        private State m_state;
        private readonly Dictionary<string, Element> m_elementLookupTable = new Dictionary<string, Element>();

        internal ElementStatePersistency()
        {
            m_state = new State();
        }

        internal void Load(string strStartNode)
        {
            try
            {
                m_state = new State();
                // Only a node that already has child nodes is read; otherwise the fresh, empty
                // State is kept.
                if (new SettingNode(strStartNode).GetCountOfNodes() > 0)
                {
                    m_state.Load(strStartNode);
                }
            }
            catch
            {
            }

            // Any exception while loading is swallowed, so the lookup table is rebuilt from
            // whatever m_state holds, which may be empty or partly loaded.
            InitializeLookupTables();
        }

        internal void Save(string strStartNode)
        {
            SettingNode mStartNode = new SettingNode(strStartNode);
            mStartNode.ResetNode();
            m_state.Save(strStartNode);
        }

        /// <summary>
        /// Inserts or overwrites one property value; a new UId creates an Element that goes into
        /// both m_state.Elements and the lookup table so they stay in step.
        /// </summary>
        internal void Update(string uid, string propertyName, string value)
        {
            if (!m_elementLookupTable.ContainsKey(uid))
            {
                Element element = new Element();
            
                element.UId = uid;
                Property property = new Property();
                property.Name = propertyName;
                property.Value = value;
                element.Properties.Add(property);
                m_state.Elements.Add(element);
                m_elementLookupTable.Add(element.UId, element);
            }
            else
            {
                Element element = m_elementLookupTable[uid];
                if (!Contains(element, propertyName))
                {
                    Property property = new Property();
                    property.Name = propertyName;
                    property.Value = value;
                    element.Properties.Add(property);
                }
                else
                {
                    Property property = GetProperty(element, propertyName);
                    property.Value = value;
                }
            }
        }

        internal bool Contains(string uid, string propertyName)
        {
            return m_elementLookupTable.ContainsKey(uid) && Contains(m_elementLookupTable[uid], propertyName);
        }

        internal string GetValue(string uid, string propertyName)
        {
            // The dictionary indexer throws KeyNotFoundException for an unknown uid, while a known
            // element without the property yields string.Empty.
            Element element = m_elementLookupTable[uid];
            return GetValue(element, propertyName);
        }

        private void InitializeLookupTables()
        {
            m_elementLookupTable.Clear();

            foreach (Element element in m_state.Elements)
            {
                // Dictionary.Add throws ArgumentException if two loaded elements share a UId.
                m_elementLookupTable.Add(element.UId, element);
            }
        }

        private bool Contains(Element element, string propertyName)
        {
            foreach (Property property in element.Properties)
            {
                if (property.Name == propertyName)
                {
                    return true;
                }
            }

            return false;
        }

        private string GetValue(Element element, string propertyName)
        {
            foreach (Property property in element.Properties)
            {
                if (property.Name == propertyName)
                {
                    return property.Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns null when no property matches; Update calls it only after Contains has found a
        /// match.
        /// </summary>
        private Property GetProperty(Element element, string propertyName)
        {
            foreach (Property property in element.Properties)
            {
                if (property.Name == propertyName)
                {
                    return property;
                }
            }

            return null;
        }
    }
}
