/*
 * Makes an object expandable in a property grid and controls the order of its properties with an
 * integer attribute. GetProperties pairs each property name with its PropertyOrderAttribute value,
 * sorts the pairs with PropertyOrderPair's own comparison, and then reorders the descriptor
 * collection by the resulting name list.
 */
using System;
using System.ComponentModel;

namespace torbetra.Common.ControlModel.Attributes
{
    public class PropertySorter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection props =
            TypeDescriptor.GetProperties(value, attributes);

            System.Collections.ArrayList orderedNames =
            new System.Collections.ArrayList();
            foreach (PropertyDescriptor pd in props)
            {
                // A property without the attribute gets order 0.
                Attribute attr = pd.Attributes[typeof(PropertyOrderAttribute)];
                if (attr != null)
                {
                    PropertyOrderAttribute poa = (PropertyOrderAttribute)attr;
                    orderedNames.Add(new PropertyOrderPair(pd.Name, poa.Order));
                }
                else
                {
                    orderedNames.Add(new PropertyOrderPair(pd.Name, 0));
                }
            }
            orderedNames.Sort();

            System.Collections.ArrayList propertyNames =
            new System.Collections.ArrayList();
            foreach (PropertyOrderPair pop in orderedNames)
            {
                propertyNames.Add(pop.Name);
            }

            // Sort with a name array puts the listed names first, in array order. Every property
            // name is in the array here, so the whole collection follows the sorted pair order.
            return props.Sort((string[])propertyNames.ToArray(typeof(string)));
        }
    }

    // Класс, который используем для сортировки свойства
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyOrderAttribute : Attribute
    {
        private int _order;
        public PropertyOrderAttribute(int order)
        {
            _order = order;
        }
        public int Order { get { return _order; } }
    }
}
