/*
 * Declares the element-state mode values and the value converter that ties a binding to an
 * ElementStateCollection entry. Convert reads the stored value for the configured Target and
 * Property, ConvertBack hands edits to ElementState.UpdateValue, and the static helpers convert
 * between strings and property values with a fixed culture.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Quadato.DorvaLix.Base;
namespace Quadato.ObsaDex.WPF.Controls.Persistency
{
    public enum ElementStateMode
    {
        Default, Memory, Persist
    }

    internal class PropertyValueConverter : IValueConverter
    {
        /// <summary>
        /// All four properties must be set before the converter is used, because Convert and
        /// ConvertBack dereference them without checks.
        /// </summary>
        public ElementStateCollection Operations { get; set; }
        public ElementState State { get; set; }
        public DependencyObject Target { get; set; }
        public DependencyProperty Property { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The incoming value is ignored; the collection entry is the only source.
            if (Operations.HasPropertyValue(Target, Property))
            {
                return Operations.GetPropertyValue(Target, Property);
            }
            else
            {
                throw new ArgumentException(String.Format("The property {0}.{1} is not in state", Target, Property.Name));
            }
        }

        /// <summary>
        /// A fixed en-US culture makes parsing and formatting independent of the machine; e.g.
        /// '0.5' always means one half.
        /// </summary>
        private static System.Globalization.CultureInfo DefaultCultureInfo = new System.Globalization.CultureInfo("en-US");
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            State.UpdateValue(Property, value, Operations);
            // DoNothing tells the binding to write nothing back, so the state update above is the
            // only effect.
            return Binding.DoNothing;
        }

        public static object ConvertFromString(Type targetType, DependencyProperty property, string stringValue)
        {
            TypeConverter converter = DependencyPropertyDescriptor.FromProperty(property, targetType).Converter;
            return converter.ConvertFromString(null, DefaultCultureInfo, stringValue);
        }

        public static string ConvertToString(Type targetType, DependencyProperty property, object value)
        {
            TypeConverter converter = DependencyPropertyDescriptor.FromProperty(property, targetType).Converter;
            return converter.ConvertToString(null, DefaultCultureInfo, value);
        }
    }
}
