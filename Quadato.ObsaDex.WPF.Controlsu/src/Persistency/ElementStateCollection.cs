/*
 * Keeps property values of a dialog's elements as strings, keyed by element name and property
 * name, in an ElementStatePersistency. PropertyValueConverter converts each value using the
 * element's runtime type and the property. CreateBinding gives a two-way binding to a new
 * ElementState and hands the collection, that state, the target and the property to the binding's
 * converter. ElementState.UpdateValue stores a value and also writes it into the collection. State
 * separately loads one Element per child node of a settings node.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Data;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WPF.Interfaces;

namespace Quadato.ObsaDex.WPF.Controls.Persistency
{
    /// <summary>
    /// The stored elements below a settings node: one child node per element, named by its UId.
    /// </summary>
    internal class State
    {
        public List<Element> Elements = new List<Element>();

        public void Load(string strStartNode)
        {
            StringCollection mNodeNames = new StringCollection();
            // Fills mNodeNames with the names of the child nodes below strStartNode.
            new SettingNode(strStartNode).GetListOfNodes(ref mNodeNames, false);
            foreach (string strNodeName in mNodeNames)
            {
                Element element = new Element();
                // Each child node name becomes the element's UId, and the element loads itself
                // from the same start node.
                element.UId = strNodeName;
                element.Load(strStartNode);
                Elements.Add(element);
            }
        }

        public void Save(string strStartNode)
        {
            foreach (Element element in Elements)
            {
                element.Save(strStartNode);
            }
        }
    }

    /// <summary>
    /// The state of one bound property: the source of its binding; a new value goes into the collection.
    /// </summary>
    public class ElementState
    {
        public object Value { get; set; }

        public void UpdateValue(DependencyProperty property, object value, ElementStateCollection operations)
        {
            Value = value;
            // Records the value under the target element's name and the property's name, converted
            // to a string.
            operations.AddPropertyValue(m_target, property, value);
        }

        /// <summary>
        /// Set by CreateBinding.
        /// </summary>
        internal DependencyObject m_target;
    }

    /// <summary>
    /// Property values of a dialog's named elements, kept under a host settings node (UId = element name).
    /// </summary>
    public class ElementStateCollection : IElementStateCollection
    {
        private readonly ElementStatePersistency m_persistency = new ElementStatePersistency();

        public void Load(string strStartNode)
        {
            m_persistency.Load(strStartNode);
        }

        public void Save(string strStartNode)
        {
            m_persistency.Save(strStartNode);
        }

        private static string GetUId(DependencyObject obj)
        {
            FrameworkElement element = obj as FrameworkElement;
            // Objects that are not FrameworkElements, and elements without a Name, all get an
            // empty UId, so they share one entry per property.
            return element != null ? element.Name : string.Empty;
        }

        public bool HasPropertyValue(DependencyObject obj, DependencyProperty property)
        {
            // An entry is identified by the pair (UId, property name).
            return m_persistency.Contains(GetUId(obj), property.Name);
        }

        public void AddPropertyValue(DependencyObject obj, DependencyProperty property, object value)
        {
            // Conversion uses the object's runtime type together with the property, and
            // GetPropertyValue converts back the same way.
            m_persistency.Update(GetUId(obj), property.Name, PropertyValueConverter.ConvertToString(obj.GetType(), property, value));
        }

        public object GetPropertyValue(DependencyObject obj, DependencyProperty property)
        {
            return PropertyValueConverter.ConvertFromString(obj.GetType(), property, m_persistency.GetValue(GetUId(obj), property.Name));
        }

        public Binding CreateBinding(DependencyObject obj, DependencyProperty property)
        {
            // Each binding gets its own ElementState as its source.
            ElementState state = new ElementState();
            state.m_target = obj;
            Binding binding = new Binding("Value");
            binding.Source = state;
            binding.Mode = BindingMode.TwoWay;
            binding.Converter = new PropertyValueConverter { Operations = this, State = state, Target = obj, Property = property };
            return binding;
        }
    }
}
