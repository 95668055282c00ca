/*
 * Lets a model object hide properties in a property grid depending on its own current values. The
 * object describes itself through ICustomTypeDescriptor. Every member except the property lists
 * defers to TypeDescriptor's default for this instance. The property list keeps only those
 * properties whose DynamicPropertyFilter matches the current value of the property it names.
 * Because the list is rebuilt on each request, changing the controlling property changes what a
 * grid shows once the grid refreshes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace torbetra.Common.ControlModel
{
    /// <summary>
    /// Shows a property only while another property of the same object has one of the given
    /// values, e.g. [DynamicPropertyFilter("type", "check")].
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DynamicPropertyFilterAttribute : Attribute
    {
        public string PropertyName { get; private set; }
        public string ShowOn { get; private set; }

        /// <summary>
        /// The value is stored as given and is split at commas only when matched, so "check, combo"
        /// shows the property for either value.
        /// </summary>
        public DynamicPropertyFilterAttribute(string propertyName, string value)
        {
            PropertyName = propertyName;
            ShowOn = value;
        }
    }

    /// <summary>
    /// Base of the model controls: the property grid sees only the properties whose
    /// DynamicPropertyFilter matches the current values.
    /// </summary>
    [DataContract]
    public class FilterablePropertyBase : ICustomTypeDescriptor
    {
        /// <summary>
        /// The true argument skips custom type descriptors, so these calls return the type's plain
        /// metadata instead of calling back into this class.
        /// </summary>
        AttributeCollection ICustomTypeDescriptor.GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
        string ICustomTypeDescriptor.GetClassName() { return TypeDescriptor.GetClassName(this, true); }
        string ICustomTypeDescriptor.GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        TypeConverter ICustomTypeDescriptor.GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(this, true); }
        object ICustomTypeDescriptor.GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() { return TypeDescriptor.GetEvents(this, true); }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return ((ICustomTypeDescriptor)this).GetProperties(null);
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            // Reads the properties of the type rather than the instance, so this call does not
            // re-enter this descriptor; when attributes are given, only properties carrying them
            // are listed.
            PropertyDescriptorCollection all = TypeDescriptor.GetProperties(GetType(), attributes);
            List<PropertyDescriptor> shown = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor pd in all)
            {
                DynamicPropertyFilterAttribute filter = pd.Attributes[typeof(DynamicPropertyFilterAttribute)] as DynamicPropertyFilterAttribute;
                if (filter != null)
                {
                    // The controlling property is looked up in the unfiltered list, so it may
                    // itself be hidden. A name that matches no property gives a null descriptor,
                    // and this call then throws.
                    object value = all[filter.PropertyName].GetValue(this);
                    // The match is done on strings. Convert.ToString gives an enum's member name
                    // and an empty string for null. For example, with ShowOn "check, combo" and a
                    // TypeControl value of combo, the trimmed parts are "check" and "combo", the
                    // second matches, and the property is shown.
                    if (!filter.ShowOn.Split(',').Select(s => s.Trim()).Contains(Convert.ToString(value)))
                        continue;
                }
                shown.Add(pd);
            }
            // Shown properties keep the order of the type's collection.
            return new PropertyDescriptorCollection(shown.ToArray());
        }

        /// <summary>
        /// Every descriptor returned acts directly on this object.
        /// </summary>
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
    }
}
