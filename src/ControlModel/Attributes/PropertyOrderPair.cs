using System;

namespace torbetra.Common.ControlModel.Attributes
{
    /// <summary>
    /// A property's name with its order; pairs compare by order alone.
    /// </summary>
    public class PropertyOrderPair : IComparable
    {
        public string Name { get; private set; }
        public int Order { get; private set; }

        public PropertyOrderPair(string name, int order)
        {
            Name = name;
            Order = order;
        }

        public int CompareTo(object obj)
        {
            return Order.CompareTo(((PropertyOrderPair)obj).Order);
        }
    }
}
