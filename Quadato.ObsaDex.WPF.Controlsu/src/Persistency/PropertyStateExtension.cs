/*
 * XAML markup extension that backs a dependency property with a stored value instead of a fixed
 * one. ProvideValue finds the target object and property. It reaches the element-state collection
 * through the XAML root object when that root implements IElementStateAccess. If no value is
 * stored yet, it seeds the collection with the Default string converted to the property's type,
 * then returns the collection's binding. Without a collection it falls back to the converted
 * Default, and without a dependency-property target it returns the extension itself.
 */
using System;
using System.Windows.Markup;
using System.Windows;
using Quadato.ObsaDex.WPF.Interfaces;
using System.Xaml;
using System.Windows.Controls;
using System.ComponentModel;
using System.Reflection;
using Quadato.DorvaLix.Base;

namespace Quadato.ObsaDex.WPF.Controls.Persistency
{
    public class PropertyStateExtension : MarkupExtension
    {
        private string m_default;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IProvideValueTarget valueTarget = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            if (valueTarget != null)
            {
                DependencyObject targetObject = valueTarget.TargetObject as DependencyObject;
                DependencyProperty targetProperty = valueTarget.TargetProperty as DependencyProperty;
                // Targets that are not a DependencyObject with a DependencyProperty skip straight
                // to the final fallback.
                if (targetObject != null && targetProperty != null)
                {
                    IElementStateAccess stateAccess = null;
                    IRootObjectProvider rootProvider = serviceProvider.GetService(typeof(IRootObjectProvider)) as IRootObjectProvider;
                    if (rootProvider != null)
                    {
                        object rootObject = rootProvider.RootObject;
                        if (rootObject != null)
                        {
                            stateAccess = rootObject as IElementStateAccess;
                        }
                    }
                    ElementStateCollection collection = null;
                    if (stateAccess != null)
                    {
                        collection = stateAccess.ElementStateCollection as ElementStateCollection;
                    }
                    if (collection != null)
                    {
                        // Seeding happens only when nothing is stored yet, so a value already in
                        // the collection takes precedence over Default.
                        if (!collection.HasPropertyValue(targetObject, targetProperty))
                        {
                            // Uses the en-US parsing in PropertyValueConverter; e.g. Default '1.5'
                            // on a double property becomes 1.5 whatever the machine culture.
                            object defaultValue = PropertyValueConverter.ConvertFromString(targetObject.GetType(), targetProperty, Default);
                            collection.AddPropertyValue(targetObject, targetProperty, defaultValue);
                        }
                        // The binding's own ProvideValue is called so XAML receives the value a
                        // binding yields for this target.
                        return collection.CreateBinding(targetObject, targetProperty).ProvideValue(serviceProvider);
                    }
                    else
                    {
                        EplAssert mAssert = new EplAssert();
                        mAssert.Assert(false, "PropertyStateExtension.ProvideValue did not found a stored value");
                        // No state collection is reachable, so the property gets a fixed value and
                        // later changes are not stored.
                        return PropertyValueConverter.ConvertFromString(targetObject.GetType(), targetProperty, Default);
                    }
                }
            }
            EplAssert mAssert1 = new EplAssert();
            mAssert1.Assert(false, "PropertyStateExtension.ProvideValue did not found a target");
            return this;
        }

        private T GetPrivateFieldValue<T>(object target, string fieldName)
        {
            // Reads a private instance field by reflection; a missing field gives default(T), and
            // a field of another type makes the cast throw.
            FieldInfo field = target.GetType().GetField(fieldName, BindingFlags.NonPublic|BindingFlags.Instance); 
            if (field != null) 
            {
                return (T)field.GetValue(target);
            }
            
            return default(T);
        }

        public string Default
        {
            get
            {
                return m_default;
            }
            set
            {
                m_default = value;
            }
        }

        public static object ConvertFromString(Type targetType, DependencyProperty property, string stringValue)
        {
            // Unlike PropertyValueConverter.ConvertFromString, these helpers pass no culture, so
            // parsing and formatting follow the current culture.
            TypeConverter converter = DependencyPropertyDescriptor.FromProperty(property, targetType).Converter;
            return converter.ConvertFromString(stringValue);
        }

        public static string ConvertToString(Type targetType, DependencyProperty property, object value)
        {
            TypeConverter converter = DependencyPropertyDescriptor.FromProperty(property, targetType).Converter;
            return converter.ConvertToString(value);
        }
    }
}
